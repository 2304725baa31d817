/*
 * Drives the monitor's serial path against the responder script on a pseudo-terminal: connecting
 * in 11 and 29 bits, a send during monitoring, a connect that nothing answers, and the result
 * codes of ReadMsgs. Each test presses the form's toolbar through Monitor.Press, where button 0
 * connects or disconnects and button 1 starts or stops monitoring, and reads Form_maitre's static
 * serial port directly. The responder processes are killed in finally blocks, so a failed
 * assertion leaves no process holding the link.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace CanMonitor.Tests
{
    /// <summary>
    /// The ELM/STN serial path on the adapter's stand-in (stubs/stn_responder.py on a pty).
    /// </summary>
    [Collection("ui")]
    public class SerialTests
    {
        /// <summary>
        /// Fixed paths under /tmp: StartAdapter deletes an old link first, and the ui collection
        /// keeps two tests from using the same link at once.
        /// </summary>
        const string Link = "/tmp/ttySTN_tests";
        const string Silent = "/tmp/ttySilent_tests";

        [Fact]
        public void Connect_runs_the_adapter_sequence_in_11_and_29_bits()
        {
            Process adapter = Monitor.StartAdapter(Link);
            try
            {
                // Protocol 6 gives the header 07DF and a first filter of 7FF; protocol 7 pads the
                // header to 000007DF and widens the filter to 1FFFFFFF.
                foreach (int protocol in new[] { 6, 7 })
                {
                    Form_maitre f = Monitor.Open(true, Link, 38400, protocol, Program.Interface.STN_Usb_16_bits);
                    Monitor.Press(f, 0);
                    Assert.True(Monitor.Get<bool>(f, "Connect_flag"));
                    Assert.Equal(protocol == 6 ? "07DF" : "000007DF", Monitor.Get<string>(f, "CurrentHeader"));
                    Assert.Equal(protocol == 6 ? "7FF" : "1FFFFFFF", Form_maitre.Stockage_filtre[0].Pattern);
                    // A second press of button 0 disconnects and must close the shared port before
                    // the next form opens the same link.
                    Monitor.Press(f, 0);
                    Assert.False(Form_maitre._serialPort.IsOpen);
                    f.Dispose();
                }
            }
            finally
            {
                adapter.Kill();
            }
        }

        [Theory]
        [InlineData("07DF")] // the header set at connect
        [InlineData("06A0")] // a new header
        public void A_send_goes_out_once_and_monitoring_resumes(string id)
        {
            Process adapter = Monitor.StartAdapter(Link);
            Form_maitre f = Monitor.Open(true, Link, 38400, 6, Program.Interface.STN_Usb_16_bits);
            try
            {
                Monitor.Press(f, 0);
                Monitor.Press(f, 1);
                Monitor.Send(f, id);
                // The log must hold exactly one "Message emis !" line, both when the header set at
                // connect is reused and when a new header is sent.
                Assert.Single(File.ReadAllLines(Form_maitre.log_file_path), l => l == "Message emis !");
                // ST M runs again: bus frames reach the port (Mono never raises DataReceived, so
                // they stay there).
                Form_maitre._serialPort.DiscardInBuffer();
                // After the discard above, any "123 " text read here must have come in while the
                // form pumped, so it shows monitoring has restarted.
                Monitor.Pump(300);
                Assert.Contains("123 ", Form_maitre._serialPort.ReadExisting());
                // Monitoring is stopped before the disconnect press, in the order the toolbar is
                // used.
                Monitor.Press(f, 1);
                Monitor.Press(f, 0);
            }
            finally
            {
                f.Dispose();
                adapter.Kill();
            }
        }

        [Fact]
        public void A_failed_connect_closes_the_port()
        {
            // A pseudo-terminal that nobody answers on: the adapter is not recognised.
            File.Delete(Silent);
            // A Python child opens a pty pair, links the slave end to Silent and sleeps 60
            // seconds, so the port exists but nothing ever replies.
            Process port = Process.Start(new ProcessStartInfo("python3", "-c \"import os,time;m,s=os.openpty();os.symlink(os.ttyname(s),'" + Silent + "');time.sleep(60)\"") { UseShellExecute = false });
            // Waits at most 100 × 50 ms = 5 seconds for the link to appear.
            for (int i = 0; i < 100 && !File.Exists(Silent); i++)
                Thread.Sleep(50);
            Form_maitre f = Monitor.Open(true, Silent, 38400, 6, Program.Interface.STN_Bluetooth_16bits);
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 50 };
            // The "Périphérique non reconnu" box is modal; this timer closes it so that Press can
            // return and the assertions run.
            t.Tick += (s, e) => Application.OpenForms.Cast<Form>().FirstOrDefault(w => w.Text == "Périphérique non reconnu")?.Close();
            t.Start();
            try
            {
                Monitor.Press(f, 0);
                Assert.False(Monitor.Get<bool>(f, "Connect_flag"));
                // After the failed handshake the flag stays false and the port has been closed
                // again.
                Assert.False(Form_maitre._serialPort.IsOpen);
            }
            finally
            {
                t.Dispose();
                f.Dispose();
                port.Kill();
                File.Delete(Silent);
            }
        }

        [Fact]
        public void ReadMsgs_tells_a_full_answer_from_no_answer_and_a_missing_prompt()
        {
            Process adapter = Monitor.StartAdapter(Link);
            // The Bluetooth adapter keeps its speed, so no speed switch takes part here.
            Form_maitre f = Monitor.Open(true, Link, 38400, 6, Program.Interface.STN_Bluetooth_16bits);
            try
            {
                Monitor.Press(f, 0);
                Assert.True(Monitor.Get<bool>(f, "Connect_flag"));
                // ATE0 answered with its prompt gives SUCCESS; with nothing written and one line
                // asked for, ERR_MSG_ELM_NOT_READY; with zero lines asked for, ERR_FAILED.
                Assert.Equal(Form_maitre.SUCCESS, Read(f, "ATE0", 1));
                Assert.Equal(Form_maitre.ERR_MSG_ELM_NOT_READY, Read(f, null, 1));
                Assert.Equal(Form_maitre.ERR_FAILED, Read(f, null, 0));
                // While ST M streams, lines arrive without a prompt.
                Assert.Equal(Form_maitre.ERR_ELM_NOT_READY, Read(f, "ST M", 1));
                // An empty line ends the ST M stream, so the disconnect press meets an adapter
                // that is no longer monitoring.
                Form_maitre._serialPort.WriteLine("");
                Monitor.Press(f, 0);
            }
            finally
            {
                f.Dispose();
                adapter.Kill();
            }
        }

        /// <summary>
        /// Writes the command if there is one, calls ReadMsgs with a 300 ms timeout and the given
        /// line count, then pumps events and discards whatever is left, so the next call starts
        /// from an empty buffer. The count ReadMsgs hands back through ref is not checked.
        /// </summary>
        static uint Read(Form_maitre f, string command, uint lines)
        {
            if (command != null)
                Form_maitre._serialPort.WriteLine(command);
            ELM_MSG[] answer;
            uint code = Form_maitre.ReadMsgs(out answer, ref lines, 300);
            Monitor.Pump(100);
            Form_maitre._serialPort.DiscardInBuffer();
            return code;
        }
    }
}
