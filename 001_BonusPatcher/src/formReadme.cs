using System;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace BonusPatcher
{
    public partial class formReadme : Form
    {
        public formReadme()
        {
            InitializeComponent();
        }

        private void formReadme_Load(object sender, EventArgs e)
        {
            // Relative path, so README.TXT is read from the working directory and decoded with the
            // system ANSI code page.
            textBoxReadme.Text = File.ReadAllText("README.TXT", Encoding.Default);
            textBoxReadme.SelectionStart = textBoxReadme.TextLength;
        }
    }
}
