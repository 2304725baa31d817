/*
 * Exposes a J2534 pass-thru driver DLL to managed code as static methods, each returning the
 * driver's uint status code. Most methods follow one pattern: allocate unmanaged memory with
 * AllocHGlobal, copy managed structs or counts into it, pass the addresses as 32-bit uints, then
 * read results back and free the memory before returning. Callers open a device to get a device id
 * and connect a channel on it to get a channel id. Reads, writes, filters, periodic messages and
 * ioctls then take that channel id. The class keeps no state of its own; ids move between calls
 * only through the callers.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace EcuCommunication
{
	public sealed class WrapperGodiagJ2534
	{
		/// <summary>
		/// Managed image of one driver message: six 4-byte header fields (24 bytes) followed by
		/// 4128 data bytes. 24 + 4128 = 4152 gives the fixed Size here and the stride used when
		/// messages are laid out back to back.
		/// </summary>
		[Serializable]
		[StructLayout(LayoutKind.Sequential, Size=4152)]
		public struct PASSTHRU_MSG
		{
			public uint ProtocolID;

			public uint RxStatus;

			public uint TxFlags;

			public uint Timestamp;

			/// <summary>
			/// Count of bytes of Data in use; IoctlWithMessage passes it as the input length.
			/// </summary>
			public uint DataSize;

			public uint ExtraDataIndex;

			/// <summary>
			/// Every constructor call in this class passes 4128, so Data matches this SizeConst
			/// when marshalled.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=4128)]
			public byte[] Data;

			public PASSTHRU_MSG(int Value)
			{
				this.ProtocolID = 0u;
				this.RxStatus = 0u;
				this.TxFlags = 0u;
				this.Timestamp = 0u;
				this.DataSize = 0u;
				this.ExtraDataIndex = 0u;
				this.Data = new byte[Value];
			}
		}

		/// <summary>
		/// Length-plus-address pair (8 bytes) that describes a byte buffer passed to ioctls;
		/// BytePtr keeps only 32 bits of the address.
		/// </summary>
		[Serializable]
		[StructLayout(LayoutKind.Sequential, Size=8)]
		public struct SBYTE_ARRAY
		{
			public uint NumOfBytes;
			public uint BytePtr;

			public SBYTE_ARRAY(uint numOfBytes, IntPtr bytePtr)
			{
				NumOfBytes = numOfBytes;
				// Casting the IntPtr to int throws OverflowException when the address does not fit
				// in 32 bits, so these helpers need addresses in that range, as in a 32-bit
				// process.
				BytePtr = (uint)(int)bytePtr;
			}
		}

		/// <summary>
		/// One parameter id and value pair, read by GetConfig and written by SetConfig.
		/// </summary>
		[Serializable]
		[StructLayout(LayoutKind.Sequential, Size=8)]
		public struct SCONFIG
		{
			public uint Parameter;
			public uint Value;

			public SCONFIG(uint parameter, uint value)
			{
				Parameter = parameter;
				Value = value;
			}
		}

		/// <summary>
		/// Count plus 32-bit address of an SCONFIG array; both config methods build one with a
		/// count of 1.
		/// </summary>
		[Serializable]
		[StructLayout(LayoutKind.Sequential, Size=8)]
		public struct SCONFIG_LIST
		{
			public uint NumOfParams;
			public uint ConfigPtr;

			public SCONFIG_LIST(uint numOfParams, IntPtr configPtr)
			{
				NumOfParams = numOfParams;
				ConfigPtr = (uint)(int)configPtr;
			}
		}

		/// <summary>
		/// Pointer arguments in these imports are declared uint, so each wrapper converts its
		/// IntPtr with (uint)(int) before calling.
		/// </summary>
		[DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
		private static extern unsafe uint PassThruOpen(void* pName, uint pDeviceID);

		/// <summary>
		/// Tests only that a file exists at the path returned by StringTable.lo; it does not load
		/// the DLL.
		/// </summary>
		public static bool IsDriverInstalled()
		{
			return File.Exists(StringTable.lo(-1675278387));
		}

		[DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
		private static extern uint PassThruClose(uint DeviceID);

		[DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
		private static extern uint PassThruConnect(uint DeviceID, uint ProtocolID, uint Flags, uint Baudrate, uint pChannelID);

		[DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
		private static extern uint PassThruDisconnect(uint ChannelID);

		[DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
		private static extern uint PassThruReadMsgs(uint ChannelId, uint pMsg, uint pNumMsgs, uint TimeOut);

		[DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
		private static extern uint PassThruWriteMsgs(uint ChannelID, uint pMsg, uint pNumMsgs, uint Timeout);

		[DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
		private static extern uint PassThruStartPeriodicMsg(uint ChannelID, uint pMsg, uint pMsgID, uint TimeInterval);

		[DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
		private static extern uint PassThruStopPeriodicMsg(uint ChannelID, uint MsgID);

		[DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
		private static extern uint PassThruGetLastError(uint ErrorDescription);

		[DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
		private static extern uint PassThruStartMsgFilter(uint ChannelID, uint FilterType, uint pMaskMsg, uint pPatternMsg, uint pFlowControlMsg, uint pMsgID);

		[DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
		private static extern uint PassThruStopMsgFilter(uint ChannelID, uint MsgID);

		[DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
		private static extern uint PassThruStartMsgFilter(uint ChannelID, uint FilterType, uint pPatternMsg);

		[DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
		private static extern uint PassThruReadVersion(uint DeviceId, uint FirmwareVersion, uint DllVersion, uint ApiVersion);

		[DllImport("C:\\Program Files (x86)\\GODIAG\\GODIAG J2534 Driver\\GODIAG_PT32.dll")]
		private static extern uint PassThruIoctl(uint ChannelID, uint IoctlID, uint pInput, uint pOutput);

		/// <summary>
		/// Passes a null name and a 4-byte slot that the driver writes the device id into. The id
		/// is read back even when the status is non-zero, so check the result before using it.
		/// </summary>
		public static unsafe uint OpenDevice(out uint pDeviceID)
		{
			void* name = null;
			IntPtr deviceIdPtr = Marshal.AllocHGlobal(4);
			uint result = PassThruOpen(name, (uint)(int)deviceIdPtr);
			pDeviceID = (uint)Marshal.PtrToStructure(deviceIdPtr, typeof(uint));
			Marshal.FreeHGlobal(deviceIdPtr);
			return result;
		}

		/// <summary>
		/// Uses the same out-slot pattern as OpenDevice: the channel id comes back through a 4-byte
		/// buffer, and every channel-level call below needs it.
		/// </summary>
		public static uint ConnectChannel(uint DeviceId, uint ProtocolId, uint Flags, uint Baudrate, out uint pChannelId)
		{
			IntPtr channelIdPtr = Marshal.AllocHGlobal(4);
			uint result = PassThruConnect(DeviceId, ProtocolId, Flags, Baudrate, (uint)(int)channelIdPtr);
			pChannelId = (uint)Marshal.PtrToStructure(channelIdPtr, typeof(uint));
			Marshal.FreeHGlobal(channelIdPtr);
			return result;
		}

		public static uint DisconnectChannel(uint ChannelID)
		{
			return PassThruDisconnect(ChannelID);
		}

		public static uint CloseDevice(uint DeviceId)
		{
			return PassThruClose(DeviceId);
		}

		/// <summary>
		/// pNumMsgs goes in as the number of messages the buffer can hold and comes back as the
		/// number the driver stored. The buffer is pNumMsgs × 4152 bytes, so asking for 3 allocates
		/// 12456 bytes, and message i is copied out from offset i × 4152.
		/// </summary>
		public static uint ReadMessages(uint ChannelId, out PASSTHRU_MSG[] pMsg, ref uint pNumMsgs, uint TimeOut)
		{
			PASSTHRU_MSG template = new PASSTHRU_MSG(4128);
			IntPtr msgBuffer = Marshal.AllocHGlobal((short)pNumMsgs * Marshal.SizeOf(template));
			IntPtr countPtr = Marshal.AllocHGlobal(4);
			// The capacity is written into the count slot so the driver knows how many messages it
			// may fill.
			Marshal.StructureToPtr(pNumMsgs, countPtr, fDeleteOld: false);
			uint result = PassThruReadMsgs(ChannelId, (uint)(int)msgBuffer, (uint)(int)countPtr, TimeOut);
			pNumMsgs = (uint)Marshal.PtrToStructure(countPtr, typeof(uint));
			Marshal.FreeHGlobal(countPtr);
			// The returned array has exactly the number of messages read, so it is empty when the
			// driver reports 0.
			pMsg = new PASSTHRU_MSG[pNumMsgs];
			for (uint num = 0u; num < pNumMsgs; num++)
			{
				pMsg[num] = new PASSTHRU_MSG(4128);
				IntPtr msgPtr = new IntPtr((uint)(int)msgBuffer + num * (uint)Marshal.SizeOf(template));
				pMsg[num] = (PASSTHRU_MSG)Marshal.PtrToStructure(msgPtr, typeof(PASSTHRU_MSG));
			}
			Marshal.FreeHGlobal(msgBuffer);
			return result;
		}

		/// <summary>
		/// pMsg must hold at least pNumMsgs entries. They are packed at 4152-byte steps before the
		/// call, and pNumMsgs is then overwritten with the count the driver reports back.
		/// </summary>
		public static uint WriteMessages(uint ChannelID, PASSTHRU_MSG[] pMsg, ref uint pNumMsgs, uint Timeout)
		{
			PASSTHRU_MSG template = new PASSTHRU_MSG(4128);
			IntPtr msgBuffer = Marshal.AllocHGlobal((short)pNumMsgs * Marshal.SizeOf(template));
			IntPtr countPtr = Marshal.AllocHGlobal(4);
			Marshal.StructureToPtr(pNumMsgs, countPtr, fDeleteOld: false);
			for (uint num = 0u; num < pNumMsgs; num++)
			{
				IntPtr msgPtr = new IntPtr((uint)(int)msgBuffer + num * (uint)Marshal.SizeOf(template));
				Marshal.StructureToPtr(pMsg[num], msgPtr, fDeleteOld: false);
			}
			uint result = PassThruWriteMsgs(ChannelID, (uint)(int)msgBuffer, (uint)(int)countPtr, Timeout);
			pNumMsgs = (uint)Marshal.PtrToStructure(countPtr, typeof(uint));
			Marshal.FreeHGlobal(countPtr);
			Marshal.FreeHGlobal(msgBuffer);
			return result;
		}

		/// <summary>
		/// The message is copied to unmanaged memory only for the duration of the call; the id
		/// returned through pMsgID is the one StopPeriodicMessage takes.
		/// </summary>
		public static uint StartPeriodicMessage(uint ChannelID, PASSTHRU_MSG pMsg, out uint pMsgID, uint TimeInterval)
		{
			IntPtr msgPtr = Marshal.AllocHGlobal(Marshal.SizeOf(new PASSTHRU_MSG(4128)));
			IntPtr msgIdPtr = Marshal.AllocHGlobal(4);
			Marshal.StructureToPtr(pMsg, msgPtr, fDeleteOld: false);
			uint result = PassThruStartPeriodicMsg(ChannelID, (uint)(int)msgPtr, (uint)(int)msgIdPtr, TimeInterval);
			pMsgID = (uint)Marshal.PtrToStructure(msgIdPtr, typeof(uint));
			Marshal.FreeHGlobal(msgIdPtr);
			Marshal.FreeHGlobal(msgPtr);
			return result;
		}

		public static uint StopPeriodicMessage(uint ChannelId, uint MsgID)
		{
			return PassThruStopPeriodicMsg(ChannelId, MsgID);
		}

		/// <summary>
		/// Copies the mask, the pattern and, when needed, the flow-control message, then forwards
		/// them to the six-argument import. The filter id returned through pMsgID is the one
		/// StopMessageFilter expects.
		/// </summary>
		public static unsafe uint StartMessageFilter(uint ChannelID, uint FilterType, PASSTHRU_MSG pMsgMask, PASSTHRU_MSG pMsgPattern, PASSTHRU_MSG pMsgFlowControl, out uint pMsgID)
		{
			IntPtr maskPtr = Marshal.AllocHGlobal(Marshal.SizeOf(pMsgMask));
			Marshal.StructureToPtr(pMsgMask, maskPtr, fDeleteOld: false);
			IntPtr patternPtr = Marshal.AllocHGlobal(Marshal.SizeOf(pMsgPattern));
			Marshal.StructureToPtr(pMsgPattern, patternPtr, fDeleteOld: false);
			IntPtr flowControlPtr;
			// Types 1 and 2 get a null flow-control pointer, so pMsgFlowControl is ignored for
			// them; any other type sends a copy of it.
			if (FilterType == 2 || FilterType == 1)
			{
				flowControlPtr = new IntPtr(null);
			}
			else
			{
				flowControlPtr = Marshal.AllocHGlobal(Marshal.SizeOf(pMsgFlowControl));
				Marshal.StructureToPtr(pMsgFlowControl, flowControlPtr, fDeleteOld: false);
			}
			IntPtr msgIdPtr = Marshal.AllocHGlobal(4);
			uint result = PassThruStartMsgFilter(ChannelID, FilterType, (uint)(int)maskPtr, (uint)(int)patternPtr, (uint)(int)flowControlPtr, (uint)(int)msgIdPtr);
			pMsgID = (uint)Marshal.PtrToStructure(msgIdPtr, typeof(uint));
			Marshal.FreeHGlobal(msgIdPtr);
			Marshal.FreeHGlobal(maskPtr);
			Marshal.FreeHGlobal(patternPtr);
			// FreeHGlobal does nothing on the null pointer from the type 1 or 2 branch, so this
			// one free covers both branches.
			Marshal.FreeHGlobal(flowControlPtr);
			return result;
		}

		public static uint StopMessageFilter(uint ChannelID, uint MsgID)
		{
			return PassThruStopMsgFilter(ChannelID, MsgID);
		}

		/// <summary>
		/// The driver's own six arguments, as pointers the caller has allocated: mask, pattern,
		/// flow control (null for pass and block filters) and the 4-byte slot for the filter id.
		/// </summary>
		public static uint StartMessageFilterBasic(uint ChannelID, uint FilterType, uint pMaskMsg, uint pPatternMsg, uint pFlowControlMsg, uint pMsgID)
		{
			return PassThruStartMsgFilter(ChannelID, FilterType, pMaskMsg, pPatternMsg, pFlowControlMsg, pMsgID);
		}

		/// <summary>
		/// Each of the three version strings is read as null-terminated ANSI text from its own
		/// 255-byte buffer after the call.
		/// </summary>
		public static uint GetVersion(uint DeviceId, out string FirmwareVersion, out string DllVersion, out string ApiVersion)
		{
			IntPtr firmwarePtr = Marshal.AllocHGlobal(255);
			IntPtr dllPtr = Marshal.AllocHGlobal(255);
			IntPtr apiPtr = Marshal.AllocHGlobal(255);
			uint result = PassThruReadVersion(DeviceId, (uint)(int)firmwarePtr, (uint)(int)dllPtr, (uint)(int)apiPtr);
			FirmwareVersion = Marshal.PtrToStringAnsi(firmwarePtr);
			DllVersion = Marshal.PtrToStringAnsi(dllPtr);
			ApiVersion = Marshal.PtrToStringAnsi(apiPtr);
			Marshal.FreeHGlobal(firmwarePtr);
			Marshal.FreeHGlobal(dllPtr);
			Marshal.FreeHGlobal(apiPtr);
			return result;
		}

		/// <summary>
		/// Reads the driver's description as null-terminated ANSI text from a 255-byte buffer; the
		/// status returned is that of this query itself.
		/// </summary>
		public static uint GetLastErrorText(out string pErrorDescription)
		{
			IntPtr descriptionPtr = Marshal.AllocHGlobal(255);
			uint result = PassThruGetLastError((uint)(int)descriptionPtr);
			pErrorDescription = Marshal.PtrToStringAnsi(descriptionPtr);
			Marshal.FreeHGlobal(descriptionPtr);
			return result;
		}

		/// <summary>
		/// Sends ioctl 4 with a one-byte input array holding InputByteParameter and a two-byte
		/// output array, and returns the two bytes the driver writes as Byte0 and Byte1. The
		/// SBYTE_ARRAY headers and the byte buffers they point to all live in unmanaged memory, so
		/// four blocks are freed.
		/// </summary>
		public static uint IoctlReturnBytes(uint ChannelID, byte InputByteParameter, out byte Byte0, out byte Byte1)
		{
			IntPtr inputBytes = Marshal.AllocHGlobal(1);
			SBYTE_ARRAY inputArray = new SBYTE_ARRAY(1u, inputBytes);
			Marshal.WriteByte(inputBytes, InputByteParameter);
			IntPtr outputBytes = Marshal.AllocHGlobal(2);
			SBYTE_ARRAY outputArray = new SBYTE_ARRAY(2u, outputBytes);
			IntPtr inputArrayPtr = Marshal.AllocHGlobal(Marshal.SizeOf(inputArray));
			IntPtr outputArrayPtr = Marshal.AllocHGlobal(Marshal.SizeOf(outputArray));
			Marshal.StructureToPtr(inputArray, inputArrayPtr, fDeleteOld: false);
			Marshal.StructureToPtr(outputArray, outputArrayPtr, fDeleteOld: false);
			uint result = PassThruIoctl(ChannelID, 4u, (uint)(int)inputArrayPtr, (uint)(int)outputArrayPtr);
			Byte0 = Marshal.ReadByte(outputBytes);
			// The second output byte sits one byte past the first.
			Byte1 = Marshal.ReadByte(new IntPtr((uint)(int)outputBytes + 1u));
			Marshal.FreeHGlobal(inputArrayPtr);
			Marshal.FreeHGlobal(outputArrayPtr);
			Marshal.FreeHGlobal(inputBytes);
			Marshal.FreeHGlobal(outputBytes);
			return result;
		}

		/// <summary>
		/// Ioctl 4 takes SBYTE_ARRAYs, not messages: the input one covers the DataSize bytes of
		/// txPassThruMsg, the output one the 4128 data bytes of rxPassThruMsg, whose DataSize is
		/// the count the driver writes back.
		/// </summary>
		public static uint IoctlWithMessage(uint ChannelID, PASSTHRU_MSG txPassThruMsg, out PASSTHRU_MSG rxPassThruMsg)
		{
			rxPassThruMsg = new PASSTHRU_MSG(4128);
			IntPtr txPtr = Marshal.AllocHGlobal(Marshal.SizeOf(txPassThruMsg));
			IntPtr rxPtr = Marshal.AllocHGlobal(Marshal.SizeOf(rxPassThruMsg));
			Marshal.StructureToPtr(txPassThruMsg, txPtr, fDeleteOld: false);
			Marshal.StructureToPtr(rxPassThruMsg, rxPtr, fDeleteOld: false);
			// Offset 24 skips the six 4-byte header fields, so each array points at Data inside
			// the unmanaged copy. For example, a tx DataSize of 3 gives an input array of {3,
			// txPtr + 24}.
			SBYTE_ARRAY inputArray = new SBYTE_ARRAY(txPassThruMsg.DataSize, new IntPtr((uint)(int)txPtr + 24u));
			SBYTE_ARRAY outputArray = new SBYTE_ARRAY(4128u, new IntPtr((uint)(int)rxPtr + 24u));
			IntPtr inputArrayPtr = Marshal.AllocHGlobal(Marshal.SizeOf(inputArray));
			IntPtr outputArrayPtr = Marshal.AllocHGlobal(Marshal.SizeOf(outputArray));
			Marshal.StructureToPtr(inputArray, inputArrayPtr, fDeleteOld: false);
			Marshal.StructureToPtr(outputArray, outputArrayPtr, fDeleteOld: false);
			uint result = PassThruIoctl(ChannelID, 4u, (uint)(int)inputArrayPtr, (uint)(int)outputArrayPtr);
			rxPassThruMsg = (PASSTHRU_MSG)Marshal.PtrToStructure(rxPtr, typeof(PASSTHRU_MSG));
			// The driver rewrites NumOfBytes in the output array header, so the count is read back
			// from outputArrayPtr rather than from the local outputArray.
			rxPassThruMsg.DataSize = ((SBYTE_ARRAY)Marshal.PtrToStructure(outputArrayPtr, typeof(SBYTE_ARRAY))).NumOfBytes;
			Marshal.FreeHGlobal(inputArrayPtr);
			Marshal.FreeHGlobal(outputArrayPtr);
			Marshal.FreeHGlobal(txPtr);
			Marshal.FreeHGlobal(rxPtr);
			return result;
		}

		/// <summary>
		/// Unlike IoctlWithMessage, ioctl 5 receives the addresses of the whole PASSTHRU_MSG
		/// copies, header included. rxPassThruMsg is taken as-is from what the driver leaves at
		/// rxPtr.
		/// </summary>
		public static uint IoctlExchangeMessage(uint ChannelID, PASSTHRU_MSG txPassThruMsg, out PASSTHRU_MSG rxPassThruMsg)
		{
			rxPassThruMsg = new PASSTHRU_MSG(4128);
			IntPtr txPtr = Marshal.AllocHGlobal(Marshal.SizeOf(txPassThruMsg));
			IntPtr rxPtr = Marshal.AllocHGlobal(Marshal.SizeOf(rxPassThruMsg));
			Marshal.StructureToPtr(txPassThruMsg, txPtr, fDeleteOld: false);
			uint result = PassThruIoctl(ChannelID, 5u, (uint)(int)txPtr, (uint)(int)rxPtr);
			rxPassThruMsg = (PASSTHRU_MSG)Marshal.PtrToStructure(rxPtr, typeof(PASSTHRU_MSG));
			Marshal.FreeHGlobal(txPtr);
			Marshal.FreeHGlobal(rxPtr);
			return result;
		}

		/// <summary>
		/// Wraps the single SCONFIG in a one-entry SCONFIG_LIST and passes the list's address as
		/// the ioctl 2 input, with a null output.
		/// </summary>
		public static unsafe uint SetConfig(uint ChannelID, SCONFIG config)
		{
			IntPtr configPtr = Marshal.AllocHGlobal(Marshal.SizeOf(config));
			Marshal.StructureToPtr(config, configPtr, fDeleteOld: false);
			SCONFIG_LIST configList = new SCONFIG_LIST(1u, configPtr);
			IntPtr configListPtr = Marshal.AllocHGlobal(Marshal.SizeOf(configList));
			Marshal.StructureToPtr(configList, configListPtr, fDeleteOld: false);
			IntPtr output = new IntPtr(null);
			uint result = PassThruIoctl(ChannelID, 2u, (uint)(int)configListPtr, (uint)(int)output);
			Marshal.FreeHGlobal(configPtr);
			Marshal.FreeHGlobal(configListPtr);
			return result;
		}

		/// <summary>
		/// Sends one byte as a one-entry SBYTE_ARRAY with ioctl 12 and a null output; freeing that
		/// null output does nothing.
		/// </summary>
		public static unsafe uint IoctlSetByteValue(uint ChannelID, byte OutputByteParameter)
		{
			IntPtr bytePtr = Marshal.AllocHGlobal(1);
			SBYTE_ARRAY byteArray = new SBYTE_ARRAY(1u, bytePtr);
			Marshal.WriteByte(bytePtr, OutputByteParameter);
			IntPtr byteArrayPtr = Marshal.AllocHGlobal(Marshal.SizeOf(byteArray));
			Marshal.StructureToPtr(byteArray, byteArrayPtr, fDeleteOld: false);
			IntPtr output = new IntPtr(null);
			uint result = PassThruIoctl(ChannelID, 12u, (uint)(int)byteArrayPtr, (uint)(int)output);
			Marshal.FreeHGlobal(byteArrayPtr);
			Marshal.FreeHGlobal(bytePtr);
			Marshal.FreeHGlobal(output);
			return result;
		}

		/// <summary>
		/// Makes the same ioctl 12 call, with the same one-byte array, as IoctlSetByteValue; only
		/// the order of the frees differs.
		/// </summary>
		public static unsafe uint IoctlSetByteArray(uint ChannelID, byte OutputByteParameter)
		{
			IntPtr bytePtr = Marshal.AllocHGlobal(1);
			SBYTE_ARRAY byteArray = new SBYTE_ARRAY(1u, bytePtr);
			Marshal.WriteByte(bytePtr, OutputByteParameter);
			IntPtr byteArrayPtr = Marshal.AllocHGlobal(Marshal.SizeOf(byteArray));
			Marshal.StructureToPtr(byteArray, byteArrayPtr, fDeleteOld: false);
			IntPtr output = new IntPtr(null);
			uint result = PassThruIoctl(ChannelID, 12u, (uint)(int)byteArrayPtr, (uint)(int)output);
			Marshal.FreeHGlobal(byteArrayPtr);
			Marshal.FreeHGlobal(output);
			Marshal.FreeHGlobal(bytePtr);
			return result;
		}

		/// <summary>
		/// Set config.Parameter before the call. The driver fills Value in the SCONFIG that the
		/// one-entry list points to, and that block is then copied back into config.
		/// </summary>
		public static unsafe uint GetConfig(uint ChannelID, ref SCONFIG config)
		{
			IntPtr configPtr = Marshal.AllocHGlobal(Marshal.SizeOf(config));
			Marshal.StructureToPtr(config, configPtr, fDeleteOld: false);
			SCONFIG_LIST configList = new SCONFIG_LIST(1u, configPtr);
			IntPtr configListPtr = Marshal.AllocHGlobal(Marshal.SizeOf(configList));
			Marshal.StructureToPtr(configList, configListPtr, fDeleteOld: false);
			IntPtr output = new IntPtr(null);
			uint result = PassThruIoctl(ChannelID, 1u, (uint)(int)configListPtr, (uint)(int)output);
			config = (SCONFIG)Marshal.PtrToStructure(configPtr, typeof(SCONFIG));
			Marshal.FreeHGlobal(configPtr);
			Marshal.FreeHGlobal(configListPtr);
			return result;
		}

		/// <summary>
		/// Ioctl 7 with null input and output. ClearRxBuffer, ClearPeriodicMessages,
		/// ClearMessageFilters and ClearFunctionalLookupTable differ only in the ioctl number, 8 to
		/// 11.
		/// </summary>
		public static unsafe uint ClearTxBuffer(uint ChannelID)
		{
			IntPtr val = new IntPtr(null);
			return PassThruIoctl(ChannelID, 7u, (uint)(int)val, (uint)(int)val);
		}

		public static unsafe uint ClearRxBuffer(uint ChannelID)
		{
			IntPtr val = new IntPtr(null);
			return PassThruIoctl(ChannelID, 8u, (uint)(int)val, (uint)(int)val);
		}

		public static unsafe uint ClearPeriodicMessages(uint ChannelID)
		{
			IntPtr val = new IntPtr(null);
			return PassThruIoctl(ChannelID, 9u, (uint)(int)val, (uint)(int)val);
		}

		public static unsafe uint ClearMessageFilters(uint ChannelID)
		{
			IntPtr val = new IntPtr(null);
			return PassThruIoctl(ChannelID, 10u, (uint)(int)val, (uint)(int)val);
		}

		public static unsafe uint ClearFunctionalLookupTable(uint ChannelID)
		{
			IntPtr val = new IntPtr(null);
			return PassThruIoctl(ChannelID, 11u, (uint)(int)val, (uint)(int)val);
		}

		/// <summary>
		/// Ioctl 3 writes a 4-byte value into valuePtr, which is returned as MilliVolts, so a
		/// reading of 12600 means 12.6 V; the null input needs no buffer.
		/// </summary>
		public static unsafe uint ReadBatteryVoltage(uint ChannelID, out uint MilliVolts)
		{
			IntPtr input = new IntPtr(null);
			IntPtr valuePtr = Marshal.AllocHGlobal(4);
			uint result = PassThruIoctl(ChannelID, 3u, (uint)(int)input, (uint)(int)valuePtr);
			MilliVolts = (uint)Marshal.PtrToStructure(valuePtr, typeof(uint));
			Marshal.FreeHGlobal(valuePtr);
			Marshal.FreeHGlobal(input);
			return result;
		}
	}
}
