using System;
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows.Navigation;
using Microsoft.Win32;

namespace TELDETRO
{
    /// <summary>
    /// Fenêtre qui porte les pages; elle s'ouvre sur Page_Accueil (Source).
    /// </summary>
    public partial class MainWindow : NavigationWindow
    {
        /// <summary>
        /// Vrai quand l'utilisateur ferme la fenêtre (bouton ou Alt+F4), faux quand le programme
        /// s'arrête de lui-même (Application.Shutdown).
        /// </summary>
        bool closedByUser;

        public MainWindow()
        {
            InitializeComponent();
            SourceInitialized += (s, e) => HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // WM_SYSCOMMAND / SC_CLOSE
            if (msg == 0x0112 && (wParam.ToInt32() & 0xFFF0) == 0xF060)
                closedByUser = true;
            return IntPtr.Zero;
        }

        /// <summary>
        /// DialogExit à la fermeture par l'utilisateur, sauf si S_DONTASKEXIT vaut "True".
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!closedByUser)
                return;
            closedByUser = false;
            RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey("Software\\TELDETRO");
            if (softwareKey != null && Convert.ToString(softwareKey.GetValue("S_DONTASKEXIT")) == "True")
            {
                AppState.IsRetryEnabled = false;
                return;
            }
            DialogExit dialogExit = new DialogExit();
            dialogExit.Owner = this;
            if (dialogExit.ShowDialog() == true)
                AppState.IsRetryEnabled = false;
            else
                e.Cancel = true;
        }
    }
}
