using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CanMonitor
{
    public sealed partial class DangerEmissionDialog : Form
    {
        /// <summary>
        /// Font and ForeColor come from the system message-box theme.
        /// </summary>
        public DangerEmissionDialog(string caption)
        {
            Font = SystemFonts.MessageBoxFont;
            ForeColor = SystemColors.WindowText;
            InitializeComponent();
            // Assigned after InitializeComponent() so the caller's caption is the one the window keeps.
            Text = caption;
        }

        /// <summary>
        /// Asks before a frame is sent on the bus: OK only when the risk box is ticked and the
        /// user confirms.
        /// </summary>
        public static DialogResult ShowDialog(string caption)
        {
            using (DangerEmissionDialog dialog = new DangerEmissionDialog(caption))
            {
                return dialog.ShowDialog();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private IContainer	components	= null;
        private PictureBox	iconPictureBox;
        private TableLayoutPanel	layoutPanel;
        private Label	label1;
        private Label	label2;
        private CheckBox	checkBox1;
        private Button	button1;
        private Button	button2;
    }
}
