using System.Collections.Generic;
using EcuCommunication;

namespace TELDETRO
{
    /// <summary>
    /// Calculateur du modèle de véhicule choisi (Selection_Vehicle_Step2) : sa position (colonne
    /// "...Level" de ECUID), son adresse, son nom de table, ses protocoles et les valeurs lues dans
    /// sa table. Menu_Actions et Menu_Tests lisent les mêmes calculateurs : leur nom de position
    /// (Get_ECU) et, par le contrôleur que la détection a rangé dans AppState.Ecus sous la même colonne
    /// de niveau, s'ils répondent et par quel protocole.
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
        public string GENECU_FichierOdx = string.Empty;

        /// <summary>
        /// Position sans "Level" (ECUEngineLevel donne ECUEngine) : la colonne Calculateur des actions
        /// et des tests.
        /// </summary>
        public string Get_ECU()
        {
            return ECU_ECU_Position.Replace("Level", string.Empty);
        }

        /// <summary>
        /// Nom du calculateur (CP_ECU_Name, nom de sa table).
        /// </summary>
        public string Get_ECU_Name()
        {
            return ECU_ECU_Name;
        }

        /// <summary>
        /// Les noms sous lesquels un test peut désigner le calculateur : sa position et son nom.
        /// </summary>
        public List<string> getEcuNames()
        {
            return new List<string> { Get_ECU(), ECU_ECU_Name };
        }

        /// <summary>
        /// Contrôleur détecté pour cette position, null tant que la détection ne l'a pas trouvé.
        /// </summary>
        private EcuController Controleur()
        {
            return AppState.Ecus.Find(c => c.GetKeyColumn() == ECU_ECU_Position);
        }

        /// <summary>
        /// Vrai quand le calculateur a été détecté et répond.
        /// </summary>
        public bool Get_Started()
        {
            EcuController c = Controleur();
            return c != null && c.GetIsConnected();
        }

        /// <summary>
        /// Vrai quand le calculateur dialogue en UDS (colonnes Uds des actions et des tests), faux
        /// pour CAN.
        /// </summary>
        public bool Is_Uds()
        {
            EcuController c = Controleur();
            return c != null && c.GetProtocol() == "UDS";
        }

        /// <summary>
        /// Fichier de description (ODX) du calculateur, qui porte le modèle de véhicule : colonne
        /// FichierOdx de sa table (Selection_Vehicle_Step2).
        /// </summary>
        public string getActiveEcuFichierOdx()
        {
            return GENECU_FichierOdx;
        }

        /// <summary>
        /// Vrai pour un calculateur déclaré présent (la détection l'a trouvé) : Menu_Select_ECU ne
        /// liste que ceux-là.
        /// </summary>
        public bool getFlagDeclarationPresComposantViaCLIP()
        {
            return ECU_ECU_Position_OK;
        }

        /// <summary>
        /// Référence d'écran qui choisit le logo de Menu_Select_ECU : le nom du calculateur.
        /// </summary>
        public string getRef_Ecran()
        {
            return ECU_ECU_Name;
        }

        /// <summary>
        /// Modèle et version du véhicule de ce calculateur.
        /// </summary>
        public string getCarName()
        {
            return AppState.Vehicle.Alias;
        }

        public string getCarRef()
        {
            return AppState.Vehicle.CarModel;
        }

        /// <summary>
        /// Equipement du calculateur dans le véhicule : son niveau (variante), son protocole actif
        /// (version), la version de multiplexage (BSI) et le type d'identification (option), tels que
        /// Selection_Vehicle_Step2 les a lus.
        /// </summary>
        public int get_pEquipementVariante()
        {
            return CP_ECU_Level;
        }

        public int get_pEquipementVersion()
        {
            return ECU_Protocol;
        }

        public int get_pEquipementBSI()
        {
            return GENECU_VersMUX;
        }

        public int get_pEquipementOption()
        {
            return GENECU_TypeIDM;
        }

        /// <summary>
        /// Protocoles du calculateur, le protocole actif en tête.
        /// </summary>
        public List<int> getlisteIDPerfCode()
        {
            return ECU_ProtocolList;
        }
    }
}
