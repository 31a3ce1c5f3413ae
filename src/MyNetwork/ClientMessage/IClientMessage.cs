/*
 * Declares toByteArray on its own rather than extending ISerializeToByteArray, so the two types
 * are not interchangeable.
 */
namespace MyNetwork.ClientMessage
{
    public interface IClientMessage
    {
        byte[] toByteArray();
    }
}
