using System.Drawing;
using System.Windows.Forms;

namespace CanMonitor
{
    partial class Form_Parameter
    {
        /// <summary>
        /// Port, speed, protocol and interface, one row each, then Valider and Annuler.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.pictureBox1 = new PictureBox();
            this.label1 = new Label();
            this.comboBox1 = new ComboBox();
            this.label2 = new Label();
            this.comboBox_baud = new ComboBox();
            this.label3 = new Label();
            this.comboBox_protocol = new ComboBox();
            this.label4 = new Label();
            this.comboBox_interface = new ComboBox();
            this.button1 = new Button();
            this.button_annuler = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();

            this.pictureBox1.Image = SystemIcons.Information.ToBitmap();
            this.pictureBox1.Location = new Point(15, 25);
            this.pictureBox1.Size = new Size(32, 32);

            this.label1.Location = new Point(60, 28);
            this.label1.Size = new Size(90, 20);
            this.label1.Text = "Port";
            this.comboBox1.Location = new Point(155, 25);
            this.comboBox1.Size = new Size(200, 21);

            this.label2.Location = new Point(60, 58);
            this.label2.Size = new Size(90, 20);
            this.label2.Text = "Vitesse";
            this.comboBox_baud.Items.AddRange(new object[] { "9600", "38400", "115200", "500000", "1000000" });
            this.comboBox_baud.Location = new Point(155, 55);
            this.comboBox_baud.Size = new Size(200, 21);

            this.label3.Location = new Point(60, 88);
            this.label3.Size = new Size(90, 20);
            this.label3.Text = "Protocole";
            this.comboBox_protocol.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_protocol.Items.AddRange(new object[] { "6 : CAN 11 bits 500 kbaud", "7 : CAN 29 bits 500 kbaud", "8 : CAN 11 bits 125 kbaud", "9 : CAN 29 bits 125 kbaud", "10 : CAN 29 bits 250 kbaud" });
            this.comboBox_protocol.Location = new Point(155, 85);
            this.comboBox_protocol.Size = new Size(200, 21);

            this.label4.Location = new Point(60, 118);
            this.label4.Size = new Size(90, 20);
            this.label4.Text = "Interface";
            this.comboBox_interface.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_interface.Location = new Point(155, 115);
            this.comboBox_interface.Size = new Size(200, 21);

            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.comboBox1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.comboBox_baud);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.comboBox_protocol);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.comboBox_interface);
            this.groupBox1.Location = new Point(10, 10);
            this.groupBox1.Size = new Size(370, 150);
            this.groupBox1.Text = "Paramètres de connexion";

            this.button1.Location = new Point(220, 170);
            this.button1.Size = new Size(75, 25);
            this.button1.Text = "Valider";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button_annuler.Location = new Point(305, 170);
            this.button_annuler.Size = new Size(75, 25);
            this.button_annuler.Text = "Annuler";
            this.button_annuler.Click += new System.EventHandler(this.button_annuler_Click);

            this.ClientSize = new Size(390, 205);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button_annuler);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Paramètres";
            this.Load += new System.EventHandler(this.Form_Parameter_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
