/*
 * Holds one menu action's values as plain settable properties with no logic. The Entretien page
 * reads ID, Designation, Calculateur, Carburant, Table_Name, Action_Name, Consigne and Protocol
 * under these names from AppState.ActionList entries.
 */
using System;
using System.Windows.Media.Imaging;

namespace TELDETRO
{
    public class MaClasse_Select_Menu_Actions_ListView
    {
        /// <summary>
        /// Entretien matches this by its text form, so the row is found only when ToString gives
        /// exactly "12000".
        /// </summary>
        public int ID { get; set; }
        public bool IsEnabled { get; set; }
        public string pending_reason { get; set; }
        public string Designation { get; set; }
        public string Calculateur { get; set; }
        public string Carburant { get; set; }
        public string Table_Name{ get; set; }
        public string Action_Name_Can { get; set; }
        public string Action_Name_Uds { get; set; }
        public string Action_Name_Kwp { get; set; }
        public string Action_Name { get; set; }
        public string Consigne { get; set; }
        public System.Windows.Media.Imaging.BitmapImage Img { get; set; }
        public string Message { get; set; }
        public string Message2 { get; set; }
        public int Message_answer_count { get; set; }
        public string Message_answer { get; set; }
        public string Message2_answer { get; set; }
        public string Open { get; set; }
        public string Open_answer { get; set; }
        public string Init_session { get; set; }
        public string Init_session_answer { get; set; }
        public string Close { get; set; }
        public string Close_answer { get; set; }
        public string Tester_present { get; set; }
        public string Tester_present_answer { get; set; }
        public bool IsHoldOn { get; set; }
        public string HoldOnMessage { get; set; }
        public string HoldOnMessage_answer { get; set; }
        public string Consigne_after { get; set; }
        /// <summary>
        /// Int16 limits Tempo, Tempo_after and Wait_hold_on_ms to values from -32768 to 32767.
        /// </summary>
        public Int16 Tempo { get; set; }
        public Int16 Tempo_after { get; set; }
        public Int16 Wait_hold_on_ms { get; set; }
        public string Protocol { get; set; }
        public string Action_result { get; set; }
    }
}
