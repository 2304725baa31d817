using System.Windows;
using System.Windows.Controls;

namespace EcuCommunication
{
    /// <summary>
    /// Enumération interface.
    /// </summary>
    public enum Interface
    {
        /// <summary>
        /// interface inconnue
        /// </summary>
        Inconnue,
        /// <summary>
        /// ELM indéfini
        /// </summary>
        ELM_undefined,
        /// <summary>
        /// ELM USB 8 bits
        /// </summary>
        ELM_Usb_8bits, 
        /// <summary>
        /// ELM Bluetooth 8 bits.
        /// </summary>
        ELM_Bluetooth_8bits, 
        /// <summary>
        /// STN USB 16 bits pour protocole CAN
        /// </summary>
        STN_Usb_16_bits,
        /// <summary>
        /// STN Bluetooth 16 bits
        /// </summary>
        STN_Bluetooth_16bits,
        /// <summary>
        /// Module port COM USB
        /// </summary>
        MPM_COM_Usb, 
        /// <summary>
        /// Module port COM bluetooth
        /// </summary>
        MPM_COM_Bluetooth,
        /// <summary>
        /// Module Bluetooth port COM distant pour diagnostic non liée à un véhicule
        /// </summary>
        BTM_Bluetooth, 
        /// <summary>
        /// Interface PEAK-system USBCAN_2A
        /// </summary>
        USBCAN_2A,
        /// <summary>
        /// Interface GODIAG.
        /// </summary>
        GODIAG_J2534,        
    }
}
