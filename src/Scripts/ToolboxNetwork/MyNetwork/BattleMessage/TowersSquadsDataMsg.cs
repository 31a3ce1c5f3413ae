/*
 * Decodes initial tower data: a 16-bit count followed by that many length-prefixed records, each
 * parsed by TowerInitializeData.WrapFromByteArray into the matching slot.
 */
using Utils;
using Battle;
using Battle.InitializeData;



namespace MyNetwork.BattleMessage
{
	public class TowersSquadsDataMsg: IServerBattleMsg
	{
		public TowerInitializeData[] towersData;



		public TowersSquadsDataMsg (){}

		public byte HeaderCode ()
		{
			return BattleMessageCode.TOWERS_SQUADS_DATA;
		}


		public void wrap (byte[] b)
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer (b);
			// Only the count sizes the array; each record carries its own length.
			short count = buffer.ReadShort();
			towersData = new TowerInitializeData[count];
			for(int i = 0; i < towersData.Length; i ++){
				byte[] initializeData = buffer.TryReadSerializeObjectBytesArray();
				towersData[i] = TowerInitializeData.WrapFromByteArray( initializeData );
			}
		}

	}
}
