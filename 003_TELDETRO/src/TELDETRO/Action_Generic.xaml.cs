/*
 * Runs the chosen action's exchanges on BackgroundWorker threads while the page stays responsive.
 * Loading opens the dialogue. Only a successful open enables the keep-alive timer and Valider.
 * Valider runs the action's request, and Retour closes the dialogue. The shared isBusy flag keeps
 * the timer's tester-present frames away from an open or action exchange.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace TELDETRO
{
    /// <summary>
    /// Déroule l'action choisie dans Menu_Actions (AppState.action), comme Test_Generic un test :
    /// ouverture du dialogue au chargement, présence testeur toutes les 3 s, Valider envoie la
    /// requête de l'action, Retour ferme le dialogue. TelecodageInjecteur et TelecodageAutoradio
    /// reprennent la page en y ajoutant la saisie d'un code.
    /// </summary>
    public partial class Action_Generic : Page
    {
        /// <summary>
        /// When true, Page_Loaded empties the back journal, so GoBack in Retour_Click throws and
        /// its catch opens Selection_ECU instead.
        /// </summary>
        private bool _purge_historique;
        /// <summary>
        /// Its Elapsed event is raised on a thread-pool thread, so KeepAlive runs off the UI
        /// thread.
        /// </summary>
        private System.Timers.Timer TesterPresentTimer;
        /// <summary>
        /// Vrai pendant un échange : la présence testeur attend qu'il soit fini.
        /// </summary>
        private bool isBusy;
        /// <summary>
        /// Outcome of the last Valider run, which sets the status label, the result image and
        /// whether Consigne_after is shown.
        /// </summary>
        private bool Is_action_OK;
        private BackgroundWorker Worker_action;

        public Action_Generic(bool purge_historique)
        {
            InitializeComponent();
            _purge_historique = purge_historique;
        }

        /// <summary>
        /// Requête envoyée par Valider; les pages de télécodage y ajoutent le code saisi.
        /// </summary>
        protected virtual string Requete()
        {
            return AppState.action.Message;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (_purge_historique)
            {
                // RemoveBackEntry returns null once the journal is empty, which ends the loop.
                for (JournalEntry t = NavigationService.RemoveBackEntry(); t != null; t = NavigationService.RemoveBackEntry()) { }
            }
            AppState.AppendLog("######################## " + AppState.action.Designation + " ########################", false);
            titleLabel.Content = AppState.action.Designation;
            Afficher_consigne(AppState.action.Consigne);

            // Created disabled; Ouverture_terminee enables it only after a successful open, so no
            // tester-present frame is sent before the dialogue exists.
            TesterPresentTimer = new System.Timers.Timer(3000);
            TesterPresentTimer.Elapsed += OnTesterPresentTick;
            TesterPresentTimer.Enabled = false;
            statusTextBox.AppendText("Ouverture du dialogue avec le calculateur " + AppState.action.Calculateur + "...");

            isBusy = true;
            Worker_action = new BackgroundWorker();
            Worker_action.DoWork += (s, a) => a.Result = ActionSequence.Open();
            Worker_action.RunWorkerCompleted += Ouverture_terminee;
            Worker_action.RunWorkerAsync();
        }

        private void Ouverture_terminee(object sender, RunWorkerCompletedEventArgs e)
        {
            isBusy = false;
            // The || short-circuits, so e.Result is cast only when no error occurred.
            // RunWorkerCompletedEventArgs.Result rethrows the worker's exception when Error is
            // set.
            if (e.Error != null || !(bool)e.Result)
            {
                AppState.AppendLog("Ouverture refusée : " + (e.Error == null ? "pas de réponse" : e.Error.ToString()), false);
                statusTextBox.AppendText(Environment.NewLine + "Le calculateur ne répond pas.");
                // On failure the timer and Valider stay disabled, leaving only Retour.
                return;
            }
            TesterPresentTimer.Enabled = true;
            startButton.IsEnabled = true;
            statusTextBox.AppendText(Environment.NewLine + "Dialogue ouvert. En attente d'une action.");
        }

        private void OnTesterPresentTick(object source, System.Timers.ElapsedEventArgs e)
        {
            if (isBusy == false)
            {
                // Ticks arriving while this exchange runs see isBusy and are skipped rather than
                // queued.
                isBusy = true;
                try
                {
                    ActionSequence.KeepAlive();
                }
                catch (Exception ex)
                {
                    // The exception is logged and isBusy is still cleared below, so later ticks
                    // keep sending.
                    AppState.AppendLog(ex.ToString(), false);
                }
                isBusy = false;
            }
        }

        private void Valider_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Lancer l'action " + AppState.action.Designation + " ?", "Attention", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) != MessageBoxResult.Yes)
            {
                return;
            }
            // Read on the UI thread before the worker starts, so overriding pages can build the
            // request from their input controls and pass the worker a plain string.
            string requete = Requete();
            // Both buttons stay disabled until Action_terminee, so neither a second action nor a
            // close can overlap this one.
            startButton.IsEnabled = false;
            stopButton.IsEnabled = false;
            statusLabel.Content = "Action en cours...";
            // The keep-alive skips its ticks while the action's frames are exchanged.
            isBusy = true;
            Worker_action = new BackgroundWorker();
            Worker_action.DoWork += (s, a) => a.Result = ActionSequence.Run(requete);
            Worker_action.RunWorkerCompleted += Action_terminee;
            Worker_action.RunWorkerAsync();
        }

        private void Action_terminee(object sender, RunWorkerCompletedEventArgs e)
        {
            isBusy = false;
            // Evaluated left to right, so Result is never read when Error is set.
            Is_action_OK = e.Error == null && (bool)e.Result;
            if (e.Error != null)
                AppState.AppendLog(e.Error.ToString(), false);
            AppState.AppendLog("Action " + AppState.action.Designation + (Is_action_OK ? " réussie" : " échouée"), false);
            statusLabel.Content = Is_action_OK ? "Action réussie" : "Action échouée";
            try
            {
                // Any failure to load the image is ignored, so the buttons below are still
                // re-enabled.
                resultImage.Source = new BitmapImage(new Uri(Is_action_OK ? "pack://siteoforigin:,,,/Ressources/statusok.png" : "pack://siteoforigin:,,,/Ressources/statusnotok.png"));
            }
            catch { }
            // An absent follow-up instruction is tested against string.Empty, not
            // Strings.LANG_NULL_STR.
            if (Is_action_OK && AppState.action.Consigne_after != string.Empty)
                Afficher_consigne(AppState.action.Consigne_after);
            startButton.IsEnabled = true;
            stopButton.IsEnabled = true;
        }

        /// <summary>
        /// Ferme le dialogue puis revient au menu des actions, ou au menu principal quand
        /// l'historique a été purgé.
        /// </summary>
        private void Retour_Click(object sender, RoutedEventArgs e)
        {
            // Stopping the timer before ActionSequence.Close keeps new tester-present ticks from
            // starting during or after the close.
            TesterPresentTimer.Enabled = false;
            TesterPresentTimer.Dispose();
            try
            {
                ActionSequence.Close();
            }
            catch (Exception ex)
            {
                AppState.AppendLog(ex.ToString(), false);
            }
            try
            {
                // GoBack throws when the journal has no back entry, as after a purge.
                NavigationService.GoBack();
            }
            catch
            {
                Selection_ECU selection_ECU = new Selection_ECU(true);
                NavigationService.Navigate(selection_ECU);
            }
        }

        /// <summary>
        /// Une barre oblique inverse marque un retour à la ligne, comme dans Test_Generic.
        /// </summary>
        private void Afficher_consigne(string consigne)
        {
            consigneTextBox.Clear();
            // Empty pieces are dropped, so "A\B\\C" shows A, B and C on three lines with no blank
            // line between B and C.
            foreach (string a in consigne.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                consigneTextBox.AppendText(a + Environment.NewLine);
            }
        }
    }
}
