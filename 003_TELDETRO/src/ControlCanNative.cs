/*
 * Drives one CAN channel of an adapter through the VCI_* entry points of ControlCAN.dll. Start
 * opens the device, copies an InitConfig into unmanaged memory for InitCan, and then starts the
 * channel. Send and TryReceive each move one CanObject through a temporary unmanaged buffer, and
 * Clear and Stop empty the receive buffer and close the device. Every call passes UsbCan2 together
 * with the shared static DeviceIndex and ChannelIndex fields, so changing either field changes
 * which device and channel all later calls reach.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class ControlCanNative
{
    /// <summary>
    /// The pointer parameters (boardInfo, initConfig, frames) are declared as uint, so callers pass
    /// an IntPtr converted through long.
    /// </summary>
    [DllImport("ControlCAN.dll", EntryPoint = "VCI_OpenDevice")]
    private static extern uint OpenDevice(uint deviceType, uint deviceIndex, uint reserved);
    [DllImport("ControlCAN.dll", EntryPoint = "VCI_CloseDevice")]
    private static extern uint CloseDevice(uint deviceType, uint deviceIndex);
    [DllImport("ControlCAN.dll", EntryPoint = "VCI_ReadBoardInfo")]
    private static extern uint ReadBoardInfo(uint deviceType, uint deviceIndex, uint boardInfo);
    [DllImport("ControlCAN.dll", EntryPoint = "VCI_InitCAN")]
    private static extern uint InitCan(uint deviceType, uint deviceIndex, uint canIndex, uint initConfig);
    [DllImport("ControlCAN.dll", EntryPoint = "VCI_GetReceiveNum")]
    private static extern uint GetReceiveNum(uint deviceType, uint deviceIndex, uint canIndex);
    [DllImport("ControlCAN.dll", EntryPoint = "VCI_ClearBuffer")]
    private static extern uint ClearBuffer(uint deviceType, uint deviceIndex, uint canIndex);
    [DllImport("ControlCAN.dll", EntryPoint = "VCI_StartCAN")]
    private static extern uint StartCan(uint deviceType, uint deviceIndex, uint canIndex);
    [DllImport("ControlCAN.dll", EntryPoint = "VCI_ResetCAN")]
    private static extern uint ResetCan(uint deviceType, uint deviceIndex, uint canIndex);
    [DllImport("ControlCAN.dll", EntryPoint = "VCI_Transmit")]
    private static extern uint Transmit(uint deviceType, uint deviceIndex, uint canIndex, uint frames, uint length);
    [DllImport("ControlCAN.dll", EntryPoint = "VCI_Receive")]
    private static extern uint Receive(uint deviceType, uint deviceIndex, uint canIndex, uint frames, uint length, int waitTime);
    /// <summary>
    /// Device type of the USBCAN-2A in the VCI_* calls.
    /// </summary>
    public const uint UsbCan2 = 4u;

    /// <summary>
    /// Opens the adapter and starts its channel with the two bit-timing bytes (0x00, 0x1C for 500
    /// kbit/s), receiving every identifier. True when all three calls report 1.
    /// </summary>
    public static bool Start(byte timing0, byte timing1)
    {
        if (OpenDevice(UsbCan2, DeviceIndex, 0u) != 1u)
        {
            return false;
        }
        // The int argument is unused; it only selects the constructor that zeroes every field,
        // which leaves AccCode at 0.
        InitConfig config = new InitConfig(0);
        config.AccMask = 0xFFFFFFFFu;
        config.Filter = 1;
        config.Timing0 = timing0;
        config.Timing1 = timing1;
        // The buffer lives only for the InitCan call and is freed whatever InitCan returns.
        IntPtr configPtr = Marshal.AllocHGlobal(Marshal.SizeOf(config));
        Marshal.StructureToPtr(config, configPtr, false);
        uint result = InitCan(UsbCan2, DeviceIndex, ChannelIndex, (uint)(long)configPtr);
        Marshal.FreeHGlobal(configPtr);
        // Because of &&, StartCan runs only when InitCan returned 1.
        return result == 1u && StartCan(UsbCan2, DeviceIndex, ChannelIndex) == 1u;
    }

    public static void Stop()
    {
        // The return value of CloseDevice is ignored, so Stop gives no sign of failure.
        CloseDevice(UsbCan2, DeviceIndex);
    }

    public static void Clear()
    {
        // Discards frames the adapter has queued on the channel; the result is ignored.
        ClearBuffer(UsbCan2, DeviceIndex, ChannelIndex);
    }

    /// <summary>
    /// Sends one frame; true when the adapter took it.
    /// </summary>
    public static bool Send(CanObject frame)
    {
        IntPtr framePtr = Marshal.AllocHGlobal(Marshal.SizeOf(frame));
        Marshal.StructureToPtr(frame, framePtr, false);
        // The last argument is the frame count, which is always one here.
        uint sent = Transmit(UsbCan2, DeviceIndex, ChannelIndex, (uint)(long)framePtr, 1u);
        Marshal.FreeHGlobal(framePtr);
        return sent == 1u;
    }

    /// <summary>
    /// Waits up to waitTime ms for one frame; false when none came.
    /// </summary>
    public static bool TryReceive(out CanObject frame, int waitTime)
    {
        // Presets an empty frame with an eight-byte Data array, so the out value is defined even
        // when nothing arrives.
        frame = new CanObject(0);
        IntPtr framePtr = Marshal.AllocHGlobal(Marshal.SizeOf(frame));
        uint received = Receive(UsbCan2, DeviceIndex, ChannelIndex, (uint)(long)framePtr, 1u, waitTime);
        if (received == 1u)
        {
            // The received frame is copied back only when Receive reports exactly one frame;
            // otherwise the empty preset is kept.
            frame = (CanObject)Marshal.PtrToStructure(framePtr, typeof(CanObject));
        }
        // PtrToStructure has already built managed arrays for Data and Reserved, so freeing the
        // buffer here does not affect the returned frame.
        Marshal.FreeHGlobal(framePtr);
        return received == 1u;
    }

    public static string DeviceLabel = StringTable.lo(-1675255001);
    public static string ChannelLabel = StringTable.lo(-1675254991);

    /// <summary>
    /// Public, mutable and shared by every VCI_* call in this class; it starts at 1.
    /// </summary>
    public static ushort DeviceIndex = 1;

    /// <summary>
    /// The channel number passed to InitCan, StartCan, ClearBuffer, Transmit and Receive; it starts
    /// at 1.
    /// </summary>
    public static ushort ChannelIndex = 1;

    /// <summary>
    /// Upper-case hex digits, indexed by nibble value 0 to 15.
    /// </summary>
    public static char[] HexDigits = new char[16]
    {
        '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
        'A', 'B', 'C', 'D', 'E', 'F'
    };

    /// <summary>
    /// A sequential layout for the board-information record; its field order and the ByValArray
    /// sizes of 20, 40 and 4 fix the unmanaged size.
    /// </summary>
    public struct BoardInfo
    {
        public ushort HwVersion;
        public ushort FwVersion;
        public ushort DrVersion;
        public ushort InVersion;
        public ushort IrqNum;
        public byte CanNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public char[] SerialNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public char[] HwType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        private ushort[] reserved;

        /// <summary>
        /// C# structs of this language level cannot declare a parameterless constructor, so the
        /// unused int only makes this one callable; it allocates arrays of exactly the SizeConst
        /// lengths the marshaler expects.
        /// </summary>
        public BoardInfo(int dummy)
        {
            HwVersion = 0;
            FwVersion = 0;
            DrVersion = 0;
            InVersion = 0;
            IrqNum = 0;
            CanNum = 0;
            SerialNumber = new char[20];
            HwType = new char[40];
            reserved = new ushort[4];
        }
    }

    /// <summary>
    /// One frame in unmanaged layout, used by Send and TryReceive; Data always has eight slots
    /// whatever DataLength holds.
    /// </summary>
    public struct CanObject
    {
        public uint Id;
        public uint TimeStamp;
        public byte TimeFlag;
        public byte SendType;
        public byte RemoteFlag;
        public byte ExternFlag;
        public byte DataLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Data;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] Reserved;

        /// <summary>
        /// A default(CanObject) would leave Data and Reserved null, so frames to be marshaled are
        /// built through this constructor.
        /// </summary>
        public CanObject(int dummy)
        {
            Id = 0u;
            TimeStamp = 0u;
            TimeFlag = 0;
            SendType = 0;
            RemoteFlag = 0;
            ExternFlag = 0;
            DataLength = 0;
            Data = new byte[8];
            Reserved = new byte[3];
        }
    }

    /// <summary>
    /// The initialization block passed to InitCan; marshaling keeps the declared field order, so
    /// the fields must not be reordered.
    /// </summary>
    public struct InitConfig
    {
        public uint AccCode;
        public uint AccMask;
        /// <summary>
        /// A private field that keeps its slot in the layout; it is always zero.
        /// </summary>
        private uint reserved;
        public byte Filter;
        public byte Timing0;
        public byte Timing1;
        public byte Mode;

        public InitConfig(int dummy)
        {
            AccCode = 0u;
            AccMask = 0u;
            reserved = 0u;
            Filter = 0;
            Timing0 = 0;
            Timing1 = 0;
            Mode = 0;
        }
    }
}
