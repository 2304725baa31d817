using System.Reflection;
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
    }
}
