/*
 * Fixed-size window showing four title images in a two-by-two grid, with captions between the
 * rows.
 */
using System.Windows.Forms;

namespace BonusPatcher
{
    public partial class formGameTitle : Form
    {
        public formGameTitle()
        {
            InitializeComponent();
        }
    }
}
