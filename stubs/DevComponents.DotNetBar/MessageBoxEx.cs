// Stand-in for the commercial DotNetBar control suite, which no package registry serves. Only the
// member that the library calls is here; it hands on to the Windows Forms message box.
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public static class MessageBoxEx
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
