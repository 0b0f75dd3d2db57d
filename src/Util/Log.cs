using IXVEVO.TouchpointAnalyticsClient.Commons.Properties;
using System;
using System.Diagnostics;
using System.IO;

// ReSharper disable once CheckNamespace
namespace TouchpointGpuInfo.Util
{
    /// <summary>
    /// Trace-based log writing one file per day, named with the current date.
    /// </summary>
    public class Log
    {
        private static TextWriterTraceListener fileListener;
        private static ConsoleTraceListener consoleListener;
        static Log()
        {
            // this will setup the directory and also create a file to trace to for logging
            InitFile(true);
        }

        public static void Info(string message)
        {
            // Every call rechecks the daily file name, so a run crossing midnight switches to a
            // new file.
            if (InitFile())
            {
                Trace.TraceInformation("{0} - {1}", DateTime.Now.ToString(), message);
            }
        }

        public static void Info(string message, params object[] args)
        {
            if (InitFile())
            {
                Trace.TraceInformation(DateTime.Now.ToString() + " - " + message, args);
            }
        }

        public static void Warning(string message)
        {
            if (InitFile())
            {
                Trace.TraceWarning("{0} - {1}", DateTime.Now.ToString(), message);
            }
        }

        public static void Warning(string message, params object[] args)
        {
            if (InitFile())
            {
                Trace.TraceWarning(DateTime.Now.ToString() + " - " + message, args);
            }
        }

        public static void Error(string message)
        {
            if (InitFile())
            {

                Trace.TraceError("{0} - {1}", DateTime.Now.ToString(), message);
            }
        }

        public static void Error(string message, params object[] args)
        {
            if (InitFile())
            {
                Trace.TraceError(DateTime.Now.ToString() + " - " + message, args);
            }
        }

        // insert a console listener
        public static void AddConsoleListener()
        {
            // Checked against both the field and the collection so a listener removed by name is
            // added again.
            if (consoleListener == null || !Trace.Listeners.Contains(consoleListener))
            {
                // removes the default listener that continually adds news in
                PresetListeners();

                consoleListener = new ConsoleTraceListener();
                consoleListener.Name = "consoleTraceListener";
                Trace.Listeners.Add(consoleListener);
            }
        }

        // remove the listener to console
        public static void RemoveConsoleListener()
        {
            Trace.Listeners.Remove("consoleTraceListener");
        }

        // insert the filelistener
        public static void AddFileListener(string fileName)
        {
            if (fileListener == null || !Trace.Listeners.Contains(fileListener))
            {
                // removes the default listener that continually adds news in
                PresetListeners();

                // The listener name is fixed so RemoveFileListener can detach it by name.
                fileListener = new TextWriterTraceListener(fileName, "textWriterTraceListener");
                Trace.Listeners.Add(fileListener);
            }
        }

        // remove the listener
        public static void RemoveFileListener()
        {
            Trace.Listeners.Remove("textWriterTraceListener");
            fileListener?.Close();
        }

        // does tracing need to be done, do it here
        private static void PresetListeners()
        {
            if (!Trace.AutoFlush)
            {
                Trace.AutoFlush = true;
            }

            // removes the default listener that continually adds news in
            Trace.Listeners.Remove("Default");
        }

        private static bool InitFile(bool initCall = false)
        {
            bool retVal = false;

            try
            {
                // set the logfile we should have
                var newFileInfo = new FileInfo(Path.Combine(
                    TouchpointAnalyticsClientConstants.ApplicationLogPath,
                    $"hp-touchpoint-analytics-gpuinfo." + DateTime.Now.ToString("yyyy-MM-dd") + ".log"));

                // create the directory where we need to
                if (!newFileInfo.Directory.Exists)
                {
                    newFileInfo.Directory.Create();
                }

                // create the stream to the file
                if (!newFileInfo.Exists)
                {
                    // remove the old logfiles and create new one
                    RemoveFileListener();
                    AddFileListener(newFileInfo.FullName);
                    initCall = false;

                    // create the file
                    using (newFileInfo.Create())
                    {
                    }
                }

                // is this the start
                if (initCall)
                {
                    // remove the old logfiles and create new one
                    RemoveFileListener();
                    AddFileListener(newFileInfo.FullName);
                }

                retVal = true;
            }
            catch
            {
                // no exec, logging, we can't do anything about any error here.
            }
            return retVal;
        }
    }
}
