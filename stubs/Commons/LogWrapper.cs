// Stand-in for the shared client library's log wrapper: hands every call on to log4net.
using System;
using System.IO;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    public interface ILog
    {
        void Debug(object message);
        void Info(object message);
        void Warn(object message);
        void Error(object message);
    }

    public static class LogManager
    {
        public static ILog GetLogger(Type type) => new Logger(log4net.LogManager.GetLogger(type));

        public static ILog GetLogger(string name) => new Logger(log4net.LogManager.GetLogger(typeof(LogManager).Assembly, name));

        private sealed class Logger : ILog
        {
            private readonly log4net.ILog _log;

            public Logger(log4net.ILog log)
            {
                _log = log;
            }

            public void Debug(object message) => _log.Debug(message);
            public void Info(object message) => _log.Info(message);
            public void Warn(object message) => _log.Warn(message);
            public void Error(object message) => _log.Error(message);
        }
    }

    public static class XmlConfigurator
    {
        public static void Configure(Stream stream)
        {
            log4net.Config.XmlConfigurator.Configure(log4net.LogManager.GetRepository(typeof(XmlConfigurator).Assembly), stream);
        }
    }
}
