namespace TELDETRO.Resources
{
    /// <summary>
    /// Textes de dtc_Bsi (resx.Default.*).
    /// </summary>
    public sealed class resx
    {
        public static readonly resx Default = new resx();

        public string appName { get { return "TELDETRO"; } }
        /// <summary>
        /// Nom de l'animation d'attente (Data/images/&lt;loadImageId&gt;.gif).
        /// </summary>
        public string loadImageId { get { return "loading"; } }
        public string nodefoundbsidtc { get { return "Aucun défaut BSI"; } }
        public string panneAutoOk { get { return "Lecture des défauts terminée"; } }
        public string panneDebrancherInterface { get { return "Gardez le contact mis; vous pourrez débrancher l'interface à la fin de la session."; } }
        public string panneDefautRetourColon { get { return "Réponse du BSI illisible"; } }
        public string panneIntructions2 { get { return "Effacer les défauts du BSI et terminer la session de diagnostic ?"; } }
        public string panneRapidVerificationAuth { get { return "Identification du BSI..."; } }
        public string panneRapidVerificationDTC { get { return "Lecture des codes défaut..."; } }
        public string panneRapidVerificationDTCAlertMsg { get { return "Des défauts ne sont pas connus de la base. Ouvrir la page des défauts hors session ?"; } }
        public string panneRapidVerificationStart { get { return "Connexion au BSI..."; } }
        public string panneRapidVerificationSupDef { get { return "Lecture des descriptions des défauts..."; } }
        public string panneRapideBsiDefInd { get { return "Défauts présents"; } }
        public string panneRapideBsiNoDef { get { return "Aucun défaut"; } }
        public string panneRapideBsiNotCompatibles { get { return "BSI sans réponse ou non compatible"; } }
        public string panneRefreshCompleted { get { return "Défauts effacés, session terminée"; } }
        public string panneRefreshStart { get { return "Effacement des défauts..."; } }
        public string panneRefreshStop { get { return "Fin de la session"; } }
        /// <summary>
        /// Page des défauts hors session; dtc_Bsi y ajoute "Title;Prefix&amp;" par défaut.
        /// </summary>
        public string panneUrlEffacerCDMT { get { return "pack://application:,,,/src/Page/dtc_offsession.xaml?"; } }
        public string txt_NotDtcFound { get { return "Aucun code défaut trouvé"; } }
        public string unknown { get { return "Inconnu"; } }
    }
}
