namespace BonusPatcher
{
    partial class formReadme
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
            this.textBoxReadme = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBoxReadme
            // 
            this.textBoxReadme.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxReadme.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxReadme.Location = new System.Drawing.Point(12, 12);
            this.textBoxReadme.Multiline = true;
            this.textBoxReadme.Name = "textBoxReadme";
            this.textBoxReadme.ReadOnly = true;
            this.textBoxReadme.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxReadme.Size = new System.Drawing.Size(529, 545);
            this.textBoxReadme.TabIndex = 0;
            // 
            // formReadme
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(553, 569);
            this.Controls.Add(this.textBoxReadme);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "formReadme";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "README.TXT";
            this.Load += new System.EventHandler(this.formReadme_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox textBoxReadme;
    }
}
