/*
 * Detects over USB which adapter group answers and which kind of interface it is, when the page
 * loads, then routes the user on. Loading starts a background worker that tries the group saved in
 * the registry, if any, then the entries of AppState.BaudRates in order. For each group it
 * switches the device and probes it with a reset until a read succeeds, then saves the winning
 * group back. When the worker ends, on the UI thread, a failed search navigates to ChoixTechno. A
 * success classifies the adapter from the frames it returns, records the detection flags in the
 * registry and navigates to the pending page or to ECU selection, with all device traffic and
 * results passing through the shared AppState.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TELDETRO;

namespace EcuCommunication
{
    public sealed partial class UsbEtape4 : Page
    {
        /// <summary>
        /// Matches ModifyUserInterface so Dispatcher.Invoke can carry the target control and its
        /// text from the worker thread to the UI thread.
        /// </summary>
        private delegate void ControlTextUpdater(Control control, string valeur);

        /// <summary>
        /// Created anew on every page load from the UI thread, so DoWork runs the group search on a
        /// pool thread and the completion handler runs back on the UI thread.
        /// </summary>
        private BackgroundWorker bw_DetectInterface;

        /// <summary>
        /// Set true by DoWork only when a group answers the probe; the completion handler branches
        /// on it.
        /// </summary>
        private bool groupFound;

        public UsbEtape4()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Reset before the worker starts so a page shown again doesn't carry over the previous
            // result.
            groupFound = false;
            try
            {
                bw_DetectInterface = new BackgroundWorker();
                bw_DetectInterface.DoWork += Bw_DetectInterface_DoWork;
                bw_DetectInterface.RunWorkerCompleted += Bw_DetectInterface_RunWorkerCompleted;
                // Returns at once; the search continues in DoWork and
                // Bw_DetectInterface_RunWorkerCompleted picks up the outcome.
                bw_DetectInterface.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                AppState.AppendLog("\n Erreur Dans le check type Interface :", false);
                AppState.AppendLog(ex.ToString(), false);
                // Failures while setting up the worker are logged, then rethrown to whoever raised
                // the Loaded event.
                throw;
            }
        }

        private void Bw_DetectInterface_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The status label belongs to the UI thread, so text changes from this worker go
                // through Dispatcher.Invoke with this delegate.
                ControlTextUpdater method = ModifyUserInterface;
                base.Dispatcher.Invoke(method, statusLabel, "Recherche du PassThru Usb.");
                // 0 means no usable stored group. ReadStoredGroup returns it for a missing key, a
                // missing value or text that won't convert, and a failed full search stores it.
                int savedGroup = ReadStoredGroup();
                if (savedGroup != 0)
                {
                    SwitchGroup(savedGroup);
                    // A stored group that answers skips the scan entirely; ProbeGroup has already
                    // saved it again.
                    if (ProbeGroup())
                    {
                        groupFound = true;
                        AppState.AppendLog("Changement Groupe " + savedGroup + ".", false);
                        base.Dispatcher.Invoke(method, statusLabel, "Changement Groupe " + savedGroup + ".");
                        return;
                    }
                    AppState.AppendLog("\nGroupe " + savedGroup + ".", false);
                    // The device is closed and the worker pauses a second before the scan switches
                    // it again, the same as between scan attempts below.
                    AppState.Device.Close();
                    Thread.Sleep(1000);
                }
                else
                {
                    AppState.AppendLog("\nRecherche du groupe.", false);
                }
                // Groups are tried in array order and the first whose probe succeeds wins; an
                // empty array goes straight to the failure path below.
                for (int i = 0; i < AppState.BaudRates.Length; i++)
                {
                    SwitchGroup(AppState.BaudRates[i]);
                    if (!ProbeGroup())
                    {
                        AppState.AppendLog("\nGroupe " + AppState.BaudRates[i] + " non reconnu.", false);
                        // The device stays open after the last failed group. With three rates, it
                        // is closed after i = 0 and i = 1 but not after i = 2.
                        if (i < AppState.BaudRates.Length - 1)
                        {
                            AppState.Device.Close();
                            Thread.Sleep(1000);
                        }
                        continue;
                    }
                    groupFound = true;
                    AppState.AppendLog("Changement Groupe " + AppState.BaudRates[i] + ".", false);
                    base.Dispatcher.Invoke(method, statusLabel, "Changement Groupe " + AppState.BaudRates[i] + ".");
                    // SwitchGroup has just set BaudRate to BaudRates[i], so this stores the group
                    // that answered.
                    WriteStoredGroup(AppState.BaudRate);
                    AppState.AppendLog("\nGroupe enregistre : " + AppState.BaudRate, false);
                    return;
                }
                AppState.AppendLog("\nErreur Technologie Non reconnue.", false);
                // Storing 0 makes the next run skip the stored-group attempt and go straight to
                // the scan.
                WriteStoredGroup(0);
                MessageBox.Show("Technologie non reconnue.", "Interface.", MessageBoxButton.OK, MessageBoxImage.Hand);
                AppState.IsRetryEnabled = false;
            }
            catch (Exception ex)
            {
                // Errors are only logged and groupFound keeps whatever value it had reached, so
                // the completion handler still routes on it.
                AppState.AppendLog("Erreur Dans le check type Interface :", false);
                AppState.AppendLog(ex.ToString(), false);
            }
        }

        private void Bw_DetectInterface_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // groupFound is written only on the worker thread. It is read here after DoWork has
            // finished, and it stays false if no group answered or DoWork threw.
            if (!groupFound)
            {
                ChoixTechno ct = new ChoixTechno();
                NavigationService.Navigate(ct);
                return;
            }
            statusLabel.Content = "";
            // Both steps read more frames from the device that answered. SelectTechnology sets
            // SelectedInterface, which the Info8Bits check below depends on.
            SelectTechnology();
            // The Car Check flags read by IsLogging.
            SaveDetectionResults();
            if (AppState.SelectedInterface == Interface.ELM_Usb_8bits && Info8Bits.IsWanted())
            {
                // ShowDialog is modal, so navigation waits until the user closes this window.
                new Info8Bits().ShowDialog();
            }
            // With IsLogging set, navigation returns to PendingPage. Otherwise the Registration
            // window opens and ECU selection starts with true.
            if (AppState.IsLogging)
            {
                AppState.MustConnectInterface = false;
                NavigationService.Navigate(AppState.PendingPage);
                return;
            }
            MessageBox.Show("Car Check Non Present.", "Interface.", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            Registration registration = new Registration();
            registration.Show();
            registration.Activate();
            Selection_ECU nextpage_selection_ECU_DTC_ON = new Selection_ECU(true);
            NavigationService.Navigate(nextpage_selection_ECU_DTC_ON);
        }

        /// <summary>
        /// Only a Label is handled: as yields null for any other control, and the resulting
        /// exception is caught and logged instead of reaching the dispatcher.
        /// </summary>
        private void ModifyUserInterface(Control control, string valeur)
        {
            try
            {
                (control as Label).Content = valeur;
            }
            catch (Exception ex)
            {
                AppState.AppendLog("\n Erreur Dans le modifyUI : ", false);
                AppState.AppendLog(ex.ToString(), false);
            }
        }

        private void SwitchGroup(int groupe)
        {
            // BaudRate is set before the switch, so it names the group being tried even if
            // the switch throws. A failed switch shuts the application down.
            AppState.BaudRate = groupe;
            try
            {
                // When this throws, the catch below logs, shows the error and asks for shutdown,
                // yet control still returns to the caller, which goes on to ProbeGroup.
                AppState.Device.SwitchGroupIso(AppState.AdapterPort, groupe);
            }
            catch (Exception ex)
            {
                AppState.AppendLog("Erreur Dans le chgt de Groupe :", false);
                AppState.AppendLog(ex.ToString(), false);
                MessageBox.Show(ex.Message, "Erreur Interface", MessageBoxButton.OK, MessageBoxImage.Hand);
                AppState.IsRetryEnabled = false;
                // SwitchGroup runs on the detection worker: the shutdown goes to the UI thread.
                base.Dispatcher.Invoke(new Action(Application.Current.Shutdown));
            }
        }

        private bool ProbeGroup()
        {
            try
            {
                // The loop runs at most twice: attempt goes 1, then 2, and the increment to 3 ends
                // it.
                int attempt = 1;
                ControlTextUpdater method = ModifyUserInterface;
                base.Dispatcher.Invoke(method, statusLabel, "Recherche ECU sur le Groupe " + AppState.BaudRate + ".");
                do
                {
                    AppState.Device.Flush();
                    // The adapter speaks only when spoken to, and the purge drops what came
                    // before it: its reset command goes now, so its echo, banner and prompt are
                    // what the read below waits for.
                    AppState.Device.WriteLine("ATZ");
                    AppState.AppendLog("reset le 27-11-18", true);
                    // MessageCount goes to ReadFrames by ref and the loop below uses it as the
                    // number of frames received, so it is set back to 2 before every read.
                    AppState.MessageCount = 2u;
                    // The probe waits a fixed 3000 here, while the later classification reads use
                    // AppState.ShortTimeoutMs.
                    AppState.LastError = AppState.Device.ReadFrames(out AppState.Responses, ref AppState.MessageCount, 3000u);
                    AppState.AppendLog("\n J2534Error = " + AppState.LastError, true);
                    AppState.AppendLog("\n number of message(s) received = " + AppState.MessageCount, false);
                    for (int i = 0; i < AppState.MessageCount; i++)
                    {
                        AppState.AppendLog("\n Msg[" + i + "], RxStatus = " + AppState.Responses[i].offset + ", msgdata = " + AppState.Responses[i].text, true);
                    }
                    // Success depends only on the error code, not on what the frames contain; the
                    // answering group is saved at once.
                    if (AppState.LastError == 0)
                    {
                        WriteStoredGroup(AppState.BaudRate);
                        return true;
                    }
                    attempt++;
                }
                while (attempt < 3);
                return false;
            }
            catch (Exception ex)
            {
                AppState.AppendLog("Erreur Dans le chgt de Groupe :", false);
                AppState.AppendLog(ex.ToString(), false);
                // Any exception counts as no answer, so the caller moves on to the next group.
                return false;
            }
        }

        /// <summary>
        /// Returns 0 for a missing key (the null key throws and is caught), for a missing value
        /// (Convert.ToInt32 of null gives 0), or for text that is not a number.
        /// </summary>
        protected int ReadStoredGroup()
        {
            RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;
            try
            {
                using (RegistryKey registryKey = currentUser.OpenSubKey("Software\\FichiersConfig\\InterfaceVoiture", writable: true))
                {
                    return Convert.ToInt32(registryKey.GetValue("TechnoVoiture"));
                }
            }
            catch
            {
                return 0;
            }
        }

        protected void WriteStoredGroup(int groupe)
        {
            RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;
            // Opened writable and created when absent, so the first run on a machine can still
            // store the group.
            RegistryKey registryKey = currentUser.OpenSubKey("Software\\FichiersConfig\\InterfaceVoiture", writable: true);
            if (registryKey == null)
            {
                registryKey = currentUser.CreateSubKey("Software\\FichiersConfig\\InterfaceVoiture");
            }
            // The group is stored as a string. ReadStoredGroup converts it back with
            // Convert.ToInt32.
            registryKey.SetValue("TechnoVoiture", groupe.ToString());
            registryKey.Close();
        }

        protected void SelectTechnology()
        {
            // The adapter is classified from reads in order. Frames containing the first pattern
            // mean STN_Usb_16_bits, frames from a second read containing the other pattern mean
            // MPM_COM_Usb, and anything else, including a read that returns no frames, falls back
            // to ELM_Usb_8bits.
            AppState.Device.Flush();
            AppState.AppendLog("reset le 27-11-18", true);
            AppState.MessageCount = 2u;
            AppState.LastError = AppState.Device.ReadFrames(out AppState.Responses, ref AppState.MessageCount, AppState.ShortTimeoutMs);
            AppState.AppendLog("\n J2534Error = " + AppState.LastError, false);
            AppState.AppendLog("\n number of message(s) received = " + AppState.MessageCount, false);
            for (int i = 0; i < AppState.MessageCount; i++)
            {
                AppState.AppendLog("\n Msg[" + i + "], RxStatus = " + AppState.Responses[i].offset + ", msgdata = " + AppState.Responses[i].text, true);
                if (AppState.Responses[i].text.Contains("92 76 16"))
                {
                    // All three branches write the same library name before saving the setting;
                    // only SelectedInterface differs.
                    AppState.WriteBoxedLine("UniPro_32.dll");
                    AppState.SelectedInterface = Interface.STN_Usb_16_bits;
                    // A failed save is only logged; the chosen interface stays set in AppState.
                    if (AppState.SaveInterfaceSetting())
                    {
                        AppState.AppendLog("\n Interface OK", false);
                    }
                    else
                    {
                        AppState.AppendLog("\n NOK", false);
                    }
                    return;
                }
            }
            // The first read matched nothing, so a fresh read is checked for the MPM_COM_Usb
            // pattern.
            AppState.Device.Flush();
            AppState.AppendLog("reset le 27-11-18", true);
            AppState.MessageCount = 2u;
            AppState.LastError = AppState.Device.ReadFrames(out AppState.Responses, ref AppState.MessageCount, AppState.ShortTimeoutMs);
            AppState.AppendLog("\n J2534Error = " + AppState.LastError, false);
            AppState.AppendLog("\n number of message(s) received = " + AppState.MessageCount, false);
            for (int j = 0; j < AppState.MessageCount; j++)
            {
                AppState.AppendLog("\n Msg[" + j + "], RxStatus = " + AppState.Responses[j].offset + ", msgdata = " + AppState.Responses[j].text, true);
                if (AppState.Responses[j].text.Contains("92 16 16 26"))
                {
                    AppState.WriteBoxedLine("UniPro_32.dll");
                    AppState.SelectedInterface = Interface.MPM_COM_Usb;
                    if (AppState.SaveInterfaceSetting())
                    {
                        AppState.AppendLog("\n Interface OK", false);
                    }
                    else
                    {
                        AppState.AppendLog("\n NOK", false);
                    }
                    return;
                }
            }
            AppState.WriteBoxedLine("UniPro_32.dll");
            AppState.SelectedInterface = Interface.ELM_Usb_8bits;
            if (AppState.SaveInterfaceSetting())
            {
                AppState.AppendLog("\n Interface OK", false);
            }
            else
            {
                AppState.AppendLog("\n NOK", false);
            }
        }

        protected void SaveDetectionResults()
        {
            // The three flags are cleared first so values from an earlier detection can't survive.
            // Afterwards IsSlowLink and UseLongWait are never both true, because UseLongWait is
            // set only when IsSlowLink stayed false.
            AppState.IsSlowLink = false;
            AppState.IsKeepAlive = false;
            AppState.UseLongWait = false;
            AppState.Device.Flush();
            AppState.AppendLog("reset le 27-11-18", true);
            AppState.MessageCount = 2u;
            AppState.LastError = AppState.Device.ReadFrames(out AppState.Responses, ref AppState.MessageCount, AppState.ShortTimeoutMs);
            AppState.AppendLog("\n J2534Error = " + AppState.LastError, true);
            AppState.AppendLog("\n number of message(s) received = " + AppState.MessageCount, true);
            for (int i = 0; i < AppState.MessageCount; i++)
            {
                AppState.AppendLog("\n Msg[" + i + "], RxStatus = " + AppState.Responses[i].offset + ", msgdata = " + AppState.Responses[i].text, true);
                if (!AppState.Responses[i].text.Contains("92 76 16"))
                {
                    continue;
                }
                AppState.AppendLog("\n ******************", false);
                AppState.AppendLog("\n Car Check USB", false);
                AppState.AppendLog("\n ******************", false);
                // The same pattern that SelectTechnology maps to STN_Usb_16_bits sets IsSlowLink
                // here, and a further read decides IsKeepAlive.
                AppState.IsSlowLink = true;
                AppState.Device.Flush();
                AppState.AppendLog("reset le 27-11-18", true);
                AppState.MessageCount = 2u;
                AppState.LastError = AppState.Device.ReadFrames(out AppState.Responses, ref AppState.MessageCount, AppState.ShortTimeoutMs);
                for (i = 0; i < AppState.MessageCount; i++)
                {
                    // IsKeepAlive becomes true if any frame of this read contains the pattern.
                    if (AppState.Responses[i].text.Contains("00 94"))
                    {
                        AppState.IsKeepAlive = true;
                    }
                }
                if (AppState.IsKeepAlive)
                {
                    AppState.AppendLog("\n **********************************", false);
                    AppState.AppendLog("\n CarCheck PortCOM", false);
                    AppState.AppendLog("\n **********************************", false);
                }
                else
                {
                    AppState.AppendLog("\n **********************************", false);
                    AppState.AppendLog("\n Pas de CarCheck COM", false);
                    AppState.AppendLog("\n **********************************", false);
                }
            }
            // Another read is checked, for the pattern SelectTechnology maps to MPM_COM_Usb, only
            // when no slow link was found.
            if (!AppState.IsSlowLink)
            {
                AppState.Device.Flush();
                AppState.AppendLog("reset le 27-11-18", true);
                AppState.MessageCount = 2u;
                AppState.LastError = AppState.Device.ReadFrames(out AppState.Responses, ref AppState.MessageCount, AppState.ShortTimeoutMs);
                AppState.AppendLog("\n J2534Error = " + AppState.LastError, true);
                AppState.AppendLog("\n number of message(s) received = " + AppState.MessageCount, true);
                for (int j = 0; j < AppState.MessageCount; j++)
                {
                    AppState.AppendLog("\n Msg[" + j + "], RxStatus = " + AppState.Responses[j].offset + ", msgdata = " + AppState.Responses[j].text, true);
                    if (AppState.Responses[j].text.Contains("92 16 16 26"))
                    {
                        AppState.AppendLog("\n ******************", false);
                        AppState.AppendLog("\n Car Check USB COM", false);
                        AppState.AppendLog("\n **********************************", false);
                        AppState.UseLongWait = true;
                    }
                }
                if (!AppState.UseLongWait)
                {
                    AppState.AppendLog("\n ******************", false);
                    AppState.AppendLog("\n Pas de CarCheck Present", false);
                    AppState.AppendLog("\n ******************", false);
                }
            }
            RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;
            RegistryKey registryKey = currentUser.OpenSubKey("Software\\FichiersConfig\\InterfaceVoiture", writable: true);
            if (registryKey == null)
            {
                registryKey = currentUser.CreateSubKey("Software\\FichiersConfig\\InterfaceVoiture");
            }
            // IsSlowLink is stored as its string form, while UseLongWait is passed as the bool
            // itself.
            registryKey.SetValue("Car_Check_USB", AppState.IsSlowLink.ToString());
            registryKey.SetValue("Car_Check_Machine", AppState.UseLongWait);
            registryKey.Close();
        }
    }
}
