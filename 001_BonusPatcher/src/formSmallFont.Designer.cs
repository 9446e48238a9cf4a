namespace BonusPatcher
{
    partial class formSmallFont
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
            this.label1SmallFont = new System.Windows.Forms.Label();
            this.label2SmallFont = new System.Windows.Forms.Label();
            this.pictureBox1SmallFont = new System.Windows.Forms.PictureBox();
            this.pictureBox2SmallFont = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1SmallFont)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2SmallFont)).BeginInit();
            this.SuspendLayout();
            // 
            // label1SmallFont
            // 
            this.label1SmallFont.Location = new System.Drawing.Point(15, 242);
            this.label1SmallFont.Name = "label1SmallFont";
            this.label1SmallFont.Size = new System.Drawing.Size(256, 19);
            this.label1SmallFont.TabIndex = 0;
            this.label1SmallFont.Text = "Standard-Schriftart";
            this.label1SmallFont.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2SmallFont
            // 
            this.label2SmallFont.Location = new System.Drawing.Point(279, 242);
            this.label2SmallFont.Name = "label2SmallFont";
            this.label2SmallFont.Size = new System.Drawing.Size(256, 19);
            this.label2SmallFont.TabIndex = 1;
            this.label2SmallFont.Text = "Alternative Schriftart";
            this.label2SmallFont.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox1SmallFont
            // 
            this.pictureBox1SmallFont.Image = global::BonusPatcher.Properties.Resources.SMALLFONT1;
            this.pictureBox1SmallFont.Location = new System.Drawing.Point(14, 14);
            this.pictureBox1SmallFont.Name = "pictureBox1SmallFont";
            this.pictureBox1SmallFont.Size = new System.Drawing.Size(256, 224);
            this.pictureBox1SmallFont.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1SmallFont.TabIndex = 2;
            this.pictureBox1SmallFont.TabStop = false;
            // 
            // pictureBox2SmallFont
            // 
            this.pictureBox2SmallFont.Image = global::BonusPatcher.Properties.Resources.SMALLFONT2;
            this.pictureBox2SmallFont.Location = new System.Drawing.Point(278, 14);
            this.pictureBox2SmallFont.Name = "pictureBox2SmallFont";
            this.pictureBox2SmallFont.Size = new System.Drawing.Size(256, 224);
            this.pictureBox2SmallFont.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2SmallFont.TabIndex = 3;
            this.pictureBox2SmallFont.TabStop = false;
            // 
            // formSmallFont
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(548, 265);
            this.Controls.Add(this.pictureBox2SmallFont);
            this.Controls.Add(this.pictureBox1SmallFont);
            this.Controls.Add(this.label2SmallFont);
            this.Controls.Add(this.label1SmallFont);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "formSmallFont";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Kleine Schriftart";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1SmallFont)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2SmallFont)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1SmallFont;
        private System.Windows.Forms.Label label2SmallFont;
        private System.Windows.Forms.PictureBox pictureBox1SmallFont;
        private System.Windows.Forms.PictureBox pictureBox2SmallFont;
    }
}
