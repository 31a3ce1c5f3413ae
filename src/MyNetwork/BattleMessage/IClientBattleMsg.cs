/*
 * A client battle message is serialized to bytes and also reports a one-byte HeaderCode.
 */
namespace MyNetwork.BattleMessage
{
    public interface IClientBattleMsg : ISerializeToByteArray
    {
        byte HeaderCode();
    }
}
