/*
 * Once loaded, this page can empty the back-navigation history. It then uses the calibration name
 * passed to the constructor to release the diagnostic adapter, start an external calibration
 * program and shut this application down. The constructor only stores two values, and all the work
 * happens in the Loaded handler. "Validation_Calibration" starts the camera tool, except for the
 * USBCAN-2A and Godiag J2534 adapters. "Radar_Calibration" picks an executable and an argument
 * suffix for each adapter. A failure shows a message and navigates to a new Selection_ECU page
 * instead of exiting.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;
using EcuCommunication;
using System.Threading;

namespace TELDETRO
{
    public sealed partial class Page_redirection : System.Windows.Controls.Page
    {
        #region Fields
        /// <summary>
        /// Read once in Loaded; when true, every back entry is removed, so Back has nothing left to
        /// return to.
        /// </summary>
        private bool clearHistoryOnLoad;
        /// <summary>
        /// Compared with two exact, case-sensitive names in Loaded; any other value, empty
        /// included, skips all launching and leaves only the optional history clearing.
        /// </summary>
        private string calibration = string.Empty;
        #endregion

        #region Constructor
        /// <summary>
        /// When clearHistory is true, the navigation history is cleared once the page loads.
        /// </summary>
        public Page_redirection(bool clearHistory, string calibrationName)
        {
            InitializeComponent();
            clearHistoryOnLoad = clearHistory;
            calibration = calibrationName;
        }
        #endregion

        #region Event Handlers
        private void Page_redirection_Loaded(object sender, RoutedEventArgs e)
        {
            if (clearHistoryOnLoad)
            {
                // RemoveBackEntry returns null once the back stack is empty, so the loop header
                // removes entries one at a time until none remain; the body has nothing to do.
                for (JournalEntry journalEntry = NavigationService.RemoveBackEntry(); journalEntry != null; journalEntry = NavigationService.RemoveBackEntry())
                {
                }
            }
            if (calibration == "Validation_Calibration")
            {
                try
                {
                    Interface selectedInterface = AppState.SelectedInterface;
                    // These two adapters get no camera tool: the user is told and sent to ECU
                    // selection, and the application keeps running.
                    if (selectedInterface == Interface.USBCAN_2A || selectedInterface == Interface.GODIAG_J2534)
                    {
                        MessageBox.Show(LanguageStrings.CameraUnavailable, LanguageStrings.ErrorCaption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        Selection_ECU selection_ECU = new Selection_ECU(true);
                        NavigationService.Navigate(selection_ECU);
                    }
                    else
                    {
                        Thread.Sleep(500);
                        AppState.AppendLog(LanguageStrings.ReleasingInterface, false);
                        // The device is closed before the child process starts, and that process
                        // receives AdapterPort as the first word of its arguments, for example
                        // "COM3 " followed by CameraArguments.
                        AppState.Device.Close();
                        ProcessStartInfo start = new ProcessStartInfo
                        {
                            FileName = "COM_Visualisation.exe",
                            WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                            Arguments = AppState.AdapterPort + " " + LanguageStrings.CameraArguments
                        };
                        Process.Start(start);
                        // Cleared just before Shutdown, so anything reading it while the
                        // application exits sees false.
                        AppState.IsRetryEnabled = false;
                        Application.Current.Shutdown();
                    }
                }
                catch
                {
                    // Reached by any exception in the try above, whether from closing the device
                    // or from starting the process; the application stays open.
                    MessageBox.Show(LanguageStrings.CameraLaunchFailed, LanguageStrings.ErrorCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
                    Selection_ECU selection_ECU = new Selection_ECU(true);
                    NavigationService.Navigate(selection_ECU);
                }
                // Leaves the handler so the radar checks below are never evaluated after the
                // validation branch has run.
                return;
            }
            if (calibration != "Radar_Calibration")
            {
                return;
            }
            try
            {
                ProcessStartInfo start;
                switch (AppState.SelectedInterface)
                {
                    // Unlike the other branches, this one closes no device and sets neither
                    // WorkingDirectory nor Arguments.
                    case Interface.USBCAN_2A:
                        Thread.Sleep(500);
                        AppState.AppendLog("Launching USBCAN-2A calibration", false);
                        start = new ProcessStartInfo
                        {
                            FileName = "USBCAN_Calibration.exe"
                        };
                        break;
                    case Interface.GODIAG_J2534:
                        Thread.Sleep(500);
                        AppState.AppendLog(LanguageStrings.ReleasingInterface, false);
                        try
                        {
                            // Godiag is released through the J2534 wrapper by DeviceId rather than
                            // through AppState.Device; a failure here is only logged and the
                            // launch still goes ahead.
                            WrapperGodiagJ2534.CloseDevice(AppState.DeviceId);
                            AppState.AppendLog(LanguageStrings.InterfaceReleased, false);
                        }
                        catch
                        {
                            AppState.AppendLog("Godiag J2534API not Found !", false);
                        }
                        start = new ProcessStartInfo
                        {
                            FileName = "ADAS_init_loading.exe",
                            WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                            Arguments = AppState.AdapterPort + " " + LanguageStrings.RadarArguments
                        };
                        // Appended straight after RadarArguments with no separator, so Arguments is
                        // AdapterPort, one space, then both strings joined.
                        start.Arguments += LanguageStrings.RadarGodiagJ2534;
                        break;
                    default:
                        Thread.Sleep(500);
                        AppState.AppendLog(LanguageStrings.RadarLaunching, false);
                        // Any error while closing is swallowed, so the radar tool is started even
                        // if the device could not be closed.
                        try
                        {
                            AppState.Device.Close();
                        }
                        catch { }
                        start = new ProcessStartInfo
                        {
                            FileName = "ADAS_init_loading.exe",
                            WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                            Arguments = AppState.AdapterPort + " " + LanguageStrings.RadarArguments
                        };
                        // Picks the argument suffix per adapter; every interface not listed gets
                        // RadarOtherInterface.
                        switch (AppState.SelectedInterface)
                        {
                            case Interface.ELM_Usb_8bits:
                                start.Arguments += LanguageStrings.RadarElmUsb;
                                break;
                            case Interface.ELM_Bluetooth_8bits:
                                start.Arguments += LanguageStrings.RadarElmBluetooth;
                                break;
                            case Interface.STN_Usb_16_bits:
                                start.Arguments += LanguageStrings.RadarStnUsb;
                                break;
                            case Interface.STN_Bluetooth_16bits:
                                start.Arguments += LanguageStrings.RadarStnBluetooth;
                                break;
                            default:
                                // For example, with AdapterPort "COM3" and an ELM USB adapter,
                                // Arguments becomes "COM3 " followed by RadarArguments and
                                // RadarElmUsb with no space between them.
                                start.Arguments += LanguageStrings.RadarOtherInterface;
                                break;
                        }
                        break;
                }
                // Shutdown runs only if Start returns without throwing; otherwise control moves to
                // the catch below and the application stays open.
                Process.Start(start);
                Application.Current.Shutdown();
            }
            catch
            {
                MessageBox.Show(LanguageStrings.RadarLaunchFailed, LanguageStrings.ErrorCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
                // Logs the caption text rather than any exception detail, so the log does not say
                // which step failed.
                AppState.AppendLog(LanguageStrings.ErrorCaption, false);
                Selection_ECU selection_ECU = new Selection_ECU(true);
                NavigationService.Navigate(selection_ECU);
            }
        }
        #endregion
    }
}
