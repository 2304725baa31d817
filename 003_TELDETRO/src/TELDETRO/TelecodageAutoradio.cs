namespace TELDETRO
{
    /// <summary>
    /// Télécodage de l'autoradio : la page d'action, avec le code de l'autoradio saisi ajouté à la
    /// requête de l'action (Message + octets du code).
    /// </summary>
    public class TelecodageAutoradio : Action_Generic
    {
        public TelecodageAutoradio(bool purge_historique) : base(purge_historique)
        {
            codeLabel.Content = "Code autoradio :";
            codePanel.Visibility = System.Windows.Visibility.Visible;
        }

        protected override string Requete()
        {
            AppState.AppendLog("Code autoradio saisi : " + codeTextBox.Text, true);
            return AppState.action.Message + " " + ActionSequence.CodeBytes(codeTextBox.Text);
        }
    }
}
