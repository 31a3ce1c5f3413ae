/*
 * Decodes a 12-byte hit report: bullet id, squad index and the squad's remaining power.
 */
using UnityEngine;
using Utils;


namespace MyNetwork.BattleMessage
{
	public class SquadTakeDamage: IServerBattleMsg
	{
		public int bulletID;
		public int squadIndex;
		public float remainingPower;



		public SquadTakeDamage() { }


		public void wrap ( byte[] b )
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer (b);
			bulletID = buffer.ReadInt();
			squadIndex = buffer.ReadInt();
			remainingPower = buffer.ReadFloat();
		}


		public byte HeaderCode ()
		{
			return BattleMessageCode.SQUAD_TAKE_DAMAGE;
		}
		
	}
}
