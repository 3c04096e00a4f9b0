/*
 * Carries packets over one TCP link as text lines. The constructor starts a background reader
 * thread that decodes each incoming line and queues it in ReceiveList for the owner to drain.
 * Enqueue writes encoded packets from any thread. A read or write failure, or the peer closing the
 * stream, calls Disconnect.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Library.Network
{
    /// <summary>
    /// One TCP link that carries packets as lines (see <see cref="Packet.Encode"/>). A reader thread queues what arrives
    /// in <see cref="ReceiveList"/>; the owner's loop takes them from there.
    /// </summary>
    public sealed class Connection
    {
        private readonly TcpClient _client;
        private readonly StreamWriter _writer;
        private readonly object _sendLock = new object();

        public readonly ConcurrentQueue<Packet> ReceiveList = new ConcurrentQueue<Packet>();
        public bool Connected { get; private set; }

        public Connection(TcpClient client)
        {
            _client = client;
            _client.NoDelay = true;
            NetworkStream stream = client.GetStream();
            // UTF8Encoding(false) writes no byte order mark, and AutoFlush sends each line as soon
            // as it is written.
            _writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
            Connected = true;

            Thread reader = new Thread(() => Read(new StreamReader(stream, Encoding.UTF8))) { IsBackground = true };
            reader.Start();
        }

        private void Read(StreamReader reader)
        {
            try
            {
                string line;
                // ReadLine returns null once the peer closes the stream, which ends the loop.
                while ((line = reader.ReadLine()) != null)
                {
                    Packet packet = Packet.Decode(line);
                    // Lines naming an unknown packet type decode to null and are dropped.
                    if (packet != null) ReceiveList.Enqueue(packet);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            Disconnect();
        }

        public void Enqueue(Packet packet)
        {
            if (!Connected || packet == null) return;

            try
            {
                // Sends from several threads hold this lock, so their lines cannot interleave.
                lock (_sendLock)
                    _writer.WriteLine(packet.Encode());
            }
            catch (IOException) { Disconnect(); }
            catch (ObjectDisposedException) { Disconnect(); }
        }

        public void Disconnect()
        {
            if (!Connected) return;
            Connected = false;
            _client.Close();
        }
    }
}
