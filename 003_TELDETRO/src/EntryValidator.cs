/*
 * Computes a checksum described by a CrcModel through the HashAlgorithm pipeline of Initialize,
 * HashCore and HashFinal. The constructor stores the model through ek, derives a mask of HashSize
 * low bits and fills a 256-entry table. Initialize seeds the register from the model's init value,
 * reflected when RefIn is set. HashCore replaces the register with what ek returns for each block,
 * and HashFinal XORs in XorOut and keeps only the bytes the width needs.
 */
using System;
using System.Security.Cryptography;

public sealed partial class EntryValidator : HashAlgorithm
{
    /// <summary>
    /// Has the low HashSize bits set and every higher bit clear.
    /// </summary>
    private readonly ulong widthMask;

    /// <summary>
    /// One entry for each possible byte value, filled by BuildLookupTable in the constructor.
    /// </summary>
    private readonly ulong[] lookupTable = new ulong[256];

    /// <summary>
    /// The running register carried from one HashCore call to the next; the constructor never calls
    /// Initialize, so it stays 0 until Initialize runs.
    /// </summary>
    private ulong currentValue;

    private CrcModel parameters;

    public sealed class HashContext
    {
        private CrcModel parameters;

        private ulong[] table;
    }

    public override bool CanTransformMultipleBlocks => base.CanTransformMultipleBlocks;

    public override int HashSize => ek().GetWidth();

    public EntryValidator(CrcModel model)
    {
        if (model == null)
        {
            throw new ArgumentNullException(StringTable.lo(-1675254071));
        }
        // Runs before HashSize is read on the next line, because HashSize reads its value through
        // ek().
        ek(model);
        // Subtraction binds tighter than >>, so a width of 16 shifts by 48 and gives 0xFFFF, and a
        // width of 64 shifts by 0 and keeps all bits.
        widthMask = ulong.MaxValue >> 64 - HashSize;
        // Runs last in the constructor, after the model and widthMask are in place.
        BuildLookupTable();
    }

    public override void Initialize()
    {
        currentValue = (ek().GetRefIn() ? BitUtil.ReverseBits(ek().GetInit(), HashSize) : ek().GetInit());
    }

    protected override void HashCore(byte[] array, int ibStart, int cbSize)
    {
        currentValue = ek(currentValue, array, ibStart, cbSize);
    }

    protected override byte[] HashFinal()
    {
        // GetBytes yields eight bytes, low byte first on the little-endian machines the program
        // runs on; the digest keeps the (HashSize + 7) / 8 that hold the width's bits.
        byte[] digest = BitConverter.GetBytes(currentValue ^ ek().GetXorOut());
        // A width of 12 keeps (12 + 7) / 8 = 2 bytes, and a width of 32 keeps 4.
        Array.Resize(ref digest, (HashSize + 7) / 8);
        return digest;
    }
}
