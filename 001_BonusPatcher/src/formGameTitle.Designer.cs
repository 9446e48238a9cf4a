namespace BonusPatcher
{
    partial class formGameTitle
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
            this.label1GameTitle = new System.Windows.Forms.Label();
            this.label2GameTitle = new System.Windows.Forms.Label();
            this.pictureBox1GameTitle = new System.Windows.Forms.PictureBox();
            this.pictureBox2GameTitle = new System.Windows.Forms.PictureBox();
            this.pictureBox3GameTitle = new System.Windows.Forms.PictureBox();
            this.pictureBox4GameTitle = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1GameTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2GameTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3GameTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4GameTitle)).BeginInit();
            this.SuspendLayout();
            // 
            // label1GameTitle
            // 
            this.label1GameTitle.Location = new System.Drawing.Point(15, 242);
            this.label1GameTitle.Name = "label1GameTitle";
            this.label1GameTitle.Size = new System.Drawing.Size(256, 19);
            this.label1GameTitle.TabIndex = 0;
            this.label1GameTitle.Text = "Secret of Mana 2";
            this.label1GameTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2GameTitle
            // 
            this.label2GameTitle.Location = new System.Drawing.Point(279, 242);
            this.label2GameTitle.Name = "label2GameTitle";
            this.label2GameTitle.Size = new System.Drawing.Size(256, 19);
            this.label2GameTitle.TabIndex = 1;
            this.label2GameTitle.Text = "Seiken Densetsu 3";
            this.label2GameTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox1GameTitle
            // 
            this.pictureBox1GameTitle.Image = global::BonusPatcher.Properties.Resources.GAMETITLE1;
            this.pictureBox1GameTitle.Location = new System.Drawing.Point(14, 14);
            this.pictureBox1GameTitle.Name = "pictureBox1GameTitle";
            this.pictureBox1GameTitle.Size = new System.Drawing.Size(256, 224);
            this.pictureBox1GameTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1GameTitle.TabIndex = 2;
            this.pictureBox1GameTitle.TabStop = false;
            // 
            // pictureBox2GameTitle
            // 
            this.pictureBox2GameTitle.Image = global::BonusPatcher.Properties.Resources.GAMETITLE2;
            this.pictureBox2GameTitle.Location = new System.Drawing.Point(278, 14);
            this.pictureBox2GameTitle.Name = "pictureBox2GameTitle";
            this.pictureBox2GameTitle.Size = new System.Drawing.Size(256, 224);
            this.pictureBox2GameTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2GameTitle.TabIndex = 3;
            this.pictureBox2GameTitle.TabStop = false;
            // 
            // pictureBox3GameTitle
            // 
            this.pictureBox3GameTitle.Image = global::BonusPatcher.Properties.Resources.GAMETITLE3;
            this.pictureBox3GameTitle.Location = new System.Drawing.Point(14, 265);
            this.pictureBox3GameTitle.Name = "pictureBox3GameTitle";
            this.pictureBox3GameTitle.Size = new System.Drawing.Size(256, 224);
            this.pictureBox3GameTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox3GameTitle.TabIndex = 4;
            this.pictureBox3GameTitle.TabStop = false;
            // 
            // pictureBox4GameTitle
            // 
            this.pictureBox4GameTitle.Image = global::BonusPatcher.Properties.Resources.GAMETITLE4;
            this.pictureBox4GameTitle.Location = new System.Drawing.Point(278, 265);
            this.pictureBox4GameTitle.Name = "pictureBox4GameTitle";
            this.pictureBox4GameTitle.Size = new System.Drawing.Size(256, 224);
            this.pictureBox4GameTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox4GameTitle.TabIndex = 5;
            this.pictureBox4GameTitle.TabStop = false;
            // 
            // formGameTitle
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(548, 503);
            this.Controls.Add(this.pictureBox4GameTitle);
            this.Controls.Add(this.pictureBox3GameTitle);
            this.Controls.Add(this.pictureBox2GameTitle);
            this.Controls.Add(this.pictureBox1GameTitle);
            this.Controls.Add(this.label2GameTitle);
            this.Controls.Add(this.label1GameTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "formGameTitle";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Spieltitel";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1GameTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2GameTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3GameTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4GameTitle)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1GameTitle;
        private System.Windows.Forms.Label label2GameTitle;
        private System.Windows.Forms.PictureBox pictureBox1GameTitle;
        private System.Windows.Forms.PictureBox pictureBox2GameTitle;
        private System.Windows.Forms.PictureBox pictureBox3GameTitle;
        private System.Windows.Forms.PictureBox pictureBox4GameTitle;
    }
}
