using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using EcuCommunication;

namespace TELDETRO
{
    /// <summary>
    /// Cherche quels calculateurs du modèle choisi (AppState.CarModelEcu) répondent à leur requête
    /// d'identification, et remplit les listes que lisent le menu, Menu_Select_ECU, Menu_Actions et
    /// Menu_Tests; DialogNoEcuPresent quand aucun ne répond.
    /// </summary>
    public sealed partial class DetectionECU : Page
    {
        private bool clearHistory;
        private BackgroundWorker worker;
        /// <summary>
        /// One line per ECU of the model, written by the worker and shown when it completes.
        /// </summary>
        private List<string> results = new List<string>();

        public DetectionECU(bool clearHistory)
        {
            InitializeComponent();
            this.clearHistory = clearHistory;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (clearHistory)
                while (NavigationService.RemoveBackEntry() != null) ;
            AppState.AppendLog("------", false);
            AppState.AppendLog("Détection des calculateurs", false);
            AppState.AppendLog("------", false);
            lb_status.Content = "Détection des calculateurs...";
            bt_retour.IsEnabled = false;
            lb_ecus.Items.Clear();
            results.Clear();
            worker = new BackgroundWorker();
            worker.DoWork += Detection_DoWork;
            worker.RunWorkerCompleted += Detection_Completed;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Each ECU gets its identification request at its address, up to three times; it is
        /// present when the reply holds the positive answer (the request's service + 0x40).
        /// </summary>
        private void Detection_DoWork(object sender, DoWorkEventArgs e)
        {
            List<EcuController> found = new List<EcuController>();
            AppState.OpenInterface();
            foreach (ECU ecu in AppState.CarModelEcu)
            {
                string request = ecu.GENECU_Identification;
                int service = AppState.ParseHexByte(request.Substring(0, 2));
                string positive = (service + 0x40).ToString("X2");
                AppState.InitDiagMode(ecu.ECU_ECU_Address, string.Empty);
                Reply reply;
                int i = 0;
                do
                {
                    AppState.ResetInterface();
                    i++;
                    AppState.SendCommand(request);
                    AppState.ReadResponseFrame(out reply, AppState.ShortTimeoutMs);
                    ecu.ECU_ECU_Position_OK = reply.text.Contains(positive);
                    AppState.AppendLog(ecu.ECU_ECU_Name + " " + i.ToString() + " : " + request + " => " + reply.text, true);
                } while (!ecu.ECU_ECU_Position_OK && i < 3);
                results.Add(ecu.ECU_ECU_Name + " (" + ecu.ECU_ECU_Address + ") : " + (ecu.ECU_ECU_Position_OK ? "présent" : "absent"));
                if (ecu.ECU_ECU_Position_OK)
                {
                    EcuController controller = new EcuController();
                    controller.SetKeyColumn(ecu.ECU_ECU_Position);
                    controller.SetDeviceName(ecu.ECU_ECU_Name);
                    controller.SetEcuAddress(ecu.ECU_ECU_Address);
                    controller.SetTesterAddress(string.Empty);
                    controller.SetIdentificationRequest(request);
                    controller.SetPositiveAnswer(positive);
                    // ReadDataByIdentifier (22) is UDS; the other identification requests are KWP on CAN.
                    controller.SetProtocol(service == 0x22 ? "UDS" : "CAN");
                    controller.SetIsConnected(true);
                    found.Add(controller);
                }
            }
            e.Result = found;
        }

        private void Detection_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            List<EcuController> found = new List<EcuController>();
            if (e.Error != null)
                AppState.AppendLog(e.Error.ToString(), true);
            else
                found = (List<EcuController>)e.Result;
            AppState.Ecus = found;
            AppState.EcusDetected = found.Count > 0;
            foreach (string line in results)
                lb_ecus.Items.Add(line);
            lb_status.Content = found.Count.ToString() + " calculateur(s) détecté(s)";
            AppState.AppendLog(lb_status.Content.ToString(), false);
            bt_retour.IsEnabled = true;
            if (found.Count == 0)
            {
                DialogNoEcuPresent dialog = new DialogNoEcuPresent();
                dialog.Owner = Window.GetWindow(this);
                dialog.ShowDialog();
            }
        }

        private void bt_retour_Click(object sender, RoutedEventArgs e)
        {
            // GoBack throws when the history was cleared on load; the menu opens instead.
            try
            {
                NavigationService.GoBack();
            }
            catch
            {
                Selection_ECU next = new Selection_ECU(true);
                NavigationService.Navigate(next);
            }
        }
    }
}
