namespace CanMonitor
{
    partial class Form_maitre
    {
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button button_emmettre;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelID;
        private System.Windows.Forms.TextBox textBox_data7;
        private System.Windows.Forms.TextBox textBox_data6;
        private System.Windows.Forms.TextBox textBox_data5;
        private System.Windows.Forms.TextBox textBox_data4;
        private System.Windows.Forms.TextBox textBox_data2;
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.TextBox textBox_data3;
        private System.Windows.Forms.TextBox textBox_data1;
        private System.Windows.Forms.TextBox textBox_data0;
        private System.Windows.Forms.TextBox textBox_DLC;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox textBox_ID;
        private System.Windows.Forms.ToolBar toolBar;
        private System.Windows.Forms.ToolBarButton toolBarButton_Connect;
        private System.Windows.Forms.ToolBarButton toolBarButton_Start;
        private System.Windows.Forms.ToolBarButton toolBarButton_Setting;
        private System.Windows.Forms.ToolBarButton toolBarButton_Filter;
        private System.Windows.Forms.ToolBarButton toolBarButton_Export;
        private System.Windows.Forms.ToolBarButton toolBarButton_Blank;
        private System.Windows.Forms.ToolBarButton toolBarButton_Exit;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.DataGridView dataGridView_transmit;
        private System.Windows.Forms.Timer timer_datagridview;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.StatusStrip statusStrip;
        public System.Windows.Forms.GroupBox groupBox_maitre;
        private System.Windows.Forms.Timer timer_datagrid;

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur Windows Form

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_maitre));
            this.button_emmettre = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.labelID = new System.Windows.Forms.Label();
            this.textBox_data7 = new System.Windows.Forms.TextBox();
            this.textBox_data6 = new System.Windows.Forms.TextBox();
            this.textBox_data5 = new System.Windows.Forms.TextBox();
            this.textBox_data4 = new System.Windows.Forms.TextBox();
            this.textBox_data2 = new System.Windows.Forms.TextBox();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.textBox_data3 = new System.Windows.Forms.TextBox();
            this.textBox_data1 = new System.Windows.Forms.TextBox();
            this.textBox_data0 = new System.Windows.Forms.TextBox();
            this.textBox_DLC = new System.Windows.Forms.TextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.textBox_ID = new System.Windows.Forms.TextBox();
            this.toolBar = new System.Windows.Forms.ToolBar();
            this.toolBarButton_Connect = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton_Start = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton_Setting = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton_Filter = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton_Export = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton_Blank = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton_Exit = new System.Windows.Forms.ToolBarButton();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.dataGridView_transmit = new System.Windows.Forms.DataGridView();
            this.timer_datagridview = new System.Windows.Forms.Timer(this.components);
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.groupBox_maitre = new System.Windows.Forms.GroupBox();
            this.timer_datagrid = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_transmit)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.groupBox_maitre.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_Emmettre
            // 
            this.button_emmettre.Enabled = false;
            this.button_emmettre.Location = new System.Drawing.Point(400, 21);
            this.button_emmettre.Name = "button_emmettre";
            this.button_emmettre.Size = new System.Drawing.Size(93, 30);
            this.button_emmettre.TabIndex = 38;
            this.button_emmettre.Text = "Emmettre";
            this.button_emmettre.UseVisualStyleBackColor = true;
            this.button_emmettre.Click += new System.EventHandler(this.button_emmettre_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(150, 11);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(30, 13);
            this.label2.TabIndex = 37;
            this.label2.Text = "Data";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(97, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(28, 13);
            this.label1.TabIndex = 36;
            this.label1.Text = "DLC";
            // 
            // labelID
            // 
            this.labelID.AutoSize = true;
            this.labelID.Location = new System.Drawing.Point(6, 11);
            this.labelID.Name = "labelID";
            this.labelID.Size = new System.Drawing.Size(18, 13);
            this.labelID.TabIndex = 35;
            this.labelID.Text = "ID";
            // 
            // textBox_data7
            // 
            this.textBox_data7.Location = new System.Drawing.Point(356, 27);
            this.textBox_data7.MaxLength = 2;
            this.textBox_data7.Name = "textBox_data7";
            this.textBox_data7.Size = new System.Drawing.Size(23, 20);
            this.textBox_data7.TabIndex = 34;
            this.textBox_data7.Text = "00";
            this.textBox_data7.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBox_data6
            // 
            this.textBox_data6.Location = new System.Drawing.Point(327, 27);
            this.textBox_data6.MaxLength = 2;
            this.textBox_data6.Name = "textBox_data6";
            this.textBox_data6.Size = new System.Drawing.Size(23, 20);
            this.textBox_data6.TabIndex = 33;
            this.textBox_data6.Text = "00";
            this.textBox_data6.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBox_data5
            // 
            this.textBox_data5.Location = new System.Drawing.Point(298, 27);
            this.textBox_data5.MaxLength = 2;
            this.textBox_data5.Name = "textBox_data5";
            this.textBox_data5.Size = new System.Drawing.Size(23, 20);
            this.textBox_data5.TabIndex = 32;
            this.textBox_data5.Text = "00";
            this.textBox_data5.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBox_data4
            // 
            this.textBox_data4.Location = new System.Drawing.Point(269, 27);
            this.textBox_data4.MaxLength = 2;
            this.textBox_data4.Name = "textBox_data4";
            this.textBox_data4.Size = new System.Drawing.Size(23, 20);
            this.textBox_data4.TabIndex = 31;
            this.textBox_data4.Text = "00";
            this.textBox_data4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBox_data2
            // 
            this.textBox_data2.Location = new System.Drawing.Point(211, 27);
            this.textBox_data2.MaxLength = 2;
            this.textBox_data2.Name = "textBox_data2";
            this.textBox_data2.Size = new System.Drawing.Size(23, 20);
            this.textBox_data2.TabIndex = 29;
            this.textBox_data2.Text = "00";
            this.textBox_data2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Location = new System.Drawing.Point(6, 19);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.Size = new System.Drawing.Size(500, 230);
            this.dataGridView.TabIndex = 16;
            // 
            // textBox_data3
            // 
            this.textBox_data3.Location = new System.Drawing.Point(240, 27);
            this.textBox_data3.MaxLength = 2;
            this.textBox_data3.Name = "textBox_data3";
            this.textBox_data3.Size = new System.Drawing.Size(23, 20);
            this.textBox_data3.TabIndex = 30;
            this.textBox_data3.Text = "00";
            this.textBox_data3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBox_data1
            // 
            this.textBox_data1.Location = new System.Drawing.Point(182, 27);
            this.textBox_data1.MaxLength = 2;
            this.textBox_data1.Name = "textBox_data1";
            this.textBox_data1.Size = new System.Drawing.Size(23, 20);
            this.textBox_data1.TabIndex = 28;
            this.textBox_data1.Text = "01";
            this.textBox_data1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBox_data0
            // 
            this.textBox_data0.Location = new System.Drawing.Point(153, 27);
            this.textBox_data0.MaxLength = 2;
            this.textBox_data0.Name = "textBox_data0";
            this.textBox_data0.Size = new System.Drawing.Size(23, 20);
            this.textBox_data0.TabIndex = 27;
            this.textBox_data0.Text = "02";
            this.textBox_data0.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBox_DLC
            // 
            this.textBox_DLC.Location = new System.Drawing.Point(100, 27);
            this.textBox_DLC.MaxLength = 1;
            this.textBox_DLC.Name = "textBox_DLC";
            this.textBox_DLC.Size = new System.Drawing.Size(23, 20);
            this.textBox_DLC.TabIndex = 26;
            this.textBox_DLC.Text = "8";
            this.textBox_DLC.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBox_DLC.TextChanged += new System.EventHandler(this.textBox_DLC_TextChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.button_emmettre);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.labelID);
            this.groupBox3.Controls.Add(this.textBox_data7);
            this.groupBox3.Controls.Add(this.textBox_data6);
            this.groupBox3.Controls.Add(this.textBox_data5);
            this.groupBox3.Controls.Add(this.textBox_data4);
            this.groupBox3.Controls.Add(this.textBox_data3);
            this.groupBox3.Controls.Add(this.textBox_data2);
            this.groupBox3.Controls.Add(this.textBox_data1);
            this.groupBox3.Controls.Add(this.textBox_data0);
            this.groupBox3.Controls.Add(this.textBox_DLC);
            this.groupBox3.Controls.Add(this.textBox_ID);
            this.groupBox3.Location = new System.Drawing.Point(6, 448);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(510, 68);
            this.groupBox3.TabIndex = 39;
            this.groupBox3.TabStop = false;
            // 
            // textBox_ID
            // 
            this.textBox_ID.Location = new System.Drawing.Point(9, 27);
            this.textBox_ID.MaxLength = 8;
            this.textBox_ID.Name = "textBox_ID";
            this.textBox_ID.Size = new System.Drawing.Size(64, 20);
            this.textBox_ID.TabIndex = 25;
            this.textBox_ID.Text = "0000";
            this.textBox_ID.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // toolBar
            // 
            this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButton_Connect,
            this.toolBarButton_Start,
            this.toolBarButton_Setting,
            this.toolBarButton_Filter,
            this.toolBarButton_Export,
            this.toolBarButton_Blank,
            this.toolBarButton_Exit});
            this.toolBar.ButtonSize = new System.Drawing.Size(300, 36);
            this.toolBar.DropDownArrows = true;
            this.toolBar.ImageList = this.imageList1;
            this.toolBar.Location = new System.Drawing.Point(0, 0);
            this.toolBar.Name = "toolBar";
            this.toolBar.ShowToolTips = true;
            this.toolBar.Size = new System.Drawing.Size(541, 42);
            this.toolBar.TabIndex = 42;
            this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
            // 
            // toolBarButton_Connect
            // 
            this.toolBarButton_Connect.ImageIndex = 1;
            this.toolBarButton_Connect.Name = "toolBarButton_Connect";
            this.toolBarButton_Connect.Text = "Connecter";
            this.toolBarButton_Connect.ToolTipText = "Etablir la connexion et Lancer le processus";
            // 
            // toolBarButton_Start
            // 
            this.toolBarButton_Start.Enabled = false;
            this.toolBarButton_Start.ImageIndex = 9;
            this.toolBarButton_Start.Name = "toolBarButton_Start";
            this.toolBarButton_Start.Text = "Start";
            // 
            // toolBarButton_Setting
            // 
            this.toolBarButton_Setting.ImageIndex = 6;
            this.toolBarButton_Setting.Name = "toolBarButton_Setting";
            this.toolBarButton_Setting.Text = "Paramètres";
            this.toolBarButton_Setting.ToolTipText = "Régler les paramètres de connexion";
            // 
            // toolBarButton_Filter
            // 
            this.toolBarButton_Filter.Enabled = false;
            this.toolBarButton_Filter.ImageIndex = 8;
            this.toolBarButton_Filter.Name = "toolBarButton_Filter";
            this.toolBarButton_Filter.Text = "Filtres";
            this.toolBarButton_Filter.ToolTipText = "Mettre en place un filtrage des messages";
            // 
            // toolBarButton_Export
            // 
            this.toolBarButton_Export.Enabled = false;
            this.toolBarButton_Export.ImageIndex = 5;
            this.toolBarButton_Export.Name = "toolBarButton_Export";
            this.toolBarButton_Export.Text = "Exporter";
            this.toolBarButton_Export.ToolTipText = "Exporter les données capturées";
            // 
            // toolBarButton_Blank
            // 
            this.toolBarButton_Blank.Enabled = false;
            this.toolBarButton_Blank.ImageIndex = 4;
            this.toolBarButton_Blank.Name = "toolBarButton_Blank";
            this.toolBarButton_Blank.Text = "Nouveau";
            this.toolBarButton_Blank.ToolTipText = "Purge toutes les données recues ou émises";
            // 
            // toolBarButton_Exit
            // 
            this.toolBarButton_Exit.ImageIndex = 7;
            this.toolBarButton_Exit.Name = "toolBarButton_Exit";
            this.toolBarButton_Exit.Text = "Quitter";
            this.toolBarButton_Exit.ToolTipText = "Sortir de l\'application";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "connect.png");
            this.imageList1.Images.SetKeyName(1, "disconnect.png");
            this.imageList1.Images.SetKeyName(2, "drink_empty.png");
            this.imageList1.Images.SetKeyName(3, "folder_page_white.png");
            this.imageList1.Images.SetKeyName(4, "page_white_get.png");
            this.imageList1.Images.SetKeyName(5, "drive_disk.png");
            this.imageList1.Images.SetKeyName(6, "wrench.png");
            this.imageList1.Images.SetKeyName(7, "door_in.png");
            this.imageList1.Images.SetKeyName(8, "drink.png");
            this.imageList1.Images.SetKeyName(9, "control_start.png");
            this.imageList1.Images.SetKeyName(10, "control_stop.png");
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new System.Drawing.Size(239, 17);
            this.toolStripStatusLabel.Text = "Veuillez choisir le type d\'interface connectée";
            // 
            // dataGridView_transmit
            // 
            this.dataGridView_transmit.AllowUserToAddRows = false;
            this.dataGridView_transmit.AllowUserToDeleteRows = false;
            this.dataGridView_transmit.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_transmit.Location = new System.Drawing.Point(8, 19);
            this.dataGridView_transmit.MultiSelect = false;
            this.dataGridView_transmit.Name = "dataGridView_transmit";
            this.dataGridView_transmit.ReadOnly = true;
            this.dataGridView_transmit.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_transmit.Size = new System.Drawing.Size(500, 150);
            this.dataGridView_transmit.TabIndex = 16;
            // 
            // timer_datagridview
            // 
            this.timer_datagridview.Interval = 500;
            this.timer_datagridview.Tick += new System.EventHandler(this.timer_datagridview_Tick);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.dataGridView_transmit);
            this.groupBox2.Location = new System.Drawing.Point(8, 273);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(510, 183);
            this.groupBox2.TabIndex = 22;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Messages emis";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.dataGridView);
            this.groupBox1.Location = new System.Drawing.Point(6, 10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(510, 257);
            this.groupBox1.TabIndex = 21;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Messages recus";
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel});
            this.statusStrip.Location = new System.Drawing.Point(0, 568);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(541, 22);
            this.statusStrip.TabIndex = 43;
            this.statusStrip.Text = "statusStrip1";
            // 
            // groupBox_maitre
            // 
            this.groupBox_maitre.Controls.Add(this.groupBox3);
            this.groupBox_maitre.Controls.Add(this.groupBox2);
            this.groupBox_maitre.Controls.Add(this.groupBox1);
            this.groupBox_maitre.Location = new System.Drawing.Point(0, 35);
            this.groupBox_maitre.Name = "groupBox_maitre";
            this.groupBox_maitre.Size = new System.Drawing.Size(533, 526);
            this.groupBox_maitre.TabIndex = 44;
            this.groupBox_maitre.TabStop = false;
            // 
            // timer_datagrid
            // 
            this.timer_datagrid.Interval = 500;
            this.timer_datagrid.Tick += new System.EventHandler(this.timer_datagrid_Tick);
            // 
            // Form_maitre
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(541, 590);
            this.Controls.Add(this.toolBar);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.groupBox_maitre);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_maitre";
            this.Text = "CAN Monitor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_maitre_FormClosing);
            this.Load += new System.EventHandler(this.Form_maitre_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_transmit)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.groupBox_maitre.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
