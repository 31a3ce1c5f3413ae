/*
 * Carries a rune use both ways: the client sends four bytes of player, tower, socket and rune
 * type, while the server reply adds a level byte and a length-prefixed effect block. wrap passes
 * that block to ReadCreatedRunes for CREATE_RUNE and otherwise decodes a tower effect.
 */
using Battle.Runes;
using Utils;

namespace MyNetwork.BattleMessage
{
	class UseRuneMsg : IClientBattleMsg, IServerBattleMsg {

		public byte playerID;
		public byte towerID;
		public byte runeSocketID;
		public RuneType runeType;
		public int runeLevel;

		public TowerEffect towerEffect;

		public Rune[] createdRunes;

		// server side notify createing addition rune for specified socket
		public bool isCreatedAdditionRune;

		public UseRuneMsg() { }

		public UseRuneMsg( byte playerID, byte towerID, byte runeSocketID, RuneType type ){
			this.playerID = playerID;
			this.towerID = towerID;
			this.runeSocketID = runeSocketID;
			this.runeType = type;
		}

		public byte[] toByteArray (){
			BigEndianByteBuffer buffer = new BigEndianByteBuffer();
			buffer.WriteByte( this.playerID );
			buffer.WriteByte( this.towerID );
			buffer.WriteByte( this.runeSocketID );
			buffer.WriteByte( (byte)this.runeType );
			return buffer.ToArray();
		}


		public void wrap (byte[] b)
		{
			BigEndianByteBuffer buffer = new BigEndianByteBuffer (b);
			playerID = buffer.ReadByte();
			towerID = buffer.ReadByte();
			runeSocketID = buffer.ReadByte();
			runeType = (RuneType) buffer.ReadByte();
			runeLevel = buffer.ReadByte();
			byte[] effectBytes = buffer.TryReadSerializeObjectBytesArray();
			// For other rune types only a 5-byte block decodes: byte 0 is the effect type and
			// bytes 1 to 4 a float; any other length leaves towerEffect unset.
			if(effectBytes != null && effectBytes.Length > 0){
				if(runeType == RuneType.CREATE_RUNE){
					ReadCreatedRunes( effectBytes );
				}else if(effectBytes.Length == 5){
					towerEffect = new TowerEffect((TowerEffectType)effectBytes[0], ByteUtils.toFloat(effectBytes, 1));
				}
			}
		}


		private void ReadCreatedRunes( byte[] data ) {
			// Three bytes cover the flag and 16-bit count; each rune then takes four bytes, e.g.
			// two runes need 3+2*4 = 11.
			if(data.Length < 3) return;
			BigEndianByteBuffer buffer = new BigEndianByteBuffer (data);
			this.isCreatedAdditionRune = buffer.ReadBoolean();
			createdRunes = new Rune[buffer.ReadShort()];
			for(int i = 0; i < createdRunes.Length; i ++){
				buffer.ReadShort();
                createdRunes[i] = new Rune( buffer.ReadByte(), buffer.ReadByte() );
			}
		}


		public byte HeaderCode (){
			return BattleMessageCode.USE_RUNE_DATA;
		}
	}
}
