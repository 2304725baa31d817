using System.Windows;

namespace TELDETRO
{
    /// <summary>
    /// Premier pas de l'interface GODIAG J2534 : la page de Connect_UsbCan_Step1, à son nom, dont
    /// AppState.OpenInterface ouvre l'appareil (DeviceId) et un canal CAN; son pilote est vérifié
    /// d'abord.
    /// </summary>
    public sealed class Connect_GoDiag_Setp1 : Connect_UsbCan_Step1
    {
        public Connect_GoDiag_Setp1()
        {
            headerLabel.Content = "GODIAG J2534";
            instructionText.Text = "Installez le pilote GODIAG J2534, branchez l'interface sur le PC et sur la prise diagnostic du véhicule, mettez le contact, puis cliquez sur Suivant.";
        }

        protected override bool PiloteInstalle()
        {
            if (EcuCommunication.WrapperGodiagJ2534.IsDriverInstalled())
                return true;
            AppState.AppendLog("Godiag J2534API not Found !", false);
            MessageBox.Show("Pilote GODIAG J2534 non installé.", "Interface.", MessageBoxButton.OK, MessageBoxImage.Hand);
            return false;
        }
    }
}
