/*
 * Main window of a ROM patcher. On load it checks the base IPS patch in the working directory
 * against a fixed MD5 digest, reads it, and gathers eight embedded optional patches. On Start it
 * checks the chosen ROM's digest, applies the base patch, then applies whichever optional patches
 * the radio buttons and the check box select, and finally offers the readme. calcMD5 also sets the
 * shared header field that applyIPS adds to every patch offset, so the ROM must be the last file
 * hashed before patching. Hovering over a choice swaps the preview image and caption, and each
 * Compare button opens its own modal dialog.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using BonusPatcher.Properties;

namespace BonusPatcher
{
    public class formMain : Form
    {
        /// <summary>
        /// Patch buffers indexed by feature: 0 is the base patch read from disk and 1 to 8 come
        /// from embedded resources. buttonStart_Click maps each UI choice to one of these indices.
        /// </summary>
        private byte[][] ips = new byte[9][];
        /// <summary>
        /// Byte offset added to every IPS record address. calcMD5 sets it to 0x200 for a file of
        /// exactly 0x400200 bytes and to 0 otherwise, so it reflects whichever file was hashed
        /// last.
        /// </summary>
        private int header = 0;

        /// <summary>
        /// Each feature group pairs a radio1 button (Standard, checked by default) with a radio2
        /// button (Alternative), plus a Compare button.
        /// </summary>
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.Button buttonStart;
        private System.Windows.Forms.TextBox textBoxPath;
        private System.Windows.Forms.GroupBox groupBoxGameTitle;
        private System.Windows.Forms.RadioButton radioButton2GameTitle;
        private System.Windows.Forms.RadioButton radioButton1GameTitle;
        private System.Windows.Forms.Button buttonGameTitle;
        private System.Windows.Forms.GroupBox groupBoxLevelUp;
        private System.Windows.Forms.Button buttonLevelUp;
        private System.Windows.Forms.RadioButton radioButton2LevelUp;
        private System.Windows.Forms.RadioButton radioButton1LevelUp;
        private System.Windows.Forms.GroupBox groupBoxYMenu;
        private System.Windows.Forms.Button buttonYMenu;
        private System.Windows.Forms.RadioButton radioButton2YMenu;
        private System.Windows.Forms.RadioButton radioButton1YMenu;
        private System.Windows.Forms.GroupBox groupBoxTownSigns;
        private System.Windows.Forms.RadioButton radioButton2TownSigns;
        private System.Windows.Forms.RadioButton radioButton1TownSigns;
        private System.Windows.Forms.Button buttonTownSigns;
        private System.Windows.Forms.GroupBox groupBoxBigFont;
        private System.Windows.Forms.Button buttonBigFont;
        private System.Windows.Forms.RadioButton radioButton2BigFont;
        private System.Windows.Forms.RadioButton radioButton1BigFont;
        private System.Windows.Forms.GroupBox groupBoxSmallFont;
        private System.Windows.Forms.Button buttonSmallFont;
        private System.Windows.Forms.RadioButton radioButton2SmallFont;
        private System.Windows.Forms.RadioButton radioButton1SmallFont;
        private System.Windows.Forms.GroupBox groupBoxGeneral;
        private System.Windows.Forms.GroupBox groupBox3Player;
        /// <summary>
        /// Checking this box adds patch 7 at Start. checkBoxPatch203 below is fixed as checked and
        /// disabled, which matches the base patch that Start applies unconditionally.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBox3Player;
        private System.Windows.Forms.GroupBox groupBoxPatch203;
        private System.Windows.Forms.CheckBox checkBoxPatch203;
        private System.Windows.Forms.Button buttonReset;
        private System.Windows.Forms.Label labelPreview;
        private System.Windows.Forms.Label labelPath;
        private PictureBox pictureBoxPreview;
            /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public formMain()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formMain));
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.buttonStart = new System.Windows.Forms.Button();
            this.textBoxPath = new System.Windows.Forms.TextBox();
            this.groupBoxGameTitle = new System.Windows.Forms.GroupBox();
            this.buttonGameTitle = new System.Windows.Forms.Button();
            this.radioButton2GameTitle = new System.Windows.Forms.RadioButton();
            this.radioButton1GameTitle = new System.Windows.Forms.RadioButton();
            this.groupBoxLevelUp = new System.Windows.Forms.GroupBox();
            this.buttonLevelUp = new System.Windows.Forms.Button();
            this.radioButton2LevelUp = new System.Windows.Forms.RadioButton();
            this.radioButton1LevelUp = new System.Windows.Forms.RadioButton();
            this.groupBoxYMenu = new System.Windows.Forms.GroupBox();
            this.buttonYMenu = new System.Windows.Forms.Button();
            this.radioButton2YMenu = new System.Windows.Forms.RadioButton();
            this.radioButton1YMenu = new System.Windows.Forms.RadioButton();
            this.groupBoxTownSigns = new System.Windows.Forms.GroupBox();
            this.buttonTownSigns = new System.Windows.Forms.Button();
            this.radioButton2TownSigns = new System.Windows.Forms.RadioButton();
            this.radioButton1TownSigns = new System.Windows.Forms.RadioButton();
            this.groupBoxBigFont = new System.Windows.Forms.GroupBox();
            this.buttonBigFont = new System.Windows.Forms.Button();
            this.radioButton2BigFont = new System.Windows.Forms.RadioButton();
            this.radioButton1BigFont = new System.Windows.Forms.RadioButton();
            this.groupBoxSmallFont = new System.Windows.Forms.GroupBox();
            this.buttonSmallFont = new System.Windows.Forms.Button();
            this.radioButton2SmallFont = new System.Windows.Forms.RadioButton();
            this.radioButton1SmallFont = new System.Windows.Forms.RadioButton();
            this.groupBoxGeneral = new System.Windows.Forms.GroupBox();
            this.groupBox3Player = new System.Windows.Forms.GroupBox();
            this.checkBox3Player = new System.Windows.Forms.CheckBox();
            this.groupBoxPatch203 = new System.Windows.Forms.GroupBox();
            this.checkBoxPatch203 = new System.Windows.Forms.CheckBox();
            this.buttonReset = new System.Windows.Forms.Button();
            this.labelPreview = new System.Windows.Forms.Label();
            this.labelPath = new System.Windows.Forms.Label();
            this.pictureBoxPreview = new System.Windows.Forms.PictureBox();
            this.groupBoxGameTitle.SuspendLayout();
            this.groupBoxLevelUp.SuspendLayout();
            this.groupBoxYMenu.SuspendLayout();
            this.groupBoxTownSigns.SuspendLayout();
            this.groupBoxBigFont.SuspendLayout();
            this.groupBoxSmallFont.SuspendLayout();
            this.groupBoxGeneral.SuspendLayout();
            this.groupBox3Player.SuspendLayout();
            this.groupBoxPatch203.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(355, 27);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(90, 23);
            this.buttonBrowse.TabIndex = 0;
            this.buttonBrowse.Text = "Durchsuchen...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // buttonStart
            // 
            this.buttonStart.Location = new System.Drawing.Point(451, 27);
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.Size = new System.Drawing.Size(90, 23);
            this.buttonStart.TabIndex = 1;
            this.buttonStart.Text = "Start";
            this.buttonStart.UseVisualStyleBackColor = true;
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            this.buttonStart.MouseEnter += new System.EventHandler(this.buttonStart_MouseEnter);
            // 
            // textBoxPath
            // 
            this.textBoxPath.Location = new System.Drawing.Point(14, 29);
            this.textBoxPath.Name = "textBoxPath";
            this.textBoxPath.Size = new System.Drawing.Size(335, 20);
            this.textBoxPath.TabIndex = 2;
            this.textBoxPath.Text = "Seiken Densetsu 3 (J).sfc";
            // 
            // groupBoxGameTitle
            // 
            this.groupBoxGameTitle.Controls.Add(this.buttonGameTitle);
            this.groupBoxGameTitle.Controls.Add(this.radioButton2GameTitle);
            this.groupBoxGameTitle.Controls.Add(this.radioButton1GameTitle);
            this.groupBoxGameTitle.Location = new System.Drawing.Point(14, 56);
            this.groupBoxGameTitle.Name = "groupBoxGameTitle";
            this.groupBoxGameTitle.Size = new System.Drawing.Size(256, 46);
            this.groupBoxGameTitle.TabIndex = 3;
            this.groupBoxGameTitle.TabStop = false;
            this.groupBoxGameTitle.Text = "Spieltitel";
            // 
            // buttonGameTitle
            // 
            this.buttonGameTitle.Location = new System.Drawing.Point(167, 13);
            this.buttonGameTitle.Name = "buttonGameTitle";
            this.buttonGameTitle.Size = new System.Drawing.Size(82, 23);
            this.buttonGameTitle.TabIndex = 6;
            this.buttonGameTitle.Text = "Vergleichen...";
            this.buttonGameTitle.UseVisualStyleBackColor = true;
            this.buttonGameTitle.Click += new System.EventHandler(this.buttonGameTitle_Click);
            // 
            // radioButton2GameTitle
            // 
            this.radioButton2GameTitle.AutoSize = true;
            this.radioButton2GameTitle.Location = new System.Drawing.Point(85, 20);
            this.radioButton2GameTitle.Name = "radioButton2GameTitle";
            this.radioButton2GameTitle.Size = new System.Drawing.Size(75, 17);
            this.radioButton2GameTitle.TabIndex = 5;
            this.radioButton2GameTitle.Text = "Alternative";
            this.radioButton2GameTitle.UseVisualStyleBackColor = true;
            this.radioButton2GameTitle.MouseEnter += new System.EventHandler(this.radioButton2GameTitle_MouseEnter);
            // 
            // radioButton1GameTitle
            // 
            this.radioButton1GameTitle.AutoSize = true;
            this.radioButton1GameTitle.Checked = true;
            this.radioButton1GameTitle.Location = new System.Drawing.Point(12, 20);
            this.radioButton1GameTitle.Name = "radioButton1GameTitle";
            this.radioButton1GameTitle.Size = new System.Drawing.Size(68, 17);
            this.radioButton1GameTitle.TabIndex = 4;
            this.radioButton1GameTitle.TabStop = true;
            this.radioButton1GameTitle.Text = "Standard";
            this.radioButton1GameTitle.UseVisualStyleBackColor = true;
            this.radioButton1GameTitle.MouseEnter += new System.EventHandler(this.radioButton1GameTitle_MouseEnter);
            // 
            // groupBoxLevelUp
            // 
            this.groupBoxLevelUp.Controls.Add(this.buttonLevelUp);
            this.groupBoxLevelUp.Controls.Add(this.radioButton2LevelUp);
            this.groupBoxLevelUp.Controls.Add(this.radioButton1LevelUp);
            this.groupBoxLevelUp.Location = new System.Drawing.Point(14, 110);
            this.groupBoxLevelUp.Name = "groupBoxLevelUp";
            this.groupBoxLevelUp.Size = new System.Drawing.Size(256, 46);
            this.groupBoxLevelUp.TabIndex = 7;
            this.groupBoxLevelUp.TabStop = false;
            this.groupBoxLevelUp.Text = "LevelUp-Symbole";
            // 
            // buttonLevelUp
            // 
            this.buttonLevelUp.Location = new System.Drawing.Point(167, 13);
            this.buttonLevelUp.Name = "buttonLevelUp";
            this.buttonLevelUp.Size = new System.Drawing.Size(82, 23);
            this.buttonLevelUp.TabIndex = 10;
            this.buttonLevelUp.Text = "Vergleichen...";
            this.buttonLevelUp.UseVisualStyleBackColor = true;
            this.buttonLevelUp.Click += new System.EventHandler(this.buttonLevelUp_Click);
            // 
            // radioButton2LevelUp
            // 
            this.radioButton2LevelUp.AutoSize = true;
            this.radioButton2LevelUp.Location = new System.Drawing.Point(85, 20);
            this.radioButton2LevelUp.Name = "radioButton2LevelUp";
            this.radioButton2LevelUp.Size = new System.Drawing.Size(75, 17);
            this.radioButton2LevelUp.TabIndex = 9;
            this.radioButton2LevelUp.Text = "Alternative";
            this.radioButton2LevelUp.UseVisualStyleBackColor = true;
            this.radioButton2LevelUp.MouseEnter += new System.EventHandler(this.radioButton2LevelUp_MouseEnter);
            // 
            // radioButton1LevelUp
            // 
            this.radioButton1LevelUp.AutoSize = true;
            this.radioButton1LevelUp.Checked = true;
            this.radioButton1LevelUp.Location = new System.Drawing.Point(12, 20);
            this.radioButton1LevelUp.Name = "radioButton1LevelUp";
            this.radioButton1LevelUp.Size = new System.Drawing.Size(68, 17);
            this.radioButton1LevelUp.TabIndex = 8;
            this.radioButton1LevelUp.TabStop = true;
            this.radioButton1LevelUp.Text = "Standard";
            this.radioButton1LevelUp.UseVisualStyleBackColor = true;
            this.radioButton1LevelUp.MouseEnter += new System.EventHandler(this.radioButton1LevelUp_MouseEnter);
            // 
            // groupBoxYMenu
            // 
            this.groupBoxYMenu.Controls.Add(this.buttonYMenu);
            this.groupBoxYMenu.Controls.Add(this.radioButton2YMenu);
            this.groupBoxYMenu.Controls.Add(this.radioButton1YMenu);
            this.groupBoxYMenu.Location = new System.Drawing.Point(14, 164);
            this.groupBoxYMenu.Name = "groupBoxYMenu";
            this.groupBoxYMenu.Size = new System.Drawing.Size(256, 46);
            this.groupBoxYMenu.TabIndex = 11;
            this.groupBoxYMenu.TabStop = false;
            this.groupBoxYMenu.Text = "Y-Menü-Übersichtsgrafik";
            // 
            // buttonYMenu
            // 
            this.buttonYMenu.Location = new System.Drawing.Point(167, 13);
            this.buttonYMenu.Name = "buttonYMenu";
            this.buttonYMenu.Size = new System.Drawing.Size(82, 23);
            this.buttonYMenu.TabIndex = 14;
            this.buttonYMenu.Text = "Vergleichen...";
            this.buttonYMenu.UseVisualStyleBackColor = true;
            this.buttonYMenu.Click += new System.EventHandler(this.buttonYMenu_Click);
            // 
            // radioButton2YMenu
            // 
            this.radioButton2YMenu.AutoSize = true;
            this.radioButton2YMenu.Location = new System.Drawing.Point(85, 20);
            this.radioButton2YMenu.Name = "radioButton2YMenu";
            this.radioButton2YMenu.Size = new System.Drawing.Size(75, 17);
            this.radioButton2YMenu.TabIndex = 13;
            this.radioButton2YMenu.Text = "Alternative";
            this.radioButton2YMenu.UseVisualStyleBackColor = true;
            this.radioButton2YMenu.MouseEnter += new System.EventHandler(this.radioButton2YMenu_MouseEnter);
            // 
            // radioButton1YMenu
            // 
            this.radioButton1YMenu.AutoSize = true;
            this.radioButton1YMenu.Checked = true;
            this.radioButton1YMenu.Location = new System.Drawing.Point(12, 20);
            this.radioButton1YMenu.Name = "radioButton1YMenu";
            this.radioButton1YMenu.Size = new System.Drawing.Size(68, 17);
            this.radioButton1YMenu.TabIndex = 12;
            this.radioButton1YMenu.TabStop = true;
            this.radioButton1YMenu.Text = "Standard";
            this.radioButton1YMenu.UseVisualStyleBackColor = true;
            this.radioButton1YMenu.MouseEnter += new System.EventHandler(this.radioButton1YMenu_MouseEnter);
            // 
            // groupBoxTownSigns
            // 
            this.groupBoxTownSigns.Controls.Add(this.buttonTownSigns);
            this.groupBoxTownSigns.Controls.Add(this.radioButton2TownSigns);
            this.groupBoxTownSigns.Controls.Add(this.radioButton1TownSigns);
            this.groupBoxTownSigns.Location = new System.Drawing.Point(14, 218);
            this.groupBoxTownSigns.Name = "groupBoxTownSigns";
            this.groupBoxTownSigns.Size = new System.Drawing.Size(256, 46);
            this.groupBoxTownSigns.TabIndex = 15;
            this.groupBoxTownSigns.TabStop = false;
            this.groupBoxTownSigns.Text = "Stadtschilder";
            // 
            // buttonTownSigns
            // 
            this.buttonTownSigns.Location = new System.Drawing.Point(167, 13);
            this.buttonTownSigns.Name = "buttonTownSigns";
            this.buttonTownSigns.Size = new System.Drawing.Size(82, 23);
            this.buttonTownSigns.TabIndex = 18;
            this.buttonTownSigns.Text = "Vergleichen...";
            this.buttonTownSigns.UseVisualStyleBackColor = true;
            this.buttonTownSigns.Click += new System.EventHandler(this.buttonTownSigns_Click);
            // 
            // radioButton2TownSigns
            // 
            this.radioButton2TownSigns.AutoSize = true;
            this.radioButton2TownSigns.Location = new System.Drawing.Point(85, 20);
            this.radioButton2TownSigns.Name = "radioButton2TownSigns";
            this.radioButton2TownSigns.Size = new System.Drawing.Size(75, 17);
            this.radioButton2TownSigns.TabIndex = 17;
            this.radioButton2TownSigns.Text = "Alternative";
            this.radioButton2TownSigns.UseVisualStyleBackColor = true;
            this.radioButton2TownSigns.MouseEnter += new System.EventHandler(this.radioButton2TownSigns_MouseEnter);
            // 
            // radioButton1TownSigns
            // 
            this.radioButton1TownSigns.AutoSize = true;
            this.radioButton1TownSigns.Checked = true;
            this.radioButton1TownSigns.Location = new System.Drawing.Point(12, 20);
            this.radioButton1TownSigns.Name = "radioButton1TownSigns";
            this.radioButton1TownSigns.Size = new System.Drawing.Size(68, 17);
            this.radioButton1TownSigns.TabIndex = 16;
            this.radioButton1TownSigns.TabStop = true;
            this.radioButton1TownSigns.Text = "Standard";
            this.radioButton1TownSigns.UseVisualStyleBackColor = true;
            this.radioButton1TownSigns.MouseEnter += new System.EventHandler(this.radioButton1TownSigns_MouseEnter);
            // 
            // groupBoxBigFont
            // 
            this.groupBoxBigFont.Controls.Add(this.buttonBigFont);
            this.groupBoxBigFont.Controls.Add(this.radioButton2BigFont);
            this.groupBoxBigFont.Controls.Add(this.radioButton1BigFont);
            this.groupBoxBigFont.Location = new System.Drawing.Point(14, 272);
            this.groupBoxBigFont.Name = "groupBoxBigFont";
            this.groupBoxBigFont.Size = new System.Drawing.Size(256, 46);
            this.groupBoxBigFont.TabIndex = 19;
            this.groupBoxBigFont.TabStop = false;
            this.groupBoxBigFont.Text = "Große Schriftart";
            // 
            // buttonBigFont
            // 
            this.buttonBigFont.Location = new System.Drawing.Point(167, 13);
            this.buttonBigFont.Name = "buttonBigFont";
            this.buttonBigFont.Size = new System.Drawing.Size(82, 23);
            this.buttonBigFont.TabIndex = 22;
            this.buttonBigFont.Text = "Vergleichen...";
            this.buttonBigFont.UseVisualStyleBackColor = true;
            this.buttonBigFont.Click += new System.EventHandler(this.buttonBigFont_Click);
            // 
            // radioButton2BigFont
            // 
            this.radioButton2BigFont.AutoSize = true;
            this.radioButton2BigFont.Location = new System.Drawing.Point(85, 20);
            this.radioButton2BigFont.Name = "radioButton2BigFont";
            this.radioButton2BigFont.Size = new System.Drawing.Size(75, 17);
            this.radioButton2BigFont.TabIndex = 21;
            this.radioButton2BigFont.Text = "Alternative";
            this.radioButton2BigFont.UseVisualStyleBackColor = true;
            this.radioButton2BigFont.MouseEnter += new System.EventHandler(this.radioButton2BigFont_MouseEnter);
            // 
            // radioButton1BigFont
            // 
            this.radioButton1BigFont.AutoSize = true;
            this.radioButton1BigFont.Checked = true;
            this.radioButton1BigFont.Location = new System.Drawing.Point(12, 20);
            this.radioButton1BigFont.Name = "radioButton1BigFont";
            this.radioButton1BigFont.Size = new System.Drawing.Size(68, 17);
            this.radioButton1BigFont.TabIndex = 20;
            this.radioButton1BigFont.TabStop = true;
            this.radioButton1BigFont.Text = "Standard";
            this.radioButton1BigFont.UseVisualStyleBackColor = true;
            this.radioButton1BigFont.MouseEnter += new System.EventHandler(this.radioButton1BigFont_MouseEnter);
            // 
            // groupBoxSmallFont
            // 
            this.groupBoxSmallFont.Controls.Add(this.buttonSmallFont);
            this.groupBoxSmallFont.Controls.Add(this.radioButton2SmallFont);
            this.groupBoxSmallFont.Controls.Add(this.radioButton1SmallFont);
            this.groupBoxSmallFont.Location = new System.Drawing.Point(14, 326);
            this.groupBoxSmallFont.Name = "groupBoxSmallFont";
            this.groupBoxSmallFont.Size = new System.Drawing.Size(256, 46);
            this.groupBoxSmallFont.TabIndex = 23;
            this.groupBoxSmallFont.TabStop = false;
            this.groupBoxSmallFont.Text = "Kleine Schriftart";
            // 
            // buttonSmallFont
            // 
            this.buttonSmallFont.Location = new System.Drawing.Point(167, 13);
            this.buttonSmallFont.Name = "buttonSmallFont";
            this.buttonSmallFont.Size = new System.Drawing.Size(82, 23);
            this.buttonSmallFont.TabIndex = 26;
            this.buttonSmallFont.Text = "Vergleichen...";
            this.buttonSmallFont.UseVisualStyleBackColor = true;
            this.buttonSmallFont.Click += new System.EventHandler(this.buttonSmallFont_Click);
            // 
            // radioButton2SmallFont
            // 
            this.radioButton2SmallFont.AutoSize = true;
            this.radioButton2SmallFont.Location = new System.Drawing.Point(85, 20);
            this.radioButton2SmallFont.Name = "radioButton2SmallFont";
            this.radioButton2SmallFont.Size = new System.Drawing.Size(75, 17);
            this.radioButton2SmallFont.TabIndex = 25;
            this.radioButton2SmallFont.Text = "Alternative";
            this.radioButton2SmallFont.UseVisualStyleBackColor = true;
            this.radioButton2SmallFont.MouseEnter += new System.EventHandler(this.radioButton2SmallFont_MouseEnter);
            // 
            // radioButton1SmallFont
            // 
            this.radioButton1SmallFont.AutoSize = true;
            this.radioButton1SmallFont.Checked = true;
            this.radioButton1SmallFont.Location = new System.Drawing.Point(12, 20);
            this.radioButton1SmallFont.Name = "radioButton1SmallFont";
            this.radioButton1SmallFont.Size = new System.Drawing.Size(68, 17);
            this.radioButton1SmallFont.TabIndex = 24;
            this.radioButton1SmallFont.TabStop = true;
            this.radioButton1SmallFont.Text = "Standard";
            this.radioButton1SmallFont.UseVisualStyleBackColor = true;
            this.radioButton1SmallFont.MouseEnter += new System.EventHandler(this.radioButton1SmallFont_MouseEnter);
            // 
            // groupBoxGeneral
            // 
            this.groupBoxGeneral.Controls.Add(this.groupBox3Player);
            this.groupBoxGeneral.Controls.Add(this.groupBoxPatch203);
            this.groupBoxGeneral.Location = new System.Drawing.Point(284, 326);
            this.groupBoxGeneral.Name = "groupBoxGeneral";
            this.groupBoxGeneral.Size = new System.Drawing.Size(256, 85);
            this.groupBoxGeneral.TabIndex = 27;
            this.groupBoxGeneral.TabStop = false;
            this.groupBoxGeneral.Text = "Allgemein";
            // 
            // groupBox3Player
            // 
            this.groupBox3Player.Controls.Add(this.checkBox3Player);
            this.groupBox3Player.Location = new System.Drawing.Point(6, 45);
            this.groupBox3Player.Name = "groupBox3Player";
            this.groupBox3Player.Size = new System.Drawing.Size(244, 32);
            this.groupBox3Player.TabIndex = 30;
            this.groupBox3Player.TabStop = false;
            // 
            // checkBox3Player
            // 
            this.checkBox3Player.AutoSize = true;
            this.checkBox3Player.Location = new System.Drawing.Point(11, 11);
            this.checkBox3Player.Name = "checkBox3Player";
            this.checkBox3Player.Size = new System.Drawing.Size(187, 17);
            this.checkBox3Player.TabIndex = 31;
            this.checkBox3Player.Text = "3-Spieler-Unterstützung (Hexwerk)";
            this.checkBox3Player.UseVisualStyleBackColor = true;
            this.checkBox3Player.CheckStateChanged += new System.EventHandler(this.checkBox3Player_CheckStateChanged);
            // 
            // groupBoxPatch203
            // 
            this.groupBoxPatch203.Controls.Add(this.checkBoxPatch203);
            this.groupBoxPatch203.Location = new System.Drawing.Point(6, 14);
            this.groupBoxPatch203.Name = "groupBoxPatch203";
            this.groupBoxPatch203.Size = new System.Drawing.Size(244, 32);
            this.groupBoxPatch203.TabIndex = 28;
            this.groupBoxPatch203.TabStop = false;
            // 
            // checkBoxPatch203
            // 
            this.checkBoxPatch203.AutoSize = true;
            this.checkBoxPatch203.Checked = true;
            this.checkBoxPatch203.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxPatch203.Enabled = false;
            this.checkBoxPatch203.Location = new System.Drawing.Point(11, 11);
            this.checkBoxPatch203.Name = "checkBoxPatch203";
            this.checkBoxPatch203.Size = new System.Drawing.Size(183, 17);
            this.checkBoxPatch203.TabIndex = 29;
            this.checkBoxPatch203.Text = "Deutscher Patch v2.03 (NorneVio)";
            this.checkBoxPatch203.UseVisualStyleBackColor = true;
            // 
            // buttonReset
            // 
            this.buttonReset.Location = new System.Drawing.Point(14, 386);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(256, 23);
            this.buttonReset.TabIndex = 32;
            this.buttonReset.Text = "Auf Standardeinstellungen zurücksetzen";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // labelPreview
            // 
            this.labelPreview.Location = new System.Drawing.Point(285, 291);
            this.labelPreview.Name = "labelPreview";
            this.labelPreview.Size = new System.Drawing.Size(256, 19);
            this.labelPreview.TabIndex = 33;
            this.labelPreview.Text = "NorneVio, www.fan-translation.example";
            this.labelPreview.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelPath
            // 
            this.labelPath.AutoSize = true;
            this.labelPath.Location = new System.Drawing.Point(11, 12);
            this.labelPath.Name = "labelPath";
            this.labelPath.Size = new System.Drawing.Size(112, 13);
            this.labelPath.TabIndex = 34;
            this.labelPath.Text = "Dieses ROM patchen:";
            // 
            // pictureBoxPreview
            // 
            this.pictureBoxPreview.Image = global::BonusPatcher.Properties.Resources.NORNEVIO;
            this.pictureBoxPreview.Location = new System.Drawing.Point(284, 63);
            this.pictureBoxPreview.Name = "pictureBoxPreview";
            this.pictureBoxPreview.Size = new System.Drawing.Size(256, 224);
            this.pictureBoxPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBoxPreview.TabIndex = 35;
            this.pictureBoxPreview.TabStop = false;
            // 
            // formMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(554, 422);
            this.Controls.Add(this.pictureBoxPreview);
            this.Controls.Add(this.labelPath);
            this.Controls.Add(this.labelPreview);
            this.Controls.Add(this.buttonReset);
            this.Controls.Add(this.groupBoxGeneral);
            this.Controls.Add(this.groupBoxSmallFont);
            this.Controls.Add(this.groupBoxBigFont);
            this.Controls.Add(this.groupBoxTownSigns);
            this.Controls.Add(this.groupBoxYMenu);
            this.Controls.Add(this.groupBoxLevelUp);
            this.Controls.Add(this.groupBoxGameTitle);
            this.Controls.Add(this.textBoxPath);
            this.Controls.Add(this.buttonStart);
            this.Controls.Add(this.buttonBrowse);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "formMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Seiken Densetsu 3 / Secret of Mana 2 - Deutsche Fanübersetzung";
            this.Load += new System.EventHandler(this.formMain_Load);
            this.groupBoxGameTitle.ResumeLayout(false);
            this.groupBoxGameTitle.PerformLayout();
            this.groupBoxLevelUp.ResumeLayout(false);
            this.groupBoxLevelUp.PerformLayout();
            this.groupBoxYMenu.ResumeLayout(false);
            this.groupBoxYMenu.PerformLayout();
            this.groupBoxTownSigns.ResumeLayout(false);
            this.groupBoxTownSigns.PerformLayout();
            this.groupBoxBigFont.ResumeLayout(false);
            this.groupBoxBigFont.PerformLayout();
            this.groupBoxSmallFont.ResumeLayout(false);
            this.groupBoxSmallFont.PerformLayout();
            this.groupBoxGeneral.ResumeLayout(false);
            this.groupBox3Player.ResumeLayout(false);
            this.groupBox3Player.PerformLayout();
            this.groupBoxPatch203.ResumeLayout(false);
            this.groupBoxPatch203.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Returns the digest as uppercase, hyphen-separated hex pairs in the BitConverter.ToString
        /// format, and skips a 512-byte prefix when the file is exactly 0x400200 bytes. Files of
        /// 4194817 (0x400201) bytes or more return an empty string, so they fail every digest
        /// comparison.
        /// </summary>
        private string calcMD5(string filePath)
        {
            if (new FileInfo(filePath).Length < 4194817)
            {
                using (FileStream fs = File.OpenRead(filePath))
                {
                    // The assignment stores the header size in the field and moves the stream past
                    // it in one step. An empty file gets header 0 and is hashed as empty input.
                    fs.Position = (header = (fs.Length == 0x400200 ? 0x200 : 0x0));
                    return BitConverter.ToString(MD5.Create().ComputeHash(fs));
                }
            }
            else
            {
                return String.Empty;
            }
        }
        /// <summary>
        /// Runs before the form is first shown. A missing or mismatched base patch closes the
        /// window at once, so Start can only be reached once ips has been filled.
        /// </summary>
        private void formMain_Load(object sender, EventArgs e)
        {
            if (File.Exists(@"SD3GER203.IPS"))
            {
                // The comparison is exact and case-sensitive against the hyphenated format that
                // calcMD5 produces.
                if (calcMD5(@"SD3GER203.IPS") == @"1D-BB-CF-BD-DB-A0-68-EE-5D-64-AC-43-E0-E3-5E-56")
                {
                    ips[0] = File.ReadAllBytes(@"SD3GER203.IPS");
                    // The optional patches are embedded resources, so only the external base patch
                    // goes through a digest check.
                    ips[1] = Resources.LOGOS_SD3_GER;
                    ips[2] = Resources.LEVEL_UP_ICONS;
                    ips[3] = Resources.Y_MENU_OVERVIEW_ICONS_GER;
                    ips[4] = Resources.TOWN_SIGNS_TEXT_GER;
                    ips[5] = Resources.FONT_BIG_ALTERNATIVE_GER;
                    ips[6] = Resources.FONT_SMALL_ALTERNATIVE_GER;
                    ips[7] = Resources._3_PLAYER_ENABLE;
                    ips[8] = Resources.TOWN_SIGNS_ICONS_GER;
                }
                else
                {
                    MessageBox.Show("Die Patchdatei „SD3GER203.IPS“ ist defekt.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                }
            }
            else
            {
                MessageBox.Show("Die Patchdatei „SD3GER203.IPS“ wurde nicht gefunden.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }
        /// <summary>
        /// Walks the standard IPS layout: a 5-byte signature, then records made of a 3-byte
        /// big-endian offset and a 2-byte big-endian size. Each record is followed either by size
        /// bytes of data or, when size is zero, by a 2-byte run length and one fill byte. Every
        /// record is written straight into the ROM at its offset plus header.
        /// </summary>
        private void applyIPS(string romPath, int index)
        {
            // OpenWrite keeps the existing contents and length, so only the patched ranges change.
            // A write past the end grows the file.
            using (FileStream fs = File.OpenWrite(romPath))
            {
                // The loop stops once three or fewer bytes remain, which is where the three-byte
                // trailer of a well-formed patch begins.
                for (int i = 5; i + 3 < ips[index].Length; )
                {
                    // Example: offset bytes 01 23 45 with a 0x200 header give position 0x012345 +
                    // 0x200 = 0x012545.
                    fs.Position = header + (ips[index][i] << 16) + (ips[index][i + 1] << 8) + ips[index][i + 2];
                    if (((ips[index][i + 3] << 8) + ips[index][i + 4]) != 0x0000)
                    {
                        fs.Write(ips[index], i + 5, (ips[index][i + 3] << 8) + ips[index][i + 4]);
                        // Example: a record at i = 5 with size 0x0004 writes bytes 10 to 13 and
                        // moves i to 5 + 5 + 4 = 14, the start of the next record.
                        i += 5 + ((ips[index][i + 3] << 8) + ips[index][i + 4]);
                    }
                    else
                    {
                        // In a run record the count comes from bytes i+5 and i+6. For example, 00
                        // 10 writes the fill byte at i+7 sixteen times, starting at the position
                        // set above.
                        for (int j = 0; j < ((ips[index][i + 5] << 8) + ips[index][i + 6]); j++)
                        {
                            fs.WriteByte(ips[index][i + 7]);
                        }
                        // A run record is always 8 bytes long: a 3-byte offset, a 2-byte zero
                        // size, a 2-byte count and a 1-byte value.
                        i += 8;
                    }
                }
            }
        }
        /// <summary>
        /// Shows the readme dialog only when README.TXT exists and matches a fixed digest. Hashing
        /// here also resets header from the readme's length, which does no harm because it runs
        /// after all patches have been written.
        /// </summary>
        private void showReadme()
        {
            if (File.Exists(@"README.TXT"))
            {
                if (calcMD5(@"README.TXT") == @"D2-F1-14-17-AC-9F-EC-6B-FE-98-BD-99-0C-36-57-4D")
                {
                    new formReadme().ShowDialog();
                }
                else
                {
                    MessageBox.Show("Die Informationsdatei „README.TXT“ ist defekt.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("Die Informationsdatei „README.TXT“ wurde nicht gefunden.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Choosing a file only fills the path box. All checks wait until Start is pressed.
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.Filter = @"Seiken Densetsu 3 (J) ROM (*.sfc; *.smc; *.swc)|*.sfc;*.smc;*.swc|Alle Dateien (*.*)|*.*";
            openDialog.InitialDirectory = Directory.GetCurrentDirectory();
            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                this.textBoxPath.Text = openDialog.FileName;
                this.buttonStart.Focus();
            }
        }

        /// <summary>
        /// Checks run in this order: the file exists, its digest matches, and it is not read-only.
        /// Each failure shows its own message and nothing is written.
        /// </summary>
        private void buttonStart_Click(object sender, EventArgs e)
        {
            if (File.Exists(this.textBoxPath.Text))
            {
                // This check also sets header from this ROM's length, and every applyIPS call
                // below depends on it. Hashing any other file between here and the last patch
                // would shift all offsets.
                if (calcMD5(this.textBoxPath.Text) == @"58-EB-D7-CB-F2-8C-EA-DC-03-AE-C4-F4-48-95-6A-0B")
                {
                    // Only the read-only attribute is checked here. Any other write failure
                    // surfaces in the catch below.
                    if (!new FileInfo(this.textBoxPath.Text).IsReadOnly)
                    {
                        try
                        {
                            // The base patch is applied first, so a later optional patch
                            // overwrites any bytes it shares with it.
                            applyIPS(this.textBoxPath.Text, 0);
                            if (this.radioButton2GameTitle.Checked)
                            {
                                applyIPS(this.textBoxPath.Text, 1);
                            }
                            if (this.radioButton2LevelUp.Checked)
                            {
                                applyIPS(this.textBoxPath.Text, 2);
                            }
                            if (this.radioButton2YMenu.Checked)
                            {
                                applyIPS(this.textBoxPath.Text, 3);
                            }
                            // Town signs always get one patch, index 8 for Standard or index 4 for
                            // Alternative. In the other groups, Standard adds no patch and leaves
                            // the base patch's bytes in place.
                            if (this.radioButton1TownSigns.Checked)
                            {
                                applyIPS(this.textBoxPath.Text, 8);
                            }
                            else
                                if (this.radioButton2TownSigns.Checked)
                                {
                                applyIPS(this.textBoxPath.Text, 4);
                                }
                            if (this.radioButton2BigFont.Checked)
                            {
                                applyIPS(this.textBoxPath.Text, 5);
                            }
                            if (this.radioButton2SmallFont.Checked)
                            {
                                applyIPS(this.textBoxPath.Text, 6);
                            }
                            if (this.checkBox3Player.Checked)
                            {
                                applyIPS(this.textBoxPath.Text, 7);
                            }
                            MessageBox.Show("Die Installation ist abgeschlossen.", "Hinweis", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        catch
                        {
                            // Any exception from any applyIPS call ends up here, and patches
                            // already written stay in the ROM.
                            MessageBox.Show("Die Installation ist fehlgeschlagen.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        finally
                        {
                            // The readme check runs after both success and failure.
                            showReadme();
                        }
                    }
                    else
                    {
                        MessageBox.Show("Das ROM „" + this.textBoxPath.Text + "“ ist schreibgeschützt.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show("Das original japanische Seiken Densetsu 3 ROM wird benötigt.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }           
            }
            else
            {
                MessageBox.Show("Das ROM „" + this.textBoxPath.Text + "“ wurde nicht gefunden.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Focus returns to Browse after every outcome, including the error paths.
            buttonBrowse.Focus();
         }
        /// <summary>
        /// Restores the startup defaults. Clearing the 3-player box raises CheckStateChanged, but
        /// that handler warns only on checking, so the reset stays silent.
        /// </summary>
        private void buttonReset_Click(object sender, EventArgs e)
        {
            pictureBoxPreview.Image = Resources.NORNEVIO;
            labelPreview.Text = "NorneVio, www.fan-translation.example";
            this.radioButton1GameTitle.Checked = true;
            this.radioButton1LevelUp.Checked = true;
            this.radioButton1YMenu.Checked = true;
            this.radioButton1TownSigns.Checked = true;
            this.radioButton1BigFont.Checked = true;
            this.radioButton1SmallFont.Checked = true;
            this.checkBox3Player.Checked = false;
        }
        /// <summary>
        /// Fires on both checking and unchecking. Only checking shows the warning, and it does not
        /// undo the choice.
        /// </summary>
        private void checkBox3Player_CheckStateChanged(object sender, EventArgs e)
        {
            if (checkBox3Player.Checked)
            {
                MessageBox.Show("Offiziell unterstützt das Spiel nur bis zu zwei Spieler.\nDieser Hack von Hexwerk gilt als „experimentell“.\nEs könnten Fehler im Spiel auftreten.", "Warnung", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        /// <summary>
        /// Each Compare dialog is modal and created without arguments, so it does not see the
        /// current selection.
        /// </summary>
        private void buttonGameTitle_Click(object sender, EventArgs e)
        {
            new formGameTitle().ShowDialog();
        }
        private void buttonLevelUp_Click(object sender, EventArgs e)
        {
            new formLevelUp().ShowDialog();
        }
        private void buttonYMenu_Click(object sender, EventArgs e)
        {
            new formYMenu().ShowDialog();
        }
        private void buttonTownSigns_Click(object sender, EventArgs e)
        {
            new formTownSigns().ShowDialog();
        }
        private void buttonBigFont_Click(object sender, EventArgs e)
        {
            new formBigFont().ShowDialog();
        }
        private void buttonSmallFont_Click(object sender, EventArgs e)
        {
            new formSmallFont().ShowDialog();
        }
        /// <summary>
        /// Hovering over Start restores the same preview image and caption that appear at startup
        /// and after reset.
        /// </summary>
        private void buttonStart_MouseEnter(object sender, EventArgs e)
        {
            pictureBoxPreview.Image = Resources.NORNEVIO;
            labelPreview.Text = "NorneVio, www.fan-translation.example";
        }
        /// <summary>
        /// Each radio button's MouseEnter shows a preview of its own choice. No MouseLeave handler
        /// is wired, so the last hovered option stays on screen.
        /// </summary>
        private void radioButton1GameTitle_MouseEnter(object sender, EventArgs e)
        {
            pictureBoxPreview.Image = Resources.GAMETITLE1;
            labelPreview.Text = "Secret of Mana 2";
        }
        private void radioButton2GameTitle_MouseEnter(object sender, EventArgs e)
        {
            pictureBoxPreview.Image = Resources.GAMETITLE2;
            labelPreview.Text = "Seiken Densetsu 3";
        }
        private void radioButton1LevelUp_MouseEnter(object sender, EventArgs e)
        {
            pictureBoxPreview.Image = Resources.LEVELUP1;
            labelPreview.Text = "Standard-Symbole";
        }
        private void radioButton2LevelUp_MouseEnter(object sender, EventArgs e)
        {
            pictureBoxPreview.Image = Resources.LEVELUP2;
            labelPreview.Text = "Alternative Symbole";
        }
        private void radioButton1YMenu_MouseEnter(object sender, EventArgs e)
        {
            pictureBoxPreview.Image = Resources.YMENU1;
            labelPreview.Text = "Standard-Übersichtsgrafik";
        }
        private void radioButton2YMenu_MouseEnter(object sender, EventArgs e)
        {
            pictureBoxPreview.Image = Resources.YMENU2;
            labelPreview.Text = "Alternative Übersichtsgrafik";
        }
        private void radioButton1TownSigns_MouseEnter(object sender, EventArgs e)
        {
            pictureBoxPreview.Image = Resources.TOWNSIGNS1;
            labelPreview.Text = "Standard-Stadtschilder";
        }
        private void radioButton2TownSigns_MouseEnter(object sender, EventArgs e)
        {
            pictureBoxPreview.Image = Resources.TOWNSIGNS2;
            labelPreview.Text = "Alternative Stadtschilder";
        }
        private void radioButton1BigFont_MouseEnter(object sender, EventArgs e)
        {
            pictureBoxPreview.Image = Resources.BIGFONT1;
            labelPreview.Text = "Standard-Schriftart (groß)";
        }
        private void radioButton2BigFont_MouseEnter(object sender, EventArgs e)
        {
            pictureBoxPreview.Image = Resources.BIGFONT2;
            labelPreview.Text = "Alternative Schriftart (groß)";
        }
        private void radioButton1SmallFont_MouseEnter(object sender, EventArgs e)
        {
            pictureBoxPreview.Image = Resources.SMALLFONT1;
            labelPreview.Text = "Standard-Schriftart (klein)";
        }
        private void radioButton2SmallFont_MouseEnter(object sender, EventArgs e)
        {
            pictureBoxPreview.Image = Resources.SMALLFONT2;
            labelPreview.Text = "Alternative Schriftart (klein)";
        }
    }
}
