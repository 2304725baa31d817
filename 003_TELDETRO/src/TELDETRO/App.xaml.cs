using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace TELDETRO
{
    /// <summary>
    /// Logique d'interaction pour App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Sélectionne la base puis ouvre la fenêtre; une base en défaut mène Page_Accueil vers
        /// ErreurMoteurAce.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            AppState.SelectDatabase();
            new MainWindow().Show();
        }

        /// <summary>
        /// Relance le programme sauf si la sortie était voulue (IsRetryEnabled remis à faux).
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            if (AppState.IsRetryEnabled)
            {
                Process.Start(Assembly.GetEntryAssembly().Location);
            }
        }

        /// <summary>
        /// DialogCrash : 0 continue, 1 redémarre, 2 quitte.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            AppState.AppendLog(e.Exception.ToString(), true);
            DialogCrash dialogCrash = new DialogCrash();
            dialogCrash.ShowDialog();
            e.Handled = true;
            switch (dialogCrash.ResultCode)
            {
                case 1:
                    Shutdown();
                    break;
                case 2:
                    AppState.IsRetryEnabled = false;
                    Shutdown();
                    break;
            }
        }
    }
}
