/*
 * A server battle message is read from bytes through wrap and also reports a one-byte HeaderCode.
 */
namespace MyNetwork.BattleMessage
{
    public interface IServerBattleMsg : IDeserializeFromByteArray
    {
        byte HeaderCode();
    }
}
