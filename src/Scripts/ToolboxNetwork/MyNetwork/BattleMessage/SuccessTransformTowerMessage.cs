/*
 * Decodes a successful tower transform, whose payload is one length-prefixed record that
 * TowerInitializeData.WrapFromByteArray parses into initializeData.
 */
using Utils;
using Battle.InitializeData;

namespace MyNetwork.BattleMessage
{
	public class SuccessTransformTowerMessage: IServerBattleMsg
	{

		public byte towerID;
		public TowerInitializeData initializeData;

		public SuccessTransformTowerMessage(){}

		public void wrap ( byte[] b ){
			BigEndianByteBuffer buffer = new BigEndianByteBuffer( b );
			byte[] initData = buffer.TryReadSerializeObjectBytesArray();
			initializeData = TowerInitializeData.WrapFromByteArray( initData );
		}


		public byte HeaderCode (){
			return BattleMessageCode.SUCCESS_TRANSFORM_TOWER;
		}
	}
}
