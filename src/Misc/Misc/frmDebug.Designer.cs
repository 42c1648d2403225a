namespace Misc.Misc
{
    partial class frmDebug
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.txtDebugOut = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // txtDebugOut
            // 
            this.txtDebugOut.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDebugOut.Location = new System.Drawing.Point(0, 0);
            this.txtDebugOut.Name = "txtDebugOut";
            this.txtDebugOut.Size = new System.Drawing.Size(715, 488);
            this.txtDebugOut.TabIndex = 0;
            this.txtDebugOut.Text = "";
            // 
            // frmDebug
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(715, 488);
            this.Controls.Add(this.txtDebugOut);
            this.Name = "frmDebug";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Debug";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.RichTextBox txtDebugOut;
    }
}
