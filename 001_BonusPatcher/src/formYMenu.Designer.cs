namespace BonusPatcher
{
    partial class formYMenu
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
            this.label1YMenu = new System.Windows.Forms.Label();
            this.label2YMenu = new System.Windows.Forms.Label();
            this.pictureBox1YMenu = new System.Windows.Forms.PictureBox();
            this.pictureBox2YMenu = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1YMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2YMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // label1YMenu
            // 
            this.label1YMenu.Location = new System.Drawing.Point(15, 242);
            this.label1YMenu.Name = "label1YMenu";
            this.label1YMenu.Size = new System.Drawing.Size(256, 19);
            this.label1YMenu.TabIndex = 0;
            this.label1YMenu.Text = "Standard-Übersichtsgrafik";
            this.label1YMenu.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2YMenu
            // 
            this.label2YMenu.Location = new System.Drawing.Point(279, 242);
            this.label2YMenu.Name = "label2YMenu";
            this.label2YMenu.Size = new System.Drawing.Size(256, 19);
            this.label2YMenu.TabIndex = 1;
            this.label2YMenu.Text = "Alternative Übersichtsgrafik";
            this.label2YMenu.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox1YMenu
            // 
            this.pictureBox1YMenu.Image = global::BonusPatcher.Properties.Resources.YMENU1;
            this.pictureBox1YMenu.Location = new System.Drawing.Point(14, 14);
            this.pictureBox1YMenu.Name = "pictureBox1YMenu";
            this.pictureBox1YMenu.Size = new System.Drawing.Size(256, 224);
            this.pictureBox1YMenu.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1YMenu.TabIndex = 2;
            this.pictureBox1YMenu.TabStop = false;
            // 
            // pictureBox2YMenu
            // 
            this.pictureBox2YMenu.Image = global::BonusPatcher.Properties.Resources.YMENU2;
            this.pictureBox2YMenu.Location = new System.Drawing.Point(278, 14);
            this.pictureBox2YMenu.Name = "pictureBox2YMenu";
            this.pictureBox2YMenu.Size = new System.Drawing.Size(256, 224);
            this.pictureBox2YMenu.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2YMenu.TabIndex = 3;
            this.pictureBox2YMenu.TabStop = false;
            // 
            // formYMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(548, 265);
            this.Controls.Add(this.pictureBox2YMenu);
            this.Controls.Add(this.pictureBox1YMenu);
            this.Controls.Add(this.label2YMenu);
            this.Controls.Add(this.label1YMenu);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "formYMenu";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Y-Menü-Übersichtsgrafik";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1YMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2YMenu)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1YMenu;
        private System.Windows.Forms.Label label2YMenu;
        private System.Windows.Forms.PictureBox pictureBox1YMenu;
        private System.Windows.Forms.PictureBox pictureBox2YMenu;
    }
}
