/*
 * Fills a list from the query part of the address the page was opened with, pairing each entry
 * with a following Data= value. The back button returns to the previous page.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TELDETRO
{
    /// <summary>
    /// Défauts constants passés par dtc_Abs dans la requête de l'adresse : "Id&amp;Data=Code&amp;" par
    /// défaut.
    /// </summary>
    public sealed partial class Mesure_live : Page
    {
        public Mesure_live()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            lb_defauts.Items.Clear();
            string source = NavigationService.CurrentSource == null ? string.Empty : NavigationService.CurrentSource.OriginalString;
            int start = source.IndexOf('?');
            // The whole query is unescaped before splitting, so an encoded & inside a value also
            // splits it.
            string query = start < 0 ? string.Empty : Uri.UnescapeDataString(source.Substring(start + 1));
            string line = null;
            // Example: "?P1&Data=C1&P2" gives "P1 : C1" and "P2". A Data= part with no pending
            // entry is kept as an entry of its own.
            foreach (string part in query.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (part.StartsWith("Data=") && line != null)
                {
                    lb_defauts.Items.Add(line + " : " + part.Substring(5));
                    line = null;
                    continue;
                }
                if (line != null)
                    lb_defauts.Items.Add(line);
                line = part;
            }
            if (line != null)
                lb_defauts.Items.Add(line);
        }

        private void bt_retour_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }
    }
}
