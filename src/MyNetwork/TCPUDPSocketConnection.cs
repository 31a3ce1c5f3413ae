/*
 * Provides the TCP/UDP connection used by NetworkManager, pairing a TCP stream with a UDP listener
 * that both feed incoming bytes into one queue. Connect opens the TCP client after a one-second
 * wait and, on success, starts an asynchronous UDP receive loop; either outcome is posted as a
 * network event. Update, called each frame from the main thread, reads available TCP bytes,
 * detects a closed socket and writes queued outgoing messages. UDP callbacks run on other threads
 * and push into the same receive queue. For that reason the receive queue, the event list and the
 * outgoing list are each guarded by a lock, and Recv and GetNetworkEvents hand their contents to
 * the caller.
 */
using MyNetwork.ClientMessage;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class TCPUDPSocketConnection : MyNetwork.INetworkConnection
{
    /// <summary>
    /// Filled by SendMessage and emptied at the end of every Update, whether or not its contents
    /// were written.
    /// </summary>
    private List<MyNetwork.ClientMessage.IClientMessage> _messagesToSend;
    private const int TRY_CONNECT_DELAY = 1000;
    /// <summary>
    /// Shared by main-thread TCP reads and UDP callbacks. Its entries are read chunks or datagrams,
    /// not necessarily whole packets.
    /// </summary>
    private Queue<byte[]> _recvMessages;

    List<NetworkEvent> _networkEvents;

    bool _isConnected = false;
    TcpClient _tcpClient;

    UdpState _udpState;

    float _tryConnectDelayTimer;

    public TCPUDPSocketConnection()
    {

        _messagesToSend = new List<MyNetwork.ClientMessage.IClientMessage>();
        _networkEvents = new List<NetworkEvent>();
        _recvMessages = new Queue<byte[]>();
    }

    public void SendMessage(MyNetwork.ClientMessage.IClientMessage mess)
    {
        lock (_messagesToSend)
        {
            _messagesToSend.Add(mess);
        }
    }

    public bool IsConnected()
    {
        return _isConnected;
    }

    /// <summary>
    /// The TCP connect runs inside this coroutine step after the wait, so the frame that resumes it
    /// waits until TcpClient connects or fails.
    /// </summary>
    public IEnumerator Connect()
    {
        yield return new WaitForSeconds(1);

        TryConnectThread();
    }

    /// <summary>
    /// Returns null when nothing is pending. Otherwise it swaps in a fresh list under the lock, so
    /// events posted later go into the new list and the returned one stays with the caller.
    /// </summary>
    public List<NetworkEvent> GetNetworkEvents()
    {
        if (_networkEvents.Count == 0) { return null; }
        List<NetworkEvent> outList = null;
        lock (_networkEvents)
        {
            outList = _networkEvents;
            _networkEvents = new List<NetworkEvent>();
        }
        return outList;
    }

    /// <summary>
    /// Returning null when the queue is empty is what ends NetworkManager's drain loop.
    /// </summary>
    public byte[] Recv()
    {
        if (_recvMessages.Count == 0) { return null; }
        byte[] outData = null;
        lock (_recvMessages)
        {
            outData = _recvMessages.Dequeue();
        }
        return outData;

    }

    /// <summary>
    /// Reading first may find the socket closed and clear _isConnected; the second check then skips
    /// writing. Messages queued while not connected are discarded by the final Clear.
    /// </summary>
    public void Update()
    {
        if (IsConnected())
        {
            CheckNewPacketsHandle();

            if (IsConnected())
            {
                TrySendMessages();
            }

        }
        _messagesToSend.Clear();
    }

    /// <summary>
    /// Failure posts SERVER_DISCONNECT, which NetworkManager turns into a scene change only if it
    /// was connected before.
    /// </summary>
    private void TryConnectThread()
    {
        TryInitializeTCPClient(MyNetwork.NetConstants.SERVER_IP);

        if (_isConnected)
        {
            CheckUDPState();
            lock (_networkEvents)
            {
                _networkEvents.Add(NetworkEvent.CONNECT_SUCCESS);
            }
        }
        else
        {
            lock (_networkEvents)
            {
                _networkEvents.Add(NetworkEvent.SERVER_DISCONNECT);
            }
        }
    }

    /// <summary>
    /// Reads in 1024-byte blocks. If more data is waiting after the first read, it keeps reading
    /// into a memory stream until none is left and enqueues one combined chunk.
    /// NetworkManager.OnBytesReceives re-splits the chunk into packets.
    /// </summary>
    void CheckNewPacketsHandle()
    {
        if (IsConnected(_tcpClient))
        {
            if (_stream.DataAvailable)
            {
                byte[] recvBuf = new byte[TCP_BUFFER_SIZE];
                int recvCount = _stream.Read(recvBuf, 0, recvBuf.Length);
               

                if (_stream.DataAvailable)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        ms.Write(recvBuf, 0, recvCount);
                        do
                        {
                            recvBuf = new byte[TCP_BUFFER_SIZE];
                            recvCount = _stream.Read(recvBuf, 0, recvBuf.Length);
                            ms.Write(recvBuf, 0, recvCount);

                        } while (_stream.DataAvailable);

                        lock (_recvMessages)
                        {
                            _recvMessages.Enqueue(ms.ToArray());
                        }
                    }
                }
                else
                {
                    // Trims the buffer to the bytes actually read; for example, a 300-byte read
                    // yields a 300-byte array.
                    Array.Resize(ref recvBuf, recvCount);

                    lock (_recvMessages)
                    {
                        _recvMessages.Enqueue(recvBuf);
                    }

                }


            }
        }
        else
        {
            // Clearing the flag stops further reads and sends in Update until a new connect
            // succeeds.
            _isConnected = false;
            _lostConnectTime = DateTime.Now;
            lock (_networkEvents)
            {
                _networkEvents.Add(NetworkEvent.SERVER_DISCONNECT);
            }
        }
    }

    /// <summary>
    /// Poll with a zero timeout does not block. A readable socket whose peek returns 0 bytes has
    /// been closed by the peer. Peeking leaves any real data in place for the stream read, and any
    /// exception counts as disconnected.
    /// </summary>
    bool IsConnected(TcpClient c)
    {
        try
        {
            if (c != null && c.Client != null && c.Client.Connected)
            {
                /* pear to the documentation on Poll:
                 * When passing SelectMode.SelectRead as a parameter to the Poll method it will return 
                 * -either- true if Socket.Listen(Int32) has been called and a connection is pending;
                 * -or- true if data is available for reading; 
                 * -or- true if the connection has been closed, reset, or terminated; 
                 * otherwise, returns false
                 */

                // Detect if client disconnected
                if (c.Client.Poll(0, SelectMode.SelectRead))
                {
                    byte[] buff = new byte[1];
                    if (c.Client.Receive(buff, SocketFlags.Peek) == 0)
                    {
                        // Client disconnected
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    NetworkStream _stream;
    BinaryWriter _writer;
    BinaryReader _reader;

    DateTime _lostConnectTime;

    const int TCP_BUFFER_SIZE = 1024;

    string _activeServerIP;

    /// <summary>
    /// Any failure leaves _isConnected false, which TryConnectThread reports as SERVER_DISCONNECT.
    /// </summary>
    void TryInitializeTCPClient(string serverIP)
    {
        try
        {

            _tcpClient = new TcpClient(serverIP, MyNetwork.NetConstants.TCP_PORT);

            DebugManager.Log("start" + DateTime.Now);
            _stream = _tcpClient.GetStream();
            DebugManager.Log("ready" + DateTime.Now);

            _writer = new BinaryWriter(_stream);
            _reader = new BinaryReader(_stream);
            _activeServerIP = serverIP;
            _isConnected = true;
        }
        catch (Exception ex)
        {
        }

    }

    /// <summary>
    /// Passed as the async state, so the receive callback knows which client and endpoint finished.
    /// </summary>
    public class UdpState
    {
        public UdpClient client;
        public IPEndPoint ep;
    }

    /// <summary>
    /// Rebuilds the UDP client when none exists or the stored endpoint address differs from the
    /// active server string. The new client binds to every local address on the UDP port. Errors
    /// are only logged, so the TCP connection stays up without UDP.
    /// </summary>
    void CheckUDPState()
    {
        try
        {
            if (_activeServerIP == null) { return; }
            if (_udpState == null || (_udpState.ep.Address.ToString().Equals(_activeServerIP) == false))
            {
                if (_udpState != null)
                {
                    _udpState.client.Close();
                }

                _udpState = new UdpState();
                _udpState.ep = new IPEndPoint(IPAddress.Any, MyNetwork.NetConstants.UDP_PORT);
                _udpState.client = new UdpClient(_udpState.ep);
                _udpState.client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _udpState.client.BeginReceive(new AsyncCallback(OnUdpReceived), _udpState);

                DebugManager.Log("Initialize udp on " + _activeServerIP);
            }
        }
        catch (Exception ex)
        {
            DebugManager.Log("Udp error " + ex.StackTrace);
        }
    }

    void OnUdpReceived(IAsyncResult async)
    {
        // Runs on a thread-pool thread, not on the main thread.
        UdpState udpState = (UdpState)async.AsyncState;
        if (udpState != null)
        {
            IPEndPoint ep = udpState.ep;
            byte[] recvBuf;
            // a client closed for a new one ends its pending receive with one of these
            try
            {
                recvBuf = udpState.client.EndReceive(async, ref ep);
                // The receive is re-armed before the sender check, so datagrams from other hosts
                // do not end the receive loop.
                udpState.client.BeginReceive(new AsyncCallback(OnUdpReceived), udpState);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (SocketException)
            {
                return;
            }

            // EndReceive has replaced ep with the sender's endpoint, which is what is checked
            // here.
            if (!IsFromActiveServer(ep))
            {
                return;
            }

            lock (_recvMessages)
            {
                _recvMessages.Enqueue(recvBuf);
            }
        }
    }

    /// <summary>
    /// A literal IP is compared directly. A host name is resolved by DNS on every call, and a match
    /// with any of its addresses is accepted.
    /// </summary>
    private bool IsFromActiveServer(IPEndPoint sender)
    {
        if (sender == null || _activeServerIP == null) { return false; }
        IPAddress serverAddress;
        if (IPAddress.TryParse(_activeServerIP, out serverAddress))
        {
            return serverAddress.Equals(sender.Address);
        }
        foreach (IPAddress address in Dns.GetHostAddresses(_activeServerIP))
        {
            if (address.Equals(sender.Address)) { return true; }
        }
        return false;
    }

    /// <summary>
    /// Holds the lock for the whole batch, so a concurrent SendMessage waits. Each message is
    /// written and flushed separately. An exception ends the batch, and the list is cleared either
    /// way, so unsent messages are not retried.
    /// </summary>
    void TrySendMessages()
    {
        DateTime startTime = DateTime.Now;
        lock (_messagesToSend)
        {
            try
            {
                foreach (IClientMessage msg in _messagesToSend)
                {
                    _writer.Write(msg.toByteArray());
                    _writer.Flush();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("send packet exception " + e);
            }
            _messagesToSend.Clear();

        }

    }


}
