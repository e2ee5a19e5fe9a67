using System.Linq;
using System.Windows.Forms;
using CrtImplementationDetails;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public unsafe class QCETests
{
  [Fact]
  public void StartShowsMenusToolbarAndCount()
  {
    Module1.theApp = Module1.CQCEApp_CQCEApp((CQCEApp*)Module1.operator_new((uint)sizeof(CQCEApp)));
    Assert.Equal(1, Module1.CQCEApp_InitInstance(Module1.theApp));
    Form frame = (Form)Module1.AfxControl(Module1.AfxGetApp()->m_pMainWnd);
    Assert.Equal(new[] { "File", "Edit", "View", "Help" }, frame.Controls.OfType<MenuStrip>().Single().Items.Cast<ToolStripItem>().Select(i => i.Text));
    Assert.Equal("0 words", frame.Controls.OfType<StatusStrip>().Single().Items[1].Text);
    frame.Close();
  }
}
