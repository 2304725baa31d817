/*
 * Exposes a J2534 pass-through driver DLL to managed code as static methods, along with the
 * protocol, flag, error and Ioctl constants those calls take. Every wrapper follows one pattern:
 * allocate unmanaged buffers with Marshal.AllocHGlobal, copy inputs into them, pass their
 * addresses to the imported function as uint values, read the driver's outputs back, free the
 * buffers and return the driver's status code unchanged. The class keeps no state between calls.
 * Callers carry the device ID from Open into Connect, the channel ID from Connect into reads,
 * writes, filters and channel Ioctls, and message or filter IDs into the matching stop calls. A
 * status equal to STATUS_NOERROR means success; any other value can be cast to Error_Description
 * for a name.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace CanMonitor
{
    /// <summary>
    /// Implements a suitable wrapper for the Click J2534 driver DLL.
    /// It comprises J2534 messages/functions and useful Ioctl messages/functions.
    /// </summary>
    public class WrapperClickJ2534
    {

        //********************************************************************************************
        /// <summary>
        /// GODIAG J2534 Driver Installation Path.
        /// </summary>
        const string J2534DriverPath = @"C:\Program Files (x86)\GODIAG\GODIAG J2534 Driver\GODIAG_PT32.dll";
        //********************************************************************************************

        public static bool CheckDll()
        {
            // The imports below name the same path literal as this constant, so when this returns
            // false the first call to any of them cannot load the DLL; callers can check here
            // before touching the driver.
            return File.Exists(J2534DriverPath);
        }

        #region J2534 definitions

        //J2534 protocols
        public const uint J1850VPW = 0x1;
        /// <summary>
        /// Protocol IDs are passed to Connect as ProtocolID and appear in PASSTHRU_MSG.ProtocolID;
        /// the values 0x1 to 0x6 match the PROTOCOL_ID enum below, which has no SCI entries.
        /// </summary>
        public const uint J1850PWM = 0x2;
        public const uint ISO9141 = 0x3;
        public const uint ISO14230 = 0x4;
        public const uint CAN = 0x5;
        public const uint ISO15765 = 0x6;
        public const uint SCI_A_ENGINE = 0x7;
        public const uint SCI_A_TRANS = 0x8;
        public const uint SCI_B_ENGINE = 0x9;
        public const uint SCI_B_TRANS = 0xA;

        //Various channel definitions
        public const uint CAN_CH1 = 0x9000;
        /// <summary>
        /// Several channel names share a value: ISO9141_K equals ISO9141_CH1 (0x9240), ISO9141_L
        /// equals ISO9141_CH2, ISO9141_INNO equals ISO9141_CH3, and the ISO14230 K and L names
        /// equal CH1 and CH2, so a switch over these constants cannot use both names of a pair as
        /// case labels.
        /// </summary>
        public const uint J1850VPW_CH1 = 0x9080;
        public const uint J1850PWM_CH1 = 0x9160;
        public const uint ISO9141_CH1 = 0x9240;
        public const uint ISO9141_CH2 = 0x9241;
        public const uint ISO9141_CH3 = 0x9242;
        public const uint ISO9141_K = 0x9240;
        public const uint ISO9141_L = 0x9241;
        public const uint ISO9141_INNO = 0x9242;
        public const uint ISO14230_CH1 = 0x9320;
        public const uint ISO14230_CH2 = 0x9321;
        public const uint ISO14230_K = 0x9320;
        public const uint ISO14230_L = 0x9321;
        public const uint ISO15765_CH1 = 0x9400;

        //Various flags
        public const uint SNIFF_MODE = 0x10000000;
        /// <summary>
        /// These are bit masks to be ORed together, and some names share a bit: START_OF_MESSAGE
        /// and ISO15765_FIRST_FRAME are both 0x2, and ISO15765_EXT_ADDR and ISO15765_ADDR_TYPE are
        /// both 0x80. For example, CAN_29BIT_ID | ISO15765_FRAME_PAD gives 0x140.
        /// </summary>
        public const uint CAN_ID_BOTH = 0x800;
        public const uint CAN_29BIT_ID = 0x100;
        public const uint TX_MSG_TYPE = 0x1;
        public const uint START_OF_MESSAGE = 0x2;
        public const uint ISO15765_FIRST_FRAME = 0x2;
        public const uint ISO15765_EXT_ADDR = 0x80;
        public const uint RX_BREAK = 0x4;
        public const uint TX_DONE = 0x8;
        public const uint ISO15765_PADDING_ERROR = 0x10;
        public const uint ISO15765_ADDR_TYPE = 0x80;
        public const uint ISO15765_FRAME_PAD = 0x40;

        //J2534 Return values
        public const uint ERR_SUCCESS = 0x00;
        /// <summary>
        /// ERR_SUCCESS and STATUS_NOERROR are both 0, so either compares equal to a successful
        /// return; the codes run without gaps from 0x00 to 0x1A, the same set as Error_Description.
        /// </summary>
        public const uint STATUS_NOERROR = 0x00;
        public const uint ERR_NOT_SUPPORTED = 0x01;
        public const uint ERR_INVALID_CHANNEL_ID = 0x02;
        public const uint ERR_INVALID_PROTOCOL_ID = 0x03;
        public const uint ERR_NULL_PARAMETER = 0x04;
        public const uint ERR_INVALID_IOCTL_VALUE = 0x05;
        public const uint ERR_INVALID_FLAGS = 0x06;
        public const uint ERR_FAILED = 0x07;
        public const uint ERR_DEVICE_NOT_CONNECTED = 0x08;
        public const uint ERR_TIMEOUT = 0x09;
        public const uint ERR_INVALID_MSG = 0x0A;
        public const uint ERR_INVALID_TIME_INTERVAL = 0x0B;
        public const uint ERR_EXCEEDED_LIMIT = 0x0C;
        public const uint ERR_INVALID_MSG_ID = 0x0D;
        public const uint ERR_DEVICE_IN_USE = 0x0E;
        public const uint ERR_INVALID_IOCTL_ID = 0x0F;
        public const uint ERR_BUFFER_EMPTY = 0x10;
        public const uint ERR_BUFFER_FULL = 0x11;
        public const uint ERR_BUFFER_OVERFLOW = 0x12;
        public const uint ERR_PIN_INVALID = 0x13;
        public const uint ERR_CHANNEL_IN_USE = 0x14;
        public const uint ERR_MSG_PROTOCOL_ID = 0x15;
        public const uint ERR_INVALID_FILTER_ID = 0x16;
        public const uint ERR_NO_FLOW_CONTROL = 0x17;
        public const uint ERR_NOT_UNIQUE = 0x18;
        public const uint ERR_INVALID_BAUDRATE = 0x19;
        public const uint ERR_INVALID_DEVICE_ID = 0x1A;

        //Various filter types
        public const uint PASS_FILTER = 0x1;
        /// <summary>
        /// StartMsgFilter sends a zero flow-control address for PASS_FILTER and BLOCK_FILTER, and
        /// marshals FlowControlMsg for any other value, such as FLOW_CONTROL_FILTER.
        /// </summary>
        public const uint BLOCK_FILTER = 0x2;
        public const uint FLOW_CONTROL_FILTER = 0x3;

        /// <summary>
        /// The same J2534 values as the constants above, as the typed names the forms use.
        /// </summary>
        public const uint NO_ERROR = STATUS_NOERROR;
        /// <summary>
        /// Each enum repeats values of the constants above, so a cast converts either way, e.g.
        /// (uint)PROTOCOL_ID.ISO15765 is 6, the same as ISO15765. FilterType and
        /// FLAGS_MESSAGE_FILTER hold the same three values.
        /// </summary>
        public enum PROTOCOL_ID : uint { J1850VPW = 0x1, J1850PWM = 0x2, ISO9141 = 0x3, ISO14230 = 0x4, CAN = 0x5, ISO15765 = 0x6 }
        public enum FilterType : uint { PASS_FILTER = 0x1, BLOCK_FILTER = 0x2, FLOW_CONTROL_FILTER = 0x3 }
        public enum FLAGS_MESSAGE_FILTER : uint { PASS_FILTER = 0x1, BLOCK_FILTER = 0x2, FLOW_CONTROL_FILTER = 0x3 }
        /// <summary>
        /// RxStatus and TxPASSTHRUSTRUCT members are single bits meant to be tested with a mask,
        /// e.g. for a received RxStatus of 0x102, ((RxStatus)0x102 &amp; RxStatus.CAN_29BIT_ID) is
        /// non-zero and START_OF_MESSAGE is also set.
        /// </summary>
        public enum RxStatus : uint { NONE = 0x0, TX_MSG_TYPE = 0x1, START_OF_MESSAGE = 0x2, RX_BREAK = 0x4, TX_DONE = 0x8, ISO15765_PADDING_ERROR = 0x10, ISO15765_ADDR_TYPE = 0x80, CAN_29BIT_ID = 0x100 }
        public enum TxPASSTHRUSTRUCT : uint { NONE = 0x0, ISO15765_FRAME_PAD = 0x40, ISO15765_ADDR_TYPE = 0x80, CAN_29BIT_ID = 0x100 }

        //J2534 Ioctl IDs
        public const uint GET_CONFIG = 0x1;
        /// <summary>
        /// Each Ioctl ID selects what PassThruIoctl does and so decides what its input and output
        /// addresses must point at, as the Ioctl_ methods below show for each one they use.
        /// </summary>
        public const uint SET_CONFIG = 0x2;
        public const uint READ_VBATT = 0x3;
        public const uint FIVE_BAUD_INIT = 0x4;
        public const uint FAST_INIT = 0x5;
        public const uint CLEAR_TX_BUFFER = 0x7;
        public const uint CLEAR_RX_BUFFER = 0x8;
        public const uint CLEAR_PERIODIC_MSGS = 0x9;
        public const uint CLEAR_MSG_FILTERS = 0xA;
        public const uint CLEAR_FUNCT_MSG_LOOKUP_TABLE = 0xB;
        public const uint ADD_TO_FUNCT_MSG_LOOKUP_TABLE = 0xC;
        public const uint DELETE_FROM_FUNCT_MSG_LOOKUP_TABLE = 0xD;
        public const uint READ_PROG_VOLTAGE = 0xE;


        //J2534 PassThru structures
        [System.Serializable()]
        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi, Size = 4152)]
        public struct PASSTHRU_MSG
        {
            /// <summary>
            /// Six 4-byte header fields take 24 bytes and Data takes 4128, which adds up to the
            /// declared Size of 4152, so Marshal.SizeOf returns 4152 and messages in unmanaged
            /// arrays sit 4152 bytes apart.
            /// </summary>
            public uint ProtocolID;
            public uint RxStatus;
            public uint TxFlags;
            public uint Timestamp;
            /// <summary>
            /// DataSize tells how many leading bytes of Data are meaningful; Ioctl_FIVE_BAUD_INIT2
            /// copies exactly that many bytes in and sets it to 2 on its output.
            /// </summary>
            public uint DataSize;
            public uint ExtraDataIndex;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4128)]
            public byte[] Data;
            /// <summary>
            /// Zeroes the header fields and gives Data Value bytes; every caller in this class
            /// passes 4128 so Data matches the fixed 4128-byte array it is marshaled as.
            /// </summary>
            public PASSTHRU_MSG(int Value)
            {
                ProtocolID = 0;
                RxStatus = 0;
                TxFlags = 0;
                Timestamp = 0;
                DataSize = 0;
                ExtraDataIndex = 0;
                Data = new byte[Value];
            }
        }

        #endregion

        #region Ioctl structures and enumerations

        //Description of all error messages returned by Click Scan Tool driver functions
        public enum Error_Description
        {
            /// <summary>
            /// Values mirror the ERR_ constants, so a returned status can be named by a cast:
            /// (Error_Description)9 is ERR_TIMEOUT and (Error_Description)0x10 is ERR_BUFFER_EMPTY.
            /// </summary>
            ERR_SUCCESS = 0x00,
            ERR_NOT_SUPPORTED = 0x01,
            ERR_INVALID_CHANNEL_ID = 0x02,
            ERR_INVALID_PROTOCOL_ID = 0x03,
            ERR_NULL_PARAMETER = 0x04,
            ERR_INVALID_IOCTL_VALUE = 0x05,
            ERR_INVALID_FLAGS = 0x06,
            ERR_FAILED = 0x07,
            ERR_DEVICE_NOT_CONNECTED = 0x08,
            ERR_TIMEOUT = 0x09,
            ERR_INVALID_MSG = 0x0A,
            ERR_INVALID_TIME_INTERVAL = 0x0B,
            ERR_EXCEEDED_LIMIT = 0x0C,
            ERR_INVALID_MSG_ID = 0x0D,
            ERR_DEVICE_IN_USE = 0x0E,
            ERR_INVALID_IOCTL_ID = 0x0F,
            ERR_BUFFER_EMPTY = 0x10,
            ERR_BUFFER_FULL = 0x11,
            ERR_BUFFER_OVERFLOW = 0x12,
            ERR_PIN_INVALID = 0x13,
            ERR_CHANNEL_IN_USE = 0x14,
            ERR_MSG_PROTOCOL_ID = 0x15,
            ERR_INVALID_FILTER_ID = 0x16,
            ERR_NO_FLOW_CONTROL = 0x17,
            ERR_NOT_UNIQUE = 0x18,
            ERR_INVALID_BAUDRATE = 0x19,
            ERR_INVALID_DEVICE_ID = 0x1A
        }

        //Specific structure for lists of numbers
        [System.Serializable()]
        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi, Size = 8)]
        public struct SBYTE_ARRAY
        {
            /// <summary>
            /// Two 4-byte fields fill the declared size of 8: a byte count and the address of the
            /// bytes. The descriptor does not own those bytes; the caller allocates them, keeps
            /// them alive until the Ioctl returns and then frees them.
            /// </summary>
            public uint NumOfBytes;
            public uint BytePtr;
            /// <summary>
            /// Stores the address as a uint, which is how the imports take pointers; PtrToData must
            /// already point at NumOfBytes bytes by the time the descriptor reaches the driver.
            /// </summary>
            public SBYTE_ARRAY(uint value, IntPtr PtrToData)
            {
                NumOfBytes = value;
                BytePtr = (uint)PtrToData;
            }
        }

        //Specific structure used to get a parameter item of the SCAN tool
        [System.Serializable()]
        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi, Size = 8)]
        public struct SCONFIG
        {
            /// <summary>
            /// One parameter/value pair: Ioctl_GET_CONFIG sends it with Parameter set and reads
            /// Value back, while Ioctl_SET_CONFIG sends both fields.
            /// </summary>
            public uint Parameter;
            public uint Value;
            public SCONFIG(uint parameter, uint value)
            {
                Parameter = parameter;
                Value = value;
            }
        }

        //Specific structure used to set parameters of the SCAN tool
        [System.Serializable()]
        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi, Size = 8)]
        public struct SCONFIG_LIST
        {
            /// <summary>
            /// A count plus the address of unmanaged SCONFIG entries; both config wrappers here
            /// build it with a count of 1 around a single SCONFIG.
            /// </summary>
            public uint NumOfParams;
            public uint ConfigPtr;
            public SCONFIG_LIST(uint numofparams, IntPtr PtrToConfig)
            {
                NumOfParams = numofparams;
                ConfigPtr = (uint)PtrToConfig;
            }
        }
        #endregion



        #region J2534 functions

        /// <summary>
        /// Every import takes buffers and out-values as uint addresses rather than typed pointers,
        /// so the wrappers below do all allocation, copying and freeing themselves; only
        /// PassThruOpen takes a void* for its first argument.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
        unsafe static extern uint PassThruOpen(void* pName, uint ptrDeviceID);
        [System.Runtime.InteropServices.DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
        static extern uint PassThruClose(uint DeviceID);
        [System.Runtime.InteropServices.DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
        static extern uint PassThruConnect(uint DeviceID, uint ProtocolID, uint Flags, uint BaudRate, uint ptrChannelID);
        /// <summary>
        /// The managed name differs from the exported function, so EntryPoint binds it to
        /// PassThruDisconnect; Disconnect is its only caller.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll", EntryPoint = "PassThruDisconnect")]
        static extern uint PassThruDisonnect(uint ChannelID);
        [System.Runtime.InteropServices.DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
        static extern uint PassThruReadMsgs(uint ChannelID, uint ptrMsg, uint ptrNumMsgs, uint Timeout);
        [System.Runtime.InteropServices.DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
        static extern uint PassThruWriteMsgs(uint ChannelID, uint ptrMsg, uint ptrNumMsgs, uint Timeout);
        [System.Runtime.InteropServices.DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
        static extern uint PassThruStartPeriodicMsg(uint ChannelID, uint ptrMsg, uint ptrMsgID, uint TimeInterval);
        [System.Runtime.InteropServices.DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
        static extern uint PassThruStopPeriodicMsg(uint ChannelID, uint MsgID);
        [System.Runtime.InteropServices.DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
        static extern uint PassThruGetLastError(uint perror_message);
        [System.Runtime.InteropServices.DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
        static extern uint PassThruStartMsgFilter(uint ChannelID, uint FilterType, uint ptrMaskMsg, uint ptrPatternMsg, uint ptrFlowControlMsg, uint ptrFilterID);
        [System.Runtime.InteropServices.DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
        static extern uint PassThruStopMsgFilter(uint ChannelID, uint FilterID);
        [System.Runtime.InteropServices.DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
        static extern uint PassThruSetProgrammingVoltage(uint ChannelID, uint PinNumber, uint Voltage);
        [System.Runtime.InteropServices.DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
        static extern uint PassThruReadVersion(uint ChannelID, uint ptrFirmwareVersion, uint ptrDllVersion, uint ptrApiVersion);
        [System.Runtime.InteropServices.DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
        static extern uint PassThruIoctl(uint ChannelID, uint IoctlID, uint ptrInput, uint ptrOutput);

        //J2534 PassThruOpen function
        public static unsafe uint Open(out uint DeviceID)
        {
            // The name pointer is null, so no device name is given. The driver writes the device
            // ID into the 4-byte buffer, which is read back whatever the result, so DeviceID is
            // only meaningful when the result is STATUS_NOERROR.
            void* NullPointer = null;
            IntPtr DeviceIDPtr = Marshal.AllocHGlobal(4);
            uint result = PassThruOpen(NullPointer, (uint)DeviceIDPtr);
            DeviceID = (uint)Marshal.PtrToStructure(DeviceIDPtr, typeof(uint));
            Marshal.FreeHGlobal(DeviceIDPtr);
            return result;
        }
        //J2534 PassThruConnect function
        public static uint Connect(uint DeviceID, uint ProtocolID, uint Flags, uint BaudRate, out uint ChannelID)
        {
            IntPtr ChannelIDPtr = Marshal.AllocHGlobal(4);
            // Flags and BaudRate go through unchanged, e.g. Connect(id, CAN, CAN_ID_BOTH, 500000,
            // out ch). The channel ID comes back through a 4-byte buffer as in Open and is the
            // handle every read, write, filter and channel Ioctl below takes.
            uint result = PassThruConnect(DeviceID, ProtocolID, Flags, BaudRate, (uint)ChannelIDPtr);
            ChannelID = (uint)Marshal.PtrToStructure(ChannelIDPtr, typeof(uint));
            Marshal.FreeHGlobal(ChannelIDPtr);
            return result;
        }
        //J2534 PassThruDisconnect function
        public static uint Disconnect(uint ChannelID)
        {
            // Ends a channel made by Connect; Close then releases the device ID from Open, so
            // channels are disconnected before their device is closed.
            return PassThruDisonnect(ChannelID);
        }
        //J2534 PassThruClose function
        public static uint Close(uint DeviceID)
        {
            return PassThruClose(DeviceID);
        }
        //J2534 PassThruReadMsgs function
        public static uint ReadMsgs(uint ChannelID, out PASSTHRU_MSG[] Msg, ref uint NumMsgs, uint Timeout)
        {
            // NumMsgs is in and out: on entry it is the number of messages room is made for, on
            // return the number the driver reports. For NumMsgs 10 the buffer is 10 × 4152 = 41520
            // bytes.
            PASSTHRU_MSG tempmsg = new PASSTHRU_MSG(4128);
            IntPtr PtrMsgData = Marshal.AllocHGlobal((short)NumMsgs * Marshal.SizeOf(tempmsg));
            IntPtr NumMsgsPtr = Marshal.AllocHGlobal(4);
            // The count goes into its own buffer because the driver takes its address and
            // overwrites it with the number actually read.
            Marshal.StructureToPtr(NumMsgs, NumMsgsPtr, false);
            uint result = PassThruReadMsgs(ChannelID, (uint)PtrMsgData, (uint)NumMsgsPtr, Timeout);
            // Read back before the array is built, so Msg has exactly as many entries as were
            // received; when none arrive Msg is an empty array.
            NumMsgs = (uint)Marshal.PtrToStructure(NumMsgsPtr, typeof(uint));
            Marshal.FreeHGlobal(NumMsgsPtr);
            Msg = new PASSTHRU_MSG[NumMsgs];
            for (uint i = 0; i < NumMsgs; i++)
            {
                Msg[i] = new PASSTHRU_MSG(4128);
                // Message i starts i × 4152 bytes into the buffer, e.g. i = 2 at offset 8304.
                IntPtr TempPtr = new IntPtr((uint)((int)PtrMsgData + (int)i * Marshal.SizeOf(tempmsg)));
                Msg[i] = (PASSTHRU_MSG)Marshal.PtrToStructure(TempPtr, typeof(PASSTHRU_MSG));
            }
            // Each message was already unmarshaled into a managed struct above, so nothing
            // returned refers to this buffer when it is freed.
            Marshal.FreeHGlobal(PtrMsgData);
            return result;
        }
        //J2534 PassThruWriteMsgs
        public static uint WriteMsgs(uint ChannelID, PASSTHRU_MSG[] Msg, ref uint NumMsgs, uint Timeout)
        {
            // Msg must hold at least NumMsgs entries, each with a 4128-byte Data array; after the
            // call NumMsgs holds the count the driver wrote back, which callers compare with what
            // they asked to send.
            PASSTHRU_MSG TempMsg = new PASSTHRU_MSG(4128);
            IntPtr PtrMsgData = Marshal.AllocHGlobal((short)NumMsgs * Marshal.SizeOf(TempMsg));
            IntPtr NumMsgsPtr = Marshal.AllocHGlobal(4);
            Marshal.StructureToPtr(NumMsgs, NumMsgsPtr, false);
            for (uint i = 0; i < NumMsgs; i++)
            {
                IntPtr TempPtr = new IntPtr((uint)((int)PtrMsgData + (int)i * Marshal.SizeOf(TempMsg)));
                // The false argument is right here because each slot is fresh memory with no
                // earlier structure in it to release.
                Marshal.StructureToPtr(Msg[i], TempPtr, false);
            }
            uint result = PassThruWriteMsgs(ChannelID, (uint)PtrMsgData, (uint)NumMsgsPtr, Timeout);
            NumMsgs = (uint)Marshal.PtrToStructure(NumMsgsPtr, typeof(uint));
            Marshal.FreeHGlobal(NumMsgsPtr);
            Marshal.FreeHGlobal(PtrMsgData);
            return result;
        }
        //J2534 PassThruStartPeriodicMsg
        public static uint StartPeriodicMsg(uint ChannelID, PASSTHRU_MSG Msg, out uint MsgID, uint TimeInterval)
        {
            // Msg is copied into one 4152-byte unmanaged buffer that is freed before returning, so
            // the buffer does not outlive this call. MsgID is what StopPeriodicMsg takes to end
            // this message.
            IntPtr MsgPtr = Marshal.AllocHGlobal(Marshal.SizeOf(new PASSTHRU_MSG(4128)));
            IntPtr MsgIDPtr = Marshal.AllocHGlobal(4);
            Marshal.StructureToPtr(Msg, MsgPtr, false);
            uint result = PassThruStartPeriodicMsg(ChannelID, (uint)MsgPtr, (uint)MsgIDPtr, TimeInterval);
            MsgID = (uint)Marshal.PtrToStructure(MsgIDPtr, typeof(uint));
            Marshal.FreeHGlobal(MsgIDPtr);
            Marshal.FreeHGlobal(MsgPtr);
            return result;
        }
        //J2534 PassThruStopPeriodicMsg
        public static uint StopPeriodicMsg(uint ChannelID, uint MsgID)
        {
            // Takes a MsgID returned by StartPeriodicMsg for the same ChannelID.
            return PassThruStopPeriodicMsg(ChannelID, MsgID);
        }
        //J2534 PassThruStartMsgFilter
        public static unsafe uint StartMsgFilter(uint ChannelID, uint FilterType, PASSTHRU_MSG MaskMsg, PASSTHRU_MSG PatternMsg, PASSTHRU_MSG FlowControlMsg, out uint FilterID)
        {
            // Mask and pattern are marshaled for every filter type, so both structs must carry
            // 4128-byte Data arrays even when a field is unused.
            IntPtr TempMask = Marshal.AllocHGlobal(Marshal.SizeOf(MaskMsg));
            Marshal.StructureToPtr(MaskMsg, TempMask, false);
            IntPtr TempPattern = Marshal.AllocHGlobal(Marshal.SizeOf(PatternMsg));
            Marshal.StructureToPtr(PatternMsg, TempPattern, false);
            IntPtr TempFlowControl;
            // The non-short-circuit | evaluates both comparisons and gives the same result as ||.
            // FilterType 1 or 2 sends a zero flow-control address; FilterType 3 or any other value
            // copies FlowControlMsg into its own buffer.
            if ((FilterType == BLOCK_FILTER) | (FilterType == PASS_FILTER))
            {
                // new IntPtr with a null pointer is the zero address, which is why this method is
                // marked unsafe.
                TempFlowControl = new IntPtr(null);
            }
            else
            {
                TempFlowControl = Marshal.AllocHGlobal(Marshal.SizeOf(FlowControlMsg));
                Marshal.StructureToPtr(FlowControlMsg, TempFlowControl, false);
            }
            IntPtr TempFilterID = Marshal.AllocHGlobal(4);
            uint result = PassThruStartMsgFilter(ChannelID, FilterType, (uint)TempMask, (uint)TempPattern, (uint)TempFlowControl, (uint)TempFilterID);
            // FilterID identifies the filter for StopMsgFilter on the same channel; it is only
            // meaningful when the result is STATUS_NOERROR.
            FilterID = (uint)Marshal.PtrToStructure(TempFilterID, typeof(uint));
            Marshal.FreeHGlobal(TempFilterID);
            Marshal.FreeHGlobal(TempMask);
            Marshal.FreeHGlobal(TempPattern);
            // When no flow-control buffer was allocated this frees the zero address, which
            // FreeHGlobal ignores.
            Marshal.FreeHGlobal(TempFlowControl);
            return result;
        }
        //J2534 PassThruStopMsgFilter
        public static uint StopMsgFilter(uint ChannelID, uint FilterID)
        {
            return PassThruStopMsgFilter(ChannelID, FilterID);
        }
        //J2534 PassThruSetProgrammingVoltage
        public static uint SetProgrammingVoltage(uint ChannelID, uint PinNumber, uint Voltage)
        {
            // PinNumber and Voltage pass straight to the driver; no range check happens in this
            // wrapper.
            return PassThruSetProgrammingVoltage(ChannelID, PinNumber, Voltage);
        }
        //J2534 PassThruReadVersion
        public static uint ReadVersion(uint ChannelID, out string FirmwareVersion, out string DllVersion, out string ApiVersion)
        {
            // Each version comes from a 255-byte buffer read as a null-terminated ANSI string; the
            // buffers are not cleared first, so the strings are meaningful only when the result is
            // STATUS_NOERROR.
            IntPtr TempFirmwareVersionPtr = Marshal.AllocHGlobal(255);
            IntPtr TempDllPtr = Marshal.AllocHGlobal(255);
            IntPtr TempApiPtr = Marshal.AllocHGlobal(255);
            uint result = PassThruReadVersion(ChannelID, (uint)TempFirmwareVersionPtr, (uint)TempDllPtr, (uint)TempApiPtr);
            FirmwareVersion = Marshal.PtrToStringAnsi(TempFirmwareVersionPtr);
            DllVersion = Marshal.PtrToStringAnsi(TempDllPtr);
            ApiVersion = Marshal.PtrToStringAnsi(TempApiPtr);
            Marshal.FreeHGlobal(TempFirmwareVersionPtr);
            Marshal.FreeHGlobal(TempDllPtr);
            Marshal.FreeHGlobal(TempApiPtr);
            return result;
        }
        //J2534 PassThruGetLastError
        public static uint GetLastError(out string ErrorDescription)
        {
            // Uses the same 255-byte ANSI buffer scheme as ReadVersion; the returned status
            // belongs to this call, while the text is what the driver wrote into the buffer.
            IntPtr TempErrorDescriptionPtr = Marshal.AllocHGlobal(255);
            uint result = PassThruGetLastError((uint)TempErrorDescriptionPtr);
            ErrorDescription = Marshal.PtrToStringAnsi(TempErrorDescriptionPtr);
            Marshal.FreeHGlobal(TempErrorDescriptionPtr);
            return result;
        }

        #endregion

        #region CLICK SCAN TOOL Ioctl functions

        //Click Scan Tool Ioctl FIVE_BAUD
        public static uint Ioctl_FIVE_BAUD_INIT(uint ChannelID, out byte KW1, out byte KW2)
        {
            // Sends one fixed byte and receives two bytes. ptrDataOutput holds the byte that is
            // sent and is wrapped in InputList, while ptrDataInput is the two-byte buffer the
            // driver fills, wrapped in OutputList.
            IntPtr TempInput;
            IntPtr TempOutput;
            IntPtr ptrDataOutput = Marshal.AllocHGlobal(1);
            SBYTE_ARRAY InputList = new SBYTE_ARRAY(1, ptrDataOutput);
            // This byte is the whole input list and is fixed in the code; Ioctl_FIVE_BAUD_INIT2 is
            // the variant where the caller supplies the bytes.
            Marshal.WriteByte(ptrDataOutput, 0x33);
            IntPtr ptrDataInput = Marshal.AllocHGlobal(2);
            SBYTE_ARRAY OutputList = new SBYTE_ARRAY(2, ptrDataInput);
            TempInput = Marshal.AllocHGlobal(Marshal.SizeOf(InputList));
            TempOutput = Marshal.AllocHGlobal(Marshal.SizeOf(OutputList));
            Marshal.StructureToPtr(InputList, TempInput, false);
            Marshal.StructureToPtr(OutputList, TempOutput, false);
            // Both descriptors point into the separate data buffers, so all four allocations must
            // stay alive until this call returns and are freed only after the reply is read.
            uint result = PassThruIoctl(ChannelID, FIVE_BAUD_INIT, (uint)TempInput, (uint)TempOutput);
            // KW1 is the byte at offset 0 and KW2 the byte at offset 1 of the two-byte reply
            // buffer.
            KW1 = Marshal.ReadByte(ptrDataInput);
            KW2 = Marshal.ReadByte(new IntPtr((uint)ptrDataInput + 1));
            Marshal.FreeHGlobal(TempInput);
            Marshal.FreeHGlobal(TempOutput);
            Marshal.FreeHGlobal(ptrDataOutput);
            Marshal.FreeHGlobal(ptrDataInput);
            return result;
        }

        //Click Scan Tool Ioctl FIVE_BAUD
        public static uint Ioctl_FIVE_BAUD_INIT2(uint ChannelID, PASSTHRU_MSG Input, out PASSTHRU_MSG Output)
        {
            // Output is set first so the out parameter is assigned, and its Data then receives
            // what the driver wrote.
            Output = new PASSTHRU_MSG(4128);
            IntPtr ptrInput;
            IntPtr ptrOutput;
            // The driver takes byte-array descriptors, as in Ioctl_FIVE_BAUD_INIT: the DataSize
            // bytes of Input go in, and the two key bytes come back into Output.Data.
            IntPtr ptrDataInput = Marshal.AllocHGlobal((int)Input.DataSize);
            // Input.DataSize must not exceed Input.Data.Length, or Marshal.Copy throws before the
            // driver is called; with DataSize 1 this sends the same one-byte list shape as
            // Ioctl_FIVE_BAUD_INIT, using Input.Data[0].
            Marshal.Copy(Input.Data, 0, ptrDataInput, (int)Input.DataSize);
            IntPtr ptrDataOutput = Marshal.AllocHGlobal(2);
            SBYTE_ARRAY InputList = new SBYTE_ARRAY(Input.DataSize, ptrDataInput);
            SBYTE_ARRAY OutputList = new SBYTE_ARRAY(2, ptrDataOutput);
            ptrInput = Marshal.AllocHGlobal(Marshal.SizeOf(InputList));
            ptrOutput = Marshal.AllocHGlobal(Marshal.SizeOf(OutputList));
            Marshal.StructureToPtr(InputList, ptrInput, false);
            Marshal.StructureToPtr(OutputList, ptrOutput, false);
            uint result = PassThruIoctl(ChannelID, FIVE_BAUD_INIT, (uint)ptrInput, (uint)ptrOutput);
            // Only the two reply bytes land in Output.Data[0] and Output.Data[1]; Output's header
            // fields other than DataSize stay zero from its constructor.
            Marshal.Copy(ptrDataOutput, Output.Data, 0, 2);
            Output.DataSize = 2;
            Marshal.FreeHGlobal(ptrInput);
            Marshal.FreeHGlobal(ptrOutput);
            Marshal.FreeHGlobal(ptrDataInput);
            Marshal.FreeHGlobal(ptrDataOutput);
            return result;
        }

        //Click Scan Tool Ioctl FAST_INIT function 
        public static uint Ioctl_FAST_INIT(uint ChannelID, PASSTHRU_MSG Input, out PASSTHRU_MSG Output)
        {
            // Unlike the five-baud wrappers, this passes whole PASSTHRU_MSG structs: Input is
            // copied into a 4152-byte buffer, and a second 4152-byte buffer receives the driver's
            // reply message.
            Output = new PASSTHRU_MSG(4128);
            IntPtr ptrInput;
            IntPtr ptrOutput;
            ptrInput = Marshal.AllocHGlobal(Marshal.SizeOf(Input));
            ptrOutput = Marshal.AllocHGlobal(Marshal.SizeOf(Output));
            Marshal.StructureToPtr(Input, ptrInput, false);
            uint result = PassThruIoctl(ChannelID, FAST_INIT, (uint)ptrInput, (uint)ptrOutput);
            // Replaces the preset Output with the struct unmarshaled from the reply buffer, so its
            // header fields, DataSize and Data all come from what the driver wrote.
            Output = (PASSTHRU_MSG)Marshal.PtrToStructure(ptrOutput, typeof(PASSTHRU_MSG));
            Marshal.FreeHGlobal(ptrInput);
            Marshal.FreeHGlobal(ptrOutput);
            return result;
        }

        //Click Scan Tool Ioctl SET_CONFIG function 
        public static unsafe uint Ioctl_SET_CONFIG(uint ChannelID, SCONFIG SConfig)
        {
            // Builds a one-entry list: the SCONFIG goes into unmanaged memory first because
            // SCONFIG_LIST stores its address, then the list is marshaled and its address passed
            // as input. Each call sets one parameter; several parameters take several calls.
            IntPtr PtrConfigList;
            IntPtr PtrConfig;
            PtrConfig = Marshal.AllocHGlobal(Marshal.SizeOf(SConfig));
            Marshal.StructureToPtr(SConfig, PtrConfig, false);
            SCONFIG_LIST ConfigList = new SCONFIG_LIST(1, PtrConfig);
            PtrConfigList = Marshal.AllocHGlobal(Marshal.SizeOf(ConfigList));
            Marshal.StructureToPtr(ConfigList, PtrConfigList, false);
            IntPtr NullPointer = new IntPtr(null);
            // SET_CONFIG produces no output here, so the output address is zero.
            uint result = PassThruIoctl(ChannelID, SET_CONFIG, (uint)PtrConfigList, (uint)NullPointer);
            Marshal.FreeHGlobal(PtrConfig);
            Marshal.FreeHGlobal(PtrConfigList);
            return result;
        }

        //Click Scan Tool Ioctl ADD_TO_FUNCT_MSG_LOOKUP_TABLE function 
        public static unsafe uint Ioctl_ADD_TO_FUNCT_MSG_LOOKUP_TABLE(uint ChannelID, byte Funct_Message)
        {
            // Passes one byte through three layers: the byte itself, a SBYTE_ARRAY with count 1
            // pointing at it, and the unmanaged copy of that descriptor whose address goes to the
            // driver.
            IntPtr PtrInput = Marshal.AllocHGlobal(1);
            SBYTE_ARRAY Input = new SBYTE_ARRAY(1, PtrInput);
            Marshal.WriteByte(PtrInput, Funct_Message);
            // The driver takes the byte-array descriptor, which points at the one byte.
            IntPtr PtrList = Marshal.AllocHGlobal(Marshal.SizeOf(Input));
            Marshal.StructureToPtr(Input, PtrList, false);
            IntPtr NullPointer = new IntPtr(null);
            uint result = PassThruIoctl(ChannelID, ADD_TO_FUNCT_MSG_LOOKUP_TABLE, (uint)PtrList, (uint)NullPointer);
            Marshal.FreeHGlobal(PtrList);
            Marshal.FreeHGlobal(PtrInput);
            // NullPointer is the zero address, so this free has no effect.
            Marshal.FreeHGlobal(NullPointer);
            return result;
        }

        /// <summary>
        /// Performs the same steps as Ioctl_ADD_TO_FUNCT_MSG_LOOKUP_TABLE with different local
        /// names, so both send identical input; a change to one is not picked up by the other.
        /// </summary>
        public static unsafe uint Ioctl_ADD_TO_FUNCT_MSG_LOOKUP_TABLE2(uint ChannelID, byte Funct_Message)
        {
            IntPtr PtrInput;
            IntPtr PtrMessage = Marshal.AllocHGlobal(1);
            SBYTE_ARRAY Input = new SBYTE_ARRAY(1, PtrMessage);
            Marshal.WriteByte(PtrMessage, Funct_Message);
            PtrInput = Marshal.AllocHGlobal(Marshal.SizeOf(Input));
            Marshal.StructureToPtr(Input, PtrInput, false);
            IntPtr NullPointer = new IntPtr(null);
            uint result = PassThruIoctl(ChannelID, ADD_TO_FUNCT_MSG_LOOKUP_TABLE, (uint)PtrInput, (uint)NullPointer);
            Marshal.FreeHGlobal(PtrInput);
            Marshal.FreeHGlobal(PtrMessage);
            Marshal.FreeHGlobal(NullPointer);
            return result;
        }

        //Click Scan Tool Ioctl GET_CONFIG function
        public static unsafe uint Ioctl_GET_CONFIG(uint ChannelID, ref SCONFIG SConfig)
        {
            // The caller sets SConfig.Parameter; the struct is copied to unmanaged memory, wrapped
            // in a one-entry SCONFIG_LIST that is passed as input, and the driver writes the value
            // into that same SCONFIG in place.
            IntPtr PtrOutputConfig;
            IntPtr PtrInputConfig;
            PtrOutputConfig = Marshal.AllocHGlobal(Marshal.SizeOf(SConfig));
            Marshal.StructureToPtr(SConfig, PtrOutputConfig, false);
            SCONFIG_LIST ListConfig = new SCONFIG_LIST(1, PtrOutputConfig);
            PtrInputConfig = Marshal.AllocHGlobal(Marshal.SizeOf(ListConfig));
            Marshal.StructureToPtr(ListConfig, PtrInputConfig, false);
            IntPtr NullPointer = new IntPtr(null);
            // GET_CONFIG reports through the list it is given, so the output address is zero.
            uint result = PassThruIoctl(ChannelID, GET_CONFIG, (uint)PtrInputConfig, (uint)NullPointer);
            // Reading back the memory the list points at updates the caller's SConfig, e.g.
            // Parameter P with Value 0 going in comes back as Parameter P with the value the
            // driver wrote.
            SConfig = (SCONFIG)Marshal.PtrToStructure(PtrOutputConfig, typeof(SCONFIG));
            Marshal.FreeHGlobal(PtrOutputConfig);
            Marshal.FreeHGlobal(PtrInputConfig);
            return result;
        }

        //Click Scan Tool Ioctl CLEAR_TX_BUFFER function 
        public static unsafe uint Ioctl_CLEAR_TX_BUFFER(uint ChannelID)
        {
            IntPtr NullPointer = new IntPtr(null);
            // The CLEAR_ Ioctls here carry no data, so both the input and output addresses are
            // zero and only the channel ID and Ioctl ID matter.
            return PassThruIoctl(ChannelID, CLEAR_TX_BUFFER, (uint)NullPointer, (uint)NullPointer);
        }

        //Click Scan Tool Ioctl CLEAR_RX_BUFFER function 
        public static unsafe uint Ioctl_CLEAR_RX_BUFFER(uint ChannelID)
        {
            IntPtr NullPointer = new IntPtr(null);
            return PassThruIoctl(ChannelID, CLEAR_RX_BUFFER, (uint)NullPointer, (uint)NullPointer);
        }

        //Click Scan Tool Ioctl CLEAR_PERIODIC_MSGS function 
        public static unsafe uint Ioctl_CLEAR_PERIODIC_MSGS(uint ChannelID)
        {
            IntPtr NullPointer = new IntPtr(null);
            return PassThruIoctl(ChannelID, CLEAR_PERIODIC_MSGS, (uint)NullPointer, (uint)NullPointer);
        }

        //Click Scan Tool Ioctl CLEAR_MSG_FILTERS function 
        public static unsafe uint Ioctl_CLEAR_MSG_FILTERS(uint ChannelID)
        {
            IntPtr NullPointer = new IntPtr(null);
            return PassThruIoctl(ChannelID, CLEAR_MSG_FILTERS, (uint)NullPointer, (uint)NullPointer);
        }

        //Click Scan Tool Ioctl CLEAR_FUNCT_MSG_LOOKUP_TABLE function 
        public static unsafe uint Ioctl_CLEAR_FUNCT_MSG_LOOKUP_TABLE(uint ChannelID)
        {
            IntPtr NullPointer = new IntPtr(null);
            return PassThruIoctl(ChannelID, CLEAR_FUNCT_MSG_LOOKUP_TABLE, (uint)NullPointer, (uint)NullPointer);
        }

        //Click Scan Tool Ioctl READ_VBATT function 
        public static unsafe uint Ioctl_READ_VBATT(uint DeviceID, out uint VBATT)
        {
            // The first argument goes in the slot the other Ioctls use for a channel ID, though
            // the parameter is named DeviceID. The driver writes a 4-byte unsigned reading into
            // ptrVoltage, which is returned as VBATT.
            IntPtr NullPointer = new IntPtr(null);
            IntPtr ptrVoltage = Marshal.AllocHGlobal(4);
            uint result = PassThruIoctl(DeviceID, READ_VBATT, (uint)NullPointer, (uint)ptrVoltage);
            VBATT = (uint)Marshal.PtrToStructure(ptrVoltage, typeof(uint));
            Marshal.FreeHGlobal(ptrVoltage);
            // NullPointer is the zero address, which FreeHGlobal ignores.
            Marshal.FreeHGlobal(NullPointer);
            return result;
        }

        #endregion


    }


}
