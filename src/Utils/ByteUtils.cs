using System;

/// <summary>
/// Big-endian numbers read from a byte array at an offset (the network protocol's byte order).
/// </summary>
public static class ByteUtils
{
    public static short toShort(byte[] bytes, int offset)
    {
        return (short)((bytes[offset] << 8) | bytes[offset + 1]);
    }

    public static int toInt(byte[] bytes, int offset)
    {
        return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
    }

    public static float toFloat(byte[] bytes, int offset)
    {
        return BitConverter.Int32BitsToSingle(toInt(bytes, offset));
    }
}
