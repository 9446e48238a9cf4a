namespace BonusPatcher
{
    partial class formBigFont
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1BigFont = new System.Windows.Forms.Label();
            this.label2BigFont = new System.Windows.Forms.Label();
            this.pictureBox1BigFont = new System.Windows.Forms.PictureBox();
            this.pictureBox2BigFont = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1BigFont)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2BigFont)).BeginInit();
            this.SuspendLayout();
            // 
            // label1BigFont
            // 
            this.label1BigFont.Location = new System.Drawing.Point(15, 242);
            this.label1BigFont.Name = "label1BigFont";
            this.label1BigFont.Size = new System.Drawing.Size(256, 19);
            this.label1BigFont.TabIndex = 0;
            this.label1BigFont.Text = "Standard-Schriftart";
            this.label1BigFont.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2BigFont
            // 
            this.label2BigFont.Location = new System.Drawing.Point(279, 242);
            this.label2BigFont.Name = "label2BigFont";
            this.label2BigFont.Size = new System.Drawing.Size(256, 19);
            this.label2BigFont.TabIndex = 1;
            this.label2BigFont.Text = "Alternative Schriftart";
            this.label2BigFont.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox1BigFont
            // 
            this.pictureBox1BigFont.Image = global::BonusPatcher.Properties.Resources.BIGFONT1;
            this.pictureBox1BigFont.Location = new System.Drawing.Point(14, 14);
            this.pictureBox1BigFont.Name = "pictureBox1BigFont";
            this.pictureBox1BigFont.Size = new System.Drawing.Size(256, 224);
            this.pictureBox1BigFont.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1BigFont.TabIndex = 2;
            this.pictureBox1BigFont.TabStop = false;
            // 
            // pictureBox2BigFont
            // 
            this.pictureBox2BigFont.Image = global::BonusPatcher.Properties.Resources.BIGFONT2;
            this.pictureBox2BigFont.Location = new System.Drawing.Point(278, 14);
            this.pictureBox2BigFont.Name = "pictureBox2BigFont";
            this.pictureBox2BigFont.Size = new System.Drawing.Size(256, 224);
            this.pictureBox2BigFont.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2BigFont.TabIndex = 3;
            this.pictureBox2BigFont.TabStop = false;
            // 
            // formBigFont
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(548, 265);
            this.Controls.Add(this.pictureBox2BigFont);
            this.Controls.Add(this.pictureBox1BigFont);
            this.Controls.Add(this.label2BigFont);
            this.Controls.Add(this.label1BigFont);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "formBigFont";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Große Schriftart";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1BigFont)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2BigFont)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1BigFont;
        private System.Windows.Forms.Label label2BigFont;
        private System.Windows.Forms.PictureBox pictureBox1BigFont;
        private System.Windows.Forms.PictureBox pictureBox2BigFont;
    }
}
