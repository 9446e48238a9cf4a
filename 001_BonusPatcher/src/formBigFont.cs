/*
 * Fixed-size, centred window showing the standard and alternative font images side by side.
 */
using System.Windows.Forms;

namespace BonusPatcher
{
    public partial class formBigFont : Form
    {
        public formBigFont()
        {
            InitializeComponent();
        }
    }
}
