using System.Collections.Generic;

namespace TELDETRO
{
    /// <summary>
    /// Calculateur du modèle de véhicule choisi (Selection_Vehicle_Step2) : sa position (colonne
    /// "...Level" de ECUID), son adresse, son nom de table, ses protocoles et les valeurs lues dans
    /// sa table.
    /// </summary>
    public class ECU
    {
        public string ECU_ECU_Position;
        public bool ECU_ECU_Position_OK;
        public string ECU_ECU_Address;
        public string ECU_ECU_Name;
        public int CP_ECU_Level;
        public int ECU_Protocol;
        public List<int> ECU_ProtocolList = new List<int>();

        public int GENECU_VersIPCAN;
        public int GENECU_VersIPCCAN;
        public int GENECU_VersVP37SDir;
        public int GENECU_VersMUX;
        public int GENECU_TypeIDM;
        public int GENECU_TypeIDP;
        public int GENECU_TypeIDF;
        public int GENECU_VendorIDM;
        public int GENECU_VendorIDP;
        public int GENECU_VendorIDF;
        public int GENECU_VersVP37;
        public int GENECU_TypeVP37;
        public string GENECU_Identification;
        public string GENECU_Faults;
        public string GENECU_Parameters;
    }
}
