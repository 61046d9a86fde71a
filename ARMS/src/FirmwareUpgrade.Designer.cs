namespace ARMS
{
    partial class FirmwareUpgrade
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
            this.lblIPAddress = new System.Windows.Forms.Label();
            this.txtIPAddress = new System.Windows.Forms.TextBox();
            this.lblPortNo = new System.Windows.Forms.Label();
            this.txtPortNo = new System.Windows.Forms.TextBox();
            this.lblSlaveNo = new System.Windows.Forms.Label();
            this.txtSlaveNo = new System.Windows.Forms.TextBox();
            this.lblProtocol = new System.Windows.Forms.Label();
            this.cmbProtocol = new System.Windows.Forms.ComboBox();
            this.lblWaitTime = new System.Windows.Forms.Label();
            this.txtWaitTime = new System.Windows.Forms.TextBox();
            this.btnSettings = new System.Windows.Forms.Button();
            this.lblFilePath = new System.Windows.Forms.Label();
            this.txtFilePath = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.btnUpgrade = new System.Windows.Forms.Button();
            this.pbUpgrade = new System.Windows.Forms.ProgressBar();
            this.lblCommand = new System.Windows.Forms.Label();
            this.cmbCommand = new System.Windows.Forms.ComboBox();
            this.lblParameter = new System.Windows.Forms.Label();
            this.txtParameter = new System.Windows.Forms.TextBox();
            this.btnSend = new System.Windows.Forms.Button();
            this.lstStatus = new System.Windows.Forms.ListBox();
            this.ofdFirmware = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // lblIPAddress
            // 
            this.lblIPAddress.AutoSize = true;
            this.lblIPAddress.Location = new System.Drawing.Point(12, 15);
            this.lblIPAddress.Name = "lblIPAddress";
            this.lblIPAddress.Size = new System.Drawing.Size(58, 13);
            this.lblIPAddress.TabIndex = 0;
            this.lblIPAddress.Text = "IP Address";
            // 
            // txtIPAddress
            // 
            this.txtIPAddress.Location = new System.Drawing.Point(100, 12);
            this.txtIPAddress.Name = "txtIPAddress";
            this.txtIPAddress.Size = new System.Drawing.Size(120, 20);
            this.txtIPAddress.TabIndex = 1;
            // 
            // lblPortNo
            // 
            this.lblPortNo.AutoSize = true;
            this.lblPortNo.Location = new System.Drawing.Point(235, 15);
            this.lblPortNo.Name = "lblPortNo";
            this.lblPortNo.Size = new System.Drawing.Size(26, 13);
            this.lblPortNo.TabIndex = 2;
            this.lblPortNo.Text = "Port";
            // 
            // txtPortNo
            // 
            this.txtPortNo.Location = new System.Drawing.Point(275, 12);
            this.txtPortNo.Name = "txtPortNo";
            this.txtPortNo.Size = new System.Drawing.Size(60, 20);
            this.txtPortNo.TabIndex = 3;
            // 
            // lblSlaveNo
            // 
            this.lblSlaveNo.AutoSize = true;
            this.lblSlaveNo.Location = new System.Drawing.Point(350, 15);
            this.lblSlaveNo.Name = "lblSlaveNo";
            this.lblSlaveNo.Size = new System.Drawing.Size(51, 13);
            this.lblSlaveNo.TabIndex = 4;
            this.lblSlaveNo.Text = "Slave No";
            // 
            // txtSlaveNo
            // 
            this.txtSlaveNo.Location = new System.Drawing.Point(410, 12);
            this.txtSlaveNo.Name = "txtSlaveNo";
            this.txtSlaveNo.Size = new System.Drawing.Size(40, 20);
            this.txtSlaveNo.TabIndex = 5;
            // 
            // lblProtocol
            // 
            this.lblProtocol.AutoSize = true;
            this.lblProtocol.Location = new System.Drawing.Point(12, 45);
            this.lblProtocol.Name = "lblProtocol";
            this.lblProtocol.Size = new System.Drawing.Size(46, 13);
            this.lblProtocol.TabIndex = 6;
            this.lblProtocol.Text = "Protocol";
            // 
            // cmbProtocol
            // 
            this.cmbProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbProtocol.FormattingEnabled = true;
            this.cmbProtocol.Items.AddRange(new object[] {
            "UDP",
            "TCP"});
            this.cmbProtocol.Location = new System.Drawing.Point(100, 42);
            this.cmbProtocol.Name = "cmbProtocol";
            this.cmbProtocol.Size = new System.Drawing.Size(80, 21);
            this.cmbProtocol.TabIndex = 7;
            // 
            // lblWaitTime
            // 
            this.lblWaitTime.AutoSize = true;
            this.lblWaitTime.Location = new System.Drawing.Point(235, 45);
            this.lblWaitTime.Name = "lblWaitTime";
            this.lblWaitTime.Size = new System.Drawing.Size(80, 13);
            this.lblWaitTime.TabIndex = 8;
            this.lblWaitTime.Text = "Wait Time (ms)";
            // 
            // txtWaitTime
            // 
            this.txtWaitTime.Location = new System.Drawing.Point(335, 42);
            this.txtWaitTime.Name = "txtWaitTime";
            this.txtWaitTime.Size = new System.Drawing.Size(60, 20);
            this.txtWaitTime.TabIndex = 9;
            // 
            // btnSettings
            // 
            this.btnSettings.Image = global::ARMS.Properties.Resources.Settings;
            this.btnSettings.Location = new System.Drawing.Point(410, 38);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(30, 28);
            this.btnSettings.TabIndex = 10;
            this.btnSettings.UseVisualStyleBackColor = true;
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // lblFilePath
            // 
            this.lblFilePath.AutoSize = true;
            this.lblFilePath.Location = new System.Drawing.Point(12, 80);
            this.lblFilePath.Name = "lblFilePath";
            this.lblFilePath.Size = new System.Drawing.Size(69, 13);
            this.lblFilePath.TabIndex = 11;
            this.lblFilePath.Text = "Firmware File";
            // 
            // txtFilePath
            // 
            this.txtFilePath.Location = new System.Drawing.Point(100, 77);
            this.txtFilePath.Name = "txtFilePath";
            this.txtFilePath.Size = new System.Drawing.Size(300, 20);
            this.txtFilePath.TabIndex = 12;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(410, 75);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(40, 23);
            this.btnBrowse.TabIndex = 13;
            this.btnBrowse.Text = "...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // btnUpgrade
            // 
            this.btnUpgrade.Location = new System.Drawing.Point(460, 75);
            this.btnUpgrade.Name = "btnUpgrade";
            this.btnUpgrade.Size = new System.Drawing.Size(85, 23);
            this.btnUpgrade.TabIndex = 14;
            this.btnUpgrade.Text = "Upgrade";
            this.btnUpgrade.UseVisualStyleBackColor = true;
            this.btnUpgrade.Click += new System.EventHandler(this.btnUpgrade_Click);
            // 
            // pbUpgrade
            // 
            this.pbUpgrade.Location = new System.Drawing.Point(12, 110);
            this.pbUpgrade.Name = "pbUpgrade";
            this.pbUpgrade.Size = new System.Drawing.Size(533, 20);
            this.pbUpgrade.TabIndex = 15;
            // 
            // lblCommand
            // 
            this.lblCommand.AutoSize = true;
            this.lblCommand.Location = new System.Drawing.Point(12, 148);
            this.lblCommand.Name = "lblCommand";
            this.lblCommand.Size = new System.Drawing.Size(54, 13);
            this.lblCommand.TabIndex = 16;
            this.lblCommand.Text = "Command";
            // 
            // cmbCommand
            // 
            this.cmbCommand.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCommand.FormattingEnabled = true;
            this.cmbCommand.Items.AddRange(new object[] {
            "Get Version",
            "Reset System",
            "Initialize Transaction",
            "Initialize Card",
            "Delete All Data",
            "Upgrade Status",
            "Clear FW Flag",
            "Clear FW Data",
            "Save Display Name",
            "Send Command"});
            this.cmbCommand.Location = new System.Drawing.Point(100, 145);
            this.cmbCommand.Name = "cmbCommand";
            this.cmbCommand.Size = new System.Drawing.Size(150, 21);
            this.cmbCommand.TabIndex = 17;
            // 
            // lblParameter
            // 
            this.lblParameter.AutoSize = true;
            this.lblParameter.Location = new System.Drawing.Point(260, 148);
            this.lblParameter.Name = "lblParameter";
            this.lblParameter.Size = new System.Drawing.Size(55, 13);
            this.lblParameter.TabIndex = 18;
            this.lblParameter.Text = "Parameter";
            // 
            // txtParameter
            // 
            this.txtParameter.Location = new System.Drawing.Point(330, 145);
            this.txtParameter.Name = "txtParameter";
            this.txtParameter.Size = new System.Drawing.Size(120, 20);
            this.txtParameter.TabIndex = 19;
            // 
            // btnSend
            // 
            this.btnSend.Location = new System.Drawing.Point(460, 143);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(85, 23);
            this.btnSend.TabIndex = 20;
            this.btnSend.Text = "Send";
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // lstStatus
            // 
            this.lstStatus.FormattingEnabled = true;
            this.lstStatus.HorizontalScrollbar = true;
            this.lstStatus.Location = new System.Drawing.Point(12, 180);
            this.lstStatus.Name = "lstStatus";
            this.lstStatus.Size = new System.Drawing.Size(533, 264);
            this.lstStatus.TabIndex = 21;
            // 
            // ofdFirmware
            // 
            this.ofdFirmware.Filter = "Firmware files (*.bin)|*.bin";
            // 
            // FirmwareUpgrade
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(557, 456);
            this.Controls.Add(this.lblIPAddress);
            this.Controls.Add(this.txtIPAddress);
            this.Controls.Add(this.lblPortNo);
            this.Controls.Add(this.txtPortNo);
            this.Controls.Add(this.lblSlaveNo);
            this.Controls.Add(this.txtSlaveNo);
            this.Controls.Add(this.lblProtocol);
            this.Controls.Add(this.cmbProtocol);
            this.Controls.Add(this.lblWaitTime);
            this.Controls.Add(this.txtWaitTime);
            this.Controls.Add(this.btnSettings);
            this.Controls.Add(this.lblFilePath);
            this.Controls.Add(this.txtFilePath);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.btnUpgrade);
            this.Controls.Add(this.pbUpgrade);
            this.Controls.Add(this.lblCommand);
            this.Controls.Add(this.cmbCommand);
            this.Controls.Add(this.lblParameter);
            this.Controls.Add(this.txtParameter);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.lstStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FirmwareUpgrade";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FirmwareUpgrade";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblIPAddress;
        private System.Windows.Forms.TextBox txtIPAddress;
        private System.Windows.Forms.Label lblPortNo;
        private System.Windows.Forms.TextBox txtPortNo;
        private System.Windows.Forms.Label lblSlaveNo;
        private System.Windows.Forms.TextBox txtSlaveNo;
        private System.Windows.Forms.Label lblProtocol;
        private System.Windows.Forms.ComboBox cmbProtocol;
        private System.Windows.Forms.Label lblWaitTime;
        private System.Windows.Forms.TextBox txtWaitTime;
        private System.Windows.Forms.Button btnSettings;
        private System.Windows.Forms.Label lblFilePath;
        private System.Windows.Forms.TextBox txtFilePath;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Button btnUpgrade;
        private System.Windows.Forms.ProgressBar pbUpgrade;
        private System.Windows.Forms.Label lblCommand;
        private System.Windows.Forms.ComboBox cmbCommand;
        private System.Windows.Forms.Label lblParameter;
        private System.Windows.Forms.TextBox txtParameter;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.ListBox lstStatus;
        private System.Windows.Forms.OpenFileDialog ofdFirmware;
    }
}
