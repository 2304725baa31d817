using System.Drawing;
using System.Windows.Forms;

namespace CanMonitor
{
    partial class DangerEmissionDialog
    {
        /// <summary>
        /// Lays out the warning: icon and two texts, the risk box, then Emettre (OK, enabled only
        /// while the box is ticked) and Annuler.
        /// </summary>
        private void InitializeComponent()
        {
            this.iconPictureBox = new PictureBox();
            this.layoutPanel = new TableLayoutPanel();
            this.label1 = new Label();
            this.label2 = new Label();
            this.checkBox1 = new CheckBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.layoutPanel.SuspendLayout();
            this.SuspendLayout();

            this.iconPictureBox.Image = SystemIcons.Warning.ToBitmap();
            this.iconPictureBox.Size = new Size(32, 32);
            this.layoutPanel.SetRowSpan(this.iconPictureBox, 2);

            this.label1.AutoSize = true;
            this.label1.Font = new Font(this.Font, FontStyle.Bold);
            this.label1.Text = "Emission d'une trame sur le bus CAN";
            this.label2.AutoSize = true;
            this.label2.MaximumSize = new Size(320, 0);
            this.label2.Text = "Une trame émise peut déclencher une action d'un calculateur du véhicule.";

            this.checkBox1.AutoSize = true;
            this.checkBox1.Text = "J'ai compris le risque";
            this.checkBox1.CheckedChanged += (s, e) => this.button1.Enabled = this.checkBox1.Checked;

            this.button1.Text = "Emettre";
            this.button1.Enabled = false;
            this.button1.DialogResult = DialogResult.OK;
            this.button2.Text = "Annuler";
            this.button2.DialogResult = DialogResult.Cancel;

            this.layoutPanel.ColumnCount = 3;
            this.layoutPanel.RowCount = 4;
            this.layoutPanel.Dock = DockStyle.Fill;
            this.layoutPanel.Padding = new Padding(10);
            this.layoutPanel.Controls.Add(this.iconPictureBox, 0, 0);
            this.layoutPanel.Controls.Add(this.label1, 1, 0);
            this.layoutPanel.SetColumnSpan(this.label1, 2);
            this.layoutPanel.Controls.Add(this.label2, 1, 1);
            this.layoutPanel.SetColumnSpan(this.label2, 2);
            this.layoutPanel.Controls.Add(this.checkBox1, 1, 2);
            this.layoutPanel.SetColumnSpan(this.checkBox1, 2);
            this.layoutPanel.Controls.Add(this.button1, 1, 3);
            this.layoutPanel.Controls.Add(this.button2, 2, 3);

            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.ClientSize = new Size(400, 170);
            this.Controls.Add(this.layoutPanel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.layoutPanel.ResumeLayout(false);
            this.layoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
