namespace RemoteProtocolConnector
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.lblCommonCS = new System.Windows.Forms.Label();
            this.tbxConnectionString = new System.Windows.Forms.TextBox();
            this.btnConfigCommonConnect = new System.Windows.Forms.Button();
            this.lblProtocolCS = new System.Windows.Forms.Label();
            this.tbxProtocolCS = new System.Windows.Forms.TextBox();
            this.btnConfigProtocolConnect = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.tbxLog = new System.Windows.Forms.TextBox();
            this.chkReversConn = new System.Windows.Forms.CheckBox();
            this.chkCreateProtocolDB = new System.Windows.Forms.CheckBox();
            this.tbxProtocolDBName = new System.Windows.Forms.TextBox();
            this.chkMoveEvents = new System.Windows.Forms.CheckBox();
            this.chkDropOldProtocol = new System.Windows.Forms.CheckBox();
            this.lblSetCommandTimeOut = new System.Windows.Forms.Label();
            this.nudInsertTimeOut = new System.Windows.Forms.NumericUpDown();
            this.gpbMain = new System.Windows.Forms.GroupBox();
            this.chkWTSynonyms = new System.Windows.Forms.CheckBox();
            this.gpbWTConfig = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.nudInsertTimeOut)).BeginInit();
            this.gpbMain.SuspendLayout();
            this.gpbWTConfig.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblCommonCS
            // 
            this.lblCommonCS.AutoSize = true;
            this.lblCommonCS.Location = new System.Drawing.Point(12, 9);
            this.lblCommonCS.Name = "lblCommonCS";
            this.lblCommonCS.Size = new System.Drawing.Size(140, 13);
            this.lblCommonCS.TabIndex = 0;
            this.lblCommonCS.Text = "Database connection string:";
            // 
            // tbxConnectionString
            // 
            this.tbxConnectionString.Location = new System.Drawing.Point(15, 31);
            this.tbxConnectionString.Name = "tbxConnectionString";
            this.tbxConnectionString.ReadOnly = true;
            this.tbxConnectionString.Size = new System.Drawing.Size(450, 20);
            this.tbxConnectionString.TabIndex = 1;
            this.tbxConnectionString.Text = "Data Source=(local);Initial Catalog=PSIM;Integrated Security=True";
            // 
            // btnConfigCommonConnect
            // 
            this.btnConfigCommonConnect.Location = new System.Drawing.Point(338, 3);
            this.btnConfigCommonConnect.Name = "btnConfigCommonConnect";
            this.btnConfigCommonConnect.Size = new System.Drawing.Size(127, 24);
            this.btnConfigCommonConnect.TabIndex = 2;
            this.btnConfigCommonConnect.Text = "Config";
            this.btnConfigCommonConnect.UseVisualStyleBackColor = true;
            this.btnConfigCommonConnect.Click += new System.EventHandler(this.button1_Click);
            // 
            // lblProtocolCS
            // 
            this.lblProtocolCS.AutoSize = true;
            this.lblProtocolCS.Location = new System.Drawing.Point(12, 72);
            this.lblProtocolCS.Name = "lblProtocolCS";
            this.lblProtocolCS.Size = new System.Drawing.Size(133, 13);
            this.lblProtocolCS.TabIndex = 3;
            this.lblProtocolCS.Text = "Protocol connection string:";
            // 
            // tbxProtocolCS
            // 
            this.tbxProtocolCS.Location = new System.Drawing.Point(15, 94);
            this.tbxProtocolCS.Name = "tbxProtocolCS";
            this.tbxProtocolCS.ReadOnly = true;
            this.tbxProtocolCS.Size = new System.Drawing.Size(450, 20);
            this.tbxProtocolCS.TabIndex = 4;
            this.tbxProtocolCS.Text = "Data Source=(local);Initial Catalog=Protocol;Integrated Security=True";
            // 
            // btnConfigProtocolConnect
            // 
            this.btnConfigProtocolConnect.Location = new System.Drawing.Point(338, 66);
            this.btnConfigProtocolConnect.Name = "btnConfigProtocolConnect";
            this.btnConfigProtocolConnect.Size = new System.Drawing.Size(127, 24);
            this.btnConfigProtocolConnect.TabIndex = 5;
            this.btnConfigProtocolConnect.Text = "Config";
            this.btnConfigProtocolConnect.UseVisualStyleBackColor = true;
            this.btnConfigProtocolConnect.Click += new System.EventHandler(this.button2_Click);
            // 
            // btnStart
            // 
            this.btnStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnStart.Location = new System.Drawing.Point(318, 184);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(148, 123);
            this.btnStart.TabIndex = 6;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // tbxLog
            // 
            this.tbxLog.BackColor = System.Drawing.SystemColors.ControlLight;
            this.tbxLog.Location = new System.Drawing.Point(15, 313);
            this.tbxLog.Multiline = true;
            this.tbxLog.Name = "tbxLog";
            this.tbxLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbxLog.Size = new System.Drawing.Size(450, 206);
            this.tbxLog.TabIndex = 9;
            // 
            // chkReversConn
            // 
            this.chkReversConn.AutoSize = true;
            this.chkReversConn.Location = new System.Drawing.Point(6, 41);
            this.chkReversConn.Name = "chkReversConn";
            this.chkReversConn.Size = new System.Drawing.Size(127, 17);
            this.chkReversConn.TabIndex = 12;
            this.chkReversConn.Text = "Make revers connect";
            this.chkReversConn.UseVisualStyleBackColor = true;
            // 
            // chkCreateProtocolDB
            // 
            this.chkCreateProtocolDB.AutoSize = true;
            this.chkCreateProtocolDB.Location = new System.Drawing.Point(6, 18);
            this.chkCreateProtocolDB.Name = "chkCreateProtocolDB";
            this.chkCreateProtocolDB.Size = new System.Drawing.Size(146, 17);
            this.chkCreateProtocolDB.TabIndex = 13;
            this.chkCreateProtocolDB.Text = "Create Protocol database";
            this.chkCreateProtocolDB.UseVisualStyleBackColor = true;
            this.chkCreateProtocolDB.CheckedChanged += new System.EventHandler(this.chkCreateProtocolDB_CheckedChanged);
            // 
            // tbxProtocolDBName
            // 
            this.tbxProtocolDBName.Enabled = false;
            this.tbxProtocolDBName.Location = new System.Drawing.Point(158, 17);
            this.tbxProtocolDBName.Name = "tbxProtocolDBName";
            this.tbxProtocolDBName.Size = new System.Drawing.Size(133, 20);
            this.tbxProtocolDBName.TabIndex = 14;
            this.tbxProtocolDBName.Text = "PSIM_Protocol";
            // 
            // chkMoveEvents
            // 
            this.chkMoveEvents.AutoSize = true;
            this.chkMoveEvents.Location = new System.Drawing.Point(6, 64);
            this.chkMoveEvents.Name = "chkMoveEvents";
            this.chkMoveEvents.Size = new System.Drawing.Size(179, 17);
            this.chkMoveEvents.TabIndex = 15;
            this.chkMoveEvents.Text = "Move events to a new database";
            this.chkMoveEvents.UseVisualStyleBackColor = true;
            this.chkMoveEvents.CheckedChanged += new System.EventHandler(this.chkMoveEvents_CheckedChanged);
            // 
            // chkDropOldProtocol
            // 
            this.chkDropOldProtocol.AutoSize = true;
            this.chkDropOldProtocol.Location = new System.Drawing.Point(6, 113);
            this.chkDropOldProtocol.Name = "chkDropOldProtocol";
            this.chkDropOldProtocol.Size = new System.Drawing.Size(115, 17);
            this.chkDropOldProtocol.TabIndex = 16;
            this.chkDropOldProtocol.Text = "Delete old protocol";
            this.chkDropOldProtocol.UseVisualStyleBackColor = true;
            // 
            // lblSetCommandTimeOut
            // 
            this.lblSetCommandTimeOut.AutoSize = true;
            this.lblSetCommandTimeOut.Location = new System.Drawing.Point(6, 86);
            this.lblSetCommandTimeOut.Name = "lblSetCommandTimeOut";
            this.lblSetCommandTimeOut.Size = new System.Drawing.Size(151, 13);
            this.lblSetCommandTimeOut.TabIndex = 17;
            this.lblSetCommandTimeOut.Text = "Timeout on movie events (s):";
            // 
            // nudInsertTimeOut
            // 
            this.nudInsertTimeOut.Enabled = false;
            this.nudInsertTimeOut.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.nudInsertTimeOut.Location = new System.Drawing.Point(213, 82);
            this.nudInsertTimeOut.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nudInsertTimeOut.Name = "nudInsertTimeOut";
            this.nudInsertTimeOut.Size = new System.Drawing.Size(77, 20);
            this.nudInsertTimeOut.TabIndex = 18;
            this.nudInsertTimeOut.Value = new decimal(new int[] {
            500,
            0,
            0,
            0});
            // 
            // gpbMain
            // 
            this.gpbMain.Controls.Add(this.nudInsertTimeOut);
            this.gpbMain.Controls.Add(this.lblSetCommandTimeOut);
            this.gpbMain.Controls.Add(this.chkDropOldProtocol);
            this.gpbMain.Controls.Add(this.chkMoveEvents);
            this.gpbMain.Controls.Add(this.tbxProtocolDBName);
            this.gpbMain.Controls.Add(this.chkCreateProtocolDB);
            this.gpbMain.Controls.Add(this.chkReversConn);
            this.gpbMain.Location = new System.Drawing.Point(15, 120);
            this.gpbMain.Name = "gpbMain";
            this.gpbMain.Size = new System.Drawing.Size(297, 136);
            this.gpbMain.TabIndex = 12;
            this.gpbMain.TabStop = false;
            this.gpbMain.Text = "Main Config";
            // 
            // chkWTSynonyms
            // 
            this.chkWTSynonyms.AutoSize = true;
            this.chkWTSynonyms.Location = new System.Drawing.Point(6, 19);
            this.chkWTSynonyms.Name = "chkWTSynonyms";
            this.chkWTSynonyms.Size = new System.Drawing.Size(167, 17);
            this.chkWTSynonyms.TabIndex = 9;
            this.chkWTSynonyms.Text = "Add WT synonyms in protocol";
            this.chkWTSynonyms.UseVisualStyleBackColor = true;
            // 
            // gpbWTConfig
            // 
            this.gpbWTConfig.Controls.Add(this.chkWTSynonyms);
            this.gpbWTConfig.Location = new System.Drawing.Point(15, 262);
            this.gpbWTConfig.Name = "gpbWTConfig";
            this.gpbWTConfig.Size = new System.Drawing.Size(296, 45);
            this.gpbWTConfig.TabIndex = 13;
            this.gpbWTConfig.TabStop = false;
            this.gpbWTConfig.Text = "WorkTime config";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.ClientSize = new System.Drawing.Size(479, 532);
            this.Controls.Add(this.gpbWTConfig);
            this.Controls.Add(this.gpbMain);
            this.Controls.Add(this.tbxLog);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnConfigProtocolConnect);
            this.Controls.Add(this.tbxProtocolCS);
            this.Controls.Add(this.lblProtocolCS);
            this.Controls.Add(this.btnConfigCommonConnect);
            this.Controls.Add(this.tbxConnectionString);
            this.Controls.Add(this.lblCommonCS);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "Remote Protocol Connector";
            ((System.ComponentModel.ISupportInitialize)(this.nudInsertTimeOut)).EndInit();
            this.gpbMain.ResumeLayout(false);
            this.gpbMain.PerformLayout();
            this.gpbWTConfig.ResumeLayout(false);
            this.gpbWTConfig.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblCommonCS;
        private System.Windows.Forms.TextBox tbxConnectionString;
        private System.Windows.Forms.Button btnConfigCommonConnect;
        private System.Windows.Forms.Label lblProtocolCS;
        private System.Windows.Forms.TextBox tbxProtocolCS;
        private System.Windows.Forms.Button btnConfigProtocolConnect;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.TextBox tbxLog;
        private System.Windows.Forms.CheckBox chkReversConn;
        private System.Windows.Forms.CheckBox chkCreateProtocolDB;
        private System.Windows.Forms.TextBox tbxProtocolDBName;
        private System.Windows.Forms.CheckBox chkMoveEvents;
        private System.Windows.Forms.CheckBox chkDropOldProtocol;
        private System.Windows.Forms.Label lblSetCommandTimeOut;
        private System.Windows.Forms.NumericUpDown nudInsertTimeOut;
        private System.Windows.Forms.GroupBox gpbMain;
        private System.Windows.Forms.CheckBox chkWTSynonyms;
        private System.Windows.Forms.GroupBox gpbWTConfig;
    }
}
