namespace BonusPatcher
{
    partial class formLevelUp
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
            this.label1LevelUp = new System.Windows.Forms.Label();
            this.label2LevelUp = new System.Windows.Forms.Label();
            this.pictureBox1LevelUp = new System.Windows.Forms.PictureBox();
            this.pictureBox2LevelUp = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1LevelUp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2LevelUp)).BeginInit();
            this.SuspendLayout();
            // 
            // label1LevelUp
            // 
            this.label1LevelUp.Location = new System.Drawing.Point(15, 242);
            this.label1LevelUp.Name = "label1LevelUp";
            this.label1LevelUp.Size = new System.Drawing.Size(256, 19);
            this.label1LevelUp.TabIndex = 0;
            this.label1LevelUp.Text = "Standard-LevelUp-Symbole";
            this.label1LevelUp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2LevelUp
            // 
            this.label2LevelUp.Location = new System.Drawing.Point(279, 242);
            this.label2LevelUp.Name = "label2LevelUp";
            this.label2LevelUp.Size = new System.Drawing.Size(256, 19);
            this.label2LevelUp.TabIndex = 1;
            this.label2LevelUp.Text = "Alternative LevelUp-Symbole";
            this.label2LevelUp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox1LevelUp
            // 
            this.pictureBox1LevelUp.Image = global::BonusPatcher.Properties.Resources.LEVELUP1;
            this.pictureBox1LevelUp.Location = new System.Drawing.Point(14, 14);
            this.pictureBox1LevelUp.Name = "pictureBox1LevelUp";
            this.pictureBox1LevelUp.Size = new System.Drawing.Size(256, 224);
            this.pictureBox1LevelUp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1LevelUp.TabIndex = 2;
            this.pictureBox1LevelUp.TabStop = false;
            // 
            // pictureBox2LevelUp
            // 
            this.pictureBox2LevelUp.Image = global::BonusPatcher.Properties.Resources.LEVELUP2;
            this.pictureBox2LevelUp.Location = new System.Drawing.Point(278, 14);
            this.pictureBox2LevelUp.Name = "pictureBox2LevelUp";
            this.pictureBox2LevelUp.Size = new System.Drawing.Size(256, 224);
            this.pictureBox2LevelUp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2LevelUp.TabIndex = 3;
            this.pictureBox2LevelUp.TabStop = false;
            // 
            // formLevelUp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(548, 265);
            this.Controls.Add(this.pictureBox2LevelUp);
            this.Controls.Add(this.pictureBox1LevelUp);
            this.Controls.Add(this.label2LevelUp);
            this.Controls.Add(this.label1LevelUp);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "formLevelUp";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "LevelUp-Symbole";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1LevelUp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2LevelUp)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1LevelUp;
        private System.Windows.Forms.Label label2LevelUp;
        private System.Windows.Forms.PictureBox pictureBox1LevelUp;
        private System.Windows.Forms.PictureBox pictureBox2LevelUp;
    }
}
