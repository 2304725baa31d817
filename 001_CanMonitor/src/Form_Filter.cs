/*
 * Lets the user build a list of CAN pattern/mask filters kept in Form_maitre.Stockage_filtre,
 * shows that list in a grid, and sends it to the active interface. Load copies the shared list
 * into laTable. Ajouter appends one filter to both the list and the table, and the suppression
 * button empties both and then runs virer_filtre on the interface. Valider first runs
 * virer_filtre, then installs each PASS or BLOCK entry, through WrapperClickJ2534 calls for the
 * GODIAG_J2534 interface or through text commands on Form_maitre._serialPort otherwise. The window
 * disables its close button and ends itself only by sending an event through its émetteur.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace CanMonitor
{
    public class Form_Filter : Form
    {
        DataSet ds;
        /// <summary>
        /// Table bound to the grid. Its rows are kept in step with Form_maitre.Stockage_filtre, so
        /// row N describes list entry N.
        /// </summary>
        DataTable laTable;
        /// <summary>
        /// Win32 class style that disables the window's close button; CreateParams adds it to the
        /// form's class style.
        /// </summary>
        private const int CS_NOCLOSE = 0x200;
        /// <summary>
        /// Emits this form's events, such as the close request. Inside the click handlers a
        /// parameter also named sender hides this field; bye_bye has no such parameter, so its
        /// sender means this field.
        /// </summary>
        public émetteur sender; // Création de l'émetteur

        /// <summary>
        /// Designer container; it is disposed in Dispose only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button button_add_filter;
        private System.Windows.Forms.Button button_valider;
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.TextBox textBox_Patern4;
        private System.Windows.Forms.Button button_suppression;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox textBox_Patern3;
        private System.Windows.Forms.TextBox textBox_Patern2;
        private System.Windows.Forms.TextBox textBox_Patern1;
        private System.Windows.Forms.TextBox textBox_Mask1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox textBox_Mask4;
        private System.Windows.Forms.TextBox textBox_Mask3;
        private System.Windows.Forms.TextBox textBox_Mask2;
        private System.Windows.Forms.Button button_annuler;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.RadioButton radioButton_Block;
        private System.Windows.Forms.RadioButton radioButton_Pass;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;

        /// <summary>
        /// Adds CS_NOCLOSE on top of the base class styles, so the title-bar close button cannot
        /// dismiss the form. The form can be left only through Annuler or Valider, which both end
        /// in bye_bye.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= CS_NOCLOSE;
                return cp;
            }
        }

        /// <summary>
        /// InitializeComponent must run first so the controls exist before Load fires; the émetteur
        /// is tagged "Form_Filter" as its source name.
        /// </summary>
        public Form_Filter()
        {
            InitializeComponent();
            sender = new émetteur("Form_Filter");
        }

        /// <summary>
        /// Does not close the form itself; it sends "Form_Filter:Fermeture" through the émetteur
        /// and leaves closing to whatever receives that event.
        /// </summary>
        private void bye_bye()
        {
            myEventArgs e = new myEventArgs("Form_Filter:Fermeture");
            sender.envoyerEvt(e);
        }

        /// <summary>
        /// Neither the list nor the interface is touched here. Filters already added with Ajouter
        /// stay in Form_maitre.Stockage_filtre, and only the send to the interface is skipped.
        /// </summary>
        private void button_annuler_Click(object sender, EventArgs e)
        {
            Form_maitre.WriteLogFile("Le Button Annuler de la fenetre filtre est déclanché ");
            bye_bye();
        }

        /// <summary>
        /// Styles only columns 0 to 2, so myNom and myLarg need at least three entries; the fourth
        /// column keeps grid defaults. A width of 0 hides that column instead of naming it. With
        /// widths {40, 40, 80, 80}, the first three columns become 40, 40 and 80 pixels wide.
        /// </summary>
        public void StyleColonne(DataGridView myDataGridView, string[] myNom, int[] myLarg)
        {
            for (int Compteur_Colonne = 0; Compteur_Colonne < 3; Compteur_Colonne++)
            {
                // Gestion du Nom
                if (myLarg[Compteur_Colonne] != 0)
                {
                    myDataGridView.Columns[Compteur_Colonne].Width = myLarg[Compteur_Colonne];
                    myDataGridView.Columns[Compteur_Colonne].Name = myNom[Compteur_Colonne];
                }
                else
                {
                    myDataGridView.Columns[Compteur_Colonne].Visible = false;
                }
            }
        }

        /// <summary>
        /// Sets read-only, single full-row selection with hidden headers and a white background.
        /// </summary>
        public void StyleLigne(DataGridView myDataGridView)
        {
            myDataGridView.AllowUserToResizeColumns = false;
            myDataGridView.AllowUserToResizeRows = false;
            myDataGridView.BackgroundColor = System.Drawing.Color.White;
            myDataGridView.ColumnHeadersVisible = false;
            myDataGridView.GridColor = System.Drawing.Color.White;
            myDataGridView.ReadOnly = true;
            myDataGridView.RowHeadersVisible = false;
            myDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            myDataGridView.MultiSelect = false;
            myDataGridView.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        }

        /// <summary>
        /// Rebuilds laTable from the shared filter list each time the form loads, so the grid
        /// reflects filters added in earlier sessions.
        /// </summary>
        private void Form_Filter_Load(object sender, EventArgs e)
        {
            // Création du dataset
            ds = new DataSet();

            // The names double as DataTable column names and as the names StyleColonne gives the
            // grid columns; the widths are matched to them by index.
            string[] MyColumnName = new string[] { "ID Filtre", "Type FIltre", "Pattern", "Mask" };
            int[] MyColumnWidth = new int[] { 40, 40, 80, 80 };

            // Nettoyage Dataview complet des filtres
            laTable = new DataTable();
            // Four string columns are created here, so every cell, including the numeric ID, is
            // stored as text.
            laTable.TableName = "La Table";

            // Declar columns for DataTable
            DataColumn[] Column = new DataColumn[MyColumnName.Length];
            for (int i = 0; i < MyColumnName.Length; i++)
            {
                // Type.GetType("System.String") resolves to typeof(string).
                Column[i] = new DataColumn(MyColumnName[i], Type.GetType("System.String"));
                Column[i].ColumnName = MyColumnName[i].ToString();
                laTable.Columns.Add(Column[i]);
            }

            // Create new DataRow objects and add to DataTable.
            try
            {
                DataRow DataMyRow;
                // One row per stored filter. The row ID is the list index, so the first filter is
                // "0".
                for (int i = 0; i < Form_maitre.Stockage_filtre.Count; i++)
                {
                    DataMyRow = laTable.NewRow();
                    // Column 1 shows a readable type name. A filter whose Type matches none of the
                    // three cases keeps an empty type cell.
                    DataMyRow[0] = i.ToString();

                    // Positionnement dans le datagrid
                    switch (Form_maitre.Stockage_filtre[i].Type)
                    {
                        case Filter.BLOCK:
                            DataMyRow[1] = "Block";
                            break;

                        case Filter.PASS:
                            DataMyRow[1] = "Pass";
                            break;

                        case Filter.FLOWCONTROL:
                            DataMyRow[1] = "Flow Control";
                            break;
                    }

                    // Pattern and Mask are copied as the hex strings stored in the Filter, for
                    // example "07E8".
                    DataMyRow[2] = Form_maitre.Stockage_filtre[i].Pattern;
                    DataMyRow[3] = Form_maitre.Stockage_filtre[i].Mask;
                    laTable.Rows.Add(DataMyRow);
                }
            }
            catch
            {
                // Any exception while filling rows shows this box; rows already added stay, and
                // the grid is still bound below.
                MessageBox.Show("Plantage");
            }

            // Binding happens before styling because StyleColonne indexes dataGridView.Columns,
            // which exist only after the DataSource is set.
            dataGridView.DataSource = laTable;

            // Mise en forme
            StyleColonne(dataGridView, MyColumnName, MyColumnWidth);
        }

        /// <summary>
        /// Asks for confirmation, then empties the shared list, the table and the interface.
        /// Answering No returns before anything changes.
        /// </summary>
        private void button_suppression_Click(object sender, EventArgs e)
        {
            
            DialogResult boite;

            // Affichage demande confirmation
            boite = MessageBox.Show("Souhaitez-vous supprimer tous les filtres ?", "PassThru Can Monitor",
                                       MessageBoxButtons.YesNo,
                                       MessageBoxIcon.Question);

            // En fonction de la réponse
            if (boite == DialogResult.No) return;

            // Désactivation des Boutons
            button_annuler.Enabled = false;
            // The shared list and laTable are both cleared, so the next Ajouter numbers its row
            // from "0" again.
            Form_maitre.Stockage_filtre.Clear();

            laTable.Clear();
            dataGridView.Refresh();

            // Runs after the local state is cleared; a failure there is only logged.
            virer_filtre();

        }

        /// <summary>
        /// On GODIAG_J2534 it issues one CLEAR_MSG_FILTERS ioctl on Program.ChannelID and returns.
        /// Otherwise it sends three serial commands in turn, logging any replies after each. It
        /// never reports failure to the caller.
        /// </summary>
        private void virer_filtre()
        {
            if (Program.Current_Interface == Program.Interface.GODIAG_J2534)
            {
                // Clear tous les filtres
                Program.Resultat = WrapperClickJ2534.Ioctl_CLEAR_MSG_FILTERS(Program.ChannelID);
                // An error code is logged in hex with its Error_Description name. Both paths
                // return, so the serial commands below are never sent on J2534.
                if (Program.Resultat != WrapperClickJ2534.NO_ERROR)
                {
                    Form_maitre.WriteLogFile("Erreur Clear Msg Filters [" + Program.Resultat.ToString("X8") + "] : " + ((WrapperClickJ2534.Error_Description)Program.Resultat).ToString());
                    return;
                }
                Form_maitre.WriteLogFile("Clear Filter OK");
                return;
            }
            // lenMSG is passed by reference, starts at 1 and is reset before each read. Each loop
            // then logs however many messages ReadMsgs leaves counted in it, using
            // Form_maitre.Message.
            uint lenMSG = 1;

            Form_maitre._serialPort.WriteLine("ST FCP");
            Form_maitre.WriteLogFile("ST FCP");


            // A non-SUCCESS result only logs the count; the loop below still runs over lenMSG
            // entries.
            if (Form_maitre.SUCCESS != (Form_maitre.ReadMsgs(out Form_maitre.Message, ref lenMSG, 1000)))
            {
                Form_maitre.WriteLogFile("Nombre de messages recus:" + lenMSG);
            }
            for (int i = 0; i < lenMSG; i++)
            {
                Form_maitre.WriteLogFile("Réponse #" + i + " TimeStamp:" + Form_maitre.Message[i].TimeStamp + " Contenu:" +
                           Form_maitre.Message[i].message);


            }

            // Same send, read and log sequence as above, with the second command.
            Form_maitre._serialPort.WriteLine("ST FCB");
            Form_maitre.WriteLogFile("ST FCB");
            lenMSG = 1;

            if (Form_maitre.SUCCESS != (Form_maitre.ReadMsgs(out Form_maitre.Message, ref lenMSG, 1000)))
            {
                Form_maitre.WriteLogFile("Nombre de messages recus:" + lenMSG);
            }
            for (int i = 0; i < lenMSG; i++)
            {
                Form_maitre.WriteLogFile("Réponse #" + i + " TimeStamp:" + Form_maitre.Message[i].TimeStamp + " Contenu:" +
                           Form_maitre.Message[i].message);


            }

            // Third and last command, handled the same way.
            Form_maitre._serialPort.WriteLine("ST FCFC");
            Form_maitre.WriteLogFile("ST FCFC");
            lenMSG = 1;

            if (Form_maitre.SUCCESS != (Form_maitre.ReadMsgs(out Form_maitre.Message, ref lenMSG, 1000)))
            {
                Form_maitre.WriteLogFile("Nombre de messages recus:" + lenMSG);
            }
            for (int i = 0; i < lenMSG; i++)
            {
                Form_maitre.WriteLogFile("Réponse #" + i + " TimeStamp:" + Form_maitre.Message[i].TimeStamp + " Contenu:" +
                           Form_maitre.Message[i].message);


            }
        }

        /// <summary>
        /// Runs virer_filtre first and then installs every stored filter in list order, so the
        /// interface ends up holding exactly the list. Entries of type FLOWCONTROL match no case
        /// and are skipped. A J2534 error returns at once, skipping the remaining filters and
        /// bye_bye, so the form stays open.
        /// </summary>
        private void button_valider_Click(object sender, EventArgs e)
        {
            // Assigned before each use in the serial branches; the J2534 branches do not read it.
            uint lenMSG;

            Form_maitre.WriteLogFile("------------------------------");
            Form_maitre.WriteLogFile("Module Filtre: Bouton Valider");
            Form_maitre.WriteLogFile("------------------------------");
            Form_maitre.WriteLogFile("Etape 1:Nettoyage des filtres");

            // Filters from a previous Valider are removed before installing, so running Valider
            // twice does not duplicate them.
            virer_filtre();

            Form_maitre.WriteLogFile("Etape 2:Installation des nouveaux filtres");

            // Boucle d'installation des filtres
            foreach (Filter temp in Form_maitre.Stockage_filtre)
            {
                switch (temp.Type)
                {
                    // A PASS filter builds three PASSTHRU_MSG buffers: the mask, the pattern, and
                    // an empty flow-control message with DataSize 0.
                    case Filter.PASS:

                        if (Program.Current_Interface == Program.Interface.GODIAG_J2534)
                        {
                            Program.msgMask = new WrapperClickJ2534.PASSTHRU_MSG(4128);
                            Program.msgPattern = new WrapperClickJ2534.PASSTHRU_MSG(4128);
                            Program.msgFlowControl = new WrapperClickJ2534.PASSTHRU_MSG(4128);
                            Program.msgMask.ProtocolID = (uint)WrapperClickJ2534.PROTOCOL_ID.CAN;
                            Program.msgMask.RxStatus = (uint)WrapperClickJ2534.RxStatus.NONE;
                            Program.msgMask.TxFlags = (uint)WrapperClickJ2534.TxPASSTHRUSTRUCT.NONE;
                            Program.msgMask.Timestamp = 0;
                            // Each mask or pattern always occupies four data bytes, whatever the
                            // CAN ID width.
                            Program.msgMask.DataSize = 4;
                            Program.msgMask.ExtraDataIndex = 0;
                            // si on est en 11 bit
                            if (Program.ProtocolID == 6 | Program.ProtocolID == 8)
                            {
                                // For the ProtocolID values the code treats as 11-bit (6 and 8),
                                // the stored string has four hex digits. Its two bytes go
                                // right-aligned into Data[2] and Data[3], and the leading bytes
                                // are zero. Example: Mask "07FF" gives substrings "07" and "FF",
                                // passed as "007" and "0FF".
                                Program.msgMask.Data[0] = (byte)0;
                                Program.msgMask.Data[1] = (byte)0;
                                Program.msgMask.Data[2] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Mask.Substring(0, 2)));
                                Program.msgMask.Data[3] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Mask.Substring(2, 2)));
                            }
                            else
                            {
                                // Other protocols store eight hex digits, split into four
                                // two-digit bytes in order. Example: "1FFFFFFF" gives "1F", "FF",
                                // "FF", "FF". A string shorter than the Substring offsets throws
                                // here, since no catch surrounds this code.
                                Program.msgMask.Data[0] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Mask.Substring(0, 2)));
                                Program.msgMask.Data[1] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Mask.Substring(2, 2)));
                                Program.msgMask.Data[2] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Mask.Substring(4, 2)));
                                Program.msgMask.Data[3] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Mask.Substring(6, 2)));
                            }
                            // Pattern bytes follow exactly the same layout rules as the mask
                            // above.
                            Program.msgPattern.ProtocolID = (uint)WrapperClickJ2534.PROTOCOL_ID.CAN;
                            Program.msgPattern.RxStatus = (uint)WrapperClickJ2534.RxStatus.NONE;
                            Program.msgPattern.TxFlags = (uint)WrapperClickJ2534.TxPASSTHRUSTRUCT.NONE;
                            Program.msgPattern.Timestamp = 0;
                            Program.msgPattern.DataSize = 4;
                            Program.msgPattern.ExtraDataIndex = 0;

                            if (Program.ProtocolID == 6 | Program.ProtocolID == 8)
                            {
                                Program.msgPattern.Data[0] = (byte)0;
                                Program.msgPattern.Data[1] = (byte)0;
                                Program.msgPattern.Data[2] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Pattern.Substring(0, 2)));
                                Program.msgPattern.Data[3] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Pattern.Substring(2, 2)));
                            }
                            else
                            {
                                Program.msgPattern.Data[0] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Pattern.Substring(0, 2)));
                                Program.msgPattern.Data[1] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Pattern.Substring(2, 2)));
                                Program.msgPattern.Data[2] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Pattern.Substring(4, 2)));
                                Program.msgPattern.Data[3] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Pattern.Substring(6, 2)));
                            }

                            // The flow-control message carries no data but must still be passed to
                            // StartMsgFilter.
                            Program.msgFlowControl.ProtocolID = (uint)WrapperClickJ2534.PROTOCOL_ID.CAN;
                            Program.msgFlowControl.RxStatus = (uint)WrapperClickJ2534.RxStatus.NONE;
                            Program.msgFlowControl.TxFlags = (uint)WrapperClickJ2534.TxPASSTHRUSTRUCT.NONE;
                            Program.msgFlowControl.Timestamp = 0;
                            Program.msgFlowControl.DataSize = 0;
                            Program.msgFlowControl.ExtraDataIndex = 0;
                            Program.msgFlowControl.Data[0] = 0x0;

                            // Program.FilterID receives the new filter's ID and is overwritten by
                            // each later StartMsgFilter call.
                            Program.Resultat = WrapperClickJ2534.StartMsgFilter(Program.ChannelID, (uint)WrapperClickJ2534.FilterType.PASS_FILTER, Program.msgMask, Program.msgPattern, Program.msgFlowControl, out Program.FilterID);
                            if (Program.Resultat != WrapperClickJ2534.NO_ERROR)
                            {
                                Form_maitre.WriteLogFile("Erreur StartMsgFilter [" + Program.Resultat.ToString("X8") + "] : " + ((WrapperClickJ2534.Error_Description)Program.Resultat).ToString());
                                return;
                            }
                            else
                            {
                                Form_maitre.WriteLogFile("Mise en place PASS FILTER réussie");
                                // Logs the four bytes as sent; an 11-bit mask "07FF" appears as
                                // "000007FF".
                                Form_maitre.WriteLogFile("Mask : " + Program.msgMask.Data[0].ToString("X2") + Program.msgMask.Data[1].ToString("X2") + Program.msgMask.Data[2].ToString("X2") + Program.msgMask.Data[3].ToString("X2"));
                                Form_maitre.WriteLogFile("Pattern : " + Program.msgPattern.Data[0].ToString("X2") + Program.msgPattern.Data[1].ToString("X2") + Program.msgPattern.Data[2].ToString("X2") + Program.msgPattern.Data[3].ToString("X2"));
                                Form_maitre.WriteLogFile("ID Filter :" + Program.FilterID.ToString());
                            }
                        }
                        else
                        {
                            //Génération de la commande STFAP
                            Form_maitre._serialPort.WriteLine("STFAP" + temp.Pattern + "," + temp.Mask);
                            // The serial command is "STFAP" followed by pattern, comma and mask,
                            // e.g. "STFAP07E8,07FF" for 11-bit values.
                            Form_maitre.WriteLogFile("Filtre Pass => STFAP" + temp.Pattern + "," + temp.Mask);
                            // One reply is expected; its handling matches virer_filtre.
                            lenMSG = 1;

                            // Vérification du retour utilisateur
                            if (Form_maitre.SUCCESS != (Form_maitre.ReadMsgs(out Form_maitre.Message, ref lenMSG, 1000)))
                            {
                                Form_maitre.WriteLogFile("Nombre de messages recus:" + lenMSG);
                            }
                            for (int i = 0; i < lenMSG; i++)
                            {
                                Form_maitre.WriteLogFile("Réponse #" + i + " TimeStamp:" + Form_maitre.Message[i].TimeStamp + " Contenu:" +
                                           Form_maitre.Message[i].message);

                                
                            }                            
                        }
                        break;
                    // BLOCK follows the same steps as PASS, except that it passes BLOCK_FILTER to
                    // StartMsgFilter on J2534 and uses the "STFAB" command on serial.
                    case Filter.BLOCK:
                        if (Program.Current_Interface == Program.Interface.GODIAG_J2534)
                        {
                            Program.msgMask = new WrapperClickJ2534.PASSTHRU_MSG(4128);
                            Program.msgPattern = new WrapperClickJ2534.PASSTHRU_MSG(4128);
                            Program.msgFlowControl = new WrapperClickJ2534.PASSTHRU_MSG(4128);
                            Program.msgMask.ProtocolID = (uint)WrapperClickJ2534.PROTOCOL_ID.CAN;
                            Program.msgMask.RxStatus = (uint)WrapperClickJ2534.RxStatus.NONE;
                            Program.msgMask.TxFlags = (uint)WrapperClickJ2534.TxPASSTHRUSTRUCT.NONE;
                            Program.msgMask.Timestamp = 0;
                            Program.msgMask.DataSize = 4;
                            Program.msgMask.ExtraDataIndex = 0;
                            // si on est en 11 bit
                            if (Program.ProtocolID == 6 | Program.ProtocolID == 8)
                            {
                                Program.msgMask.Data[0] = (byte)0;
                                Program.msgMask.Data[1] = (byte)0;
                                Program.msgMask.Data[2] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Mask.Substring(0, 2)));
                                Program.msgMask.Data[3] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Mask.Substring(2, 2)));
                            }
                            else
                            {
                                Program.msgMask.Data[0] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Mask.Substring(0, 2)));
                                Program.msgMask.Data[1] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Mask.Substring(2, 2)));
                                Program.msgMask.Data[2] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Mask.Substring(4, 2)));
                                Program.msgMask.Data[3] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Mask.Substring(6, 2)));
                            }
                            Program.msgPattern.ProtocolID = (uint)WrapperClickJ2534.PROTOCOL_ID.CAN;
                            Program.msgPattern.RxStatus = (uint)WrapperClickJ2534.RxStatus.NONE;
                            Program.msgPattern.TxFlags = (uint)WrapperClickJ2534.TxPASSTHRUSTRUCT.NONE;
                            Program.msgPattern.Timestamp = 0;
                            Program.msgPattern.DataSize = 4;
                            Program.msgPattern.ExtraDataIndex = 0;

                            if (Program.ProtocolID == 6 | Program.ProtocolID == 8)
                            {
                                Program.msgPattern.Data[0] = (byte)0;
                                Program.msgPattern.Data[1] = (byte)0;
                                Program.msgPattern.Data[2] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Pattern.Substring(0, 2)));
                                Program.msgPattern.Data[3] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Pattern.Substring(2, 2)));
                            }
                            else
                            {
                                Program.msgPattern.Data[0] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Pattern.Substring(0, 2)));
                                Program.msgPattern.Data[1] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Pattern.Substring(2, 2)));
                                Program.msgPattern.Data[2] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Pattern.Substring(4, 2)));
                                Program.msgPattern.Data[3] = (byte)(Form_maitre.Convert_hexa_to_dec("0" + temp.Pattern.Substring(6, 2)));
                            }

                            Program.msgFlowControl.ProtocolID = (uint)WrapperClickJ2534.PROTOCOL_ID.CAN;
                            Program.msgFlowControl.RxStatus = (uint)WrapperClickJ2534.RxStatus.NONE;
                            Program.msgFlowControl.TxFlags = (uint)WrapperClickJ2534.TxPASSTHRUSTRUCT.NONE;
                            Program.msgFlowControl.Timestamp = 0;
                            Program.msgFlowControl.DataSize = 0;
                            Program.msgFlowControl.ExtraDataIndex = 0;
                            Program.msgFlowControl.Data[0] = 0x0;

                            // Same call as the PASS case but with BLOCK_FILTER; FilterID is
                            // overwritten again.
                            Program.Resultat = WrapperClickJ2534.StartMsgFilter(Program.ChannelID, (uint)WrapperClickJ2534.FilterType.BLOCK_FILTER, Program.msgMask, Program.msgPattern, Program.msgFlowControl, out Program.FilterID);
                            if (Program.Resultat != WrapperClickJ2534.NO_ERROR)
                            {
                                Form_maitre.WriteLogFile("Erreur StartMsgFilter [" + Program.Resultat.ToString("X8") + "] : " + ((WrapperClickJ2534.Error_Description)Program.Resultat).ToString());
                                return;
                            }
                            else
                            {
                                Form_maitre.WriteLogFile("Mise en place BLOCK FILTER réussie");
                                Form_maitre.WriteLogFile("Mask : " + Program.msgMask.Data[0].ToString("X2") + Program.msgMask.Data[1].ToString("X2") + Program.msgMask.Data[2].ToString("X2") + Program.msgMask.Data[3].ToString("X2"));
                                Form_maitre.WriteLogFile("Pattern : " + Program.msgPattern.Data[0].ToString("X2") + Program.msgPattern.Data[1].ToString("X2") + Program.msgPattern.Data[2].ToString("X2") + Program.msgPattern.Data[3].ToString("X2"));
                                Form_maitre.WriteLogFile("ID Filter :" + Program.FilterID.ToString());
                            }
                        }
                        else
                        {
                            //Génération de la commande STFAB
                            Form_maitre._serialPort.WriteLine("STFAB" + temp.Pattern + "," + temp.Mask);
                            // Example command: "STFAB1FFFFFFF,1FFFFFFF" for a 29-bit entry.
                            Form_maitre.WriteLogFile("Filtre Block => STFAB" + temp.Pattern + "," + temp.Mask);
                            lenMSG = 1;

                            // Vérification du retour utilisateur
                            if (Form_maitre.SUCCESS != (Form_maitre.ReadMsgs(out Form_maitre.Message, ref lenMSG, 1000)))
                            {
                                Form_maitre.WriteLogFile("Nombre de messages recus:" + lenMSG);
                            }
                            for (int i = 0; i < lenMSG; i++)
                            {
                                Form_maitre.WriteLogFile("Réponse #" + i + " TimeStamp:" + Form_maitre.Message[i].TimeStamp + " Contenu:" +
                                           Form_maitre.Message[i].message);


                            }
                        }

                        break;
                }
            }

            // Reached only if no J2534 StartMsgFilter call failed.
            bye_bye();
        }

        /// <summary>
        /// Reads four mask and four pattern text boxes, packs each set into a 32-bit value, and
        /// trims it to the current protocol's ID width. It then appends the result to the shared
        /// list and the grid.
        /// </summary>
        private void button_add_filter_Click(object sender, EventArgs e)
        {
            Filter temporaire;
            uint PATTERN, MASK, TYPE_FILTRE;
            byte octet1, octet2, octet3, octet4;

            // Vérification des données
            try
            {
                // The leading "0" keeps the string non-empty when a box is blank. Any exception
                // from the conversion jumps to the warning below, and nothing is added.
                octet1 = (byte)(Form_maitre.Convert_hexa_to_dec("0" + textBox_Mask1.Text));
                octet2 = (byte)(Form_maitre.Convert_hexa_to_dec("0" + textBox_Mask2.Text));
                octet3 = (byte)(Form_maitre.Convert_hexa_to_dec("0" + textBox_Mask3.Text));
                octet4 = (byte)(Form_maitre.Convert_hexa_to_dec("0" + textBox_Mask4.Text));

                // Box 1 is the most significant byte. Boxes 00 00 07 FF give MASK = 0x000007FF.
                MASK = 0;
                MASK += octet4;
                MASK += ((uint)octet3 << 8);
                MASK += ((uint)octet2 << 16);
                MASK += ((uint)octet1 << 24);
            }
            catch
            {
                // An invalid mask returns before the pattern is read.
                MessageBox.Show("La saisie MASK n'est pas valide !", "Action refusée", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                octet1 = (byte)(Form_maitre.Convert_hexa_to_dec("0" + textBox_Patern1.Text));
                octet2 = (byte)(Form_maitre.Convert_hexa_to_dec("0" + textBox_Patern2.Text));
                octet3 = (byte)(Form_maitre.Convert_hexa_to_dec("0" + textBox_Patern3.Text));
                octet4 = (byte)(Form_maitre.Convert_hexa_to_dec("0" + textBox_Patern4.Text));

                // Packed the same way as the mask. The default boxes FF FF FF FF give 0xFFFFFFFF.
                PATTERN=0;
                PATTERN += octet4;
                PATTERN += ((uint)octet3 << 8);
                PATTERN += ((uint)octet2 << 16);
                PATTERN += ((uint)octet1 << 24);
            }
            catch
            {
                MessageBox.Show("La saisie PATERN n'est pas valide !", "Action refusée", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Only PASS or BLOCK can be created here; FLOWCONTROL never comes from this form.
            if(radioButton_Pass.Checked){ TYPE_FILTRE = Filter.PASS; }
            else{ TYPE_FILTRE = Filter.BLOCK;}

            // This plain Filter is what gets stored if Program.ProtocolID matches none of the
            // cases below.
            temporaire = new Filter();

            // Joue avec les masques en fonction des protocoles !
            switch (Program.ProtocolID)
            {
                // The 11-bit case keeps the low 11 bits and formats four hex digits. Defaults
                // 0xFFFFFFFF become 0x7FF, stored as "07FF". Valider's 11-bit branch reads exactly
                // those four characters.
                case 6: // 11 Bit CAN

                    // Bricolage sur le masque
                    PATTERN &= 0x000007ff;
                    MASK &=    0x000007ff;
                    temporaire=new Filter(TYPE_FILTRE,PATTERN.ToString("X4"),MASK.ToString("X4"));

                    break;
                // The 29-bit cases keep the low 29 bits and format eight digits, so 0xFFFFFFFF
                // becomes "1FFFFFFF". Valider's other branch reads all eight characters.
                case 7:
                    PATTERN &= 0x1FFFFFFF;
                    MASK &=    0x1FFFFFFF;
                    temporaire=new Filter(TYPE_FILTRE,PATTERN.ToString("X8"),MASK.ToString("X8"));
                    break;
                // Same 11-bit handling as case 6.
                case 8: // 11 Bit CAN
                    // Bricolage sur le masque
                    PATTERN &= 0x000007ff;
                    MASK &= 0x000007ff;
                    temporaire = new Filter(TYPE_FILTRE, PATTERN.ToString("X4"), MASK.ToString("X4"));

                    break;
                // Same 29-bit handling as case 7.
                case 9:
                    PATTERN &= 0x1FFFFFFF;
                    MASK &= 0x1FFFFFFF;
                    temporaire = new Filter(TYPE_FILTRE, PATTERN.ToString("X8"), MASK.ToString("X8"));
                    break;
                // Same 29-bit handling as case 7.
                case 10:
                    PATTERN &= 0x1FFFFFFF;
                    MASK &=    0x1FFFFFFF;
                    temporaire=new Filter(TYPE_FILTRE,PATTERN.ToString("X8"),MASK.ToString("X8"));
                    break;
                default:
                    break;
            }

            // AJoute filtre a la pile
            Form_maitre.Stockage_filtre.Add(temporaire);

            // Mise a jours liste
            DataRow MyRow;
            // The row count before insertion equals the index the new filter just received in
            // Stockage_filtre, as long as both were filled together by Load and this method.
            MyRow = laTable.NewRow();
            MyRow[0] = laTable.Rows.Count.ToString();

            // Positionnement dans le datagrid
            switch (temporaire.Type)
            {
                // Mirrors the type mapping used in Load.
                case Filter.BLOCK:
                    MyRow[1] = "Block";
                    break;

                case Filter.PASS:
                    MyRow[1] = "Pass";
                    break;

                case Filter.FLOWCONTROL:
                    MyRow[1] = "Flow Control";
                    break;
            }
            

            // The strings shown are the masked, formatted values, not the raw box contents.
            MyRow[2] = temporaire.Pattern;
            MyRow[3] = temporaire.Mask;
            laTable.Rows.Add(MyRow);
        }

        /// <summary>
        /// Disposes designer components, then lets the base Form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: it creates and places the controls and hooks up the Load event and the
        /// four button click handlers. The pattern boxes start at "FF", the mask boxes at "00" and
        /// Pass is checked. Each box accepts at most two typed characters.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_add_filter = new System.Windows.Forms.Button();
            this.button_valider = new System.Windows.Forms.Button();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.textBox_Patern4 = new System.Windows.Forms.TextBox();
            this.button_suppression = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.textBox_Patern3 = new System.Windows.Forms.TextBox();
            this.textBox_Patern2 = new System.Windows.Forms.TextBox();
            this.textBox_Patern1 = new System.Windows.Forms.TextBox();
            this.textBox_Mask1 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.radioButton_Block = new System.Windows.Forms.RadioButton();
            this.radioButton_Pass = new System.Windows.Forms.RadioButton();
            this.textBox_Mask4 = new System.Windows.Forms.TextBox();
            this.textBox_Mask3 = new System.Windows.Forms.TextBox();
            this.textBox_Mask2 = new System.Windows.Forms.TextBox();
            this.button_annuler = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_add_filter
            // 
            this.button_add_filter.Location = new System.Drawing.Point(188, 136);
            this.button_add_filter.Name = "button_add_filter";
            this.button_add_filter.Size = new System.Drawing.Size(122, 24);
            this.button_add_filter.TabIndex = 13;
            this.button_add_filter.Text = "Ajouter !";
            this.button_add_filter.UseVisualStyleBackColor = true;
            this.button_add_filter.Click += new System.EventHandler(this.button_add_filter_Click);
            // 
            // button_valider
            // 
            this.button_valider.Location = new System.Drawing.Point(235, 395);
            this.button_valider.Name = "button_valider";
            this.button_valider.Size = new System.Drawing.Size(93, 32);
            this.button_valider.TabIndex = 24;
            this.button_valider.Text = "Valider";
            this.button_valider.UseVisualStyleBackColor = true;
            this.button_valider.Click += new System.EventHandler(this.button_valider_Click);
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeColumns = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Location = new System.Drawing.Point(13, 19);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.Size = new System.Drawing.Size(290, 149);
            this.dataGridView.TabIndex = 13;
            // 
            // textBox_Patern4
            // 
            this.textBox_Patern4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_Patern4.Location = new System.Drawing.Point(259, 19);
            this.textBox_Patern4.MaxLength = 2;
            this.textBox_Patern4.Name = "textBox_Patern4";
            this.textBox_Patern4.Size = new System.Drawing.Size(30, 26);
            this.textBox_Patern4.TabIndex = 19;
            this.textBox_Patern4.Text = "FF";
            this.textBox_Patern4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // button_suppression
            // 
            this.button_suppression.Location = new System.Drawing.Point(70, 174);
            this.button_suppression.Name = "button_suppression";
            this.button_suppression.Size = new System.Drawing.Size(173, 24);
            this.button_suppression.TabIndex = 20;
            this.button_suppression.Text = "Supprimer tous les filtres";
            this.button_suppression.UseVisualStyleBackColor = true;
            this.button_suppression.Click += new System.EventHandler(this.button_suppression_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.dataGridView);
            this.groupBox2.Controls.Add(this.button_suppression);
            this.groupBox2.Location = new System.Drawing.Point(12, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(316, 205);
            this.groupBox2.TabIndex = 26;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Filtres Utilisateur";
            // 
            // textBox_Patern3
            // 
            this.textBox_Patern3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_Patern3.Location = new System.Drawing.Point(223, 19);
            this.textBox_Patern3.MaxLength = 2;
            this.textBox_Patern3.Name = "textBox_Patern3";
            this.textBox_Patern3.Size = new System.Drawing.Size(30, 26);
            this.textBox_Patern3.TabIndex = 18;
            this.textBox_Patern3.Text = "FF";
            this.textBox_Patern3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBox_Patern2
            // 
            this.textBox_Patern2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_Patern2.Location = new System.Drawing.Point(187, 19);
            this.textBox_Patern2.MaxLength = 2;
            this.textBox_Patern2.Name = "textBox_Patern2";
            this.textBox_Patern2.Size = new System.Drawing.Size(30, 26);
            this.textBox_Patern2.TabIndex = 17;
            this.textBox_Patern2.Text = "FF";
            this.textBox_Patern2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBox_Patern1
            // 
            this.textBox_Patern1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_Patern1.Location = new System.Drawing.Point(151, 19);
            this.textBox_Patern1.MaxLength = 2;
            this.textBox_Patern1.Name = "textBox_Patern1";
            this.textBox_Patern1.Size = new System.Drawing.Size(30, 26);
            this.textBox_Patern1.TabIndex = 16;
            this.textBox_Patern1.Text = "FF";
            this.textBox_Patern1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBox_Mask1
            // 
            this.textBox_Mask1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_Mask1.Location = new System.Drawing.Point(151, 52);
            this.textBox_Mask1.MaxLength = 2;
            this.textBox_Mask1.Name = "textBox_Mask1";
            this.textBox_Mask1.Size = new System.Drawing.Size(30, 26);
            this.textBox_Mask1.TabIndex = 10;
            this.textBox_Mask1.Text = "00";
            this.textBox_Mask1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 27);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(121, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Patern [11 Bit / 29 Bit]  :";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 60);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(116, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Mask [11 Bit / 29 Bit]  :";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.groupBox3);
            this.groupBox1.Controls.Add(this.button_add_filter);
            this.groupBox1.Controls.Add(this.textBox_Patern4);
            this.groupBox1.Controls.Add(this.textBox_Patern3);
            this.groupBox1.Controls.Add(this.textBox_Patern2);
            this.groupBox1.Controls.Add(this.textBox_Patern1);
            this.groupBox1.Controls.Add(this.textBox_Mask4);
            this.groupBox1.Controls.Add(this.textBox_Mask3);
            this.groupBox1.Controls.Add(this.textBox_Mask2);
            this.groupBox1.Controls.Add(this.textBox_Mask1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(12, 223);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(316, 166);
            this.groupBox1.TabIndex = 25;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Ajouter un filtre utilisateur";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.radioButton_Block);
            this.groupBox3.Controls.Add(this.radioButton_Pass);
            this.groupBox3.Location = new System.Drawing.Point(6, 115);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(140, 45);
            this.groupBox3.TabIndex = 20;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Type de filtre";
            // 
            // radioButton_Block
            // 
            this.radioButton_Block.AutoSize = true;
            this.radioButton_Block.Location = new System.Drawing.Point(64, 19);
            this.radioButton_Block.Name = "radioButton_Block";
            this.radioButton_Block.Size = new System.Drawing.Size(52, 17);
            this.radioButton_Block.TabIndex = 22;
            this.radioButton_Block.Text = "Block";
            this.radioButton_Block.UseVisualStyleBackColor = true;
            // 
            // radioButton_Pass
            // 
            this.radioButton_Pass.AutoSize = true;
            this.radioButton_Pass.Checked = true;
            this.radioButton_Pass.Location = new System.Drawing.Point(6, 19);
            this.radioButton_Pass.Name = "radioButton_Pass";
            this.radioButton_Pass.Size = new System.Drawing.Size(48, 17);
            this.radioButton_Pass.TabIndex = 21;
            this.radioButton_Pass.TabStop = true;
            this.radioButton_Pass.Text = "Pass";
            this.radioButton_Pass.UseVisualStyleBackColor = true;
            // 
            // textBox_Mask4
            // 
            this.textBox_Mask4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_Mask4.Location = new System.Drawing.Point(259, 52);
            this.textBox_Mask4.MaxLength = 2;
            this.textBox_Mask4.Name = "textBox_Mask4";
            this.textBox_Mask4.Size = new System.Drawing.Size(30, 26);
            this.textBox_Mask4.TabIndex = 15;
            this.textBox_Mask4.Text = "00";
            this.textBox_Mask4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBox_Mask3
            // 
            this.textBox_Mask3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_Mask3.Location = new System.Drawing.Point(223, 52);
            this.textBox_Mask3.MaxLength = 2;
            this.textBox_Mask3.Name = "textBox_Mask3";
            this.textBox_Mask3.Size = new System.Drawing.Size(30, 26);
            this.textBox_Mask3.TabIndex = 14;
            this.textBox_Mask3.Text = "00";
            this.textBox_Mask3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBox_Mask2
            // 
            this.textBox_Mask2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_Mask2.Location = new System.Drawing.Point(187, 52);
            this.textBox_Mask2.MaxLength = 2;
            this.textBox_Mask2.Name = "textBox_Mask2";
            this.textBox_Mask2.Size = new System.Drawing.Size(30, 26);
            this.textBox_Mask2.TabIndex = 13;
            this.textBox_Mask2.Text = "00";
            this.textBox_Mask2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // button_annuler
            // 
            this.button_annuler.Location = new System.Drawing.Point(12, 395);
            this.button_annuler.Name = "button_annuler";
            this.button_annuler.Size = new System.Drawing.Size(93, 32);
            this.button_annuler.TabIndex = 23;
            this.button_annuler.Text = "Annuler";
            this.button_annuler.UseVisualStyleBackColor = true;
            this.button_annuler.Click += new System.EventHandler(this.button_annuler_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(46, 81);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(243, 13);
            this.label3.TabIndex = 21;
            this.label3.Text = "Mask : 0 =Ignoré , 1 = A comparer avec le Pattern";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(10, 94);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(293, 13);
            this.label4.TabIndex = 22;
            this.label4.Text = "( Voir :  \"Philips SJA1000 Datasheet\" disponible sur Internet )";
            // 
            // Form_Filter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(349, 433);
            this.Controls.Add(this.button_valider);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button_annuler);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_Filter";
            this.Text = "Gestion des filtres";
            this.Load += new System.EventHandler(this.Form_Filter_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
