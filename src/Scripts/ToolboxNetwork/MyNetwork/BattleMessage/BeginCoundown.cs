/*
 * Decodes the start of a countdown, whose payload is a single big-endian float stored in
 * countdownTimer.
 */
using Utils;
using Battle;
using Battle.InitializeData;

namespace MyNetwork.BattleMessage
{
	internal class BeginCoundown: IServerBattleMsg
	{
		public float countdownTimer;


		public BeginCoundown ()
		{
		}


		public byte HeaderCode ()
		{
			return BattleMessageCode.BEGIN_COUNTDOWN;
		}


		public void wrap (byte[] b)
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer (b);
			countdownTimer = buffer.ReadFloat();
		}
	}
}
