namespace TelreZo
{
    partial class frmTools
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnEditSettings;
        private System.Windows.Forms.Button btnCheckDB;
        private System.Windows.Forms.Button btnRemoveCustomerLinks;
        private System.Windows.Forms.Label lblStartDate;
        private System.Windows.Forms.DateTimePicker dtpStartDate;
        private System.Windows.Forms.Label lblEndDate;
        private System.Windows.Forms.DateTimePicker dtpEndDate;
        private System.Windows.Forms.Button btnRemoveJobLinks;
        private System.Windows.Forms.Button btnRelink;
        private System.Windows.Forms.ProgressBar prbProgress;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnClose;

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
            this.btnEditSettings = new System.Windows.Forms.Button();
            this.btnCheckDB = new System.Windows.Forms.Button();
            this.btnRemoveCustomerLinks = new System.Windows.Forms.Button();
            this.lblStartDate = new System.Windows.Forms.Label();
            this.dtpStartDate = new System.Windows.Forms.DateTimePicker();
            this.lblEndDate = new System.Windows.Forms.Label();
            this.dtpEndDate = new System.Windows.Forms.DateTimePicker();
            this.btnRemoveJobLinks = new System.Windows.Forms.Button();
            this.btnRelink = new System.Windows.Forms.Button();
            this.prbProgress = new System.Windows.Forms.ProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnEditSettings
            // 
            this.btnEditSettings.Location = new System.Drawing.Point(12, 12);
            this.btnEditSettings.Name = "btnEditSettings";
            this.btnEditSettings.Size = new System.Drawing.Size(200, 23);
            this.btnEditSettings.TabIndex = 0;
            this.btnEditSettings.Text = "Edit Settings";
            this.btnEditSettings.UseVisualStyleBackColor = true;
            this.btnEditSettings.Click += new System.EventHandler(this.btnEditSettings_Click);
            // 
            // btnCheckDB
            // 
            this.btnCheckDB.Location = new System.Drawing.Point(12, 41);
            this.btnCheckDB.Name = "btnCheckDB";
            this.btnCheckDB.Size = new System.Drawing.Size(200, 23);
            this.btnCheckDB.TabIndex = 1;
            this.btnCheckDB.Text = "Check Database";
            this.btnCheckDB.UseVisualStyleBackColor = true;
            this.btnCheckDB.Click += new System.EventHandler(this.btnCheckDB_Click);
            // 
            // btnRemoveCustomerLinks
            // 
            this.btnRemoveCustomerLinks.Location = new System.Drawing.Point(12, 70);
            this.btnRemoveCustomerLinks.Name = "btnRemoveCustomerLinks";
            this.btnRemoveCustomerLinks.Size = new System.Drawing.Size(200, 23);
            this.btnRemoveCustomerLinks.TabIndex = 2;
            this.btnRemoveCustomerLinks.Text = "Remove MYOB Customer Links";
            this.btnRemoveCustomerLinks.UseVisualStyleBackColor = true;
            this.btnRemoveCustomerLinks.Click += new System.EventHandler(this.btnRemoveCustomerLinks_Click);
            // 
            // lblStartDate
            // 
            this.lblStartDate.Location = new System.Drawing.Point(12, 104);
            this.lblStartDate.Name = "lblStartDate";
            this.lblStartDate.Size = new System.Drawing.Size(60, 13);
            this.lblStartDate.TabIndex = 3;
            this.lblStartDate.Text = "From";
            // 
            // dtpStartDate
            // 
            this.dtpStartDate.Location = new System.Drawing.Point(78, 100);
            this.dtpStartDate.Name = "dtpStartDate";
            this.dtpStartDate.Size = new System.Drawing.Size(134, 20);
            this.dtpStartDate.TabIndex = 4;
            this.dtpStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // lblEndDate
            // 
            this.lblEndDate.Location = new System.Drawing.Point(12, 130);
            this.lblEndDate.Name = "lblEndDate";
            this.lblEndDate.Size = new System.Drawing.Size(60, 13);
            this.lblEndDate.TabIndex = 5;
            this.lblEndDate.Text = "To";
            // 
            // dtpEndDate
            // 
            this.dtpEndDate.Location = new System.Drawing.Point(78, 126);
            this.dtpEndDate.Name = "dtpEndDate";
            this.dtpEndDate.Size = new System.Drawing.Size(134, 20);
            this.dtpEndDate.TabIndex = 6;
            this.dtpEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // btnRemoveJobLinks
            // 
            this.btnRemoveJobLinks.Location = new System.Drawing.Point(12, 152);
            this.btnRemoveJobLinks.Name = "btnRemoveJobLinks";
            this.btnRemoveJobLinks.Size = new System.Drawing.Size(200, 23);
            this.btnRemoveJobLinks.TabIndex = 7;
            this.btnRemoveJobLinks.Text = "Remove MYOB Job Links";
            this.btnRemoveJobLinks.UseVisualStyleBackColor = true;
            this.btnRemoveJobLinks.Click += new System.EventHandler(this.btnRemoveJobLinks_Click);
            // 
            // btnRelink
            // 
            this.btnRelink.Location = new System.Drawing.Point(12, 181);
            this.btnRelink.Name = "btnRelink";
            this.btnRelink.Size = new System.Drawing.Size(200, 23);
            this.btnRelink.TabIndex = 8;
            this.btnRelink.Text = "Relink VALNOTEC with MYOB";
            this.btnRelink.UseVisualStyleBackColor = true;
            this.btnRelink.Click += new System.EventHandler(this.btnRelink_Click);
            // 
            // prbProgress
            // 
            this.prbProgress.Location = new System.Drawing.Point(12, 214);
            this.prbProgress.Name = "prbProgress";
            this.prbProgress.Size = new System.Drawing.Size(320, 18);
            this.prbProgress.TabIndex = 9;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 238);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(320, 26);
            this.lblStatus.TabIndex = 10;
            this.lblStatus.Text = "";
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(257, 12);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 11;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // 
            // frmTools
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(344, 276);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.prbProgress);
            this.Controls.Add(this.btnRelink);
            this.Controls.Add(this.btnRemoveJobLinks);
            this.Controls.Add(this.dtpEndDate);
            this.Controls.Add(this.lblEndDate);
            this.Controls.Add(this.dtpStartDate);
            this.Controls.Add(this.lblStartDate);
            this.Controls.Add(this.btnRemoveCustomerLinks);
            this.Controls.Add(this.btnCheckDB);
            this.Controls.Add(this.btnEditSettings);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTools";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Tools";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
