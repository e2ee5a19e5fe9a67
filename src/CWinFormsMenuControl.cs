/// <summary>
/// A CWnd that hosts the frame's MenuStrip; its constructor runs the CWnd constructor, then sets
/// its own destructor slot.
/// </summary>
internal struct CWinFormsMenuControl
{
  internal CWnd @base;
}

internal partial class Module1
{
  static unsafe void** CWinFormsMenuControl_vftable;

  internal static unsafe CWinFormsMenuControl* CWinFormsMenuControl_CWinFormsMenuControl(CWinFormsMenuControl* @this)
  {
    CWnd_CWnd((CWnd*)@this);
    AfxVtable(ref CWinFormsMenuControl_vftable, @this)[AfxSlot.Destructor] = (delegate*<CWinFormsMenuControl*, void>)&CWinFormsMenuControl_destructor;
    return @this;
  }
}
