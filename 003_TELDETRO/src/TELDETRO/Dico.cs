namespace TELDETRO
{
    /// <summary>
    /// Textes de Page_Choix_J2534_ELM : journal de l'adaptateur relu du registre, et libellé de
    /// l'adaptateur choisi.
    /// </summary>
    public static class Dico
    {
        public const string _528 = "Interface enregistrée : ";
        public const string _529 = "Aucune interface enregistrée";
        public const string _530 = "GODIAG J2534";
        public const string _531 = "STN USB";
    }
}
