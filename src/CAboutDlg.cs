/// <summary>
/// An about box: the constructor runs the CDialog constructor first, then sets the destructor slot
/// to CAboutDlg's own deleting destructor.
/// </summary>
internal struct CAboutDlg
{
  internal CDialog @base;
}

internal partial class Module1
{
  static unsafe void** CAboutDlg_vftable;

  internal static unsafe CAboutDlg* CAboutDlg_CAboutDlg(CAboutDlg* @this)
  {
    CDialog_CDialog((CDialog*)@this);
    AfxVtable(ref CAboutDlg_vftable, @this)[AfxSlot.Destructor] = (delegate*<CAboutDlg*, void>)&CAboutDlg_scalar_deleting_destructor;
    return @this;
  }
}
