/*
 * Builds the login request from the session key, message code, client version, platform byte, auth
 * kind, hash and player name, written in that order.
 */
using System;
using Utils;

namespace MyNetwork.ClientMessage
{
	/**
	 * Запрос на выполнение Авторизации Пользователя.
	 * */
	internal class AuthenticationRequest: IClientMessage
	{
		private byte _authKind;
		private string _hash;
		private string _playerName;


		public AuthenticationRequest(byte authKind, String hash, String playerName){
			this._authKind = authKind;
			this._hash = hash;
			// A null hash becomes empty so that WriteUTF8 always receives a string.
			if(this._hash == null) _hash = string.Empty;
			this._playerName = playerName;
		}

		public byte[] toByteArray(){
			BigEndianByteBuffer buffer = new BigEndianByteBuffer();
			buffer.WriteInt(MyNetwork.NetworkManager.SESSION_KEY);
			buffer.WriteShort(NetMessageCode.AUTHENTICATIONRE_REQUEST);

			buffer.WriteByte(GameConstants.CLIENT_VERSION);	//clientBuildVersion
			buffer.WriteByte(2);	//type platform mobile

			buffer.WriteByte(_authKind);
			buffer.WriteUTF8( _hash );
			buffer.WriteString(_playerName);

			// The length prefix is written last, once Count covers every field; any field written
			// after this line would be left out of it.
			buffer.WriteFirstShort(buffer.Count());

			return buffer.ToArray();
		}
	}
}
