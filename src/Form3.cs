using System.Windows.Forms;

namespace NewConcept
{
    public partial class Form3 : Form
    {
        /// <summary>
        /// Creates the form with only the base Form defaults. No controls are added here.
        /// </summary>
        public Form3()
        {
        }
    }
}
