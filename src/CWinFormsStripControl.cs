/// <summary>
/// A CWnd that hosts the frame's ToolStrip; its constructor runs the CWnd constructor, then sets
/// its own destructor slot.
/// </summary>
internal struct CWinFormsStripControl
{
  internal CWnd @base;
}

internal partial class Module1
{
  static unsafe void** CWinFormsStripControl_vftable;

  internal static unsafe CWinFormsStripControl* CWinFormsStripControl_CWinFormsStripControl(CWinFormsStripControl* @this)
  {
    CWnd_CWnd((CWnd*)@this);
    AfxVtable(ref CWinFormsStripControl_vftable, @this)[AfxSlot.Destructor] = (delegate*<CWinFormsStripControl*, void>)&CWinFormsStripControl_destructor;
    return @this;
  }
}
