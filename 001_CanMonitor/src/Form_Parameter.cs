/*
 * Edits the connection settings held in Program's static fields. On Load the combos show the
 * current values. Valider checks the speed, writes every value back and logs the change. Annuler
 * leaves Program untouched. Both buttons then raise a close request through the émetteur.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows.Forms;

namespace CanMonitor
{
    public sealed partial class Form_Parameter : Form
    {
        public Form_Parameter()
        {
            InitializeComponent();
            sender = new émetteur("Form_Parameter");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams	createParams	= base.CreateParams;
                // Same CS_NOCLOSE style as Form_Filter, so the form cannot be closed from its title
                // bar.
                createParams.ClassStyle |= 512;
                return createParams;
            }
        }

        /// <summary>
        /// Form_maitre waits for this exact text, spelling included, to close the window.
        /// </summary>
        private void bye_bye()
        {
            myEventArgs e = new myEventArgs("Form_Paramater:Fermeture");
            sender.envoyerEvt(e);
        }

        private void Form_Parameter_Load(object sender, EventArgs e)
        {
            // Mono lists no pseudo-terminal, so the port can also be typed.
            comboBox1.Items.AddRange(SerialPort.GetPortNames());
            // comboBox1 is not a drop-down list, so Text can hold a port that GetPortNames did not
            // return.
            comboBox1.Text = Program.PortName;
            comboBox_baud.Text = Program.BaudRate.ToString();
            // The list index is ProtocolID minus 6: ProtocolID 8 selects index 2, "8 : CAN 11 bits
            // 125 kbaud". Values below 6 fall back to index 0.
            comboBox_protocol.SelectedIndex = Math.Max(0, Program.ProtocolID - 6);
            // The DataSource must be bound first, because SelectedItem can only pick an item that
            // already exists.
            comboBox_interface.DataSource = Enum.GetValues(typeof(Program.Interface));
            comboBox_interface.SelectedItem = Program.Current_Interface;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            int baud;
            // The speed box is editable, so any text can arrive here. "abc" or "0" is rejected,
            // nothing is saved and the form stays open.
            if (!int.TryParse(comboBox_baud.Text, out baud) || baud <= 0)
            {
                MessageBox.Show("Vitesse invalide", "Can Monitor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            Program.PortName = comboBox1.Text.Trim();
            Program.BaudRate = baud;
            // This is the reverse of the Load mapping: index 4 gives ProtocolID 10.
            Program.ProtocolID = comboBox_protocol.SelectedIndex + 6;
            Program.Current_Interface = (Program.Interface)comboBox_interface.SelectedItem;
            // InterfaceID keeps the numeric value of the chosen enum member.
            Program.InterfaceID = (int)Program.Current_Interface;
            Form_maitre.WriteLogFile("Paramètres validés");
            // Sent only after every Program field has been assigned.
            bye_bye();
        }

        private void button_annuler_Click(object sender, EventArgs e)
        {
            Form_maitre.WriteLogFile("Le Button Annuler de la fenetre paramètres est déclanché ");
            bye_bye();
        }

        public émetteur	sender;
        private IContainer	components	= null;
        private GroupBox	groupBox1;
        private PictureBox	pictureBox1;
        private Label	label1;
        private ComboBox	comboBox1;
        private Button	button1;
        private Label	label2;
        private ComboBox	comboBox_baud;
        private Label	label3;
        private ComboBox	comboBox_protocol;
        private Label	label4;
        private ComboBox	comboBox_interface;
        private Button	button_annuler;
    }
}
