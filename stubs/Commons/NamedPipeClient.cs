// Stand-in for the shared client library's named-pipe client, on System.IO.Pipes: one message a
// line.
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.TouchpointAnalyticsClient.Commons.AnalyticsCommunication.Base;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.AnalyticsCommunication.Base
{
    public abstract class AbstractConnectionService
    {
    }
}

namespace IXVEVO.TouchpointAnalyticsClient.Commons.AnalyticsNamedPipesLib
{
    public class NamedPipeClient : AbstractConnectionService
    {
        private const int ConnectTimeout = 3000;
        private readonly string _pipeName;
        private readonly PipeOptions _options;
        private NamedPipeClientStream _stream;
        private StreamWriter _writer;

        public event Func<AbstractConnectionService, string, string> MessageReceived;
        public event Action<AbstractConnectionService> DisconnectedEvent;

        public NamedPipeClient(string pipeName, bool asynchronous)
        {
            _pipeName = pipeName;
            _options = asynchronous ? PipeOptions.Asynchronous : PipeOptions.None;
        }

        public bool IsConnected => _stream != null;

        /// <summary>
        /// Connects within a few seconds and starts reading; true when connected.
        /// </summary>
        public bool Start()
        {
            lock (this)
            {
                if (IsConnected)
                    return true;
                var stream = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut, _options);
                try
                {
                    stream.Connect(ConnectTimeout);
                }
                catch (TimeoutException)
                {
                    stream.Dispose();
                    return false;
                }
                _writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
                _stream = stream;
                new Thread(() => Read(stream)) { IsBackground = true }.Start();
                return true;
            }
        }

        public void SendMessage(string message)
        {
            lock (this)
            {
                _writer?.WriteLine(message);
            }
        }

        private void Read(NamedPipeClientStream stream)
        {
            try
            {
                var reader = new StreamReader(stream, Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Handled apart from the reading, so a handler waiting for the next message
                    // does not stop it from being read.
                    var message = line;
                    Task.Run(() => MessageReceived?.Invoke(this, message));
                }
            }
            catch (IOException)
            {
            }
            lock (this)
            {
                _stream = null;
                _writer = null;
                stream.Dispose();
            }
            DisconnectedEvent?.Invoke(this);
        }

        public override string ToString() => "Namedpipe endpoint " + _pipeName;
    }
}
