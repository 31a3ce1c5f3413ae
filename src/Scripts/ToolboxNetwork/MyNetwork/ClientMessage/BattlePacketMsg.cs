/*
 * Envelope for battle messages. On send it puts the session header before one battle message's
 * header code and bytes. On receive it splits a server packet into that code and the bytes after
 * it.
 */
using System;
using UnityEngine;
using MyNetwork;
using MyNetwork.BattleMessage;
using Utils;

namespace MyNetwork.ClientMessage
{
	public class BattlePacketMsg: IServerMessage, IClientMessage
	{

		public byte headerCode;
		public byte[] battleMsgBytes;


		public BattlePacketMsg(){}


		public BattlePacketMsg( IClientBattleMsg battleMessage ){
			headerCode = battleMessage.HeaderCode();
			battleMsgBytes = battleMessage.toByteArray();
		}


		public byte[] toByteArray (){
			BigEndianByteBuffer buffer = new BigEndianByteBuffer ();
			// 7 covers the 4-byte session key, the 2-byte message code and the 1-byte header code.
			// battleMsgBytes must be set, so a message built with the parameterless constructor
			// cannot be sent.
			buffer.WriteShort( 7 + battleMsgBytes.Length );
			buffer.WriteInt( NetworkManager.SESSION_KEY );
			buffer.WriteShort( NetMessageCode.BATTLE_MESSAGE );
			buffer.WriteByte( headerCode );
			buffer.WriteBytes( battleMsgBytes );
			return buffer.ToArray();
		}

		public void wrap (byte[] b)
		{
			int startIndex = NetConstants.SERVER_MSG_HEADER;
			// A packet with nothing past the server header is ignored, and both fields keep their
			// old values.
			if(b.Length <= startIndex) return;
			headerCode = b[startIndex];
			// The payload is everything after the header code; a packet six bytes longer than the
			// header yields five.
			battleMsgBytes = new byte[ b.Length - startIndex - 1];
			Array.Copy(b, startIndex + 1, battleMsgBytes, 0, battleMsgBytes.Length );
		}

	}
}
