/*
 * Drives the CAN monitor window through its buttons on the J2534 interface (connect, capture, send
 * and filter), then checks the received and sent tables and the captured IDs. Button 0 connects
 * and disconnects, and button 1 starts and stops capture. Each test therefore stops capture before
 * disconnecting and disposes the form at the end.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CanMonitor.Tests
{
    /// <summary>
    /// The J2534 path on the driver stand-in (stubs/j2534bus.c, mapped by App.config).
    /// </summary>
    [Collection("ui")]
    public class J2534Tests
    {
        [Fact]
        public void Capture_groups_frames_by_ID_and_sent_frames_come_back()
        {
            Form_maitre f = Monitor.Open(true, "x", 0, 6, Program.Interface.GODIAG_J2534);
            Monitor.Press(f, 0);
            Assert.True(Monitor.Get<bool>(f, "Connect_flag"));
            Monitor.Press(f, 1);
            Monitor.Pump(1500);
            // 29-bit identifiers keep their four bytes.
            Assert.Subset(Monitor.CapturedIDs().ToHashSet(), new[] { "7E8", "123", "18DAF110" }.ToHashSet());
            DataTable received = Monitor.Get<DataTable>(f, "laTable");
            // Single throws unless exactly one row matches, so all 0x7E8 frames must be grouped
            // into one row whose Nombre counts them.
            DataRow row = received.Select("[ID hex] = '0x7E8'").Single();
            Assert.True(int.Parse(row["Nombre"].ToString()) > 1);

            // A data byte typed as a single digit is that byte: "2" goes out as 02.
            Monitor.Get<TextBox>(f, "textBox_data0").Text = "2";
            // The ID is typed with a leading zero and shows as 0x07DF in the sent table, while the
            // capture stores it as 7DF.
            Monitor.Send(f, "07DF");
            Monitor.Pump(400);
            Assert.Single(Monitor.Get<DataTable>(f, "laTable_transmit").Select("[ID hex] = '0x07DF'"));
            Assert.Contains(Form_maitre.Stockage_frame.Single(g => g.ID == "7DF").Stockage, m => m.message.StartsWith("7DF 02 01 "));

            Monitor.Press(f, 1);
            Monitor.Press(f, 0);
            Assert.False(Monitor.Get<bool>(f, "Connect_flag"));
            f.Dispose();
        }

        [Fact]
        public void A_29_bit_frame_is_sent_with_its_four_bytes()
        {
            Form_maitre f = Monitor.Open(true, "x", 0, 7, Program.Interface.GODIAG_J2534);
            Monitor.Press(f, 0);
            Monitor.Press(f, 1);
            // Protocol 7 is opened here instead of 6. The four-byte ID must come back unchanged in
            // both the sent table and the capture.
            Monitor.Send(f, "18DB33F1");
            Monitor.Pump(400);
            Assert.Single(Monitor.Get<DataTable>(f, "laTable_transmit").Select("[ID hex] = '0x18DB33F1'"));
            Assert.Contains("18DB33F1", Monitor.CapturedIDs());
            Monitor.Press(f, 1);
            Monitor.Press(f, 0);
            f.Dispose();
        }

        [Fact]
        public void Pass_and_block_filters_leave_only_the_matching_IDs()
        {
            Form_maitre f = Monitor.Open(true, "x", 0, 6, Program.Interface.GODIAG_J2534);
            Monitor.Press(f, 0);
            // Stockage_filtre is static and shared by every form, so it is cleared here; otherwise
            // filters left from another test would narrow this capture.
            Form_maitre.Stockage_filtre.Clear();
            // This is a pass filter with pattern 000007E8 and mask 000007FF: only IDs whose masked
            // bits equal 7E8 get through, so 7E8 is the only ID captured.
            Filters(f, true, "07", "E8", "07", "FF");
            Monitor.Press(f, 1);
            Monitor.Pump(800);
            Monitor.Press(f, 1);
            Assert.Equal(new[] { "7E8" }, Monitor.CapturedIDs());

            Form_maitre.Stockage_filtre.Clear();
            Monitor.Call(f, "Blank");
            // A pass-all filter (mask 00000000 matches every ID) plus a block on 00000123 with
            // mask 000007FF, so 7E8 stays and 123 is dropped.
            Filters(f, true, "00", "00", "00", "00", false, "01", "23", "07", "FF");
            Monitor.Press(f, 1);
            Monitor.Pump(800);
            Monitor.Press(f, 1);
            Assert.Contains("7E8", Monitor.CapturedIDs());
            Assert.DoesNotContain("123", Monitor.CapturedIDs());
            Monitor.Press(f, 0);
            f.Dispose();
        }

        /// <summary>
        /// Adds filters in the filter window (two low bytes of pattern and mask; the two high
        /// bytes stay 00) and validates it.
        /// </summary>
        static void Filters(Form_maitre f, params object[] spec)
        {
            Monitor.Press(f, 3);
            Form_Filter w = Monitor.Get<Form_Filter>(f, "Fenetre_filtre");
            // Each filter takes five entries in spec: pass (true) or block (false), then pattern
            // bytes 3 and 4, then mask bytes 3 and 4.
            for (int i = 0; i < spec.Length; i += 5)
            {
                Monitor.Get<RadioButton>(w, (bool)spec[i] ? "radioButton_Pass" : "radioButton_Block").Checked = true;
                Monitor.Get<TextBox>(w, "textBox_Patern1").Text = "00";
                Monitor.Get<TextBox>(w, "textBox_Patern2").Text = "00";
                Monitor.Get<TextBox>(w, "textBox_Patern3").Text = (string)spec[i + 1];
                Monitor.Get<TextBox>(w, "textBox_Patern4").Text = (string)spec[i + 2];
                Monitor.Get<TextBox>(w, "textBox_Mask1").Text = "00";
                Monitor.Get<TextBox>(w, "textBox_Mask2").Text = "00";
                Monitor.Get<TextBox>(w, "textBox_Mask3").Text = (string)spec[i + 3];
                Monitor.Get<TextBox>(w, "textBox_Mask4").Text = (string)spec[i + 4];
                Monitor.Get<Button>(w, "button_add_filter").PerformClick();
            }
            Monitor.Get<Button>(w, "button_valider").PerformClick();
            // Validating closes the window, so it must be disposed by now.
            Assert.True(w.IsDisposed);
        }
    }
}
