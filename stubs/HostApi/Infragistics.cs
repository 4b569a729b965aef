// Stand-in for the Infragistics WinForms controls (Infragistics.Win.Misc) that the add-in uses: thin
// subclasses of the WinForms controls.
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    public class UltraButton : Button
    {
    }

    public class UltraGroupBox : GroupBox, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
