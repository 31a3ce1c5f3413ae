/*
 * Reports a battle loading stage: the outgoing form is one byte holding the step, while an
 * incoming packet holds the step byte followed by a player id.
 */
using Battle;
using Utils;


namespace MyNetwork.BattleMessage
{
	public class BattleLoadingStep: IClientBattleMsg, IServerBattleMsg
	{


		public LoadingStep step;
		public byte playerID;


		public BattleLoadingStep ()
		{
		}

		public BattleLoadingStep(LoadingStep step) {
			this.step = step;
		}


		public byte[] toByteArray ()
		{
			return new byte[]{ (byte)step };
		}


		public void wrap (byte[] b)
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer (b);
			step = (LoadingStep)buffer.ReadByte();
			playerID = buffer.ReadByte();
		}


		public byte HeaderCode ()
		{
			return BattleMessageCode.LOADING_STEP;
		}

		/// <summary>
		/// Each value is cast to one byte on the wire, so declaration order fixes the codes 0 to 3.
		/// </summary>
		public enum LoadingStep: int {
			MEMBERS_DATA,
			PATHS_DATA,
			TOWERS_SQUADS_DATA,
			COMPLITE
		}

	}
}
