namespace EcuCommunication
{
    /// <summary>
    /// Autre moitié de EcuController : l'entrée lue par LoadRecords/LoadMatchingRecords et le filtre
    /// qui choisit l'entrée de tête.
    /// </summary>
    public sealed partial class EcuController
    {
        private sealed partial class TargetMatcher
        {
            /// <summary>
            /// Accepte l'entrée dont l'identifiant est TargetValue.
            /// </summary>
            public bool Matches(ReadingEntry entry)
            {
                return entry.GetId() == TargetValue;
            }
        }

        public partial struct ReadingEntry
        {
            public int GetId()
            {
                return id;
            }

            public void SetId(int e)
            {
                id = e;
            }

            public bool GetFlag()
            {
                return flag;
            }

            public void SetFlag(bool e)
            {
                flag = e;
            }
        }
    }

    /// <summary>
    /// Type du champ Transport de EcuController, que rien ne lit ni n'écrit.
    /// </summary>
    public sealed class ScanOutcome
    {
    }
}
