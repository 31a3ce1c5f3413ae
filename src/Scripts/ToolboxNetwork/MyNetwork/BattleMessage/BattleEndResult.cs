/*
 * Decodes the server's end-of-battle packet into a map from player ID to that player's rewards.
 * The body starts with a player count. Each entry holds an ID and a short that decides whether a
 * reward block follows; if one does, it holds the reward fields and an optional nested rating
 * object.
 */
using System.Collections.Generic;
using Utils;
using Battle;
using Multiplayer;


namespace MyNetwork.BattleMessage
{
	public class BattleEndResult: IServerBattleMsg
	{
		public Dictionary<byte, BattleRewards> battleRewards;


		public BattleEndResult ()
		{
		}


		public byte HeaderCode ()
		{
			return BattleMessageCode.END_RESULT;
		}


		public void wrap (byte[] b)
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer( b );
			short playersCount = buffer.ReadShort();
			battleRewards = new Dictionary<byte, BattleRewards>();
			for(int i = 0; i < playersCount; i ++){
				byte playerID = buffer.ReadByte();
				short index = buffer.ReadShort();
				BattleRewards rewards = null;
				// Entries whose short is below 5 carry nothing more and get no dictionary entry. A
				// player ID that appears twice with rewards would make Add throw.
				if(index >= 5) {//rewards
					rewards = new BattleRewards(buffer.ReadBoolean(), buffer.ReadInt());
					rewards.compliteQuality = buffer.ReadByte();
					byte[] ratingBytes = buffer.TryReadSerializeObjectBytesArray();
					if(ratingBytes != null){
						MultiplayerRating multiplayerRating = new MultiplayerRating();
						multiplayerRating.wrap(ratingBytes);
						rewards.currentMultiplayerRating = multiplayerRating;
					}
				}
				if(rewards != null) battleRewards.Add(playerID, rewards);
			}
		}

	}
}
