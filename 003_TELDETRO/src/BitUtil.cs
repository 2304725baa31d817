/// <summary>
/// Reverses the low bitCount bits of value and drops any higher bits, so ReverseBits(0b0011, 4)
/// gives 0b1100.
/// </summary>
internal static class BitUtil
{
    internal static ulong ReverseBits(ulong value, int bitCount)
    {
        ulong result = 0u;
        for (int bit = bitCount - 1; bit >= 0; bit--)
        {
            result |= (value & 1) << bit;
            value >>= 1;
        }
        return result;
    }
}
