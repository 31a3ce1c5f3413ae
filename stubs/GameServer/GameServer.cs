// Stand-in for the game's server: a TCP listener on 127.0.0.1 speaking the client's framing (see ../shared/notes/protocol.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace EmbattleServer
{
    /// <summary>
    /// Accepts game clients and reads their packets, [u16 L][i32 sessionKey][i16 opcode][body] with L = bytes after
    /// the length field; logs each connection and each packet's opcode to the console.
    /// </summary>
    public class GameServer
    {
        private TcpListener _listener;
        private Thread _acceptThread;
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private volatile bool _running;

        /// <summary>The port listened on (the real one when Start was given 0).</summary>
        public int Port { get; private set; }

        public void Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _running = true;

            _acceptThread = new Thread(AcceptLoop);
            _acceptThread.IsBackground = true;
            _acceptThread.Start();
            Log("listening on 127.0.0.1:" + Port);
        }

        public void Stop()
        {
            _running = false;
            _listener.Stop();
            lock (_clients)
            {
                foreach (TcpClient client in _clients)
                {
                    client.Close();
                }
                _clients.Clear();
            }
            _acceptThread.Join();
            Log("stopped");
        }

        private void AcceptLoop()
        {
            while (_running)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return; // the listener was stopped
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                client.NoDelay = true;
                lock (_clients)
                {
                    _clients.Add(client);
                }
                Log("connection from " + client.Client.RemoteEndPoint);

                Thread readThread = new Thread(() => ReadLoop(client));
                readThread.IsBackground = true;
                readThread.Start();
            }
        }

        private void ReadLoop(TcpClient client)
        {
            string remote = client.Client.RemoteEndPoint.ToString();
            List<byte> pending = new List<byte>();
            byte[] chunk = new byte[4096];
            try
            {
                NetworkStream stream = client.GetStream();
                int read;
                while ((read = stream.Read(chunk, 0, chunk.Length)) > 0)
                {
                    for (int i = 0; i < read; i++)
                    {
                        pending.Add(chunk[i]);
                    }
                    TakePackets(pending, remote);
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }

            lock (_clients)
            {
                _clients.Remove(client);
            }
            client.Close();
            Log("disconnected " + remote);
        }

        /// <summary>Cuts every whole packet off the front of the pending bytes and logs it.</summary>
        private void TakePackets(List<byte> pending, string remote)
        {
            while (pending.Count >= 2)
            {
                int length = (pending[0] << 8) | pending[1];
                if (pending.Count < 2 + length)
                {
                    return;
                }

                byte[] packet = pending.GetRange(0, 2 + length).ToArray();
                pending.RemoveRange(0, 2 + length);
                if (packet.Length < 8)
                {
                    Log("short packet (" + packet.Length + " bytes) from " + remote);
                    continue;
                }

                int sessionKey = (packet[2] << 24) | (packet[3] << 16) | (packet[4] << 8) | packet[5];
                short opcode = (short)((packet[6] << 8) | packet[7]);
                Log("packet op " + opcode + " key " + sessionKey + " (" + packet.Length + " bytes) from " + remote);
            }
        }

        private static void Log(string message)
        {
            Console.WriteLine("[GameServer] " + message);
        }
    }
}
