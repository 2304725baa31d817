/*
 * Drives a CAN bus monitor window over either a serial STN/ELM adapter or a J2534 pass-thru
 * device, storing received frames per identifier and letting the user send single frames. Connect
 * runs Connect_STN or Connect_MVCI. Start then feeds frames into ajoute_message under _lock_list,
 * either through the serial DataReceived handler, which cuts the shared Buffer into lines, or
 * through a BackgroundWorker polling the J2534 device. A 500 ms UI timer copies each identifier's
 * count and latest bytes from Stockage_frame into the reception grid under the same lock. Serial
 * command exchanges go through the blocking ReadMsgs, which pumps UI events while it waits for
 * reply lines and the '>' prompt, and J2534 reads and writes share _lock_passthru.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;



namespace CanMonitor
{
    public partial class Form_maitre : Form
    {
        /// <summary>
        /// Created anew on each J2534 Start. Its loop runs while Running_flag is true, so clearing
        /// that flag, on Stop or on disconnect, is what ends it.
        /// </summary>
        BackgroundWorker worker;
        /// <summary>
        /// Held by the J2534 worker and by the serial DataReceived handler while they add to
        /// Stockage_frame and Stockage_temporel, and by timer_datagrid_Tick for its whole pass over
        /// them, so the grid never walks a list while an insert is under way.
        /// </summary>
        readonly object _lock_list = new object();
        /// <summary>
        /// Serialises J2534 device calls. The worker's ReadMsgs and the send sequence in
        /// button_emmettre_Click both take it, so a transmit, with its buffer clears, never runs in
        /// the middle of a read.
        /// </summary>
        readonly object _lock_passthru = new object();

        //////////////////////////////////////////////////////////////////////
		// Variables globales
		//////////////////////////////////////////////////////////////////////
		#region Variable globales
		public const uint SUCCESS = 0;
		/// <summary>
		/// Return codes of ReadMsgs. Callers test Resultat != SUCCESS to log how many
		/// lines arrived in an incomplete exchange.
		/// </summary>
		public const uint ERR_ELM_NOT_READY = 1;
		/// <summary>
		/// ReadMsgs returns ERR_MSG_ELM_READY or ERR_MSG_ELM_NOT_READY when fewer lines than
		/// requested arrived before the timeout. It picks between them by whether a '&gt;' was
		/// still waiting unread on the port at that moment.
		/// </summary>
		public const uint ERR_MSG_ELM_READY = 2;
		public const uint ERR_MSG_ELM_NOT_READY = 3;
		public const uint ERR_TIMEOUT = 9;
        /// <summary>
        /// ReadMsgs answers ERR_FAILED when it is asked for zero lines.
        /// </summary>
        public const uint ERR_FAILED = 7;
		/// <summary>
		/// Serial text received but not yet cut into complete lines. TraitementBuffer leaves here
		/// the fragment after the last carriage return, so a frame split across two DataReceived
		/// events is rejoined when its rest arrives.
		/// </summary>
		string Buffer;
        Form_Export Fenetre_export;
        Form_Parameter Fenetre_parametre;
        Form_Filter Fenetre_filtre;
        /// <summary>
        /// Upper-case digit table shared by both converters. A digit's position in the array is its
        /// value, so Convert_hexa_to_dec finds a value by scanning for the character, and
        /// Convert_dec_to_hexa picks characters by index.
        /// </summary>
        public static char[] hexa = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
		#endregion

        //////////////////////////////////////////////////////////////////////
		// Variables Public
		//////////////////////////////////////////////////////////////////////
        #region Variables Public
        bool is_stopped = false;
		/// <summary>
		/// Replaced on each serial connection, and once more inside Connect_STN after the baud-rate
		/// switch. ReadMsgs, the data handler and the shutdown code all use whichever instance is
		/// current.
		/// </summary>
		public static SerialPort _serialPort;
		/// <summary>
		/// One bucket per identifier text, in order of first arrival. A bucket's index becomes the
		/// '#' column of its reception-grid row.
		/// </summary>
		public static List<Stockage_by_CAN_ID> Stockage_frame;
		/// <summary>
		/// Every accepted frame in arrival order, across all identifiers.
		/// </summary>
		public static List<ELM_MSG> Stockage_temporel;
        /// <summary>
        /// Filter list. Connect_STN empties it and stores the single pass filter it installs on the
        /// adapter.
        /// </summary>
        public static List<Filter> Stockage_filtre;
        /// <summary>
        /// Scratch array filled by each ReadMsgs call in the serial command exchanges. ReadMsgs
        /// allocates eight entries before anything else, so Message[0] exists after every call even
        /// when nothing was read.
        /// </summary>
        public static ELM_MSG[] Message;
        /// <summary>
        /// Set in Form_maitre_Load to Log_Can_Monitor.txt in the user's Personal folder. Before
        /// that it is null, the StreamWriter constructor throws, and WriteLogFile's catch drops the
        /// line.
        /// </summary>
        public static string log_file_path;
        /// <summary>
        /// Zero point for serial timestamps: lines are stamped with (now − Reference_ticks) /
        /// 10000, i.e. milliseconds, since a tick is 100 ns. It is reset when a serial port opens
        /// and at each Start.
        /// </summary>
        static long Reference_ticks = 0;
        #endregion

		//////////////////////////////////////////////////////////////////////
		// Variables PassThru Variables
		//////////////////////////////////////////////////////////////////////
		#region Variables PassThru Variables
		public uint nombre_message = 0;
        /// <summary>
        /// Return code of the latest J2534 or ReadMsgs call. nombre_message above holds the line
        /// count requested before a ReadMsgs call and the count received after it. Both fields are
        /// written by the UI thread and by the J2534 worker.
        /// </summary>
        public uint Resultat = 0;
        #endregion

		//////////////////////////////////////////////////////////////////////
		// Variables public
		//////////////////////////////////////////////////////////////////////
		#region Variable public
        DataSet ds;
        DataSet ds_transmit;
        /// <summary>
        /// Backs the reception grid: one row per identifier with its count and latest data bytes,
        /// filled only by timer_datagrid_Tick.
        /// </summary>
        DataTable laTable;
        /// <summary>
        /// Backs the sent-messages grid. button_emmettre_Click keeps one row per identifier and
        /// updates its DLC, count and bytes on each send.
        /// </summary>
        DataTable laTable_transmit;
        /// <summary>
        /// Identifier the serial adapter is currently set to send with, four characters for 11-bit
        /// or eight for 29-bit. A send only reconfigures the adapter's header when the new
        /// identifier text differs from it.
        /// </summary>
        string CurrentHeader = "";
        /// <summary>
        /// Selects what the Connect button does: false connects, true disconnects.
        /// </summary>
        bool Connect_flag = false;
        /// <summary>
        /// True while capture runs. The J2534 worker loops on it and the toolbar's Start case
        /// toggles on it.
        /// </summary>
        bool Running_flag = false;
        /// <summary>
        /// Cleared only before the forced exit on an unknown protocol, so FormClosing then skips
        /// its confirmation box.
        /// </summary>
        bool Close_with_prompt = true;
		#endregion
		//////////////////////////////////////////////////////////////////////
        // Methode cle
        //////////////////////////////////////////////////////////////////////
        #region Methode cle
        /// <summary>
        /// Constructeur
        /// </summary>
        public Form_maitre()
        {
            InitializeComponent();
            // The static lists are created here, before Load runs, and replaced again by Blank.
            Stockage_frame = new List<Stockage_by_CAN_ID>();
            Stockage_temporel = new List<ELM_MSG>();
            Stockage_filtre = new List<Filter>();
        }

        /// <summary>
        /// Affiche dans la barre de statue
        /// </summary>
        /// <param name="message"></param>
        /// 
        public void affiche(string message)
        {
            toolStripStatusLabel.Text = message;
        }

        /// <summary>
        /// Ecriture du chaine dans le fichier log
        /// </summary>
        /// <param name="message"></param>
        public static void WriteLogFile(string message)
        {
            // The file is opened in append mode and closed for every line, so each line is on disk
            // as soon as this returns. Any failure, such as a null path or a locked file, is
            // swallowed and that line is lost.
            try
            {
                StreamWriter sw = new StreamWriter(log_file_path, true);
                sw.WriteLine(message);
                sw.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Convertion de decimal en hexa
        /// </summary>
        /// <param name="dec">nombre en decimal</param>
        /// <returns>nombre en hexa coder sur 3 char</returns>
        public static string Convert_dec_to_hexa(int dec)
        {
            string ascii = "";
            int quotient, reste;


            // Splits the value into a 256s digit, then 16s and 1s digits. Example 2015: DivRem by
            // 256 gives 7 remainder 223, then 223 by 16 gives 13 (D) remainder 15 (F), so the
            // result is "7DF". Values from 0 to 4095 produce three digits.
            quotient = Math.DivRem(dec, 256, out reste);
            ascii = ascii + hexa[quotient];
            quotient = reste;
            quotient = Math.DivRem(reste, 16, out reste);
            ascii = ascii + hexa[quotient];
            ascii = ascii + hexa[reste];
            
            return ascii;
        }

        /// <summary>
        /// Convertion de hexa en decimal
        /// </summary>
        /// <param name="data">nombre en hexa coder sur 3 char</param>
        /// <returns>nombre en decimal</returns>
        public static int Convert_hexa_to_dec(string data)
        {
            int valeur = 0;
            // Only the first three characters are read, and anything shorter is left-padded with
            // zeros. So an empty data box, sent as "0" + "", becomes byte 00, and a single digit,
            // "0" + "5", becomes "005" = 5.
            if (data.Length < 3)
            {
                data = data.PadLeft(3, '0');
            }
            // Each of the three characters is found in hexa by linear scan and its index weighted
            // 256, 16 and 1. Example "0FF": 0×256 + 15×16 + 15 = 255; "7DF" gives 1792 + 208 + 15
            // = 2015. Callers cast the result to byte, so a two-digit field prefixed with "0"
            // stays within 0 to 255.
            char local = data[0];
            int indice = 0;
            while ((hexa[indice] != local) && (indice < 16))
            {
                indice++;
            }
            valeur = 256 * indice;
            local = data[1];
            indice = 0;
            while ((hexa[indice] != local) && (indice < 16))
            {
                indice++;
            }
            valeur = valeur + (16 * indice);
            local = data[2];
            indice = 0;
            while ((hexa[indice] != local) && (indice < 16))
            {
                indice++;
            }
            valeur = valeur + indice;
            return (valeur);
        }
 
        /// <summary>
        /// Ajouter un message dans le tableau
        /// </summary>
        /// <param name="message_a_ajouter">message a ajouter</param>
        private void ajoute_message(ELM_MSG message_a_ajouter)
        {

            try
            {
                // The first space-separated token is taken as the identifier, as in the header
                // lines "7E8 03 41 0D 00" produced by the adapter or the text built by the J2534
                // worker. A first token shorter than three characters, including the empty text of
                // a too-short J2534 frame, is rejected before anything is stored.
                string[] resultat = message_a_ajouter.message.Split(' ');
                if (resultat.Length == 0)
                {
                    WriteLogFile("Message non valide");
                    return;
                }
                if (resultat[0].Length < 3)
                {
                    WriteLogFile("Message non valide");
                    return;
                }
                // Only messages that pass the check reach the chronological list. The same object
                // is then also added to its identifier's bucket.
                Stockage_temporel.Add(message_a_ajouter);
                string ID = resultat[0];
                int compteur_id = 0;
                bool deja_existant = false;
                if (Stockage_frame.Count != 0)
                {
	                // Linear search by exact identifier text, so "7E8" and "07E8" would form two
	                // separate buckets.
	                for (compteur_id = 0; compteur_id < Stockage_frame.Count; compteur_id++)
                    {
		                if (Stockage_frame[compteur_id].ID == ID)
                        {
			                deja_existant = true;
			                break;
		                }
	                }
                }
	            // compteur_id still indexes the match here because the loop breaks before its
	            // increment.
	            if (deja_existant)
	            {
		            // l'ID existait deja
		            Stockage_frame[compteur_id].Stockage.Add(message_a_ajouter);
	            }
	            else
	            {
		            // cet ID n'existe pas encore
		            Stockage_by_CAN_ID nouvelle_ligne = new Stockage_by_CAN_ID(ID);
		            // The new bucket is appended, so its index is Count − 1 right after the Add.
		            Stockage_frame.Add(nouvelle_ligne);
		            Stockage_frame[Stockage_frame.Count - 1].Stockage.Add(message_a_ajouter);
	            }
            }
            catch (Exception e)
            {
                // Any exception is only logged; the caller continues with its next frame.
                WriteLogFile("Erreur ajoute message : " + e.ToString());

            } 
        }

        /// <summary>
        /// Teste si un message est contenu dans le buffer
        /// </summary>
        private void TraitementBuffer()
        {

            ELM_MSG new_mon_message;
            // One timestamp, in milliseconds since Reference_ticks, is taken on entry and shared
            // by every line cut from this buffer. Example: 2.5 s after Start is 25,000,000 ticks,
            // / 10000 = 2500.
            uint time = (uint)((DateTime.Now.Ticks - Reference_ticks) / 10000);

            if (!Buffer.Contains("\r"))
            {
                //Le buffer ne contient pas de retour chariot, donc il ne contient pas de trame
                return;
            }
            // Split leaves the text after the last '\r' as the final element: an empty string when
            // the buffer ended on a carriage return, otherwise a partial line still being
            // received. Only the elements before it are complete lines.
            string[] trame_partielle = Buffer.Split('\r');
            for (int i = 0; i < trame_partielle.Length - 1; i++)
            {
                //analyse chaque trammes pour voir si elles contiennée lindicateure de fin
	            if (trame_partielle[i].Contains("STOPPED") | trame_partielle[i].Contains(">"))
                {
		            // Any complete line holding STOPPED or the '>' prompt sets is_stopped, which
		            // button_emmettre_Click polls after sending "!" to learn that monitoring has
		            // halted.
		            is_stopped = true;
	            }

                // The prompt is turned into a space and trimmed away, so a line such as ">7E8 03
                // 41 0D 00" still starts with the identifier when ajoute_message splits it.
                trame_partielle[i] = trame_partielle[i].Replace('>', ' ').Trim();
	       }

            switch (trame_partielle.Length)
            {
                case 1:
                    //le buffer contient un comandes
                    new_mon_message = new ELM_MSG(trame_partielle[0], time);
                    ajoute_message(new_mon_message);
                    Buffer = "";
                    break;


                case 0:
                    //le buffer est vide
                    return;


                default:
                    //le buffer contient plusieurs lignes
                    for (int i = 0; i < trame_partielle.Length - 1; i++)
                    {
                        // Since the early return guarantees at least one carriage return, the
                        // split has two or more elements and this branch handles it: each complete
                        // line becomes a message. Example "7E8 01\r7E9 0" stores "7E8 01" and
                        // keeps "7E9 0".
                        new_mon_message = new ELM_MSG(trame_partielle[i], time);
                        ajoute_message(new_mon_message);
                    }
                    // Keeping the last element, complete or not, is what rejoins a line cut across
                    // two DataReceived events; an empty last element simply empties the buffer.
                    Buffer = trame_partielle[trame_partielle.Length - 1];
                    break;
            }
        }
        #endregion
		///////////////////////////////////////////////////////////////
        // héritée de la classe Form maitre
        //////////////////////////////////////////////////////////////
        #region héritée de la classe Form maitre
		/// <summary>
		/// Chargement de la fenetre principale
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Form_maitre_Load(object sender, EventArgs e)
		{
        	//  recherche du dossier de rangement des log
            log_file_path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + "Log_Can_Monitor.txt";

            // effacement log precedent
            try
            {
                // The previous session's log is deleted so each run starts a fresh file; any
                // failure to delete is ignored and new lines are appended to the old file.
                File.Delete(log_file_path);
            }
            catch
            {
            }

            // Banner and current date and time written at the top of each session's log.
            WriteLogFile("***************");
            WriteLogFile("* CAN Monitor *");
            WriteLogFile("***************");
            WriteLogFile(System.DateTime.Now.ToString());
            // on regarde si on a des elements dans la line de command
            if (Program.Recup_param_OK == true)
            {
                // on a bien recuperer des donnée dans la line de comande
                WriteLogFile("Récupération paramètres OK");
                WriteLogFile("Interface :" + Program.Current_Interface.ToString());


                // The J2534 device is reported by name only; serial interfaces show port, baud
                // rate, interface type and protocol number on the status bar and in the log.
                if (Program.Current_Interface == Program.Interface.GODIAG_J2534)
                {
                    affiche("Interface GoDiag Nano J2534");
                    WriteLogFile("Interface 32 bits - GoDiag Nano J2534");
                }
                else
                {
                    affiche(Program.PortName + " (" + Program.BaudRate.ToString() + ")" + "  " + "Interface :" + Program.Current_Interface.ToString() + " " + "(ProtocolID#" + Program.ProtocolID.ToString() + ")");
                    WriteLogFile(Program.PortName + " (" + Program.BaudRate.ToString() + ")" + "  " + "Interface :" + Program.Current_Interface.ToString() + " " + "(ProtocolID#" + Program.ProtocolID.ToString() + ")");
                }
            }
            else
            {
                WriteLogFile("Pas de paramètres passés en arguments");
            }
        	// le tableux de gauche reception

            ds = new DataSet();
			// Eleven text columns: row index, identifier, count, then B0 to B7. The widths array
			// pairs with it by position and StyleColonne applies both.
			string[] LinesHeaderText = new string[11] {"#","ID hex","Nombre","B0","B1","B2","B3","B4","B5","B6","B7"};
			int[] LinesWidth = new int[] { 67,67,67, 30, 30, 30, 30, 30, 30, 30, 30 };

		    //creer la datatable
		    laTable = new DataTable();
		    laTable.TableName = "La Table";
            DataColumn[] Lescol = new DataColumn[LinesHeaderText.Length];

		    //rajouter les colonnes
		    for (int i = 0; i < LinesHeaderText.Length; i++)
		    {
		        Lescol[i] = new DataColumn((LinesHeaderText[i]), System.Type.GetType("System.String"));
		        Lescol[i].ColumnName = LinesHeaderText[i].ToString();
		        laTable.Columns.Add(Lescol[i]);
		    }

            //definir la source de donnée du tableux
            dataGridView.DataSource = laTable;
            StyleColonne(dataGridView, LinesHeaderText, LinesWidth);


		    //le tableux de droite emission

            ds_transmit = new DataSet();
			// The sent table has DLC where the reception table has '#', so its byte columns also
			// start at index 3.
			string[] LinesHeaderText_transmit = new string[11] {"ID hex","DLC","Nombre","B0","B1","B2","B3","B4","B5","B6","B7"};
			int[] LinesWidth_transmit = new int[] { 67, 40,67, 35, 35, 35, 35, 35, 35, 35, 35 };

		    //creer la datatable
		    laTable_transmit = new DataTable();
		    laTable_transmit.TableName = "La Table_transmit";
            DataColumn[] Lescol_transmit = new DataColumn[LinesHeaderText_transmit.Length];

		    //rajouter les colonnes
		    for (int i = 0; i < LinesHeaderText_transmit.Length; i++)
		    {
		        Lescol_transmit[i] = new DataColumn((LinesHeaderText_transmit[i]), System.Type.GetType("System.String"));
		        Lescol_transmit[i].ColumnName = LinesHeaderText_transmit[i].ToString();
		        laTable_transmit.Columns.Add(Lescol_transmit[i]);
		    }

            //definir la source de donnée du tableux
            dataGridView_transmit.DataSource = laTable_transmit;
            StyleColonne(dataGridView_transmit, LinesHeaderText_transmit, LinesWidth_transmit);

            // Capture is set up only for protocol numbers 6 to 10. Missing command-line parameters
            // or any other protocol force protocol 6 and open the Parameters window before the
            // user can connect.
            if ((!(Program.Recup_param_OK)) || (!((Program.ProtocolID == 6) || (Program.ProtocolID == 7) || (Program.ProtocolID == 8) || (Program.ProtocolID == 9) || (Program.ProtocolID == 10))))
            {
                if (Program.Recup_param_OK == true)
                {
                    // on a bien recuperer des donnée dans la line de comande mais il y a un probleme de protocole
                    WriteLogFile("Le protocole passé en Argument n'est pas CAN!");
                }

                WriteLogFile("Ouverture de la fenetre Paramètres");

                // Protocol 6 is the 11-bit 500 kbit/s mode, per the log line below and the list at
                // the top of Connect_STN.
                Program.ProtocolID = 6;
                WriteLogFile("Forcage à 11 bits - 500 kbaud ");

                Fenetre_parametre = new Form_Parameter();
                // Opened as an MDI child of this form, which the designer sets as an MDI
                // container. The capture panel is hidden meanwhile and shown again when
                // traitementEvt receives this window's closing event.
                Fenetre_parametre.MdiParent = this;
                Fenetre_parametre.Show();
                Fenetre_parametre.Focus();


                groupBox_maitre.Visible = false;
                // The subscription is what lets the child window's close request reach
                // traitementEvt; without it the panel would stay hidden.
                Fenetre_parametre.sender.evtHandler += traitementEvt;
                WriteLogFile("Entrée dans le module paramètres");

                // Settings stays disabled until that window closes, so a second Parameters window
                // cannot be opened over it.
                toolBarButton_Setting.Enabled = false;
            }


            // adapatation interface
            if ((Program.ProtocolID == 6) | (Program.ProtocolID == 8))
            {
                // Protocols 6 and 8 use 11-bit identifiers, typed as four hex characters; the
                // default 07DF passes the "first byte at most 7" check in button_emmettre_Click.
                // Every other protocol gets an eight-character 29-bit field.
                textBox_ID.MaxLength = 4;
                textBox_ID.Text = "07DF";
                WriteLogFile("Protocole à 11 bits:" + Program.ProtocolID.ToString());

            }
            else
            {
                textBox_ID.MaxLength = 8;
                textBox_ID.Text = "00000000";
                WriteLogFile("Protocole à 29 bits:" + Program.ProtocolID.ToString());

            }

        }
        #endregion
		///////////////////////////////////////////////////////////////
        // Methode interne
        //////////////////////////////////////////////////////////////
        #region Methode interne
        /// <summary>
        /// Efface les données dans les 2 tableaux
        /// </summary>
        private void Blank()
        {
            // Fresh lists replace the old ones and both grids are emptied, so counts restart from
            // zero on the next timer tick.
            Stockage_frame = new List<Stockage_by_CAN_ID>();
            Stockage_temporel = new List<ELM_MSG>();
            laTable.Clear();
            laTable_transmit.Clear();
        }

        private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // Buttons are dispatched by their position in toolBar.Buttons, which follows the
            // designer's AddRange order: 0 Connect, 1 Start, 2 Settings, 3 Filters, 4 Export, 5
            // New, 6 Quit. Reordering the toolbar changes which case runs.
            switch (toolBar.Buttons.IndexOf(e.Button))
            {

                case 0:
                    //Connexion
                    if (Connect_flag == false)
                    {
                        // changement d'apparence du bouton
                        toolBarButton_Connect.ImageIndex = 0;
                        // The Connect button turns into the disconnect control before the attempt;
                        // the failure block below restores its image, text and flag.
                        toolBarButton_Connect.Text = "Stop";
                        Connect_flag = true;
                        toolBar.Buttons[0].ToolTipText = "Fermer la connexion et terminer le processus";
                        toolBar.Refresh();
                        // desactiver le bouton emmettre pendant la connexion
                        button_emmettre.Enabled = false;



                        bool retour; 

                        // Every interface other than the J2534 one is driven as a serial STN/ELM
                        // adapter.
                        if (Program.Current_Interface != Program.Interface.GODIAG_J2534)
                        {
                            retour = Connect_STN();
                        }
                        else
                        {
                            retour = Connect_MVCI();
                        }

                        // A failed connection leaves Start, Filters and Settings in their earlier
                        // state, so only Connect can be retried.
                        if (retour == false)
                        {
                            // changement d'apparence du bouton
                            toolBarButton_Connect.ImageIndex = 1;
                            toolBarButton_Connect.Text = "Connecter";
                            Connect_flag = false;
                            toolBar.Refresh();
                            button_emmettre.Enabled = false;
                            return;
                        }
                        // After connecting, Start and Filters are enabled and Settings locked, so
                        // port and protocol cannot change under an open connection; sending stays
                        // disabled until Start.
                        toolBarButton_Filter.Enabled = true;
                        toolBarButton_Start.Enabled = true;
                        // desactiver le lancement pendant la connexion
                        toolBarButton_Setting.Enabled = false;
                        // desactiver le bouton emmettre tant que le processus n'est pas lancé
                        button_emmettre.Enabled = false;

                        toolBar.Refresh();

                    }
                    else
                    {
                        // Disconnect clears both flags first; a running J2534 worker sees
                        // Running_flag false and leaves its loop.
                        Running_flag = false;
                        Connect_flag = false;
                        toolBarButton_Filter.Enabled = false;
                        toolBarButton_Start.Enabled = false;
                        toolBarButton_Setting.Enabled = true;
                        toolBarButton_Setting.Enabled = true;
                        toolBarButton_Start.ImageIndex = 9;
                        toolBarButton_Start.Text = "Start";
                        toolBar.Refresh();

                        if (Program.Current_Interface != Program.Interface.GODIAG_J2534)
                        {
		                    // on arrete le ELM
		                    try
                            {
			                    // ATZ resets the adapter before the port goes. A write failure is
			                    // ignored so the port is still closed and disposed.
			                    _serialPort.WriteLine("ATZ");
		                    }
		                    catch
                            { }
		                    _serialPort.Close();
		                    _serialPort.Dispose();
	                    }
                        else
                        {
                            // on arrete J2534
                            Resultat = WrapperClickJ2534.Disconnect(Program.ChannelID);
                            // J2534 teardown is Disconnect of the channel then Close of the
                            // device. An error is shown and logged but does not stop the next
                            // step.
                            if (Resultat != WrapperClickJ2534.NO_ERROR)
                            {
                                affiche("Erreur Disconnect [" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                                WriteLogFile("Erreur Disconnect [" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                            }
                            WriteLogFile("Disconnect OK");
                            Resultat = WrapperClickJ2534.Close(Program.DeviceID);
                            if (Resultat != WrapperClickJ2534.NO_ERROR)
                            {
                                affiche("Erreur Close [" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                                WriteLogFile("Erreur Close [" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                            }
                            WriteLogFile("Close OK");


                        }

                        toolBarButton_Connect.ImageIndex = 1;
                        toolBarButton_Connect.Text = "Connecter";
                        toolBar.Buttons[0].ToolTipText = "Etablir la connexion et Lancer le processus";
                        toolBar.Refresh();
                        // The Connect button is back to its initial state, so the next click runs
                        // the connect branch again.
                        affiche("Connexion terminée avec succès");
                    }
                    break;



                case 1:
                    //Lancer
                    if (Running_flag == false)
                    {
                        // modification visuelle
                        toolBarButton_Start.ImageIndex = 10;
                        toolBarButton_Start.Text = "Stop";
                        toolBarButton_Export.Enabled = false;
                        toolBarButton_Filter.Enabled = false;
                        toolBarButton_Blank.Enabled = true;
                        // activer le bouton emmettre si Start est activé
                        button_emmettre.Enabled = true;

                        toolBar.Refresh();

                        // Timestamps of captured serial lines count from this moment.
                        Reference_ticks = DateTime.Now.Ticks;


                        Running_flag = true;
                        is_stopped = false;
		                // On the serial path the data handler is attached before "ST M" starts
		                // monitoring, so the first lines are not missed. Each Start adds the
		                // handler once and each serial Stop removes it, keeping exactly one
		                // subscription during a run.
		                if (Program.Current_Interface == Program.Interface.GODIAG_J2534)
                        {
                            // A new worker for each Start: worker_DoWork loops until Running_flag
                            // is cleared, then worker_RunWorkerCompleted flushes the device
                            // queues.
                            worker = new BackgroundWorker();
                            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                            worker.RunWorkerAsync();
                        }
                        else
                        {
			                // lecture du port des que des données viennent
			                _serialPort.DataReceived += new SerialDataReceivedEventHandler(DataReceviedHandler);
			                // lancement du process serie
			                _serialPort.WriteLine("ST M");

                        }
                        // The 500 ms timer copies captured frames into the reception grid for the
                        // whole run.
                        timer_datagrid.Enabled = true;
                        timer_datagrid.Start();

                        affiche("Processus démarré");
                        WriteLogFile("Processus démarré");

                    }
                    else
                    {

                        // Stopping halts the grid timer first, so the grid keeps the state of its
                        // last tick.
                        timer_datagrid.Stop();
                        timer_datagrid.Enabled = false;

		                if (Program.Current_Interface != Program.Interface.GODIAG_J2534)
                        {
					        // After the two STI lines, ReadMsgs below waits up to 3000 ms for one
					        // reply line, which is only logged.
					        _serialPort.WriteLine("STI"); // arret de la lecture en continue
					        _serialPort.WriteLine("STI"); // afin d'etre sur de tout arreter
                            WriteLogFile("STI"); // afin d'etre sur de tout arreter

                            nombre_message = 1;
					        Resultat = ReadMsgs(out Message, ref nombre_message, 3000);
                            if (Resultat != SUCCESS)
                            {
                                WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
                            }
                            // nombre_message now holds the lines actually received, so only those
                            // entries are logged.
                            for (int i = 0; i < nombre_message; i++)
                            {

                                WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
                            }
					        //supprimer l'action de reception
					        _serialPort.DataReceived -= DataReceviedHandler;

                        }
						// on supprime l'evt de reception sinon cela va planter, cependant le comme on a supprime le buffer hexa
						// les trames peuvent arrive sans la fin

                        // modification visuelle
                        toolBarButton_Start.ImageIndex = 9;
                        // Stopped state: Export and Filters are enabled again and Send is
                        // disabled.
                        toolBarButton_Start.Text = "Start";
                        toolBarButton_Export.Enabled = true;
                        toolBarButton_Filter.Enabled = true;
                        // desactiver le bouton emmettre si Stop est activé
                        button_emmettre.Enabled = false;

                        toolBar.Refresh();
                        // On the J2534 path clearing this flag is what ends the worker loop; its
                        // completion handler then flushes the device queues.
                        Running_flag = false;
                        affiche("Processus arrêté");
                        WriteLogFile("Processus arrêté");


                    }
                    break;


                case 2:
                    // pour ouvrir la fenetre parametre
                    Fenetre_parametre = new Form_Parameter();
                    Fenetre_parametre.MdiParent = this;
                    Fenetre_parametre.Show();
                    Fenetre_parametre.Focus();


                    groupBox_maitre.Visible = false;
                    Fenetre_parametre.sender.evtHandler += traitementEvt;
                    WriteLogFile("Entrée dans le module paramètres");

                    toolBarButton_Setting.Enabled = false;
                    break;



                case 3:
                    // pour ouvrir la fenetre filtre

                    Fenetre_filtre = new Form_Filter();
                    Fenetre_filtre.MdiParent = this;
                    Fenetre_filtre.Show();
                    Fenetre_filtre.Focus();


                    groupBox_maitre.Visible = false;
                    Fenetre_filtre.sender.evtHandler += traitementEvt;
                    WriteLogFile("Entrée dans le module Filtres");

                    toolBarButton_Filter.Enabled = false;
                    break;



                case 4:
                    //Export
                    Fenetre_export = new Form_Export();
                    Fenetre_export.MdiParent = this;
                    Fenetre_export.Show();
                    Fenetre_export.Focus();


                    groupBox_maitre.Visible = false;
                    Fenetre_export.sender.evtHandler += traitementEvt;
                    WriteLogFile("Entrée dans le module Export");
                    break;



                case 5:
			        // nouveau
			        if (MessageBox.Show("Ecraser l'ensemble des données mémorisées ?", "Can Monitor", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
                    {
                        Blank();
                        WriteLogFile("L'utilisateur a demandé l'écrasement des données");

                    }

			        break;



                case 6:
                    //Quitter
                    Application.Exit();
                    break;
            }
        }

        public void traitementEvt(Object sender, myEventArgs evt)
        {
            // Child windows report closing through an event whose text names the window. Matching
            // is by exact string, so these literals must stay identical to the texts the child
            // windows send.
            string eventReceived = evt.ToString();
            if (eventReceived == "Form_Paramater:Fermeture")
            {
                // Closing Parameters re-applies the identifier field width for the possibly
                // changed protocol and shows the new port settings on the status bar.
                Fenetre_parametre.Close();
                groupBox_maitre.Visible = true;
                WriteLogFile("Fermeture de la fenêtre Paramètres");
                toolBarButton_Setting.Enabled = true;

                // adapatation interface
                if ((Program.ProtocolID == 6) | (Program.ProtocolID == 8))
                {
                    textBox_ID.MaxLength = 4;
                    textBox_ID.Text = "07DF";
                    WriteLogFile("Protocole à 11 bits:" + Program.ProtocolID.ToString());

                }
                else
                {
                    textBox_ID.MaxLength = 8;
                    textBox_ID.Text = "00000000";
                    WriteLogFile("Protocole à 29 bits:" + Program.ProtocolID.ToString());

                }
                affiche(Program.PortName + " (" + Program.BaudRate.ToString() + ")" + "  " + "Interface :" + Program.Current_Interface.ToString() + " " + "(ProtocolID#" + Program.ProtocolID.ToString() + ")");
                WriteLogFile(Program.PortName + " (" + Program.BaudRate.ToString() + ")" + "  " + "Interface :" + Program.Current_Interface.ToString() + " " + "(ProtocolID#" + Program.ProtocolID.ToString() + ")");

            }

            if (eventReceived == "Form_Filter:Fermeture")
            {
                // The Filters window is closed, the capture panel shown and the Filters button
                // enabled again.
                Fenetre_filtre.Close();
                groupBox_maitre.Visible = true;
                WriteLogFile("Fermeture de la fenètre Filtre");
                toolBarButton_Filter.Enabled = true;
            }

            if (eventReceived == "Form_Export:Fermeture")
            {
                // The Export window is closed and the capture panel shown again.
                Fenetre_export.Close();
                groupBox_maitre.Visible = true;
                WriteLogFile("Fermeture de la fenètre Export");
            }
        }



        /// <summary>
        /// Gestion du thread permettant de lire les donnees CAN
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {

            try
            {


                // Runs on a background thread. Receive and transmit queues are flushed first so
                // only frames arriving after Start are captured; a failed flush ends the worker at
                // once.
                WriteLogFile("*** Worker Thread Démarré *** ");

		        // on vide les buffers

                Resultat = WrapperClickJ2534.Ioctl_CLEAR_RX_BUFFER(Program.ChannelID);
                if (Resultat != WrapperClickJ2534.NO_ERROR)
                {
                    affiche("Erreur Clear Rx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                    WriteLogFile("Erreur Clear Rx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                    return;
                }
                WriteLogFile("Clear Rx_Buffer OK");

                Resultat = WrapperClickJ2534.Ioctl_CLEAR_TX_BUFFER(Program.ChannelID);
                if (Resultat != WrapperClickJ2534.NO_ERROR)
                {
                    affiche("Erreur Clear Tx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                    WriteLogFile("Erreur Clear Tx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                    return;
                }
                WriteLogFile("Clear Tx_Buffer OK");



                // boucle d'ecoute
                while (this.Running_flag == true)
                {
                    //lecture
                    // on effectue une boucle pour lire le buffer  - puis on met en buufer
                    nombre_message = 20;
                    // utilisation d'un mutex car readmsg utilise le buffer Hexa
                    lock (_lock_passthru)
                    {
                        // At most 20 messages per call with a 100 ms timeout. nombre_message is
                        // set to 20 before every call because ReadMsgs overwrites it with the
                        // count actually read.
                        Resultat = WrapperClickJ2534.ReadMsgs(Program.ChannelID, out Program.Message, ref nombre_message, 100);
                    }
                    if (nombre_message >= 1)
                    {
                        // Only the first nombre_message entries of Program.Message are filled by
                        // this call.
                        for (int i = 0; i < nombre_message; i++)
                        {
                            //on capte
                            Program.msg = Program.Message[i];

                            // rejet des trames indesirables
                            bool trame_valide = true;

                            // Messages flagged TX_DONE or START_OF_MESSAGE in RxStatus, which
                            // J2534 uses for transmit confirmations and first-frame indications,
                            // are dropped, so only received frames are counted.
                            if ((Program.msg.RxStatus & WrapperClickJ2534.TX_DONE) == WrapperClickJ2534.TX_DONE)
                            {
                                trame_valide = false;
                            }
                            if ((Program.msg.RxStatus & WrapperClickJ2534.START_OF_MESSAGE) == WrapperClickJ2534.START_OF_MESSAGE)
                            {
                                trame_valide = false;
                            }

                            if (trame_valide == true)
                            {
                                // Program.mon_message is reused for every frame and its text
                                // rebuilt from scratch; a frame shorter than five bytes keeps the
                                // empty text, which ajoute_message then rejects.
                                Program.mon_message.message = "";

                                // on interprete
                                if (Program.msg.DataSize < 5)
                                {
                                    // message trop court
                                    Program.mon_message.message = "";
                                }
                                else
                                {
                                    // The text is built in the form of the ELM lines: the
                                    // identifier first, then the data bytes as space-separated
                                    // pairs. An 11-bit identifier is Data[2] and Data[3], a 29-bit
                                    // one (CAN_29BIT_ID in RxStatus) Data[0] to Data[3]; the first
                                    // byte is printed without a leading zero. The payload starts
                                    // at Data[4]. Example: Data 00 00 07 E8 03 41 0D 00 gives
                                    // "7E8 03 41 0D 00", so an 11-bit ID gets a three-digit
                                    // grouping key.
                                    if ((Program.msg.RxStatus & WrapperClickJ2534.CAN_29BIT_ID) != 0)
                                        Program.mon_message.message = Program.msg.Data[0].ToString("X1") + Program.msg.Data[1].ToString("X2") + Program.msg.Data[2].ToString("X2");
                                    else
                                        Program.mon_message.message = Program.msg.Data[2].ToString("X1");
                                    Program.mon_message.message += Program.msg.Data[3].ToString("X2") + " ";
                                    for (int j = 4; j < Program.msg.DataSize; j++)
                                    {
                                        Program.mon_message.message += Program.msg.Data[j].ToString("X2") + " ";
                                    }
                                    // Trim removes the space left after the last byte.
                                    Program.mon_message.message = Program.mon_message.message.Trim();

                                }

		                        // The device's own timestamp is kept, unlike the serial path,
		                        // which stamps milliseconds since Reference_ticks.
		                        Program.mon_message.TimeStamp = Program.msg.Timestamp;

                                // on ajoute au buffer
                                lock (_lock_list)
                                {
                                    // Added under _lock_list so timer_datagrid_Tick never reads a
                                    // bucket while it grows.
                                    ajoute_message(Program.mon_message);
                                }

                            }
                        }

                    }
                }
            }
            catch (Exception halt)
            {
                // Any exception ends the loop and the worker; RunWorkerCompleted still runs
                // afterwards.
                WriteLogFile("Erreur Worker MVCI :" + halt.ToString());
            }

            
        }

        /// <summary>
        /// Fin du thread de gestion de lecture des paramètres CAN
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs once the loop has ended: both device queues are flushed again, with errors
            // shown and logged.
            WriteLogFile("*** Worker Thread Terminé *** ");

		    // on vide les buffers

            Resultat = WrapperClickJ2534.Ioctl_CLEAR_RX_BUFFER(Program.ChannelID);
            if (Resultat != WrapperClickJ2534.NO_ERROR)
            {
                affiche("Erreur Clear Rx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                WriteLogFile("Erreur Clear Rx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                return;
            }
            WriteLogFile("Clear Rx_Buffer OK");

            Resultat = WrapperClickJ2534.Ioctl_CLEAR_TX_BUFFER(Program.ChannelID);
            if (Resultat != WrapperClickJ2534.NO_ERROR)
            {
                affiche("Erreur Clear Tx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                WriteLogFile("Erreur Clear Tx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                return;
            }
            WriteLogFile("Clear Tx_Buffer OK");
        }


        /// <summary>
        /// Demarage sur les interfaces STN
        /// </summary>
        private bool Connect_STN()
        {
            // Carriage return, set as the port's NewLine so that WriteLine ends each command with
            // CR and ReadLine returns text ending at CR.
            char dataCR = Convert.ToChar(13);
            string Start_Process;
            Filter connect_ELM;
			// protocole 11 bit ELM327_PROTO6 ELM327_CAN_MODE_500_11
			// protocole 29 bit ELM327_PROTO7 ELM327_CAN_MODE_500_29
			// protocole 11 bit a 125 kbaud STN1110_PROTO8 STN1110_CAN_MODE_125_11
			// protocole 29 bit a 125 kbaud STN1110_PROTO9 STN1110_CAN_MODE_125_29
            // protocole 11 bit a 250 kbaud STN1110_PROTO10 STN1110_CAN_MODE_250_11
			// protocole 29 bit a 250 kbaud STN1110_PROTO9 STN1110_CAN_MODE_250_29
            try
            {
                // Opens at the configured baud rate with a 75 ms read timeout, so each ReadLine in
                // ReadMsgs gives up quickly and its loop can check the overall timeout.
                _serialPort = new SerialPort(Program.PortName, Program.BaudRate);
                _serialPort.Open();
                _serialPort.NewLine = System.Convert.ToString(dataCR);
                _serialPort.ReadTimeout = 75;
                // Replies during setup are stamped relative to the port opening.
                Reference_ticks = DateTime.Now.Ticks;

                affiche("Initialisation .");
            }
            catch
            {
                // Any failure to create or open the port ends the attempt with false.
                WriteLogFile("ERREUR: Impossible d'accéder au périphérique");
                affiche("ERREUR: Impossible d'accéder au périphérique");
                return (false);
            }

            // Each command follows one pattern: write, log, ReadMsgs for a fixed number of lines
            // within a timeout, log any shortfall, then log each reply. ATZ gets two lines and
            // 3000 ms, more time than any other step.
            _serialPort.WriteLine("ATZ");
            WriteLogFile("ATZ");
            nombre_message = 2;
            Resultat = ReadMsgs(out Message, ref nombre_message, 3000);
            if (Resultat != SUCCESS)
            {
                WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
            }
            for (int i = 0; i < nombre_message; i++)
                {

                    WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
                }
            affiche("Initialisation ..");

            // ATE0 turns command echo off, so later replies do not begin with the command text.
            _serialPort.WriteLine("ATE0");
            WriteLogFile("ATE0");
            nombre_message = 2;
            Resultat = ReadMsgs(out Message, ref nombre_message, 1000);
            if (Resultat != SUCCESS)
            {
                WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
            }
            for (int i = 0; i < nombre_message; i++)
                {

                    WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
                }
            affiche("Initialisation ...");

            // ATCAF0 turns automatic CAN formatting off for the data that follows.
            _serialPort.WriteLine("ATCAF0");
            WriteLogFile("ATCAF0");
            nombre_message = 1;
            Resultat = ReadMsgs(out Message, ref nombre_message, 1000);
            if (Resultat != SUCCESS)
            {
                WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
            }
            for (int i = 0; i < nombre_message; i++)
            {

                WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
            }
            affiche("Initialisation ....");

            // Every interface except STN_Bluetooth_16bits moves the link to 1,000,000 bit/s: STBRT
            // sets the timeout for the switch, STBR requests the new rate, then the port is
            // reopened at that rate.
            if (Program.Current_Interface != Program.Interface.STN_Bluetooth_16bits)
            {
                _serialPort.WriteLine("STBRT 1000");
                WriteLogFile("STBRT 1000");
                nombre_message = 1;
                Resultat = ReadMsgs(out Message, ref nombre_message, 1000);
                if (Resultat != SUCCESS)
                {
                    WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
                }
                for (int i = 0; i < nombre_message; i++)
                {

                    WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
                }
                affiche("Initialisation .....");
                _serialPort.WriteLine("STBR 1000000");
                WriteLogFile("STBR 1000000");
                nombre_message = 1;
                Resultat = ReadMsgs(out Message, ref nombre_message, 100);
                if (Resultat != SUCCESS)
                {
                    WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
                }
                for (int i = 0; i < nombre_message; i++)
                {

                    WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
                }
                affiche("Initialisation ......");
                // The old port is closed and a new one opened at 1,000,000 bit/s with a 50 ms read
                // timeout.
                _serialPort.Close();
                _serialPort.Dispose();

                _serialPort = new SerialPort(Program.PortName, 1000000);
                _serialPort.Open();
                _serialPort.NewLine = System.Convert.ToString(dataCR);
                _serialPort.ReadTimeout = 50;

                // A bare carriage return is sent at the new rate and its reply read and logged.
                _serialPort.WriteLine("");
                WriteLogFile("CR Envoyé");
                nombre_message = 1;
                Resultat = ReadMsgs(out Message, ref nombre_message, 1000);
                if (Resultat != SUCCESS)
                {
                    WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
                }
                for (int i = 0; i < nombre_message; i++)
                {

                    WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
                }
                affiche("Initialisation .......");
            }

            // STI asks for the identification string; whichever path was taken above, a first
            // reply containing "STN" is what accepts the adapter.
            _serialPort.WriteLine("STI");
            WriteLogFile("STI");
            nombre_message = 1;
            Resultat = ReadMsgs(out Message, ref nombre_message, 1000);
            if (Resultat != SUCCESS)
            {
                WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
            }
            for (int i = 0; i < nombre_message; i++)
                {
                    WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
                }
            
            // Message[0] exists even when nothing was read, since ReadMsgs fills eight empty
            // entries, so a missing reply simply fails this test.
            if (Message[0].message.Contains("STN"))
            {
                affiche("Passage à 1.000.000 bit/s OK");
            }
            else
            {
                affiche("Périphérique Non reconnu !");
                // On rejection the port is closed and the user is asked to unplug and replug the
                // device.
                _serialPort.Close();
                MessageBox.Show("Connexion impossible \n Veuillez débrancher le périphérique, puis re-brancher et essayez à nouveau !", "Périphérique non reconnu", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return(false);
            }

            affiche("Initialisation ........");
            // Protocol selection, e.g. "AT SP6" for protocol 6.
            _serialPort.WriteLine("AT SP" + Program.ProtocolID.ToString());
            WriteLogFile("AT SP" + Program.ProtocolID.ToString());
            nombre_message = 1;
            Resultat = ReadMsgs(out Message, ref nombre_message, 1000);
            if (Resultat != SUCCESS)
            {
                WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
            }
            for (int i = 0; i < nombre_message; i++)
                {

                    WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
                }
            affiche("Initialisation .........");

            // ATH1 makes monitored lines begin with the identifier, which ajoute_message uses as
            // the grouping key.
            _serialPort.WriteLine("ATH1");
            WriteLogFile("ATH1");
            nombre_message = 1;
            Resultat = ReadMsgs(out Message, ref nombre_message, 1000);
            if (Resultat != SUCCESS)
            {
                WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
            }
            for (int i = 0; i < nombre_message; i++)
                {

                    WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
                }

            // The default header matches the 07DF placed in the identifier box for 11-bit
            // protocols, so a first send with that value needs no header change.
            CurrentHeader = "07DF";
            WriteLogFile("Mise en place Header par défaut");
            if ((Program.ProtocolID == 6) | (Program.ProtocolID == 8))
            {
                // 11-bit: Substring(1, 3) of "07DF" is "7DF", the three digits passed to ATSH.
                _serialPort.WriteLine("ATSH" + CurrentHeader.Substring(1, 3));
                WriteLogFile("ATSH" + CurrentHeader.Substring(1, 3));
                pause(250);
                nombre_message = 1;
                Resultat = ReadMsgs(out Message, ref nombre_message, 100);
                if (Resultat != SUCCESS)
                {
                    WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
                }
                for (int i = 0; i < nombre_message; i++)
                {

                    WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
                }
            }
            else
            {
                // 29 bits: the header is held on eight characters, "000007DF".
                CurrentHeader = CurrentHeader.PadLeft(8, '0');
                // 29-bit: of "000007DF", ATSH gets the last six digits "0007DF" and ATCP below the
                // first two, "00".
                _serialPort.WriteLine("ATSH" + CurrentHeader.Substring(2, 6));
                WriteLogFile("ATSH" + CurrentHeader.Substring(2, 6));
                pause(250);
                nombre_message = 1;
                Resultat = ReadMsgs(out Message, ref nombre_message, 100);
                if (Resultat != SUCCESS)
                {
                    WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
                }
                for (int i = 0; i < nombre_message; i++)
                {

                    WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
                }
                _serialPort.WriteLine("ATCP" + CurrentHeader.Substring(0, 2));
                WriteLogFile("ATCP" + CurrentHeader.Substring(0, 2));
                pause(250);
                nombre_message = 1;
                Resultat = ReadMsgs(out Message, ref nombre_message, 100);
                if (Resultat != SUCCESS)
                {
                    WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
                }
                for (int i = 0; i < nombre_message; i++)
                {

                    WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
                }
            }

            // ST FCP, ST FCB and ST FCFC clear the pass, block and flow-control filters, so only
            // the pass filter added below is active.
            _serialPort.WriteLine("ST FCP");
            WriteLogFile("ST FCP");
            nombre_message = 1;
            Resultat = ReadMsgs(out Message, ref nombre_message, 1000);
            if (Resultat != SUCCESS)
            {
                WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
            }
            for (int i = 0; i < nombre_message; i++)
            {
                WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
            }
            _serialPort.WriteLine("ST FCB");
            WriteLogFile("ST FCB");
            nombre_message = 1;
            Resultat = ReadMsgs(out Message, ref nombre_message, 1000);
            if (Resultat != SUCCESS)
            {
                WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
            }
            for (int i = 0; i < nombre_message; i++)
                {

                    WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
                }
            _serialPort.WriteLine("ST FCFC");
            WriteLogFile("ST FCFC");
            nombre_message = 1;
            Resultat = ReadMsgs(out Message, ref nombre_message, 1000);
            if (Resultat != SUCCESS)
            {
                WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
            }
            for (int i = 0; i < nombre_message; i++)
            {
                WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
            }

            // Defaults to the 11-bit filter. Each case pairs the adapter command with a Filter
            // object that is stored in Stockage_filtre below.
            Start_Process = "STFAP 7FF,000";
            connect_ELM = new Filter(Filter.PASS, "7FF", "000");
            switch (Program.ProtocolID)
            {
                case 6:
            		// protocole 11 bit
                    Start_Process = "STFAP 7FF,000";
                    connect_ELM = new Filter(Filter.PASS, "7FF", "000");
                    break;


                case 7:
            		// protocole 29 bit
                    Start_Process = "STFAP 1FFFFFFF,00000000";
                    connect_ELM = new Filter(Filter.PASS, "1FFFFFFF", "00000000");
                    break;


                case 8:
            		// protocole 11 bit a 125 kbaud
                    Start_Process = "STFAP 7FF,000";
                    connect_ELM = new Filter(Filter.PASS, "7FF", "000");
                     break;


                case 9:
            		// protocole 29 bit a 125 kbaud
                    Start_Process = "STFAP 1FFFFFFF,00000000";
                    connect_ELM = new Filter(Filter.PASS, "1FFFFFFF", "00000000");
                    break;


                case 10:
                    // protocole 29 bit a 250 kbaud
                    Start_Process = "STFAP 1FFFFFFF,00000000";
                    connect_ELM = new Filter(Filter.PASS, "1FFFFFFF", "00000000");
                    break;


                default:
                    MessageBox.Show("Protocole Inconnu. L'application va se terminer.", "Erreur fatale", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Close_with_prompt is cleared so FormClosing does not ask for confirmation
                    // during this forced exit.
                    Close_with_prompt = false;
                    Application.Exit();
                    break;

            }


            _serialPort.WriteLine(Start_Process);
            WriteLogFile(Start_Process);
            nombre_message = 1;
            Resultat = ReadMsgs(out Message, ref nombre_message, 1000);
            if (Resultat != SUCCESS)
            {
                WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
            }
            for (int i = 0; i < nombre_message; i++)
            {
                WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
            }

            // The first reply line to the filter command must contain OK; otherwise the connection
            // is abandoned and the port closed.
            if (!Message[0].message.Contains("OK"))
            {
                affiche("Impossible de mettre en place le filtre passe tout");
                _serialPort.Close();
                return (false);
            }
            affiche("Connexion réussie !");

            // mise en placce du filtre passe tout dans la memoire
            Stockage_filtre.Clear();
            // Stockage_filtre is reset to exactly the one filter now active on the adapter.
            Stockage_filtre.Add(connect_ELM);

            return (true);
        }


        /// <summary>
        /// Demarage sur l'interface J2534
        /// </summary>
        private bool Connect_MVCI()
        {
            string szFirmwareVer; // version du firmware
            string szDllVer; // version du driver
            string szApiVer; // version du protocol J2534

            // Setup order: open the device, read versions, connect a CAN channel at 500000 bit/s
            // with no flags, clear filters, add a pass filter, flush queues. Each failure is
            // shown, logged and returns false, so later steps are not attempted.
            Resultat = WrapperClickJ2534.Open(out Program.DeviceID);
            if (Resultat != WrapperClickJ2534.NO_ERROR)
            {
                affiche("Erreur Open [" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                WriteLogFile("Erreur Open [" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                return (false);
            }
            WriteLogFile("***=> DeviceID Obtenu :" + Program.DeviceID);

            // read the versions
            Resultat = WrapperClickJ2534.ReadVersion(Program.DeviceID, out szFirmwareVer, out szDllVer, out szApiVer);
            if (Resultat != WrapperClickJ2534.NO_ERROR)
            {
                affiche("Erreur Readversion [" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                WriteLogFile("Erreur Readversion [" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                return (false);
            }

            WriteLogFile("Firmare version:" + szFirmwareVer);
            WriteLogFile("DLL version:" + szDllVer);
            WriteLogFile("Api version:" + szApiVer);

            // configuer la connexion.
            Resultat = WrapperClickJ2534.Connect(Program.DeviceID, (uint)WrapperClickJ2534.PROTOCOL_ID.CAN, 0, 500000, out Program.ChannelID);
            if (Resultat != WrapperClickJ2534.NO_ERROR)
            {
                affiche("Erreur Connect [" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                WriteLogFile("Erreur Connect [" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                return (false);
            }
            // Program.ChannelID from here on addresses every later read, write, Ioctl and the
            // Disconnect.
            WriteLogFile("***CAN =>ChannelID Obtenu :" + Program.ChannelID);


            Resultat = WrapperClickJ2534.Ioctl_CLEAR_MSG_FILTERS(Program.ChannelID);
            if (Resultat != WrapperClickJ2534.NO_ERROR)
            {
                WriteLogFile("Erreur Clear Msg Filters [" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                affiche("Erreur Clear Msg Filters [" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                return (false);
            }
            WriteLogFile("Clear Filter OK");

            // Mask, pattern and flow-control messages each get a 4128-byte buffer; only the first
            // four bytes, the identifier, are set.
            Program.msgMask = new WrapperClickJ2534.PASSTHRU_MSG(4128); // Size 4128 Bytes
            Program.msgPattern = new WrapperClickJ2534.PASSTHRU_MSG(4128); // Size 4128 bytes
            Program.msgFlowControl = new WrapperClickJ2534.PASSTHRU_MSG(4128); // Size 4128 bytes


            Program.msgMask.ProtocolID = (uint)WrapperClickJ2534.PROTOCOL_ID.CAN;



            Program.msgMask.RxStatus = 0;
            Program.msgMask.TxFlags = 0;
            Program.msgMask.Timestamp = 0;
            // DataSize 4 with all-zero bytes: a J2534 pass filter accepts a message when its first
            // bytes ANDed with the mask equal the pattern, and a zero mask makes that true for
            // every identifier.
            Program.msgMask.DataSize = 4;
            Program.msgMask.ExtraDataIndex = 0;
            Program.msgMask.Data[0] = 0;
            Program.msgMask.Data[1] = 0;
            Program.msgMask.Data[2] = 0;
            Program.msgMask.Data[3] = 0;

            Program.msgPattern.ProtocolID = (uint)WrapperClickJ2534.PROTOCOL_ID.CAN;


            Program.msgPattern.RxStatus = 0;
            Program.msgPattern.TxFlags = 0;
            Program.msgPattern.Timestamp = 0;
            Program.msgPattern.DataSize = 4;
            Program.msgPattern.ExtraDataIndex = 0;
            Program.msgPattern.Data[0] = 0;
            Program.msgPattern.Data[1] = 0;
            Program.msgPattern.Data[2] = 0;
            Program.msgPattern.Data[3] = 0;

            Program.msgFlowControl.ProtocolID = (uint)WrapperClickJ2534.PROTOCOL_ID.CAN;


            Program.msgFlowControl.RxStatus = 0;
            Program.msgFlowControl.TxFlags = 0;
            Program.msgFlowControl.Timestamp = 0;
            Program.msgFlowControl.DataSize = 4;
            Program.msgFlowControl.ExtraDataIndex = 0;
            Program.msgFlowControl.Data[0] = 0;
            Program.msgFlowControl.Data[1] = 0;
            Program.msgFlowControl.Data[2] = 0;
            Program.msgFlowControl.Data[3] = 0;

            // The flow-control message is passed along with mask and pattern; the returned
            // FilterID is only logged.
            Resultat = WrapperClickJ2534.StartMsgFilter(Program.ChannelID, (uint)WrapperClickJ2534.FLAGS_MESSAGE_FILTER.PASS_FILTER, Program.msgMask, Program.msgPattern, Program.msgFlowControl, out Program.FilterID);
            if (Resultat != WrapperClickJ2534.NO_ERROR)
            {
                WriteLogFile("Erreur StartMsgFilter [" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                affiche("Erreur StartMsgFilter [" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                return (false);

            }
            WriteLogFile("Mise en place Filtre passe tout réussie !");
            WriteLogFile("ID Filter :" + Program.FilterID);

            // on vide les buffers

            Resultat = WrapperClickJ2534.Ioctl_CLEAR_RX_BUFFER(Program.ChannelID);
            if (Resultat != WrapperClickJ2534.NO_ERROR)
            {
                affiche("Erreur Clear Rx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                WriteLogFile("Erreur Clear Rx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                return (false);
            }
            WriteLogFile("Clear Rx_Buffer OK");

            Resultat = WrapperClickJ2534.Ioctl_CLEAR_TX_BUFFER(Program.ChannelID);
            if (Resultat != WrapperClickJ2534.NO_ERROR)
            {
                affiche("Erreur Clear Tx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                WriteLogFile("Erreur Clear Tx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                return (false);
            }
            WriteLogFile("Clear Tx_Buffer OK");
            affiche("Connection GoDiag Nano J2534 Réussie");
            return (true);

        }

        /// <summary>
        /// Traitement sur le retour des ELM
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataReceviedHandler(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // DataReceived is raised on a thread owned by the SerialPort. Whatever text is
                // available is appended, and a read failure leaves Buffer unchanged before the
                // lines are processed.
                Buffer += _serialPort.ReadExisting();
            }
            catch
            { }

            // on traite les trames contenues dans le buffer
            // Under the lock that timer_datagrid_Tick holds while it walks the lists, as on the
            // J2534 path.
            lock (_lock_list)
            {
                TraitementBuffer();
            }
        }


        /// <summary>
        /// Lecture synchrone des trames d'un ELM
        /// </summary>
        /// <param name="Msg">trames recues</param>
        /// <param name="NumMsgs">nombre de trames attendues, puis recues</param>
        /// <param name="Timeout">temps d'attente en mS</param>
        public static uint ReadMsgs(out ELM_MSG[] Msg, ref uint NumMsgs, uint Timeout)
        {
            long fin;
            uint time;
            string local_message = "";
            uint resultat = 0;
            uint reponse = ERR_FAILED;

            // instant de depart du time out
            fin = DateTime.Now.Ticks;
            // Eight result slots are allocated and filled with empty messages before anything
            // else, so Msg[0] is readable even on failure; every caller here asks for one or two
            // lines.
            Msg = new ELM_MSG[8];
            for (int i = 0; i < 8; i++)
            {
            	Msg[i] = new ELM_MSG("", 0);
            }
            // Asking for zero lines returns ERR_FAILED with NumMsgs set to 0.
            if (NumMsgs < 1)
            {
                NumMsgs = 0;
                return ERR_FAILED;
            }

            // on effetue une boucle en attendant la fin de reception des trames
            while (true)
            {
                local_message = "";
                try
                {

                    // ReadLine waits up to the port's ReadTimeout (75 or 50 ms in Connect_STN) for
                    // text ended by a carriage return; the timeout exception is caught and leaves
                    // the line empty.
                    local_message = _serialPort.ReadLine();
                }
                catch
                {
                    // on est en mode async en phase d'init - il ne se passe rien !
                }


                if (local_message == "")
                {
                    // on regarde le time out
                    long time_out = DateTime.Now.Ticks;
                    time = (uint)((time_out - Reference_ticks) / 10000);
                    // Elapsed milliseconds since the call began are compared with Timeout; while
                    // still within it, DoEvents keeps the window responsive and the loop tries
                    // another ReadLine.
                    long time_wait = (time_out - fin) / 10000;
                    if (time_wait > Timeout)
                    {
                        NumMsgs = resultat;
                        local_message="";
                        // on lit d'eventuelles données en attente
                        try
                        {
                            // On timeout before all lines arrived, any leftover text is read raw;
                            // a '>' in it means the adapter reached its prompt. Example: asking
                            // for 2 lines, receiving 1, then timing out with '>' pending gives
                            // ERR_MSG_ELM_READY and NumMsgs 1.
                            local_message = _serialPort.ReadExisting();
                        }
                        catch
                        { }

                        if (local_message.Contains(">"))
                        {
                            reponse = ERR_MSG_ELM_READY;
                        }
                        else
                        {
                            reponse = ERR_MSG_ELM_NOT_READY;
                        }

                        return reponse;
                    }
                    System.Windows.Forms.Application.DoEvents();
                }
                else
                {
                    // analyse de la trame
                    local_message = local_message.Replace("\r", " ");
                    local_message = local_message.Replace("\n", " ");
                    local_message = local_message.Replace(">", " ");
                    local_message = local_message.Trim();

                    // on recupere la ligne

                    long time_out = DateTime.Now.Ticks;
                    time = (uint)((time_out - Reference_ticks) / 10000);

                    // Each line is stamped with milliseconds since Reference_ticks.
                    Msg[resultat] = new ELM_MSG(local_message, time);
                    // on incremente le nombre de ligne recus
		            resultat++;
                    // Once the requested count is reached, the second loop waits for the prompt.
                    if (resultat == NumMsgs)
                    {
                        // on a la quantité de trame demander
                        break;
                    }
                }
            }

            // on attend le prompt jusqu'a la fin du time out
            while (true)
            {
                local_message = "";
                try
                {
                    // on lit au cas on des messages seraient arrivés
                    local_message = _serialPort.ReadExisting();
                }
                catch
                {
                }
                long time_out = DateTime.Now.Ticks;
                time = (uint)((time_out - Reference_ticks) / 10000);
                // The prompt is searched in raw ReadExisting text, which returns whatever bytes
                // are waiting without needing a carriage return, unlike ReadLine.
                if (local_message.Contains(">"))
                {
                    reponse = SUCCESS;// on a la reception d'une trame avec prompt ">"
                    NumMsgs = resultat;
                    return reponse;
                }


                // Timeout counts from the start of the call, not from the last line, so the prompt
                // wait only has what is left of it. Example: Timeout 1000 with the last line at
                // 300 ms leaves 700 ms.
                long time_wait = (time_out - fin) / 10000;
                if (time_wait >= Timeout)
                {
                    break;
                }
                System.Windows.Forms.Application.DoEvents();
            }

            // All requested lines arrived but no prompt within the time: ERR_ELM_NOT_READY, with
            // NumMsgs the full count.
            reponse = ERR_ELM_NOT_READY;
            NumMsgs = resultat;
            return reponse;
        }

        /// <summary>
        /// Dimmensionne les lignes d'une data grid view
        /// </summary>
        /// <param name="myDataGridView"></param>
        /// <param name="myNom"></param>
          /// <param name="myLarg"></param>
        public void StyleColonne(DataGridView myDataGridView, string[] myNom, int[] myLarg)
        {
            // Columns are addressed by index, so myNom and myLarg must follow the grid's column
            // order and hold no more entries than it has columns; a zero width hides the column
            // instead of sizing it.
            for (int i = 0; i < myLarg.Length; i++)
            {
                if (myLarg[i] != 0)
                {
                    myDataGridView.Columns[i].Width = myLarg[i];
                    myDataGridView.Columns[i].Name = myNom[i];
                }
                else
                {
                    myDataGridView.Columns[i].Visible = false;
                }
            }
        }
		/// <summary>
		/// Stylise les lignes d'un tableau
		/// </summary>
		/// <param name="myDataGridView"></param>
		public void StyleLigne(DataGridView myDataGridView)
		{

            // Presentation for a plain list: no resizing, white background and grid lines, column
            // and row headers hidden, read-only, single full-row selection, centred cells.
            myDataGridView.AllowUserToResizeColumns = false;
            myDataGridView.AllowUserToResizeRows = false;
            myDataGridView.BackgroundColor = Color.White;
            myDataGridView.ColumnHeadersVisible = false;
            myDataGridView.GridColor = Color.White;
            myDataGridView.ReadOnly = true;
            myDataGridView.RowHeadersVisible = false;
            myDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            myDataGridView.MultiSelect = false;
            myDataGridView.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        }


        private void Form_maitre_FormClosing(object sender, FormClosingEventArgs e)
        {
            // si connection alors demande confirmation
            if (Close_with_prompt == true)
            {
	            // Answering No cancels the close and keeps the application running.
	            if (MessageBox.Show("Souhaitez-vous fermer l'application ?", "CAN Monitor", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
	            {
		            e.Cancel = true;
    	            return;
	            }
            }
            // The adapter is reset with ATZ and the port released. The whole shutdown sits in a
            // catch-all, so a port never opened or already disposed does not block closing.
            try
            {
                WriteLogFile("Sortie du logiciel");
                _serialPort.WriteLine("ATZ");
                WriteLogFile("ATZ");
                // One reply line is awaited within 1000 ms before the port is closed.
                nombre_message = 1;
                Resultat = ReadMsgs(out Message, ref nombre_message, 1000);
                if (Resultat != SUCCESS)
                {
                    WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
                }
                for (int i = 0; i < nombre_message; i++)
                {
                    WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
                }
                _serialPort.Close();
                _serialPort.Dispose();
 
            }
            catch
            { }
	    }


        /// <summary>
        /// remplissage du tableau des reception
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_datagrid_Tick(object sender, EventArgs e)
        {

            // Runs on the UI thread every 500 ms (designer interval) while capture runs, holding
            // _lock_list for the whole pass so the receive side cannot add frames midway.
            lock (_lock_list)
            {
                // recherche s il y a eu sur les petits tableau des modifications
                for (int i = 0; i < Stockage_frame.Count; i++)
                {
	                if (Stockage_frame[i].Stockage.Count > 0)
                    {
		                //Cas ou il y a des modifications
		                int tabl_linha = 0;
                        bool deja_existant = false; // on utilise ce drapeau pour savoir si la donnée existe deja, dans ce cas true

                        // on commence par tester si le message est deja present
                        string id_hexa_a_comparer = "0x" + Stockage_frame[i].ID;
		                // The loop tests a row and then increments, so after a match at row 2
		                // tabl_linha is 3 and the −1 below brings it back to 2. When no row
		                // matches it ends at Rows.Count and is not used.
		                for (tabl_linha = 0; (tabl_linha < laTable.Rows.Count) & (deja_existant == false); tabl_linha++)
                        {
                            deja_existant = ((string)laTable.Rows[tabl_linha]["ID hex"]) == id_hexa_a_comparer ? true : false;
                        }
			            tabl_linha -= 1; // au cas ou on l'aurait trouer -il faut remettre linha a la valeur du tableau ou se trouve le message

                        if (deja_existant == false)
                        {
                            //l'id n'existe pas il faut faire un newrow add
                            DataRow row = laTable.NewRow();
                            // '#' is the bucket's index in Stockage_frame, written once when the
                            // row is created.
                            row[0] = i.ToString();
                            row[1] = "0x" + Stockage_frame[i].ID;

                            int nombre_occurence = Stockage_frame[i].Stockage.Count;
                            row[2] = nombre_occurence;

                            // Only the latest frame of the identifier is shown: token 0 is the
                            // identifier, tokens 1 onward are data bytes.
                            string[] message_autopsie = Stockage_frame[i].Stockage[Stockage_frame[i].Stockage.Count - 1].message.Trim().Split(' ');// on autopsie le dernier message
			                // on autopsie autant de donnee qu'il y a
			                int t = message_autopsie.Length - 1;
			                // At most eight data tokens go to B0 to B7. Example "7E8 03 41 0D 00"
			                // has five tokens, t = 4, so B0 to B3 get 03 41 0D 00.
			                if (t > 8)
			                {
				                t = 8;
			                }
                            // les message peuvent avoir des données a 0
                            for (int j = 0; j < t; j++)
                            {
                                row[j + 3] = message_autopsie[j + 1];
                            }

                            laTable.Rows.Add(row);
                        }
                        else
                        {
                            // l'id existe déja il s'agit de metttre a jour les données en rajoutant exactement le meme message
                            int nombre_occurence = Stockage_frame[i].Stockage.Count;
			                // The count column is overwritten with the bucket size, so it covers
			                // every frame of that identifier since the last New.
			                laTable.Rows[tabl_linha][2] = nombre_occurence;// on met a jour le nombre d'occurence
			
			                // on autopsie le dernier message
			                string[] message_autopsie = Stockage_frame[i].Stockage[Stockage_frame[i].Stockage.Count - 1].message.Trim().Split(' ');// on autopsie le dernier message

			                // on autopsie autant de donnee qu'il y a
			                int t = message_autopsie.Length - 1;
			                if (t > 8)
			                {
				                t = 8;
			                }
                            for (int j = 0; j < t; j++)
                            {
                                laTable.Rows[tabl_linha][j + 3] = message_autopsie[j + 1];
                            }
			                
		                }
	                }
	            }
            }
	    }


		/// <summary>
        /// remplissage du tableau de transmission
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_datagridview_Tick(object sender, EventArgs e)
        {
		}


        /// <summary>
        /// recherche de la ligne correpondant à l'ID dans le tableau de transmission
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_emmettre_Click(object sender, EventArgs e)
        {
            

	        // on paralyse le bouton
	        button_emmettre.Enabled = false;
            // The button is disabled first, so a second click cannot start another send while this
            // one pumps events in its waits; the risk dialog must return OK or the send is
            // cancelled and the button enabled again.
            if (DangerEmissionDialog.ShowDialog("CAN Monitor") != DialogResult.OK)
            {
                button_emmettre.Enabled = true;
                affiche("Emission du message annulée");
		        return;
            }

		    // on verifie que les champs sont corrects
            string ID;
            byte[] data = new byte[8];
            uint DLC;
            try
            {
                // The DLC box holds one character (MaxLength 1); prefixed with "00" it converts as
                // a three-digit hex number, e.g. "008" = 8.
                DLC = (uint)Convert_hexa_to_dec("00" + textBox_DLC.Text);
            }
            catch
            {
                textBox_DLC.Text = "8";
                return;
            }


		
		    try
		    {
			    // on recupere les donnees a emettre
			    switch (DLC)
			    {
				    // Only the first DLC bytes are read from their boxes and the rest of data
				    // stays zero. Each box is prefixed with "0", so "FF" reads as "0FF" = 255 and
				    // an empty box as 0.
				    case 1:
				        data[0] = (byte)Convert_hexa_to_dec("0" + textBox_data0.Text);
				        break;
				    case 2:
				        data[0] = (byte)Convert_hexa_to_dec("0" + textBox_data0.Text);
				        data[1] = (byte)Convert_hexa_to_dec("0" + textBox_data1.Text);
				        break;
				    case 3:
				        data[0] = (byte)Convert_hexa_to_dec("0" + textBox_data0.Text);
				        data[1] = (byte)Convert_hexa_to_dec("0" + textBox_data1.Text);
				        data[2] = (byte)Convert_hexa_to_dec("0" + textBox_data2.Text);
				        break;
				    case 4:
				        data[0] = (byte)Convert_hexa_to_dec("0" + textBox_data0.Text);
				        data[1] = (byte)Convert_hexa_to_dec("0" + textBox_data1.Text);
				        data[2] = (byte)Convert_hexa_to_dec("0" +  textBox_data2.Text);
				        data[3] = (byte)Convert_hexa_to_dec("0" + textBox_data3.Text);
				        break;
				    case 5:
				        data[0] = (byte)Convert_hexa_to_dec("0" + textBox_data0.Text);
				        data[1] = (byte)Convert_hexa_to_dec("0" + textBox_data1.Text);
				        data[2] = (byte)Convert_hexa_to_dec("0" + textBox_data2.Text);
				        data[3] = (byte)Convert_hexa_to_dec("0" + textBox_data3.Text);
				        data[4] = (byte)Convert_hexa_to_dec("0" + textBox_data4.Text);
				        break;
				    case 6:
				        data[0] = (byte)Convert_hexa_to_dec("0" + textBox_data0.Text);
				        data[1] = (byte)Convert_hexa_to_dec("0" + textBox_data1.Text);
				        data[2] = (byte)Convert_hexa_to_dec("0" + textBox_data2.Text);
				        data[3] = (byte)Convert_hexa_to_dec("0" + textBox_data3.Text);
				        data[4] = (byte)Convert_hexa_to_dec("0" + textBox_data4.Text);
				        data[5] = (byte)Convert_hexa_to_dec("0" + textBox_data5.Text);
				        break;
				    case 7:
				        data[0] = (byte)Convert_hexa_to_dec("0" + textBox_data0.Text);
				        data[1] = (byte)Convert_hexa_to_dec("0" + textBox_data1.Text);
				        data[2] = (byte)Convert_hexa_to_dec("0" + textBox_data2.Text);
				        data[3] = (byte)Convert_hexa_to_dec("0" + textBox_data3.Text);
				        data[4] = (byte)Convert_hexa_to_dec("0" + textBox_data4.Text);
				        data[5] = (byte)Convert_hexa_to_dec("0" + textBox_data5.Text);
				        data[6] = (byte)Convert_hexa_to_dec("0" + textBox_data6.Text);
				        break;
				    case 8:
				        data[0] = (byte)Convert_hexa_to_dec("0" + textBox_data0.Text);
				        data[1] = (byte)Convert_hexa_to_dec("0" + textBox_data1.Text);
				        data[2] = (byte)Convert_hexa_to_dec("0" + textBox_data2.Text);
				        data[3] = (byte)Convert_hexa_to_dec("0" + textBox_data3.Text);
				        data[4] = (byte)Convert_hexa_to_dec("0" + textBox_data4.Text);
				        data[5] = (byte)Convert_hexa_to_dec("0" + textBox_data5.Text);
				        data[6] = (byte)Convert_hexa_to_dec("0" + textBox_data6.Text);
				        data[7] = (byte)Convert_hexa_to_dec("0" + textBox_data7.Text);
				        break;
			    }

			    //recuperastion du message complète en hexa
		        ID = "";
		        // ID collects the data bytes as the text line later written to the serial adapter,
		        // e.g. DLC 3 with 02 01 00 gives "02 01 00 "; DLC 0 leaves it empty.
		        for (int i = 0; i < DLC; i++)
		        {
			        ID += data[i].ToString("X2") + " ";
		        }
		    }
		    catch
		    {
                // Any exception while reading the boxes aborts the send with a message.
                MessageBox.Show("Les données à emmettre ne sont pas cohérentes \n (hexa de 00 à FF)", "Requete impossible", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			    return;
		    }

            string message;

		    if ((Program.ProtocolID == 6) | (Program.ProtocolID == 8))
		    {

			    //on verifie qu'on a 4 char en ID et sinon on en rajoute
                if (textBox_ID.Text.Length < 4)
                {
                    // Left-padding writes back into the box, e.g. "7DF" becomes "07DF".
                    int nb_a_rajouter = 4 - textBox_ID.Text.Length;
                    for (int i = 0; i < nb_a_rajouter; i++)
                    {
                        textBox_ID.Text = "0" + textBox_ID.Text;
                    }
                }
                byte I1, I2;
                try
                {
                //recuperation des deux charactere composants l'ID
                I1 = (byte)Convert_hexa_to_dec("0" + textBox_ID.Text.Substring(0, 2));
                // The first byte of an 11-bit identifier may not exceed 7, capping the value at
                // 7FF; "07DF" gives I1 = 7 and I2 = 0xDF, and message becomes "07DF".
                if (I1 > 7)
                {
                    MessageBox.Show("L'identifiant n'est pas cohérent \n (hexa de 000 à 7FF)", "Requete impossible", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                I2 = (byte)Convert_hexa_to_dec("0" + textBox_ID.Text.Substring(2, 2));
                }
                catch
                {
                    MessageBox.Show("L'identifiant n'est pas cohérent \n (hexa de 000 à 7FF)", "Requete impossible", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                //recuperastion du message complète en hexa
                message = I1.ToString("X2") + I2.ToString("X2");

		    }
		    else
		    {

			    //on verifie qu'on a 8 char en ID et sinon on en rajoute
                if (textBox_ID.Text.Length < 8)
                {
                    // Left-padding to eight characters writes back into the box, e.g. "7DF"
                    // becomes "000007DF".
                    int nb_a_rajouter = 8 - textBox_ID.Text.Length;
                    for (int i = 0; i < nb_a_rajouter; i++)
                    {
                        textBox_ID.Text = "0" + textBox_ID.Text;
                    }
                }

                //recuperation des deux charactere composants l'ID
                byte I1, I2, I3, I4;
                try
                {
                    I1 = (byte)Convert_hexa_to_dec("0" + textBox_ID.Text.Substring(0, 2));
                    // The first byte of a 29-bit identifier may not exceed 31 (0x1F), capping the
                    // value at 1FFFFFFF; message is then rebuilt from the four bytes, e.g.
                    // "12345678".
                    if (I1 > 31)
                    {
                        MessageBox.Show("L'identifiant n'est pas cohérent \n (hexa de 00000000 à 1FFFFFFF)", "Requete impossible", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    I2 = (byte)Convert_hexa_to_dec("0" + textBox_ID.Text.Substring(2, 2));
                    I3 = (byte)Convert_hexa_to_dec("0" + textBox_ID.Text.Substring(4, 2));
                    I4 = (byte)Convert_hexa_to_dec("0" + textBox_ID.Text.Substring(6, 2));
                }
                catch
		        {
                    MessageBox.Show("L'identifiant n'est pas cohérent \n (hexa de 00000000 à 1FFFFFFF)", "Requete impossible", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }


                //recuperastion du message complète en hexa
                message = I1.ToString("X2") + I2.ToString("X2") + I3.ToString("X2") + I4.ToString("X2");
		    }

		    // on regarde si la premiere colonne contient l'ID en question
                    //recherche de la ligne correpondante
            int tabl_linha = 0;
            bool deja_existant = false; // on utilise ce drapeau pour savoir si la donnée existe deja, dans ce cas true

            // on commence par tester si le message est deja present
            string id_hexa_a_comparer = "0x" + message;
		    // Same search as in timer_datagrid_Tick: the loop stops one past the matching row, and
		    // the −1 below brings tabl_linha back onto it.
		    for (tabl_linha = 0; (tabl_linha < laTable_transmit.Rows.Count) & (deja_existant == false); tabl_linha++)
            {
                deja_existant = ((string)laTable_transmit.Rows[tabl_linha]["ID hex"]) == id_hexa_a_comparer ? true : false;
            }
			tabl_linha -= 1; // au cas ou on l'aurait trouer -il faut remettre linha a la valeur du tableau ou se trouve le message

            if (deja_existant == false)
            {
                //l'id n'existe pas il faut faire un newrow add
                DataRow row = laTable_transmit.NewRow();
                // A new row starts with count 1 and only the first DLC byte columns filled.
                row[0] = "0x" + message;
                row[1] = DLC.ToString();
                row[2] = "1";
                switch (DLC)
                {
                    case 1:
                        row[3] = data[0].ToString("X2");
                        break;
                    case 2:
                        row[3] = data[0].ToString("X2");
                        row[4] = data[1].ToString("X2");
                        break;
                    case 3:
                        row[3] = data[0].ToString("X2");
                        row[4] = data[1].ToString("X2");
                        row[5] = data[2].ToString("X2");
                        break;
                    case 4:
                        row[3] = data[0].ToString("X2");
                        row[4] = data[1].ToString("X2");
                        row[5] = data[2].ToString("X2");
                        row[6] = data[3].ToString("X2");
                        break;
                    case 5:
                        row[3] = data[0].ToString("X2");
                        row[4] = data[1].ToString("X2");
                        row[5] = data[2].ToString("X2");
                        row[6] = data[3].ToString("X2");
                        row[7] = data[4].ToString("X2");
                        break;
                    case 6:
                        row[3] = data[0].ToString("X2");
                        row[4] = data[1].ToString("X2");
                        row[5] = data[2].ToString("X2");
                        row[6] = data[3].ToString("X2");
                        row[7] = data[4].ToString("X2");
                        row[8] = data[5].ToString("X2");
                        break;
                    case 7:
                        row[3] = data[0].ToString("X2");
                        row[4] = data[1].ToString("X2");
                        row[5] = data[2].ToString("X2");
                        row[6] = data[3].ToString("X2");
                        row[7] = data[4].ToString("X2");
                        row[8] = data[5].ToString("X2");
                        row[9] = data[6].ToString("X2");
                        break;
                    case 8:
                        row[3] = data[0].ToString("X2");
                        row[4] = data[1].ToString("X2");
                        row[5] = data[2].ToString("X2");
                        row[6] = data[3].ToString("X2");
                        row[7] = data[4].ToString("X2");
                        row[8] = data[5].ToString("X2");
                        row[9] = data[6].ToString("X2");
                        row[10] = data[7].ToString("X2");
                        break;
                    default:
                        break;
                }

                laTable_transmit.Rows.Add(row);
            }
            else
            {
                // l'id existe déja il s'agit de metttre a jour les données en rajoutant exactement le meme message
                laTable_transmit.Rows[tabl_linha][1] = DLC.ToString();

                //incrementation du compteur
                laTable_transmit.Rows[tabl_linha][2] = (Convert.ToInt16(laTable_transmit.Rows[tabl_linha][2]) + 1).ToString();
                // On a repeat the DLC is rewritten, the count incremented and byte columns past
                // the new DLC blanked, so the row shows exactly the last frame sent. Example: DLC
                // 8 then DLC 2 leaves B2 to B7 empty.
                switch (DLC)
                {
                    case 1:
                        laTable_transmit.Rows[tabl_linha][3] = data[0].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][4] = "";
                        laTable_transmit.Rows[tabl_linha][5] = "";
                        laTable_transmit.Rows[tabl_linha][6] = "";
                        laTable_transmit.Rows[tabl_linha][7] = "";
                        laTable_transmit.Rows[tabl_linha][8] = "";
                        laTable_transmit.Rows[tabl_linha][9] = "";
                        laTable_transmit.Rows[tabl_linha][10] = "";
                        break;
                    case 2:
                        laTable_transmit.Rows[tabl_linha][3] = data[0].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][4] = data[1].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][5] = "";
                        laTable_transmit.Rows[tabl_linha][6] = "";
                        laTable_transmit.Rows[tabl_linha][7] = "";
                        laTable_transmit.Rows[tabl_linha][8] = "";
                        laTable_transmit.Rows[tabl_linha][9] = "";
                        laTable_transmit.Rows[tabl_linha][10] = "";
                        break;
                    case 3:
                        laTable_transmit.Rows[tabl_linha][3] = data[0].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][4] = data[1].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][5] = data[2].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][6] = "";
                        laTable_transmit.Rows[tabl_linha][7] = "";
                        laTable_transmit.Rows[tabl_linha][8] = "";
                        laTable_transmit.Rows[tabl_linha][9] = "";
                        laTable_transmit.Rows[tabl_linha][10] = "";
                        break;
                    case 4:
                        laTable_transmit.Rows[tabl_linha][3] = data[0].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][4] = data[1].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][5] = data[2].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][6] = data[3].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][7] = "";
                        laTable_transmit.Rows[tabl_linha][8] = "";
                        laTable_transmit.Rows[tabl_linha][9] = "";
                        laTable_transmit.Rows[tabl_linha][10] = "";
                        break;
                    case 5:
                        laTable_transmit.Rows[tabl_linha][3] = data[0].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][4] = data[1].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][5] = data[2].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][6] = data[3].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][7] = data[4].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][8] = "";
                        laTable_transmit.Rows[tabl_linha][9] = "";
                        laTable_transmit.Rows[tabl_linha][10] = "";
                        break;
                    case 6:
                        laTable_transmit.Rows[tabl_linha][3] = data[0].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][4] = data[1].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][5] = data[2].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][6] = data[3].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][7] = data[4].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][8] = data[5].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][9] = "";
                        laTable_transmit.Rows[tabl_linha][10] = "";
                        break;
                    case 7:
                        laTable_transmit.Rows[tabl_linha][3] = data[0].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][4] = data[1].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][5] = data[2].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][6] = data[3].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][7] = data[4].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][8] = data[5].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][9] = data[6].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][10] = "";
                        break;
                    case 8:
                        laTable_transmit.Rows[tabl_linha][3] = data[0].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][4] = data[1].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][5] = data[2].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][6] = data[3].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][7] = data[4].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][8] = data[5].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][9] = data[6].ToString("X2");
                        laTable_transmit.Rows[tabl_linha][10] = data[7].ToString("X2");
                        break;
                    default:
                        break;
                }
            }


		    //on emmet - tout d'abord on demande un STOP


		    bool un_coup_de_trop = false;

            // The body runs once on both paths: the J2534 path breaks, and on the serial path
            // un_coup_de_trop is false, so the stop, header and send sequence runs once.
            while (true)
            {
                WriteLogFile("Message validé à emmettre:" + message + " " + ID);
				// J2534 path: every device call sits under _lock_passthru, so the capture worker
				// waits between its reads.
				if (Program.Current_Interface == Program.Interface.GODIAG_J2534)
                {
                    WriteLogFile("*** emmission GoDiag ***");

                    lock (_lock_passthru)
                    {

                        // Both device queues are flushed before the write and again after it; any
                        // failure shows and logs the error and returns.
                        Resultat = WrapperClickJ2534.Ioctl_CLEAR_RX_BUFFER(Program.ChannelID);
                        if (Resultat != SUCCESS)
                        {
                            affiche("Erreur Clear Rx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                            WriteLogFile("Erreur Clear Rx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                            return;
                        }
                        WriteLogFile("Clear Rx_Buffer OK");

                        Resultat = WrapperClickJ2534.Ioctl_CLEAR_TX_BUFFER(Program.ChannelID);
                        if (Resultat != SUCCESS)
                        {
                            affiche("Erreur Clear Tx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                            WriteLogFile("Erreur Clear Tx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                            return;
                        }
                        WriteLogFile("Clear Tx_Buffer OK");



                        // A one-message array with a 4128-byte buffer; the first four data bytes
                        // carry the identifier and the payload follows.
                        Program.tx_Message = new WrapperClickJ2534.PASSTHRU_MSG[1];
                        Program.tx_Message[0] = new WrapperClickJ2534.PASSTHRU_MSG(4128);
                        Program.tx_Message[0].ProtocolID = (uint)WrapperClickJ2534.PROTOCOL_ID.CAN;
                        Program.tx_Message[0].TxFlags = 0; // formalisme Mode=Mode & Protocol =  0000 0000	 ISO15765_FRAME_PAD = 0x40

                        // les premiers bytes sont l'ID qui ne fait pas partie des data
                        if ((Program.ProtocolID == 6) | (Program.ProtocolID == 8))
                        {
                                // 11-bit: two zero bytes then the two identifier bytes, e.g.
                                // "07DF" gives 00 00 07 DF.
                                Program.tx_Message[0].Data[0] = 0;
                                Program.tx_Message[0].Data[1] = 0;
                                Program.tx_Message[0].Data[2] = (byte)Convert_hexa_to_dec("0" + message.Substring(0, 2));
                                Program.tx_Message[0].Data[3] = (byte)Convert_hexa_to_dec("0" + message.Substring(2, 2));
                        }
                        else
                        {
                                // 29-bit: the four identifier bytes in order, e.g. "12345678"
                                // gives 12 34 56 78.
                                Program.tx_Message[0].Data[0] = (byte)Convert_hexa_to_dec("0" + message.Substring(0, 2));
                                Program.tx_Message[0].Data[1] = (byte)Convert_hexa_to_dec("0" + message.Substring(2, 2));
                                Program.tx_Message[0].Data[2] = (byte)Convert_hexa_to_dec("0" + message.Substring(4, 2));
                                Program.tx_Message[0].Data[3] = (byte)Convert_hexa_to_dec("0" + message.Substring(6, 2));
                        }

                        // les bytes suivants sont les data
                        Program.tx_Message[0].DataSize = Convert.ToByte(DLC + 4);
                        // DataSize is DLC plus the four identifier bytes, e.g. 12 for eight data
                        // bytes.
                        for (int i = 0; i < DLC; i++)
                        {
                            Program.tx_Message[0].Data[i + 4] = data[i];
                        }
                        uint numMsgs = 1;
                        // One message with a 200 ms timeout; numMsgs is passed by reference.
                        Resultat = WrapperClickJ2534.WriteMsgs(Program.ChannelID, Program.tx_Message, ref numMsgs, 200);
                        if (Resultat != WrapperClickJ2534.NO_ERROR)
                        {
                            WriteLogFile("Erreur WriteMsg [" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                            affiche("Erreur WriteMsg [" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                            return;

                        }

                        Resultat = WrapperClickJ2534.Ioctl_CLEAR_RX_BUFFER(Program.ChannelID);
                        if (Resultat != SUCCESS)
                        {
                            affiche("Erreur Clear Rx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                            WriteLogFile("Erreur Clear Rx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                            return;
                        }
                        WriteLogFile("Clear Rx_Buffer OK");

                        Resultat = WrapperClickJ2534.Ioctl_CLEAR_TX_BUFFER(Program.ChannelID);
                        if (Resultat != SUCCESS)
                        {
                            affiche("Erreur Clear Tx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                            WriteLogFile("Erreur Clear Tx Bufer[" + Resultat.ToString("X8") + "] : " + (WrapperClickJ2534.Error_Description)Resultat);
                            return;
                        }
                        WriteLogFile("Clear Tx_Buffer OK");

                    }
                    WriteLogFile("Emission du message CAN réussie");
                    break;

                }
                else
                {
                    // mode STN - étapes par étapes

		            int compteur = 0;

		            //envoi de ! pour arret si besoin
                    WriteLogFile("Demande de STOP Envoyée");
		            // '!' is written to interrupt monitoring. Send is enabled only while running,
		            // so the data handler is still attached and TraitementBuffer sets is_stopped
		            // when a STOPPED or '>' line arrives.
		            _serialPort.WriteLine("!");

		            //attente du prompt de reception
		            while ((is_stopped == false) & (compteur < 15))
		            {
		    	            // Waits at most 15 × 20 ms = 300 ms, pumping events so the flag can be
		    	            // set meanwhile.
		    	            compteur++;
                            pause(20);
		    	            System.Windows.Forms.Application.DoEvents();
		            }


		            //dans le cas ou STOPPED est recu il faut en prendre compte
		            if (is_stopped == true)
		            {
		    	            WriteLogFile("STOPPED reçu");
		    	            is_stopped = false;
		    	            // Buffer is emptied, dropping any partial line left from before the
		    	            // stop.
		    	            Buffer = "";
		            }
		            else
		            {
		    	            WriteLogFile("/!\\ pas de STOPPED reçu /!\\");
		            }


		            // The adapter's header is changed only when the identifier differs from the
		            // last one set; CurrentHeader takes the new value before the commands are
		            // written.
		            if (CurrentHeader != message)
		            {
		    	            //reconfiguration des headers
		    	            CurrentHeader = message; //nouveau header mis en place
		    	            WriteLogFile("Changement de header !");
		    	            if ((Program.ProtocolID == 6) | (Program.ProtocolID == 8))
		    	            {
		    		            // 11-bit: "07DF" gives ATSH 7DF.
		    		            _serialPort.WriteLine("ATSH" + message.Substring(1, 3));
		    		            WriteLogFile("ATSH" + message.Substring(1, 3));
		    		            nombre_message = 1;
		    		            Resultat = ReadMsgs(out Message, ref nombre_message, 250);
		    		            if (Resultat != SUCCESS)
		    		            {
		    		                WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
		    		            }
		    		            for (int i = 0; i < nombre_message; i++)
		                        {
		                            WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
		    		            }
		    	            }
		    	            else
		    	            {
		    		            // 29-bit: "12345678" gives ATSH 345678, then ATCP with the first
		    		            // two characters, 12.
		    		            _serialPort.WriteLine("ATSH" + message.Substring(2, 6));
		    		            WriteLogFile("ATSH" + message.Substring(2, 6));
		    		            nombre_message = 1;
		    		            Resultat = ReadMsgs(out Message, ref nombre_message, 250);
		    		            if (Resultat != SUCCESS)
		    		            {
		    		                WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
		    		            }
		    		            for (int i = 0; i < nombre_message; i++)
		                        {
		                            WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
		    		            }

		    		            _serialPort.WriteLine("ATCP" + message.Substring(0, 2));
		    		            WriteLogFile("ATCP" + message.Substring(0, 2));
		    		            pause(250);
		    		            nombre_message = 1;
		    		            Resultat = ReadMsgs(out Message, ref nombre_message, 250);
		    		            if (Resultat != SUCCESS)
		    		            {
		    		                WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
		    		            }
        		                for (int i = 0; i < nombre_message; i++)
        		                {
        		                    WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
        		                }
		    	            }

		                    //envoi des données du message
		                    _serialPort.WriteLine(ID);
		                    WriteLogFile("Message emis !");
		                    nombre_message = 1;
		                    Resultat = ReadMsgs(out Message, ref nombre_message, 250);
		                    if (Resultat != SUCCESS)
		                    {
		                        WriteLogFile("Nombre de messages recus:" + nombre_message.ToString());
		                    }
		                    for (int i = 0; i < nombre_message; i++)
		                    {
		                        WriteLogFile("Réponse #" + i.ToString() + " TimeStamp:" + Message[i].TimeStamp.ToString() + " Contenu:" + Message[i].message);
		                    }

		                    // ST M restarts monitoring and is_stopped is cleared for the next
		                    // send.
		                    _serialPort.WriteLine("ST M");
		                    is_stopped = false;
		                    WriteLogFile("ST M émis ");
		            }
		            else
		            {
		                    //envoi des données du message
		                    _serialPort.WriteLine(ID);
		                    // When the header is unchanged, only the data line is written; its reply
		                    // is awaited and monitoring resumes, as in the branch above.
		                    WriteLogFile("Message emis !");
		                    nombre_message = 1;
		                    Resultat = ReadMsgs(out Message, ref nombre_message, 250);
		                    _serialPort.WriteLine("ST M");
		                    is_stopped = false;
		                    WriteLogFile("ST M émis ");
		            }

                    if (un_coup_de_trop == false)
                    {
                        break;
                    }

                    un_coup_de_trop = false;
                }
            }
                // Reached after the single pass of either path; only here is the button enabled
                // again.
                WriteLogFile("Séquence emission terminée");
				affiche("Séquence emission terminée");

            // on libere le bouton
            button_emmettre.Enabled = true;
	    }

        /// <summary>
        /// Gestion des textbox en fonction du DLC sous J2534
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_DLC_TextChanged(object sender, EventArgs e)
        {
            int valeur;
            try
            {
                // The box holds one character (MaxLength 1), so 9 is the only digit above 8. Empty
                // or non-numeric text makes Convert.ToInt16 throw; both cases reset the box to 8,
                // which raises this handler again with a valid value.
                valeur = Convert.ToInt16(textBox_DLC.Text);
            }
            catch
            {
                MessageBox.Show("Le DLC doit être compris entre 0 et 8", "Requète impossible", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                textBox_DLC.Text = "8";
                return;
            }
            if (valeur > 8)
            {
                MessageBox.Show("Le DLC doit être compris entre 0 et 8", "Requète impossible", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                textBox_DLC.Text = "8";
                return;
            }

            switch (valeur)
            {
                // DLC 0 enables all eight boxes; otherwise boxes 0 to DLC − 1 are enabled and the
                // rest disabled, e.g. 3 leaves data0 to data2 editable.
                case 0:
                    textBox_data0.Enabled = true;
                    textBox_data1.Enabled = true;
                    textBox_data2.Enabled = true;
                    textBox_data3.Enabled = true;
                    textBox_data4.Enabled = true;
                    textBox_data5.Enabled = true;
                    textBox_data6.Enabled = true;
                    textBox_data7.Enabled = true;
                    break;
                case 1:
                    textBox_data0.Enabled = true;
                    textBox_data1.Enabled = false;
                    textBox_data2.Enabled = false;
                    textBox_data3.Enabled = false;
                    textBox_data4.Enabled = false;
                    textBox_data5.Enabled = false;
                    textBox_data6.Enabled = false;
                    textBox_data7.Enabled = false;
                    break;
                case 2:
                    textBox_data0.Enabled = true;
                    textBox_data1.Enabled = true;
                    textBox_data2.Enabled = false;
                    textBox_data3.Enabled = false;
                    textBox_data4.Enabled = false;
                    textBox_data5.Enabled = false;
                    textBox_data6.Enabled = false;
                    textBox_data7.Enabled = false;
                    break;
                case 3:
                    textBox_data0.Enabled = true;
                    textBox_data1.Enabled = true;
                    textBox_data2.Enabled = true;
                    textBox_data3.Enabled = false;
                    textBox_data4.Enabled = false;
                    textBox_data5.Enabled = false;
                    textBox_data6.Enabled = false;
                    textBox_data7.Enabled = false;
                    break;
                case 4:
                    textBox_data0.Enabled = true;
                    textBox_data1.Enabled = true;
                    textBox_data2.Enabled = true;
                    textBox_data3.Enabled = true;
                    textBox_data4.Enabled = false;
                    textBox_data5.Enabled = false;
                    textBox_data6.Enabled = false;
                    textBox_data7.Enabled = false;
                    break;
                case 5:
                    textBox_data0.Enabled = true;
                    textBox_data1.Enabled = true;
                    textBox_data2.Enabled = true;
                    textBox_data3.Enabled = true;
                    textBox_data4.Enabled = true;
                    textBox_data5.Enabled = false;
                    textBox_data6.Enabled = false;
                    textBox_data7.Enabled = false;
                    break;
                case 6:
                    textBox_data0.Enabled = true;
                    textBox_data1.Enabled = true;
                    textBox_data2.Enabled = true;
                    textBox_data3.Enabled = true;
                    textBox_data4.Enabled = true;
                    textBox_data5.Enabled = true;
                    textBox_data6.Enabled = false;
                    textBox_data7.Enabled = false;
                    break;
                case 7:
                    textBox_data0.Enabled = true;
                    textBox_data1.Enabled = true;
                    textBox_data2.Enabled = true;
                    textBox_data3.Enabled = true;
                    textBox_data4.Enabled = true;
                    textBox_data5.Enabled = true;
                    textBox_data6.Enabled = true;
                    textBox_data7.Enabled = false;
                    break;
                case 8:
                    textBox_data0.Enabled = true;
                    textBox_data1.Enabled = true;
                    textBox_data2.Enabled = true;
                    textBox_data3.Enabled = true;
                    textBox_data4.Enabled = true;
                    textBox_data5.Enabled = true;
                    textBox_data6.Enabled = true;
                    textBox_data7.Enabled = true;
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Effectue une pause dans le programme
        /// </summary>
        /// <param name="intervalle">temps d'attente en mS</param>
        public static void pause(int intervalle)
        {
            // Busy-waits until the given number of milliseconds have passed, pumping the message
            // loop each turn so the window and its timers keep running; e.g. 250 holds the caller
            // a quarter second.
            DateTime Now = DateTime.Now;
            DateTime apres = DateTime.Now + new TimeSpan(0, 0, 0, 0, intervalle);
            while (Now < apres)
            {
                System.Windows.Forms.Application.DoEvents();
                Now = DateTime.Now;
            }
        }

        #endregion
    }
}
