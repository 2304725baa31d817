/// <summary>
/// XORs each byte of data in place with key[1], the previous input byte plus 3, and a byte from a
/// linear congruential generator that is stepped every second byte and seeded from key[0], key[2]
/// and the data length. The same array is returned, and key needs at least three bytes.
/// </summary>
internal static class PayloadCipher
{
    public static byte[] ApplyKeystream(byte[] key, byte[] data)
    {
        byte	seed	= key[1];
        int	length	= data.Length;
        byte	previous	= (byte)(length + 11 ^ seed + 7);
        uint	state	= (key[0] | (uint)key[2] << 8) + ((uint)previous << 3);
        ushort	bits	= 0;
        for (int i = 0; i < length; i++)
        {
            if ((i & 1) == 0)
            {
                state = state * 214013U + 2531011U;
                bits = (ushort)(state >> 16);
            }

            byte	keyByte	= (byte)bits;
            bits >>= 8;
            byte	original	= data[i];
            data[i] = (byte)(original ^ seed ^ previous + 3 ^ keyByte);
            previous = original;
        }

        return data;
    }
}
