/*
 * Reads the port, baud rate, protocol and interface number from the command line into public
 * static fields, then starts the main form. The other static fields hold J2534 handles and message
 * buffers that this code leaves at their defaults.
 */
using System;
using System.Windows.Forms;
using CanMonitor;

namespace CanMonitor
{
    static class Program
    {
        public enum Interface
        {
            Inconnue,
            ELM_undefined,
            ELM_Usb_8bits,
            ELM_Bluetooth_8bits,
            STN_Usb_16_bits,
            STN_Bluetooth_16bits,
            MPM_COM_Usb,
            MPM_COM_Bluetooth,
            USBCAN_2A,
            GODIAG_J2534
        };
        public static uint DeviceID;
        public static uint ChannelID;
        public static uint MsgID;
        public static uint FilterID;
        public static uint Resultat;
        public static WrapperClickJ2534.PASSTHRU_MSG msgMask;
        public static WrapperClickJ2534.PASSTHRU_MSG msgPattern;
        public static WrapperClickJ2534.PASSTHRU_MSG msgFlowControl;         // used only for ISO15765 flow control
        public static WrapperClickJ2534.PASSTHRU_MSG[] Message = null;
        public static WrapperClickJ2534.PASSTHRU_MSG msg;
        public static WrapperClickJ2534.PASSTHRU_MSG[] tx_Message = null;
        public static ELM_MSG mon_message;

        public static string PortName = "";
        public static int BaudRate = 0;
        public static int ProtocolID = 0;
        public static int InterfaceID = 0;
        public static bool Recup_param_OK = false;
        public static Interface Current_Interface = Interface.Inconnue;


        [STAThread]
        static void Main(string[] args)
        {
            try 
            { 
                // A missing or non-numeric argument throws here, so earlier fields may already be
                // assigned even though Recup_param_OK ends up false.
                PortName = args[0];
                BaudRate = Convert.ToInt32(args[1]);
                ProtocolID = Convert.ToInt32(args[2]);
                InterfaceID = Convert.ToInt32(args[3]);
                // The cast is not range-checked: 9 maps to GODIAG_J2534, but 12 gives an Interface
                // value with no name.
                Current_Interface = (Interface)InterfaceID;
                Recup_param_OK = true;
            }
            catch  {
                Recup_param_OK = false;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The form starts whether or not parsing succeeded, and Recup_param_OK records which
            // case happened.
            Application.Run(new Form_maitre());
        }
    }
}
