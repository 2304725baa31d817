/*
 * Declares private P/Invoke entry points into ControlCAN.dll's VCI_ functions and public structs
 * that mirror that library's board-info, CAN-frame and init-config records. Each entry point takes
 * a device type, a card index and, for most, a channel index. Record and buffer addresses are
 * passed as uint values, so a caller must place a struct in unmanaged memory and hand over its
 * address. The static fields hold state shared by all callers: the selected device and channel
 * indexes, two settings names and a hex digit table.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal sealed class CanNativeApi
{
    public static string SettingsKeyName = "0D";
    public static string SettingsValueName = "0A";
    /// <summary>
    /// These are mutable statics, so changing one affects every later user; both start at 1.
    /// </summary>
    public static ushort DeviceIndex = 1;
    public static ushort ChannelIndex = 1;
    /// <summary>
    /// Indexed by a nibble value 0 to 15, for example HexDigits[11] gives 'B', to build uppercase
    /// hex text.
    /// </summary>
    public static char[] HexDigits = new char[16] {
      '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
      'A', 'B', 'C', 'D', 'E', 'F'
    };

    [DllImport("ControlCAN.dll", EntryPoint = "VCI_OpenDevice")]
    private static extern uint OpenDevice(uint p_type, uint p_Card, uint p_Reserved);

    [DllImport("ControlCAN.dll", EntryPoint = "VCI_CloseDevice")]
    private static extern uint CloseDevice(uint p_type, uint p_Card);

    [DllImport("ControlCAN.dll", EntryPoint = "VCI_ReadBoardInfo")]
    private static extern uint ReadBoardInfo(uint p_type, uint p_Card, uint p_p_info);

    [DllImport("ControlCAN.dll", EntryPoint = "VCI_InitCAN")]
    private static extern uint InitCan(uint p_type, uint p_Card, uint p_Can, uint p_p_Init_Config);

    [DllImport("ControlCAN.dll", EntryPoint = "VCI_GetReceiveNum")]
    private static extern uint GetReceiveNum(uint p_type, uint p_Card, uint p_Use);

    [DllImport("ControlCAN.dll", EntryPoint = "VCI_ClearBuffer")]
    private static extern uint ClearBuffer(uint p_type, uint p_Card, uint p_Use);

    [DllImport("ControlCAN.dll", EntryPoint = "VCI_StartCAN")]
    private static extern uint StartCan(uint p_type, uint p_Card, uint p_Use);

    [DllImport("ControlCAN.dll", EntryPoint = "VCI_ResetCAN")]
    private static extern uint ResetCan(uint p_type, uint p_Card, uint p_Use);

    [DllImport("ControlCAN.dll", EntryPoint = "VCI_Transmit")]
    private static extern uint Transmit(uint p_type, uint p_Card, uint p_Use, uint p_p_Send, uint p_Send);

    /// <summary>
    /// Unlike the other calls, this one also takes a signed wait time as its last argument.
    /// </summary>
    [DllImport("ControlCAN.dll", EntryPoint = "VCI_Receive")]
    private static extern uint Receive(uint p_type, uint p_Card, uint p_Use, uint p_p_Send, uint p_Send, int p_WaitTimecs);

    /// <summary>
    /// Fields are marshalled in declaration order, so reordering them would shift every later field
    /// in the native record.
    /// </summary>
    public struct BoardInfo
    {
        /// <summary>
        /// The int argument is ignored; it exists because a struct can't declare its own
        /// parameterless constructor, and it sets every array to its SizeConst length.
        /// </summary>
        public BoardInfo(int p_Size)
        {
            this.HardwareVersion = 0;
            this.FirmwareVersion = 0;
            this.DriverVersion = 0;
            this.InterfaceVersion = 0;
            this.IrqNumber = 0;
            this.CanNumber = 0;
            this.SerialNumber = new char[20];
            this.HardwareType = new char[40];
            this.Reserved = new ushort[4];
        }

        public ushort HardwareVersion;

        public ushort FirmwareVersion;

        public ushort DriverVersion;

        public ushort InterfaceVersion;

        public ushort IrqNumber;

        public byte CanNumber;

        /// <summary>
        /// With the struct's default Ansi marshalling, each char takes one byte, so this field
        /// fills 20 bytes of the native record.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public char[] SerialNumber;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public char[] HardwareType;

        /// <summary>
        /// Kept though private so the native record keeps its full size and layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        private ushort[] Reserved;
    }

    /// <summary>
    /// Models one CAN frame; a default(CanObject) leaves Data and Reserved null, so frames should
    /// be built with the int constructor.
    /// </summary>
    public struct CanObject
    {
        public CanObject(int p_Size)
        {
            this.Id = 0U;
            this.TimeStamp = 0U;
            this.TimeFlag = 0;
            this.SendType = 0;
            this.RemoteFlag = 0;
            this.ExternFlag = 0;
            this.DataLength = 0;
            // Eight bytes is the largest classic CAN payload; DataLength says how many of them are
            // used.
            this.Data = new byte[8];
            this.Reserved = new byte[3];
        }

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
    }

    /// <summary>
    /// Init settings for a channel; the private Reserved field still takes its four-byte slot
    /// between AccMask and Filter.
    /// </summary>
    public struct InitConfig
    {
        public InitConfig(int p_Size)
        {
            this.AccCode = 0U;
            this.AccMask = 0U;
            this.Reserved = 0U;
            this.Filter = 0;
            this.Timing0 = 0;
            this.Timing1 = 0;
            this.Mode = 0;
        }

        public uint AccCode;

        public uint AccMask;

        private uint Reserved;

        public byte Filter;

        public byte Timing0;

        public byte Timing1;

        public byte Mode;
    }
}
