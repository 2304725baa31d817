using System;
using System.Diagnostics;
using Xunit;

namespace CanMonitor.Tests
{
    /// <summary>
    /// The ELM/STN serial path on the adapter's stand-in (stubs/stn_responder.py on a pty).
    /// </summary>
    [Collection("ui")]
    public class SerialTests
    {
        const string Link = "/tmp/ttySTN_tests";

        [Fact]
        public void Connect_runs_the_adapter_sequence_in_11_and_29_bits()
        {
            Process adapter = Monitor.StartAdapter(Link);
            try
            {
                foreach (int protocol in new[] { 6, 7 })
                {
                    Form_maitre f = Monitor.Open(true, Link, 38400, protocol, Program.Interface.STN_Usb_16_bits);
                    Monitor.Press(f, 0);
                    Assert.True(Monitor.Get<bool>(f, "Connect_flag"));
                    Assert.Equal(protocol == 6 ? "07DF" : "000007DF", Monitor.Get<string>(f, "CurrentHeader"));
                    Assert.Equal(protocol == 6 ? "7FF" : "1FFFFFFF", Form_maitre.Stockage_filtre[0].Pattern);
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
                Assert.Equal(Form_maitre.SUCCESS, Read(f, "ATE0", 1));
                Assert.Equal(Form_maitre.ERR_MSG_ELM_NOT_READY, Read(f, null, 1));
                Assert.Equal(Form_maitre.ERR_FAILED, Read(f, null, 0));
                // While ST M streams, lines arrive without a prompt.
                Assert.Equal(Form_maitre.ERR_ELM_NOT_READY, Read(f, "ST M", 1));
                Form_maitre._serialPort.WriteLine("");
                Monitor.Press(f, 0);
            }
            finally
            {
                f.Dispose();
                adapter.Kill();
            }
        }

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
