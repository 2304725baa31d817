/*
 * Checks how the main window starts and what its send dialog allows. Without arguments the
 * settings window opens as an MDI child, and its OK button writes the connection fields into
 * Program; with arguments the capture view shows at once, with the ID box filled to the protocol's
 * width. The last test checks that the risk dialog enables OK only once its box is ticked, and
 * that it lays out both buttons inside its client area.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace CanMonitor.Tests
{
    [Collection("ui")]
    public class StartTests
    {
        [Fact]
        public void Without_arguments_the_settings_window_opens_first_and_sets_the_connection()
        {
            Form_maitre f = Monitor.Open(false);
            Form_Parameter p = Monitor.Get<Form_Parameter>(f, "Fenetre_parametre");
            // The capture group stays hidden until the settings are confirmed.
            Assert.False(f.groupBox_maitre.Visible);
            Assert.Same(f, p.MdiParent);

            Monitor.Get<ComboBox>(p, "comboBox1").Text = "/tmp/ttySTN";
            Monitor.Get<ComboBox>(p, "comboBox_baud").Text = "38400";
            // Index 1 of the protocol list becomes protocol number 7, as the assertion below
            // checks.
            Monitor.Get<ComboBox>(p, "comboBox_protocol").SelectedIndex = 1;
            Monitor.Get<ComboBox>(p, "comboBox_interface").SelectedItem = Program.Interface.GODIAG_J2534;
            Monitor.Get<Button>(p, "button1").PerformClick();

            Assert.Equal("/tmp/ttySTN", Program.PortName);
            Assert.Equal(38400, Program.BaudRate);
            Assert.Equal(7, Program.ProtocolID);
            Assert.Equal(Program.Interface.GODIAG_J2534, Program.Current_Interface);
            // Confirming disposes the settings window and shows the capture group.
            Assert.True(p.IsDisposed);
            Assert.True(f.groupBox_maitre.Visible);
            // 29-bit protocol: the ID box takes eight characters.
            Assert.Equal("00000000", Monitor.Get<TextBox>(f, "textBox_ID").Text);
            f.Dispose();
        }

        [Fact]
        public void With_four_arguments_the_capture_view_opens_directly()
        {
            Form_maitre f = Monitor.Open(true, "/tmp/ttySTN", 38400, 6, Program.Interface.STN_Usb_16_bits);
            Assert.Null(Monitor.Get<Form_Parameter>(f, "Fenetre_parametre"));
            Assert.True(f.groupBox_maitre.Visible);
            // Protocol 6 is 11-bit, so the box holds four characters: 07DF.
            Assert.Equal("07DF", Monitor.Get<TextBox>(f, "textBox_ID").Text);
            f.Dispose();
        }

        [Fact]
        public void Sending_needs_the_risk_box_ticked()
        {
            using (DangerEmissionDialog d = new DangerEmissionDialog("CAN Monitor"))
            {
                Button ok = Monitor.Get<Button>(d, "button1");
                // OK starts out disabled; ticking the box enables it, and its DialogResult of OK
                // makes a click end the dialog with that result.
                Assert.False(ok.Enabled);
                Monitor.Get<CheckBox>(d, "checkBox1").Checked = true;
                Assert.True(ok.Enabled);
                Assert.Equal(DialogResult.OK, ok.DialogResult);
                // Opened, the window holds its whole layout: both buttons lie inside it.
                d.Show();
                Rectangle inside = d.RectangleToScreen(d.ClientRectangle);
                Assert.True(inside.Contains(ok.RectangleToScreen(ok.ClientRectangle)));
                Button cancel = Monitor.Get<Button>(d, "button2");
                Assert.True(inside.Contains(cancel.RectangleToScreen(cancel.ClientRectangle)));
            }
        }
    }
}
