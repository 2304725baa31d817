/*
 * Starts the USB step sequence that continues in UsbEtape1. On the button, it lists Plug and Play
 * devices through a WMI query on Win32_PnPEntity and shows a warning if any device description
 * contains 'PCAN'. It then stores the serial port names present at that moment in
 * AppState.EarlierPortNames and navigates on. The hyperlink handler opens the clicked address
 * outside the application.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace TELDETRO
{
    /// <summary>
    /// Logique d'interaction pour UsbEtape0.xaml
    /// </summary>
    public sealed partial class UsbEtape0 : Page
    {
        public UsbEtape0()
        {
            
            InitializeComponent();
       
            
        }
        #region /////////////////////////////VERIFICATION DU NOMBRE DE TERMINAL USB/////////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Each StringTriple holds Caption, Name and Description in that order, and any of them may
        /// be null. A failure in the query or the loop is swallowed, and the devices read so far
        /// are returned, possibly none.
        /// </summary>
        private List<StringTriple> ObtenirListePorts()
        {
          
                List<StringTriple> ports = new List<StringTriple>();

                try
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"select Name,Caption,Description, CreationClassName from Win32_PnPEntity "))
                    {
                        ManagementObjectCollection collection = searcher.Get();
                        foreach (ManagementObject device in collection)
                        {
                            ports.Add(new StringTriple((string)device.GetPropertyValue("Caption"), (string)device.GetPropertyValue("Name"), (string)device.GetPropertyValue("Description")));
                        }
                        collection.Dispose();

                    }



                }
                catch { };
                return ports;
            
        }


        #endregion ////////////////////////////////////////////////////FIN : VERIFICATION DU NOMBRE DE TERMINAL USB/////////////////////////////////////////////////////////////////

        #region //////////////////////////////////Programmation evenements boutons//////////////////////
        private void Cliquer(object sender, RoutedEventArgs e)
        {
            try
            {
                List<StringTriple> liste_port = ObtenirListePorts();
                bool Is_connected = false;
                foreach (StringTriple element in liste_port)
                {
                    // The OR accumulates over every device, so one matching description is enough;
                    // the null check covers devices without a Description.
                    Is_connected = Is_connected | (element.GetDescription() != null && element.GetDescription().Contains("PCAN"));
                }
                if (Is_connected)
                {
                    MessageBox.Show("Attention : Le pilote du dispositif de diagnostic n'est pas installé.", "système de diagnostic", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                
            }
            catch { };
            
            // Outside the try, so the port snapshot and navigation happen even when the WMI check
            // failed.
            AppState.EarlierPortNames = System.IO.Ports.SerialPort.GetPortNames();// memorise les ports avant l'installtion du peack

            UsbEtape1 nextPage = new UsbEtape1();
            NavigationService.Navigate(nextPage);
        }


        private void Get_Info(object sender, RequestNavigateEventArgs e)
        {
            // Hands the link's absolute URI to Process.Start; setting Handled keeps the Hyperlink
            // from also navigating the page frame.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;

        }
        #endregion ////////////////////////////////////FIN////////////////////////////////////////
    }
}
