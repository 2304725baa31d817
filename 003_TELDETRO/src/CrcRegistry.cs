/*
 * Holds a fixed set of CRC parameter entries, each a CrcModel keyed by its CrcModelId, for callers
 * to look up through Catalog. Each entry is built from a label returned by StringTable.lo and the
 * constructor arguments written out in the initializer. Nothing here computes a checksum.
 */
using System.Collections.Generic;

/// <summary>
/// Fixed table of CRC settings, with one CrcModel per CrcModelId. The Dictionary is built once,
/// when the type is first touched. A duplicate key in the initializer throws at that moment, and
/// every later use of CrcRegistry then fails with TypeInitializationException. Catalog is readonly
/// only as a reference: all callers share one mutable Dictionary, so an Add or Remove anywhere
/// changes it for everyone. The key selects an entry, while the name from StringTable is only a
/// label.
/// </summary>
public static class CrcRegistry
{
    /// <summary>
    /// Every entry passes a label, a width in bits, then numeric and boolean arguments. Each
    /// numeric argument after the width fits in that many bits: for example, 4095 is the largest
    /// value in a width-12 entry, and 2147483647 fills the width-31 entry. The two booleans are
    /// equal in every entry except CRC_12_UMTS, which passes false then true. Several entries share
    /// values and differ only in the others; CRC_32, CRC_32_BZIP2, CRC_32_JAMCRC, CRC_32_MPEG_2 and
    /// CRC_32_CKSUM all pass 79764919. A new entry therefore needs its whole argument set checked,
    /// not only its name.
    /// </summary>
    public static readonly Dictionary<CrcModelId, CrcModel> Catalog = new Dictionary<CrcModelId, CrcModel>
    {
        {
            CrcModelId.CRC_8_SMBUS,
            new CrcModel(StringTable.lo(-1675254038), 8, 7uL, 0uL, false, false, 0uL, 244uL)
        },
        {
            CrcModelId.CRC_8_CDMA2000,
            new CrcModel(StringTable.lo(-1675254026), 8, 155uL, 255uL, false, false, 0uL, 218uL)
        },
        {
            CrcModelId.CRC_8_DARC,
            new CrcModel(StringTable.lo(-1675254133), 8, 57uL, 0uL, true, true, 0uL, 21uL)
        },
        {
            CrcModelId.CRC_8_DVB_S2,
            new CrcModel(StringTable.lo(-1675254116), 8, 213uL, 0uL, false, false, 0uL, 188uL)
        },
        {
            CrcModelId.CRC_8_TECH_3250,
            new CrcModel(StringTable.lo(-1675254097), 8, 29uL, 255uL, true, true, 0uL, 151uL)
        },
        {
            CrcModelId.CRC_8_I_CODE,
            new CrcModel(StringTable.lo(-1675254081), 8, 29uL, 253uL, false, false, 0uL, 126uL)
        },
        {
            CrcModelId.CRC_8_I_432_1,
            new CrcModel(StringTable.lo(-1675253934), 8, 7uL, 0uL, false, false, 85uL, 161uL)
        },
        {
            CrcModelId.CRC_8_MAXIM_DOW,
            new CrcModel(StringTable.lo(-1675253918), 8, 49uL, 0uL, true, true, 0uL, 161uL)
        },
        {
            CrcModelId.CRC_8_ROHC,
            new CrcModel(StringTable.lo(-1675253900), 8, 7uL, 255uL, true, true, 0uL, 208uL)
        },
        {
            CrcModelId.CRC_8_WCDMA,
            new CrcModel(StringTable.lo(-1675254011), 8, 155uL, 0uL, true, true, 0uL, 37uL)
        },
        {
            CrcModelId.CRC_10,
            new CrcModel(StringTable.lo(-1675253993), 10, 563uL, 0uL, false, false, 0uL, 409uL)
        },
        {
            CrcModelId.CRC_10_CDMA2000,
            new CrcModel(StringTable.lo(-1675253980), 10, 985uL, 1023uL, false, false, 0uL, 563uL)
        },
        {
            CrcModelId.CRC_11,
            new CrcModel(StringTable.lo(-1675253958), 11, 901uL, 26uL, false, false, 0uL, 1443uL)
        },
        {
            CrcModelId.CRC_12_UMTS,
            new CrcModel(StringTable.lo(-1675253817), 12, 2063uL, 0uL, false, true, 0uL, 3503uL)
        },
        {
            CrcModelId.CRC_12_CDMA2000,
            new CrcModel(StringTable.lo(-1675253799), 12, 3859uL, 4095uL, false, false, 0uL, 3405uL)
        },
        {
            CrcModelId.CRC_12_DECT,
            new CrcModel(StringTable.lo(-1675253777), 12, 2063uL, 0uL, false, false, 0uL, 3931uL)
        },
        {
            CrcModelId.CRC_13_BBC,
            new CrcModel(StringTable.lo(-1675253887), 13, 7413uL, 0uL, false, false, 0uL, 1274uL)
        },
        {
            CrcModelId.CRC_14_DARC,
            new CrcModel(StringTable.lo(-1675253870), 14, 2053uL, 0uL, true, true, 0uL, 2093uL)
        },
        {
            CrcModelId.CRC_15_CAN,
            new CrcModel(StringTable.lo(-1675253852), 15, 17817uL, 0uL, false, false, 0uL, 1438uL)
        },
        {
            CrcModelId.CRC_15_MPT1327,
            new CrcModel(StringTable.lo(-1675253839), 15, 26645uL, 0uL, false, false, 1uL, 9574uL)
        },
        {
            CrcModelId.CRC_16_IBM_3740,
            new CrcModel(StringTable.lo(-1675254714), 16, 4129uL, 65535uL, false, false, 0uL, 10673uL)
        },
        {
            CrcModelId.CRC_16_ARC,
            new CrcModel(StringTable.lo(-1675254689), 16, 32773uL, 0uL, true, true, 0uL, 47933uL)
        },
        {
            CrcModelId.CRC_16_SPI_FUJITSU,
            new CrcModel(StringTable.lo(-1675254672), 16, 4129uL, 7439uL, false, false, 0uL, 58828uL)
        },
        {
            CrcModelId.CRC_16_UMTS,
            new CrcModel(StringTable.lo(-1675254777), 16, 32773uL, 0uL, false, false, 0uL, 65256uL)
        },
        {
            CrcModelId.CRC_16_CDMA2000,
            new CrcModel(StringTable.lo(-1675254756), 16, 51303uL, 65535uL, false, false, 0uL, 19462uL)
        },
        {
            CrcModelId.CRC_16_DDS_110,
            new CrcModel(StringTable.lo(-1675254734), 16, 32773uL, 32781uL, false, false, 0uL, 40655uL)
        },
        {
            CrcModelId.CRC_16_DECT_R,
            new CrcModel(StringTable.lo(-1675254585), 16, 1417uL, 0uL, false, false, 1uL, 126uL)
        },
        {
            CrcModelId.CRC_16_DECT_X,
            new CrcModel(StringTable.lo(-1675254565), 16, 1417uL, 0uL, false, false, 0uL, 127uL)
        },
        {
            CrcModelId.CRC_16_DNP,
            new CrcModel(StringTable.lo(-1675254545), 16, 15717uL, 0uL, true, true, 65535uL, 60034uL)
        },
        {
            CrcModelId.CRC_16_EN_13757,
            new CrcModel(StringTable.lo(-1675254656), 16, 15717uL, 0uL, false, false, 65535uL, 49847uL)
        },
        {
            CrcModelId.CRC_16_GENIBUS,
            new CrcModel(StringTable.lo(-1675254634), 16, 4129uL, 65535uL, false, false, 65535uL, 54862uL)
        },
        {
            CrcModelId.CRC_16_MAXIM_DOW,
            new CrcModel(StringTable.lo(-1675254613), 16, 32773uL, 0uL, true, true, 65535uL, 17602uL)
        },
        {
            CrcModelId.CRC_16_MCRF4XX,
            new CrcModel(StringTable.lo(-1675254594), 16, 4129uL, 65535uL, true, true, 0uL, 28561uL)
        },
        {
            CrcModelId.CRC_16_RIELLO,
            new CrcModel(StringTable.lo(-1675254445), 16, 4129uL, 45738uL, true, true, 0uL, 25552uL)
        },
        {
            CrcModelId.CRC_16_T10_DIF,
            new CrcModel(StringTable.lo(-1675254425), 16, 35767uL, 0uL, false, false, 0uL, 53467uL)
        },
        {
            CrcModelId.CRC_16_TELEDISK,
            new CrcModel(StringTable.lo(-1675254404), 16, 41111uL, 0uL, false, false, 0uL, 4019uL)
        },
        {
            CrcModelId.CRC_16_TMS37157,
            new CrcModel(StringTable.lo(-1675254510), 16, 4129uL, 35308uL, true, true, 0uL, 9905uL)
        },
        {
            CrcModelId.CRC_16_USB,
            new CrcModel(StringTable.lo(-1675254488), 16, 32773uL, 65535uL, true, true, 65535uL, 46280uL)
        },
        {
            CrcModelId.CRC_16_ISO_IEC_14443_3_A,
            new CrcModel(StringTable.lo(-1675254471), 16, 4129uL, 50886uL, true, true, 0uL, 48901uL)
        },
        {
            CrcModelId.CRC_16_KERMIT,
            new CrcModel(StringTable.lo(-1675254331), 16, 4129uL, 0uL, true, true, 0uL, 8585uL)
        },
        {
            CrcModelId.CRC_16_MODBUS,
            new CrcModel(StringTable.lo(-1675254311), 16, 32773uL, 65535uL, true, true, 0uL, 19255uL)
        },
        {
            CrcModelId.CRC_16_IBM_SDLC,
            new CrcModel(StringTable.lo(-1675254291), 16, 4129uL, 65535uL, true, true, 65535uL, 36974uL)
        },
        {
            CrcModelId.CRC_16_XMODEM,
            new CrcModel(StringTable.lo(-1675254273), 16, 4129uL, 0uL, false, false, 0uL, 12739uL)
        },
        {
            CrcModelId.CRC_24,
            new CrcModel(StringTable.lo(-1675254381), 24, 8801531uL, 11994318uL, false, false, 0uL, 2215682uL)
        },
        {
            CrcModelId.CRC_24_FLEXRAY_A,
            new CrcModel(StringTable.lo(-1675254368), 24, 6122955uL, 16702650uL, false, false, 0uL, 7961021uL)
        },
        {
            CrcModelId.CRC_24_FLEXRAY_B,
            new CrcModel(StringTable.lo(-1675254345), 24, 6122955uL, 11259375uL, false, false, 0uL, 2040760uL)
        },
        {
            CrcModelId.CRC_31_PHILIPS,
            new CrcModel(StringTable.lo(-1675249074), 31, 79764919uL, 2147483647uL, false, false, 2147483647uL, 216654956uL)
        },
        {
            CrcModelId.CRC_32,
            new CrcModel(StringTable.lo(-1675249053), 32, 79764919uL, 4294967295uL, true, true, 4294967295uL, 3421780262uL)
        },
        {
            CrcModelId.CRC_32_BZIP2,
            new CrcModel(StringTable.lo(-1675249040), 32, 79764919uL, 4294967295uL, false, false, 4294967295uL, 4236843288uL)
        },
        {
            CrcModelId.CRC_32_ISCSI,
            new CrcModel(StringTable.lo(-1675249149), 32, 517762881uL, 4294967295uL, true, true, 4294967295uL, 3808858755uL)
        },
        {
            CrcModelId.CRC_32_BASE91_D,
            new CrcModel(StringTable.lo(-1675249135), 32, 2821953579uL, 4294967295uL, true, true, 4294967295uL, 2268157302uL)
        },
        {
            CrcModelId.CRC_32_JAMCRC,
            new CrcModel(StringTable.lo(-1675249121), 32, 79764919uL, 4294967295uL, true, true, 0uL, 873187033uL)
        },
        {
            CrcModelId.CRC_32_MPEG_2,
            new CrcModel(StringTable.lo(-1675249101), 32, 79764919uL, 4294967295uL, false, false, 0uL, 58124007uL)
        },
        {
            CrcModelId.CRC_32_CKSUM,
            new CrcModel(StringTable.lo(-1675248953), 32, 79764919uL, 0uL, false, false, 4294967295uL, 1985902208uL)
        },
        {
            CrcModelId.CRC_32_AIXM,
            new CrcModel(StringTable.lo(-1675248934), 32, 2168537515uL, 0uL, false, false, 0uL, 806403967uL)
        },
        {
            CrcModelId.CRC_32_XFER,
            new CrcModel(StringTable.lo(-1675248920), 32, 175uL, 0uL, false, false, 0uL, 3171672888uL)
        },
        {
            CrcModelId.CRC_40_GSM,
            new CrcModel(StringTable.lo(-1675248902), 40, 75628553uL, 0uL, false, false, 1099511627775uL, 910907393606uL)
        },
        {
            CrcModelId.CRC_64_ECMA_182,
            new CrcModel(StringTable.lo(-1675249013), 64, 4823603603198064275uL, 0uL, false, false, 0uL, 7800480153909949255uL)
        },
        {
            CrcModelId.CRC_64_WE,
            new CrcModel(StringTable.lo(-1675249000), 64, 4823603603198064275uL, 18446744073709551615uL, false, false, 18446744073709551615uL, 7128171145767219210uL)
        },
        {
            CrcModelId.CRC_64_XZ,
            new CrcModel(StringTable.lo(-1675248984), 64, 4823603603198064275uL, 18446744073709551615uL, true, true, 18446744073709551615uL, 11051210869376104954uL)
        }
    };
}
