/*
 * Reports a finished tutorial level together with its index and battle time.
 */
using Utils;

namespace MyNetwork.ClientMessage
{
	public class OnTutorialLevelCompliteMsg : IClientMessage
	{
		public byte levelIndex;
		public int battleTime;


		public OnTutorialLevelCompliteMsg(byte levelIndex, int battleTime) {
			this.levelIndex = levelIndex;
			this.battleTime = battleTime;
		}


		public byte[] toByteArray() {
			BigEndianByteBuffer buffer = new BigEndianByteBuffer();
			// 11 is 4 for the session key, 2 for the code, 1 for the level index and 4 for the int
			// battle time.
			buffer.WriteShort(11);
			buffer.WriteInt(NetworkManager.SESSION_KEY);
			buffer.WriteShort(NetMessageCode.TUTORIAL_STEP_COMPLITE);

			buffer.WriteByte(levelIndex);
			buffer.WriteInt(battleTime);

			return buffer.ToArray();
		}

	}
}
