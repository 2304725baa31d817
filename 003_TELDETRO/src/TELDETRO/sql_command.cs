namespace TELDETRO
{
    /// <summary>
    /// Requêtes de dtc_Bsi : la page y ajoute la clé cherchée (ECU_ID du BSI choisi, puis l'id de
    /// son groupe de commandes).
    /// </summary>
    public static class sql_command
    {
        public static string reqsql_dtc_read_description_from_ecu_table = "SELECT name, description, evcs_cp00_cq_get_evcs_id FROM evcs_ecu WHERE ECU_ID = ";

        public static string reqsql_dtc_read_cmd_from_cmd_table = "SELECT * FROM evcs_cmd WHERE id = ";
    }
}
