/*
 * A connection contract: Connect returns an IEnumerator for callers to step through, SendMessage
 * takes an IClientMessage, and Recv returns raw bytes, with events returned as a list.
 */
using System.Collections.Generic;
using MyNetwork.ClientMessage;

namespace MyNetwork
{
    public interface INetworkConnection
    {
        void SendMessage(IClientMessage mess);

        bool IsConnected();

        System.Collections.IEnumerator Connect();

        List<NetworkEvent> GetNetworkEvents();

        byte[] Recv();

        void Update();
    }
}
