namespace TelreZo
{
    partial class frmConfigSettings
    {
        private C1.Win.C1FlexGrid.C1FlexGrid grdSettings;
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.grdSettings = new C1.Win.C1FlexGrid.C1FlexGrid();
            ((System.ComponentModel.ISupportInitialize)(this.grdSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // grdSettings
            // 
            this.grdSettings.ColumnInfo = "3,0,0,0,0,85,Columns:";
            this.grdSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdSettings.ExtendLastCol = true;
            this.grdSettings.Location = new System.Drawing.Point(0, 0);
            this.grdSettings.Name = "grdSettings";
            this.grdSettings.Rows.DefaultSize = 17;
            this.grdSettings.Size = new System.Drawing.Size(677, 564);
            this.grdSettings.TabIndex = 22;
            this.grdSettings.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.grdSettings_AfterEdit);
            this.grdSettings.MouseDown += new System.Windows.Forms.MouseEventHandler(this.grdSettings_MouseDown);
            // 
            // frmConfigSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(677, 564);
            this.Controls.Add(this.grdSettings);
            this.Name = "frmConfigSettings";
            this.Text = "Edit Config Settings";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmConfigSettings_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.grdSettings)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
