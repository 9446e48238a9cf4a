using System;
using System.Windows.Forms;

namespace AncientCaveDerandomizer
{
    /// <summary>
    /// The plando settings dialog: one text box holding the plando settings value.
    /// </summary>
    public class PlandoForm : Form
    {
        private TextBox textBoxSettings = new TextBox();

        public event EventHandler PlandoSettingsChanged;

        public PlandoForm()
        {
            Text = "Plando";
            textBoxSettings.Dock = DockStyle.Fill;
            textBoxSettings.TextChanged += textBoxSettings_TextChanged;
            Controls.Add(textBoxSettings);
        }

        private void textBoxSettings_TextChanged(object sender, EventArgs e)
        {
            if (PlandoSettingsChanged != null)
            {
                PlandoSettingsChanged(this, e);
            }
        }

        /// <summary>
        /// The settings code entry "plandoSettings=value" (spaces left out, since the code splits
        /// entries on them), or "" when there are no plando settings.
        /// </summary>
        public string getPlandoSettingsString()
        {
            string value = textBoxSettings.Text.Replace(" ", "");
            return value.Length == 0 ? "" : "plandoSettings=" + value;
        }

        /// <summary>
        /// Takes the value alone; "" clears the settings.
        /// </summary>
        public void setPlandoSettingsString(string value)
        {
            textBoxSettings.Text = value;
        }
    }
}
