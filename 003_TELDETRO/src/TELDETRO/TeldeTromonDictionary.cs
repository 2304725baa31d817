namespace TELDETRO
{
    /// <summary>
    /// Références d'écran des calculateurs multimédia (ECU.getRef_Ecran), qui choisissent le logo
    /// de Menu_Select_ECU.
    /// </summary>
    public static class TeldeTromonDictionary
    {
        public const string S_ECUS_INFOTAINMENT_MM_ECU = "MM_ECU";
        public const string S_ECUS_INFOTAINMENT_SDB_320_AM17 = "SDB_320_AM17";
        public const string S_ECUS_INFOTAINMENT_SDB_600_AM17 = "SDB_600_AM17";
        public const string S_ECUS_INFOTAINMENT_SDB_320_AM20 = "SDB_320_AM20";
        public const string S_ECUS_INFOTAINMENT_SDB_600_AM20 = "SDB_600_AM20";
        public const string S_ECUS_INFOTAINMENT_RCC = "RCC";
        public const string S_ECUS_INFOTAINMENT_VISIO_84 = "VISIO_84";
    }
}
