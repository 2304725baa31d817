using System.Text;
using System.Threading;

namespace TELDETRO
{
    /// <summary>
    /// Echanges d'une action commandée, lus dans AppState.action (Action_Generic, TelecodageInjecteur,
    /// TelecodageAutoradio) : ouverture, requête avec attente facultative, présence testeur,
    /// fermeture. Les requêtes et réponses attendues sont celles de la table de l'action; une
    /// colonne absente vaut Strings.LANG_NULL_STR et son échange est sauté.
    /// </summary>
    public static class ActionSequence
    {
        /// <summary>
        /// Ouvre l'interface, la session (Init_session) puis le dialogue (Open, 5 essais de 500 ms).
        /// Vrai quand Open a reçu Open_answer.
        /// </summary>
        public static bool Open()
        {
            Reply reply;
            MaClasse_Select_Menu_Actions_ListView action = AppState.action;
            AppState.OpenInterface();
            if (action.Init_session != Strings.LANG_NULL_STR)
                AppState.SendAndExpect(action.Init_session, action.Init_session_answer, 3, 1, 1000u, out reply);
            return AppState.SendAndExpect(action.Open, action.Open_answer, 5, 1, 500u, out reply);
        }

        /// <summary>
        /// Attend Tempo ms, envoie request et guette Message_answer parmi Message_answer_count
        /// réponses (5 essais); tant que HoldOnMessage reçoit HoldOnMessage_answer (calculateur
        /// occupé), le renvoie toutes les Wait_hold_on_ms; puis Message2 (sa réponse), et attend
        /// Tempo_after ms. Vrai quand chaque requête envoyée a eu sa réponse.
        /// </summary>
        public static bool Run(string request)
        {
            Reply reply;
            MaClasse_Select_Menu_Actions_ListView action = AppState.action;
            if (action.Tempo > 0)
                Thread.Sleep(action.Tempo);
            bool ok = AppState.SendAndExpect(request, action.Message_answer, 5, action.Message_answer_count, 1000u, out reply);
            if (ok && action.IsHoldOn)
            {
                while (AppState.SendAndExpect(action.HoldOnMessage, action.HoldOnMessage_answer, 1, 1, 1000u, out reply))
                    Thread.Sleep(action.Wait_hold_on_ms > 0 ? action.Wait_hold_on_ms : 250);
            }
            if (ok && action.Message2 != Strings.LANG_NULL_STR)
                ok = AppState.SendAndExpect(action.Message2, action.Message2_answer, 5, 1, 1000u, out reply);
            if (action.Tempo_after > 0)
                Thread.Sleep(action.Tempo_after);
            return ok;
        }

        /// <summary>
        /// Présence testeur : un envoi, sa réponse est seulement journalisée.
        /// </summary>
        public static void KeepAlive()
        {
            Reply reply;
            AppState.SendAndExpect(AppState.action.Tester_present, AppState.action.Tester_present_answer, 1, 1, 1000u, out reply);
        }

        /// <summary>
        /// Ferme le dialogue (Close, 5 essais) puis libère l'interface.
        /// </summary>
        public static void Close()
        {
            Reply reply;
            AppState.SendAndExpect(AppState.action.Close, AppState.action.Close_answer, 5, 1, 1000u, out reply);
            AppState.Device.Close();
        }

        /// <summary>
        /// Code saisi (injecteur, autoradio) en octets : le code ASCII de chaque caractère en deux
        /// chiffres hexadécimaux, séparés d'espaces ("A1" donne "41 31").
        /// </summary>
        public static string CodeBytes(string code)
        {
            StringBuilder bytes = new StringBuilder();
            foreach (byte b in Encoding.ASCII.GetBytes(code.Trim()))
                bytes.Append(b.ToString("X2")).Append(' ');
            return bytes.ToString().Trim();
        }
    }
}
