/*
 * Wraps a WebSocketSharp client so that socket callbacks, which run on library threads, become
 * data the caller polls. Connect builds the socket and hooks handlers. These queue incoming raw
 * frames and record connect and disconnect events under locks. Connect then starts connecting on a
 * worker task and, as a coroutine, yields each frame until the socket opens or reports an error.
 * After that, Recv takes one frame per call and GetNetworkEvents hands over pending events.
 * SendMessage and Send write to the socket, so Connect must run first.
 */
#region Using Statements
using System;
using System.Collections;
using System.Collections.Generic;
using MyNetwork.ClientMessage;
using UnityEngine;
using WebSocketSharp;
#endregion Using Statements

namespace MyNetwork
{
    public class WebSocketConnection : INetworkConnection
    {
        #region Fields
        private Uri _serverURI;
        private bool _isConnected;
        
        private List<NetworkEvent> _networkEvents = new List<NetworkEvent>();

        private bool _needTryConnecting = true;

        #endregion Fields
        
        #region Socket
        private WebSocketSharp.WebSocket m_Socket;
        private Queue<byte[]> m_Messages = new Queue<byte[]>();
        private string m_Error;

        public WebSocketConnection(string ip, int port)
        {
            _serverURI = new Uri("ws://" + ip + ":" + port + "/");
        }

        public void SendMessage(IClientMessage mess)
        {
            // Messages are dropped silently while disconnected or when null; nothing is kept to
            // send later.
            if(IsConnected() && mess != null)
                Send(mess.toByteArray());
        }
        
        public bool IsConnected()
        {	
            return _isConnected;
        }

        public List<NetworkEvent> GetNetworkEvents()
        {
            if (_networkEvents.Count == 0)
            {
                return null;
            }

            List<NetworkEvent> eventsCopy = null;
            lock (_networkEvents)
            {
                // Hands over the whole list and swaps in a fresh one under the lock, so the socket
                // callbacks never add to the list the caller now owns; nothing pending gives null
                // rather than an empty list.
                eventsCopy = _networkEvents;
                _networkEvents = new List<NetworkEvent>();
            }

            return eventsCopy;
        }
            
        public IEnumerator Connect()
        {
            m_Socket = new WebSocketSharp.WebSocket(_serverURI.ToString());
            m_Socket.OnMessage += (sender, e) =>
            {
                lock (m_Messages) 
                {
                    m_Messages.Enqueue(e.RawData);
                }
            };
            m_Socket.OnOpen += (sender, e) => 
            {
                _isConnected = true;
                
                lock (_networkEvents) 
                {
                    _networkEvents.Add(NetworkEvent.CONNECT_SUCCESS);
                }
            };
            
            m_Socket.OnClose += (sender, e) =>
            {
                lock (_networkEvents)
                {
                    _networkEvents.Add(NetworkEvent.SERVER_DISCONNECT);
                }

                _isConnected = false;
            };
            
            m_Socket.OnError += (sender, e) =>
            {
                // Only the message text is kept; storing it ends the wait loop below even though
                // no open event arrived.
                m_Error = e.Message;
            };
        
            System.Threading.Tasks.Task.Run(() => m_Socket.Connect()); // ConnectAsync: the library's BeginInvoke does not run on .NET
            
            while (!IsConnected() && m_Error == null)
            {
                yield return 0;
            }
        }
        
        public void Update()
        {
            
        }
        #endregion Socket

        public void Send(byte[] buffer)
        {
            m_Socket.Send(buffer);
        }

        public byte[] Recv()
        {
            // Gives null when no frame is waiting; otherwise one frame per call, oldest first.
            if (m_Messages == null || m_Messages.Count == 0)
                return null;
            
            byte[] buffer = null;
            lock (m_Messages) 
            {
                buffer = m_Messages.Dequeue();
            }
            return buffer;
        }

        public void Close()
        {
            m_Socket.Close();
        }

        public string error
        {
            get { return m_Error; }
        }
    }
}
