/*
 * Shows the engine-error page. When Quitter is clicked, it reports the code returned by
 * AppState.SelectDatabase in a modal box and then shuts the application down. Codes 0 to 3 each
 * get their own wording and detail word, and any other value falls back to the same text as code
 * 3. Every branch ends the same way: MessageBox.Show blocks until OK is clicked, then
 * Application.Current.Shutdown is called.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;



namespace TELDETRO
{
    /// <summary>
    /// Logique d'interaction pour ErreurMoteurAce.xaml
    /// </summary>
    public partial class ErreurMoteurAce : Page
    {
        public ErreurMoteurAce()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Passes the link's absolute URI to Process.Start to open it outside the application;
        /// setting Handled keeps the page from acting on the navigation itself.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
        private void On_Click_Quitter(object sender, RoutedEventArgs e)
        {
            // The code is fetched when Quitter is clicked, not when the page loads, and its value
            // only chooses the text, title and icon of the box.
            switch (AppState.SelectDatabase())
            {
                // Code 0 is the only case with its own title and the Asterisk icon; codes 1 to 3
                // and the default share a title and use Hand.
                case 0:
                    {
                        string title = "Erreur moteur (Foireux) !";
                        string text = " Le Moteur n'a pas pu être initialisé." + "\r" + "\r" + "En cliquant sur Ok le programme redémarrera !";
                        string informations = "rien";
                        MessageBoxImage boite = MessageBoxImage.Asterisk;
                        System.Windows.MessageBox.Show(text + "\r" + "\r" + informations, title, MessageBoxButton.OK, boite);
                        // Show is modal, so Shutdown runs only after the user has closed the box.
                        System.Windows.Application.Current.Shutdown();
                        break;
                    }
                case 1:
                    {
                        string title = "Erreur moteur (Crashé) 🚩";
                        string text = " Le Moteur a rencontré un problème." + "\r" + "\r" + "En cliquant sur Ok le programme redémarrera !";
                        string informations = "corrompu";
                        MessageBoxImage boite = MessageBoxImage.Hand;
                        System.Windows.MessageBox.Show(text + "\r" + "\r" + informations, title, MessageBoxButton.OK, boite);
                        System.Windows.Application.Current.Shutdown();
                        break;
                    }
                case 2:
                    {
                        string title = "Erreur moteur (Crashé) 🚩";
                        string text = " Le Moteur a rencontré un problème et le programme ne peut démarrer." + "\r" + "\r" + "En cliquant sur Ok le programme redémarrera !";
                        string informations = "ChecksumFailed";
                        MessageBoxImage boite = MessageBoxImage.Hand;
                        System.Windows.MessageBox.Show(text + "\r" + "\r" + informations, title, MessageBoxButton.OK, boite);
                        System.Windows.Application.Current.Shutdown();
                        break;
                    }
                case 3:
                    {
                        string title = "Erreur moteur (Crashé) 🚩";
                        string text = " Le Moteur a rencontré un problème et le programme ne peut démarrer." + "\r" + "\r" + "En cliquant sur Ok le programme redémarrera !";
                        string informations = "SystemInstallFailed";
                        MessageBoxImage boite = MessageBoxImage.Hand;
                        System.Windows.MessageBox.Show(text + "\r" + "\r" + informations, title, MessageBoxButton.OK, boite);
                        System.Windows.Application.Current.Shutdown();
                        break;
                    }
                // Unknown codes, negative ones included, reuse the text and the
                // SystemInstallFailed detail word of code 3.
                default:
                    {
                        string title = "Erreur moteur (Crashé) 🚩";
                        string text = " Le Moteur a rencontré un problème et le programme ne peut démarrer." + "\r" + "\r" + "En cliquant sur Ok le programme redémarrera !";
                        string informations = "SystemInstallFailed";
                        MessageBoxImage boite = MessageBoxImage.Hand;
                        System.Windows.MessageBox.Show(text + "\r" + "\r" + informations, title, MessageBoxButton.OK, boite);
                        System.Windows.Application.Current.Shutdown();
                        break;
                    }
            }
        }




    }
}
