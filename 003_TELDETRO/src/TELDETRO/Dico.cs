namespace TELDETRO
{
    /// <summary>
    /// Textes de Page_Choix_J2534_ELM : journal de l'adaptateur relu du registre, et libellé de
    /// l'adaptateur choisi.
    /// </summary>
    public static class Dico
    {
        public const string SavedInterfaceLog = "Interface enregistrée : ";
        public const string NoSavedInterfaceLog = "Aucune interface enregistrée";
        public const string GodiagJ2534Label = "GODIAG J2534";
        public const string StnUsbLabel = "STN USB";
    }
}
