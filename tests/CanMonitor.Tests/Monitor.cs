using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace CanMonitor.Tests
{
    /// <summary>
    /// Reaches the monitor's private members the way the form itself uses them.
    /// </summary>
    static class Monitor
    {
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static T Get<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, All).GetValue(o);
        }

        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, All).Invoke(o, args);
        }

        /// <summary>
        /// Sets what Program.Main reads from its four arguments, then shows the main window.
        /// </summary>
        public static Form_maitre Open(bool with_params, string port = "", int baud = 0, int protocol = 0, Program.Interface iface = Program.Interface.Inconnue)
        {
            Program.Recup_param_OK = with_params;
            Program.PortName = port;
            Program.BaudRate = baud;
            Program.ProtocolID = protocol;
            Program.Current_Interface = iface;
            Form_maitre f = new Form_maitre();
            f.Show();
            Application.DoEvents();
            return f;
        }
    

        /// <summary>
        /// A toolbar press, dispatched by the form's own handler: 0 Connect, 1 Start, 3 Filters.
        /// </summary>
        public static void Press(Form_maitre f, int button)
        {
            ToolBar bar = Get<ToolBar>(f, "toolBar");
            Call(f, "toolBar_ButtonClick", bar, new ToolBarButtonClickEventArgs(bar.Buttons[button]));
        }

        public static void Pump(int ms)
        {
            Stopwatch w = Stopwatch.StartNew();
            while (w.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Sends what the send box holds, ticking the risk box and confirming in the dialog.
        /// </summary>
        public static void Send(Form_maitre f, string id)
        {
            Get<TextBox>(f, "textBox_ID").Text = id;
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 50 };
            t.Tick += (s, e) =>
            {
                DangerEmissionDialog d = Application.OpenForms.OfType<DangerEmissionDialog>().FirstOrDefault();
                if (d == null) return;
                t.Stop();
                Get<CheckBox>(d, "checkBox1").Checked = true;
                Get<Button>(d, "button1").PerformClick();
            };
            t.Start();
            Call(f, "button_emmettre_Click", f, EventArgs.Empty);
            t.Dispose();
        }

        public static string[] CapturedIDs()
        {
            return Form_maitre.Stockage_frame.Select(g => g.ID).ToArray();
        }

        /// <summary>
        /// The serial adapter's stand-in on a pseudo-terminal; the path is its link.
        /// </summary>
        public static Process StartAdapter(string link)
        {
            File.Delete(link);
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
            Process p = Process.Start(new ProcessStartInfo("python3", Path.Combine(root, "stubs/stn_responder.py") + " " + link) { UseShellExecute = false });
            for (int i = 0; i < 400 && !File.Exists(link); i++)
                Thread.Sleep(50);
            Thread.Sleep(300);
            return p;
        }
    }
}
