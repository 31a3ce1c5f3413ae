/*
 * Declares wrap on its own rather than extending IDeserializeFromByteArray, so the two types are
 * not interchangeable.
 */
namespace MyNetwork
{
    public interface IServerMessage
    {
        void wrap(byte[] b);
    }
}
