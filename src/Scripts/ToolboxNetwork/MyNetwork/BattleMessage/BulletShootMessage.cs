/*
 * Decodes a bullet-shot event from a fixed 19-byte payload: bullet id, player, tower, squad id,
 * damage, speed and flags.
 */
using Utils;
using Battle.Tower;


namespace MyNetwork.BattleMessage
{
	public class BulletShootMessage: IServerBattleMsg
	{

		public int bulletID;
		public byte playerID;
		public byte towerID;
		public int squadID;
		public float bulletSpeed;
		public float damage;

		public byte flags;


		public BulletShootMessage ()
		{
		}


		public void wrap (byte[] b)
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer (b);
			bulletID = buffer.ReadInt();
			playerID = buffer.ReadByte();
			towerID = buffer.ReadByte();
			squadID = buffer.ReadInt();
			// Damage is read before speed, the reverse of the field order; this order must match
			// the sender.
			damage = buffer.ReadFloat();
			bulletSpeed = buffer.ReadFloat();
			flags = buffer.ReadByte();
		}

		public byte HeaderCode ()
		{
			return BattleMessageCode.BULLET_SHOOT;
		}
	}
}
