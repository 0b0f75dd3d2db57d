// Stand-in for the core service and the GPU provider. Under Mono named semaphores and shared
// memory are seen only inside one process, so this runs TouchpointGpuInfo's own Main in its own
// process, serves the provider's two pipes and turns each line of standard input into a request:
//   GraphicsCard|GraphicsSettings|GraphicsTemperature <id>   a shared-memory request
//   GraphicsProvider|ThermalProvider <message>               a message on that pipe
// It prints each reply, or that none came in time. End of input closes the pipes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using IXVEVO.TouchpointAnalyticsClient.Commons.SharedMemory;

namespace CoreHost
{
    public static class CoreHostProgram
    {
        public const int ReplyTimeout = 3000;
        public const string PipePrefix = "10b8fdb8-f6ed-40dd-acb6-2bef02c17daf-";

        private static void Main(string[] args)
        {
            var pipes = new[] { "GraphicsProvider", "ThermalProvider" }.ToDictionary(name => name, name => new ProviderPipe(PipePrefix + name));
            var program = new Thread(() => typeof(TouchpointGpuInfo.Program).Assembly.EntryPoint.Invoke(null, new object[] { args })) { IsBackground = true };
            program.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var parts = line.Trim().Split(new[] { ' ' }, 2);
                var request = parts.Length > 1 ? parts[1] : string.Empty;
                var channel = SharedMemoryChannel.Get(parts[0]);
                if (pipes.TryGetValue(parts[0], out var pipe))
                    Console.WriteLine(pipe.WaitForConnection() ? pipe.Request(request) ?? "No reply in time" : "Pipe not connected");
                else if (channel != null)
                    Console.WriteLine(channel.Request(request) ?? "No reply in time");
                else
                    Console.WriteLine($"Unknown channel '{parts[0]}'");
            }

            var connected = pipes.Values.Any(pipe => pipe.IsConnected);
            foreach (var pipe in pipes.Values)
                pipe.Dispose();
            // A connected program logs the disconnects and ends this process itself.
            if (connected)
                program.Join(ReplyTimeout);
        }
    }

    /// <summary>
    /// The core's side of one shared-memory channel: the id at 0, the reply at the channel's offset.
    /// </summary>
    public sealed class SharedMemoryChannel
    {
        private static readonly Dictionary<string, SharedMemoryChannel> Channels = new Dictionary<string, SharedMemoryChannel>
        {
            ["GraphicsCard"] = new SharedMemoryChannel(SharedMemoryHelper.GraphicCardType, "GPUCardProviderRead", "GPUCardProviderWrite", 128),
            ["GraphicsSettings"] = new SharedMemoryChannel(SharedMemoryHelper.GraphicsSettingsType, "GPUSettingsProviderRead", "GPUSettingsProviderWrite", 128),
            ["GraphicsTemperature"] = new SharedMemoryChannel(SharedMemoryHelper.GraphicsTemperatureType, "GPUTemperatureRead", "GPUTemperatureWrite", 256),
        };

        private readonly SharedMemoryHelper _memory;
        private readonly Semaphore _read;
        private readonly Semaphore _write;
        private readonly int _replyOffset;

        private SharedMemoryChannel(string type, string read, string write, int replyOffset)
        {
            _memory = new SharedMemoryHelper(type);
            _read = new Semaphore(0, 1, read);
            _write = new Semaphore(0, 1, write);
            _replyOffset = replyOffset;
        }

        public static SharedMemoryChannel Get(string name) => Channels.TryGetValue(name, out var channel) ? channel : null;

        /// <summary>
        /// The reply to a request for id, or null when none came in time.
        /// </summary>
        public string Request(string id)
        {
            _memory.CreateOrOpenViewStreamWrite(id, 0);
            try
            {
                _read.Release();
            }
            catch (SemaphoreFullException)
            {
                // An earlier request is still waiting for the program.
            }
            return _write.WaitOne(CoreHostProgram.ReplyTimeout) ? _memory.CreateOrOpenViewStreamRead(_replyOffset) : null;
        }
    }

    /// <summary>
    /// The provider's side of one pipe: one message a line.
    /// </summary>
    public sealed class ProviderPipe : IDisposable
    {
        private readonly NamedPipeServerStream _server;
        private readonly BlockingCollection<string> _received = new BlockingCollection<string>();
        private readonly ManualResetEventSlim _connected = new ManualResetEventSlim();
        private StreamWriter _writer;

        public ProviderPipe(string name)
        {
            _server = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            _server.BeginWaitForConnection(OnConnected, null);
        }

        public bool IsConnected => _connected.IsSet;

        public bool WaitForConnection() => _connected.Wait(CoreHostProgram.ReplyTimeout);

        private void OnConnected(IAsyncResult result)
        {
            try
            {
                _server.EndWaitForConnection(result);
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is IOException)
            {
                return;
            }
            _writer = new StreamWriter(_server, new UTF8Encoding(false)) { AutoFlush = true };
            _connected.Set();
            new Thread(() =>
            {
                var reader = new StreamReader(_server, Encoding.UTF8);
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                        _received.Add(line);
                }
                catch (Exception ex) when (ex is ObjectDisposedException || ex is IOException)
                {
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Sends message and gives the next line received, or null when none came in time.
        /// </summary>
        public string Request(string message)
        {
            while (_received.TryTake(out _))
            {
            }
            _writer.WriteLine(message);
            return Receive();
        }

        public string Receive() => _received.TryTake(out var line, CoreHostProgram.ReplyTimeout) ? line : null;

        public void Dispose()
        {
            _server.Dispose();
        }
    }
}
