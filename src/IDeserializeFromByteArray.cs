/// <summary>
/// A single-method contract in which wrap takes a byte array and each implementer decides how to
/// read it.
/// </summary>
public interface IDeserializeFromByteArray
{
    void wrap(byte[] packet);
}
