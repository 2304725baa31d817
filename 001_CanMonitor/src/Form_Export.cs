/*
 * Lets the user choose between a per-ID and an arrival-order export, writes the capture that
 * Form_maitre keeps in its static stores, and logs the export. The form never closes itself: both
 * buttons raise a close request through its émetteur, and whoever subscribed decides what to do. A
 * failed write shows the error and keeps the window open.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace CanMonitor
{
    /// <summary>
    /// Writes the capture to a text file, grouped by CAN ID (Stockage_frame) or in arrival order
    /// (Stockage_temporel), then signals "Form_Export:Fermeture".
    /// </summary>
    public class Form_Export : Form
    {
        /// <summary>
        /// Win32 class style that removes the close command, so Exporter and Annuler are the only
        /// ways out of the window.
        /// </summary>
        private const int CS_NOCLOSE = 0x200;
        public émetteur sender; // Création de l'émetteur

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButton_ID;
        private System.Windows.Forms.RadioButton radioButton_temporel;
        private System.Windows.Forms.Button button_exporter;
        private System.Windows.Forms.Button button_annuler;

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= CS_NOCLOSE;
                return cp;
            }
        }

        public Form_Export()
        {
            InitializeComponent();
            // A subscriber must attach to sender.evtHandler before a button is clicked, or the
            // close request reaches nobody and the window stays open.
            sender = new émetteur("Form_Export");
        }

        private void bye_bye()
        {
            myEventArgs e = new myEventArgs("Form_Export:Fermeture");
            sender.envoyerEvt(e);
        }

        /// <summary>
        /// One line per frame, "TimeStamp;message". By ID, each group starts with "ID;count".
        /// </summary>
        public static void Ecrire_fichier(string chemin, bool par_ID)
        {
            // Append is false, so an existing file is overwritten; an empty store gives an empty
            // file. Example: a group with two frames writes "ID;2" followed by two
            // "TimeStamp;message" lines.
            using (StreamWriter fichier = new StreamWriter(chemin, false))
            {
                if (par_ID)
                {
                    foreach (Stockage_by_CAN_ID groupe in Form_maitre.Stockage_frame)
                    {
                        fichier.WriteLine(groupe.ID + ";" + groupe.Stockage.Count.ToString());
                        foreach (ELM_MSG trame in groupe.Stockage)
                            fichier.WriteLine(trame.TimeStamp.ToString() + ";" + trame.message);
                    }
                }
                else
                {
                    foreach (ELM_MSG trame in Form_maitre.Stockage_temporel)
                        fichier.WriteLine(trame.TimeStamp.ToString() + ";" + trame.message);
                }
            }
        }

        /// <summary>
        /// The object sender parameter hides the émetteur field here; bye_bye reads the field.
        /// </summary>
        private void button_exporter_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialogue = new SaveFileDialog();
            dialogue.Filter = "Fichier texte (*.txt)|*.txt|Tous les fichiers (*.*)|*.*";
            // Cancelling the file dialog writes nothing and leaves the export window open.
            if (dialogue.ShowDialog() != DialogResult.OK)
                return;
            try
            {
                // radioButton_ID starts checked, so the per-ID layout is the default.
                Ecrire_fichier(dialogue.FileName, radioButton_ID.Checked);
                Form_maitre.WriteLogFile("Export vers " + dialogue.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Export impossible : " + ex.Message, "Can Monitor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returning here skips both the log line and the close request, so the user can
                // try another path.
                return;
            }
            // Reached only after the file has been written and the export logged.
            bye_bye();
        }

        private void button_annuler_Click(object sender, EventArgs e)
        {
            Form_maitre.WriteLogFile("Le Button Annuler de la fenetre export est déclanché ");
            bye_bye();
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButton_ID = new System.Windows.Forms.RadioButton();
            this.radioButton_temporel = new System.Windows.Forms.RadioButton();
            this.button_exporter = new System.Windows.Forms.Button();
            this.button_annuler = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioButton_ID
            // 
            this.radioButton_ID.Checked = true;
            this.radioButton_ID.Location = new System.Drawing.Point(15, 20);
            this.radioButton_ID.Size = new System.Drawing.Size(220, 20);
            this.radioButton_ID.Text = "Par identifiant CAN";
            // 
            // radioButton_temporel
            // 
            this.radioButton_temporel.Location = new System.Drawing.Point(15, 45);
            this.radioButton_temporel.Size = new System.Drawing.Size(220, 20);
            this.radioButton_temporel.Text = "Dans l'ordre d'arrivée";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButton_ID);
            this.groupBox1.Controls.Add(this.radioButton_temporel);
            this.groupBox1.Location = new System.Drawing.Point(10, 10);
            this.groupBox1.Size = new System.Drawing.Size(250, 75);
            this.groupBox1.Text = "Export";
            // 
            // button_exporter
            // 
            this.button_exporter.Location = new System.Drawing.Point(100, 95);
            this.button_exporter.Size = new System.Drawing.Size(75, 25);
            this.button_exporter.Text = "Exporter";
            this.button_exporter.Click += new System.EventHandler(this.button_exporter_Click);
            // 
            // button_annuler
            // 
            this.button_annuler.Location = new System.Drawing.Point(185, 95);
            this.button_annuler.Size = new System.Drawing.Size(75, 25);
            this.button_annuler.Text = "Annuler";
            this.button_annuler.Click += new System.EventHandler(this.button_annuler_Click);
            // 
            // Form_Export
            // 
            this.ClientSize = new System.Drawing.Size(270, 130);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button_exporter);
            this.Controls.Add(this.button_annuler);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Exporter";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
