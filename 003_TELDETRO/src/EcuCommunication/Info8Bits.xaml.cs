/*
 * Shows an information window that the user can suppress. OkButton_Click stores the checkbox
 * choice as a value under a current-user registry key, and IsWanted reads that value to decide
 * whether the window should appear.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Win32;

namespace EcuCommunication
{
    public sealed partial class Info8Bits : Window
    {
        // Methods
        public Info8Bits()
        {
            InitializeComponent();
        }

        /// <summary>
        /// False once OK was pressed with the box ticked: OkButton_Click then stored the first value.
        /// </summary>
        public static bool IsWanted()
        {
            // Opened read-only; a missing key means the window is still wanted.
            RegistryKey subKey = Registry.CurrentUser.OpenSubKey(StringTable.Get(-1675259278));
            return subKey == null || Convert.ToString(subKey.GetValue(StringTable.Get(-1675245663))) != StringTable.Get(-1675245647);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            RegistryKey key = Registry.CurrentUser;
            // If the key is missing, it is created, closed and then reopened writable.
            RegistryKey subKey = key.OpenSubKey(StringTable.Get(-1675259278), true);
            if (subKey == null)
            {
                key.CreateSubKey(StringTable.Get(-1675259278)).Close();
                subKey = key.OpenSubKey(StringTable.Get(-1675259278), true);
            }
            // IsChecked is nullable, so an indeterminate box counts as unticked.
            if (this.DontShowAgainCheckBox.IsChecked == true)
            {
                subKey.SetValue(StringTable.Get(-1675245663), StringTable.Get(-1675245647));
            }
            else
            {
                subKey.SetValue(StringTable.Get(-1675245663), StringTable.Get(-1675245634));
            }
            subKey.Close();
            this.Close();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Starts the link's absolute address as a process; setting Handled stops further
            // routing of the event.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
