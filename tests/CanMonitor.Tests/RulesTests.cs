/*
 * Checks the monitor's input rules through its own handlers: the hex conversion of identifiers,
 * the refusal of a malformed send identifier with a message box, and the trimming of a filter's
 * pattern and mask to the protocol's identifier width. Each test opens the main window through
 * Monitor.Open and disposes it at the end.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CanMonitor.Tests
{
    /// <summary>
    /// The shared "ui" collection makes xunit run these tests one after another with the other form
    /// tests, since all of them set static fields on Program and Form_maitre.
    /// </summary>
    [Collection("ui")]
    public class RulesTests
    {
        [Fact]
        public void Hex_conversion_reads_three_upper_case_digits_and_rejects_the_rest()
        {
            // "07F" traced: 0*256 + 7*16 + 15 = 127; the lower-case f below is outside the digits
            // the conversion reads, and the test expects it to throw.
            Assert.Equal(127, Form_maitre.Convert_hexa_to_dec("07F"));
            Assert.Equal(0, Form_maitre.Convert_hexa_to_dec("0"));
            Assert.Throws<IndexOutOfRangeException>(() => Form_maitre.Convert_hexa_to_dec("07f"));
        }

        [Theory]
        [InlineData(6, "7G")]
        [InlineData(6, "0800")]
        [InlineData(7, "2X")]
        public void A_wrong_identifier_is_refused_with_its_message(int protocol, string id)
        {
            // "7G" and "2X" each carry a non-hex digit, and "0800" is refused under protocol 6;
            // each case must bring up the same refusal box.
            Form_maitre f = Monitor.Open(true, "x", 0, protocol, Program.Interface.GODIAG_J2534);
            string shown = null;
            // This timer closes the modal refusal box so that Send can return; shown stays null if
            // the box never appears, which fails the assertion.
            Timer t = new Timer { Interval = 50 };
            t.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(w => w.Text == "Requete impossible");
                if (box == null) return;
                shown = box.Text;
                box.Close();
            };
            t.Start();
            Monitor.Send(f, id);
            t.Dispose();
            Assert.Equal("Requete impossible", shown);
            f.Dispose();
        }

        [Fact]
        public void A_filter_is_kept_to_the_bits_of_the_protocol()
        {
            Form_maitre f = Monitor.Open(true, "x", 0, 6, Program.Interface.GODIAG_J2534);
            Form_maitre.Stockage_filtre.Clear();
            Form_Filter w = new Form_Filter();
            w.Show();
            foreach (string box in new[] { "textBox_Patern1", "textBox_Patern2", "textBox_Patern3", "textBox_Patern4", "textBox_Mask1", "textBox_Mask2", "textBox_Mask3", "textBox_Mask4" })
                Monitor.Get<TextBox>(w, box).Text = "FF";
            Monitor.Get<Button>(w, "button_add_filter").PerformClick();
            // All eight boxes read FF, yet the stored pattern and mask come out as 07FF, cut to
            // the 11-bit range of protocol 6.
            Assert.Equal("07FF", Form_maitre.Stockage_filtre[0].Pattern);
            Assert.Equal("07FF", Form_maitre.Stockage_filtre[0].Mask);
            w.Dispose();
            f.Dispose();
        }
    }
}
