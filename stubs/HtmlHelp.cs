// Stand-in for the help viewer: HtmlHelpW shows the program's help file, plain text, in a window of its own.
using System.Drawing;
using System.IO;
using System.Windows.Forms;

internal partial class Module1
{
  internal static unsafe HWND__* HtmlHelpW(HWND__* hwndCaller, char* pszFile, uint uCommand, void* dwData)
  {
    Form viewer = new Form { Text = "Help", Size = new Size(480, 360) };
    viewer.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, Text = File.ReadAllText(new string(pszFile)) });
    viewer.Show();
    return (HWND__*)viewer.Handle;
  }
}
