/*
 * Fills a league rating from a byte packet, with one field per byte in this order: battle type,
 * league, subleague, current progress and max progress. Any field beyond the packet's length keeps
 * its previous value.
 */
using UnityEngine;

using Utils;

namespace Multiplayer
{
	public class MultiplayerRating:IDeserializeFromByteArray
	{
		public BattleType			battleType;
		public MultiplayerLeague	league;
		public byte subleague;
		public byte currProgress;
		public byte maxProgress;

		public MultiplayerRating()
		{
			
		}

		public void wrap(byte[] packet)
		{
			if(packet.Length> 0)
				battleType = (BattleType)packet[0];
			if(packet.Length> 1)
				league = (MultiplayerLeague)packet[1];
			if(packet.Length> 2)
				subleague = packet[2];
			if(packet.Length> 3)
				currProgress = packet[3];
			if(packet.Length> 4)
				maxProgress = packet[4];
		}
	}
}
