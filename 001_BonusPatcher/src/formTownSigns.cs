using System.Windows.Forms;

namespace BonusPatcher
{
    public partial class formTownSigns : Form
    {
        /// <summary>
        /// Static preview comparing the standard and the alternative town signs.
        /// </summary>
        public formTownSigns()
        {
            InitializeComponent();
        }
    }
}
