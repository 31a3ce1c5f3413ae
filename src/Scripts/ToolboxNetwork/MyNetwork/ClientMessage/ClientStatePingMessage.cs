/*
 * Sends a ping that reports the client's current scene as a short.
 */
using UnityEngine;

using Utils;

namespace MyNetwork.ClientMessage
{
	/**
	 * Содержит статистику клиента.
	 * Пинг и статус клиента.
	 * */
	internal class ClientStatePingMessage : IClientMessage
	{
		public ClientStatePingMessage() {
		}

		public byte[] toByteArray() {
			BigEndianByteBuffer buffer = new BigEndianByteBuffer();
			// 8 is 4 for the session key, 2 for the code and 2 for the scene.
			buffer.WriteShort(8);
			buffer.WriteInt(NetworkManager.SESSION_KEY);
			buffer.WriteShort(NetMessageCode.PING);
			buffer.WriteShort( (int)GameManager.Instance.currentScene );
			return buffer.ToArray();
		}
	}
}
