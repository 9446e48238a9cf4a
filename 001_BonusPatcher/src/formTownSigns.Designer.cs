namespace BonusPatcher
{
    partial class formTownSigns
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
            this.label1TownSigns = new System.Windows.Forms.Label();
            this.label2TownSigns = new System.Windows.Forms.Label();
            this.pictureBox1TownSigns = new System.Windows.Forms.PictureBox();
            this.pictureBox2TownSigns = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1TownSigns)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2TownSigns)).BeginInit();
            this.SuspendLayout();
            // 
            // label1TownSigns
            // 
            this.label1TownSigns.Location = new System.Drawing.Point(15, 242);
            this.label1TownSigns.Name = "label1TownSigns";
            this.label1TownSigns.Size = new System.Drawing.Size(256, 19);
            this.label1TownSigns.TabIndex = 0;
            this.label1TownSigns.Text = "Standard-Stadtschilder";
            this.label1TownSigns.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2TownSigns
            // 
            this.label2TownSigns.Location = new System.Drawing.Point(279, 242);
            this.label2TownSigns.Name = "label2TownSigns";
            this.label2TownSigns.Size = new System.Drawing.Size(256, 19);
            this.label2TownSigns.TabIndex = 1;
            this.label2TownSigns.Text = "Alternative Stadtschilder";
            this.label2TownSigns.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox1TownSigns
            // 
            this.pictureBox1TownSigns.Image = global::BonusPatcher.Properties.Resources.TOWNSIGNS1;
            this.pictureBox1TownSigns.Location = new System.Drawing.Point(14, 14);
            this.pictureBox1TownSigns.Name = "pictureBox1TownSigns";
            this.pictureBox1TownSigns.Size = new System.Drawing.Size(256, 224);
            this.pictureBox1TownSigns.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1TownSigns.TabIndex = 2;
            this.pictureBox1TownSigns.TabStop = false;
            // 
            // pictureBox2TownSigns
            // 
            this.pictureBox2TownSigns.Image = global::BonusPatcher.Properties.Resources.TOWNSIGNS2;
            this.pictureBox2TownSigns.Location = new System.Drawing.Point(278, 14);
            this.pictureBox2TownSigns.Name = "pictureBox2TownSigns";
            this.pictureBox2TownSigns.Size = new System.Drawing.Size(256, 224);
            this.pictureBox2TownSigns.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2TownSigns.TabIndex = 3;
            this.pictureBox2TownSigns.TabStop = false;
            // 
            // formTownSigns
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(548, 265);
            this.Controls.Add(this.pictureBox2TownSigns);
            this.Controls.Add(this.pictureBox1TownSigns);
            this.Controls.Add(this.label2TownSigns);
            this.Controls.Add(this.label1TownSigns);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "formTownSigns";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Stadtschilder";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1TownSigns)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2TownSigns)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1TownSigns;
        private System.Windows.Forms.Label label2TownSigns;
        private System.Windows.Forms.PictureBox pictureBox1TownSigns;
        private System.Windows.Forms.PictureBox pictureBox2TownSigns;
    }
}
