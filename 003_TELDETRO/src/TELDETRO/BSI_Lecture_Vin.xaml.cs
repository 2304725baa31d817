/*
 * Reads the BSI's VIN on a BackgroundWorker. Page_Loaded logs a header, locks the back button and
 * starts the worker. Lecture_DoWork sets diagnostic addressing, sends AppState.LastCommand until
 * the reply contains AppState.LastResponse, then decodes the hex tokens after the echo.
 * Lecture_Completed runs on the UI thread and shows either the VIN or the raw answer. The worker
 * writes isOk, vin and answer, and the completion handler reads them.
 */
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace TELDETRO
{
    /// <summary>
    /// Lit le VIN du BSI : le menu a copié dans AppState l'adressage du BSI détecté (EcuAddress,
    /// TesterAddress), sa requête d'identification (LastCommand) et la réponse attendue
    /// (LastResponse). Les octets qui suivent l'écho de la requête sont le VIN en ASCII.
    /// </summary>
    public sealed partial class BSI_Lecture_Vin : Page
    {
        private bool clearHistory;
        private BackgroundWorker worker;
        private bool isOk;
        private string vin = string.Empty;
        private string answer = string.Empty;

        public BSI_Lecture_Vin(bool clearHistory)
        {
            InitializeComponent();
            this.clearHistory = clearHistory;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // RemoveBackEntry returns null once the journal is empty, so this loop drops every
            // entry; Back then lands in the catch branch of bt_retour_Click.
            if (clearHistory)
                while (NavigationService.RemoveBackEntry() != null) ;
            AppState.AppendLog("------", false);
            AppState.AppendLog("Lecture VIN", false);
            AppState.AppendLog("------", false);
            lb_status.Content = "Lecture du VIN...";
            bt_retour.IsEnabled = false;
            isOk = false;
            worker = new BackgroundWorker();
            worker.DoWork += Lecture_DoWork;
            worker.RunWorkerCompleted += Lecture_Completed;
            worker.RunWorkerAsync();
        }

        private void Lecture_DoWork(object sender, DoWorkEventArgs e)
        {
            Reply reply;
            AppState.InitDiagMode(AppState.EcuAddress, AppState.TesterAddress);
            int i = 0;
            do
            {
                // Each attempt starts from a reset interface, and the loop stops at the first
                // matching reply or after the fifth attempt.
                AppState.ResetInterface();
                i++;
                AppState.SendCommand(AppState.LastCommand);
                AppState.ReadResponseFrame(out reply, 1000u);
                answer = reply.text;
                isOk = answer.Contains(AppState.LastResponse);
                AppState.AppendLog("VIN " + i.ToString() + " : " + AppState.LastCommand + " => " + answer, true);
            } while (!isOk && i < 5);
            if (!isOk)
                return;
            // The answer repeats the request's identifier after the answer's service byte, so as
            // many tokens as the request holds are skipped.
            string[] tokens = answer.Substring(answer.IndexOf(AppState.LastResponse)).Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            // Example: for request "21 80", skip is 2. The tokens from the match, "61 80 56 46 …",
            // are then read from "56" onward.
            int skip = AppState.LastCommand.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).Length;
            StringBuilder text = new StringBuilder();
            for (int j = skip; j < tokens.Length; j++)
            {
                char c = (char)AppState.ParseHexByte(tokens[j]);
                // Only printable ASCII above space is kept, so padding, spaces and control bytes
                // vanish from the VIN.
                if (c > ' ' && c < 127)
                    text.Append(c);
            }
            vin = text.ToString();
        }

        private void Lecture_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            bt_retour.IsEnabled = true;
            // An exception thrown in Lecture_DoWork arrives here as e.Error; clearing isOk routes
            // the page to the failure message.
            if (e.Error != null)
            {
                AppState.AppendLog(e.Error.ToString(), true);
                isOk = false;
            }
            // A matching answer with no printable bytes after the echo still counts as no VIN.
            if (isOk && vin.Length > 0)
            {
                tb_vin.Text = vin;
                lb_status.Content = "VIN lu";
                AppState.AppendLog("VIN : " + vin, false);
            }
            else
            {
                tb_vin.Text = string.Empty;
                lb_status.Content = "Le BSI ne donne pas de VIN : " + answer;
            }
        }

        private void bt_retour_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NavigationService.GoBack();
            }
            catch
            {
                // GoBack throws when the journal was cleared on load, so the ECU menu opens
                // instead with its history cleared.
                Selection_ECU next = new Selection_ECU(true);
                NavigationService.Navigate(next);
            }
        }
    }
}
