/// <summary>
/// A single-method contract in which toByteArray returns the implementer's bytes.
/// </summary>
public interface ISerializeToByteArray
{
    byte[] toByteArray();
}
