namespace TELDETRO
{
    /// <summary>
    /// Premier pas de l'interface BTM Bluetooth : la page de ConnectStep1, à son nom.
    /// </summary>
    public sealed class Connect_BTM_Bluetooth_Step1 : ConnectStep1
    {
        public Connect_BTM_Bluetooth_Step1()
        {
            headerLabel.Content = "BTM Bluetooth";
            instructionText.Text = "Appairez l'interface BTM Bluetooth dans Windows et branchez-la sur le véhicule contact mis, puis choisissez son port COM.";
        }
    }
}
