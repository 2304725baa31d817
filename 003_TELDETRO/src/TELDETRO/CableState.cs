namespace TELDETRO
{
    /// <summary>
    /// Etat du câble demandé à l'utilisateur : branché ou débranché avant une action
    /// (AppState.Cable_State, Menu_Actions), alimentation CAN ou UDS avant un test
    /// (AppState.test_canal, Menu_Tests), étape d'installation de l'assistant (UsbEtape2).
    /// </summary>
    public enum CableState
    {
        STOPPED,
        CONNECTED,
        CAN,
        UDS,
        Installation
    }
}
