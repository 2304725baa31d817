using System.Collections.Generic;

namespace CanMonitor
{
    /// <summary>
    /// Structure that stores same ID responses together.
    /// Contains Elementary ELM messages
    /// </summary>
    public struct Stockage_by_CAN_ID
    {
        public string ID;                           /* CAN ID hexadecimal representation */
        /// <summary>
        /// Copies of this struct share this one list, so adding through any copy changes them all.
        /// </summary>
        public List<ELM_MSG> Stockage;              /* Contenu de la structure */

        /// <summary>
        /// Storage class constructor 
        /// </summary>
        /// <param name="Identifier">CAN-ID represented by this container</param>
        public Stockage_by_CAN_ID(string Identifier)
        {
            ID = Identifier;
            // Only this constructor creates the list. A default instance has a null Stockage.
            Stockage = new List<ELM_MSG>();
        }
    }

}
