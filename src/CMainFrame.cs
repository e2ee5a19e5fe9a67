/*
 * The main window: on creation it hosts a Windows Forms MenuStrip and ToolStrip and builds a
 * status bar, and its click handlers turn item clicks into command messages sent to its own window
 * handle. The nested delegate_proxy_type lets managed event handlers reach the static functions
 * through a stored native pointer. The status bar sits at offset 220 and a count text at 724. The
 * constructor keeps a GCHandle at 216, which the destructor passes to DelegateHandle_destructor
 * first.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using msclr.delegate_map.@internal;
using static Module1;

[StructLayout(LayoutKind.Explicit, Size = 732)]
internal unsafe struct CMainFrame
{
  [FieldOffset(0)] internal CFrameWnd @base;
  [FieldOffset(196)] internal CWinFormsControlSite* m_pFormsControl;
  [FieldOffset(204)] internal CWinFormsControlSite* m_pStripControl;

  /// <summary>
  /// It holds a raw pointer, so the proxy must not outlive the frame.
  /// </summary>
  internal class delegate_proxy_type
  {
    readonly CMainFrame* m_p_native_target;

    internal delegate_proxy_type(CMainFrame* pNativeTarget)
    {
      m_p_native_target = pNativeTarget;
    }

    internal void File_New_Click(object sender, EventArgs e)
    {
      CMainFrame_File_New_Click(m_p_native_target, sender, e);
    }

    internal void File_Open_Click(object sender, EventArgs e)
    {
      CMainFrame_File_Open_Click(m_p_native_target, sender, e);
    }

    internal void File_Save_Click(object sender, EventArgs e)
    {
      CMainFrame_File_Save_Click(m_p_native_target, sender, e);
    }

    internal void File_SaveAs_Click(object sender, EventArgs e)
    {
      CMainFrame_File_SaveAs_Click(m_p_native_target, sender, e);
    }

    internal void File_Update_Click(object sender, EventArgs e)
    {
      CMainFrame_File_Update_Click(m_p_native_target, sender, e);
    }

    internal void File_Exit_Click(object sender, EventArgs e)
    {
      CMainFrame_File_Exit_Click(m_p_native_target, sender, e);
    }

    internal void Word_Add_Click(object sender, EventArgs e)
    {
      CMainFrame_Word_Add_Click(m_p_native_target, sender, e);
    }

    internal void Word_Delete_Click(object sender, EventArgs e)
    {
      CMainFrame_Word_Delete_Click(m_p_native_target, sender, e);
    }

    /// <summary>
    /// Unlike the other handlers, this one calls CMainFrame_ControlToolStrip rather than a Click
    /// function.
    /// </summary>
    internal void View_Toolbar_Click(object sender, EventArgs e)
    {
      CMainFrame_ControlToolStrip(m_p_native_target, sender, e);
    }

    internal void Help_How_Click(object sender, EventArgs e)
    {
      CMainFrame_Help_How_Click(m_p_native_target, sender, e);
    }

    internal void Help_About_Click(object sender, EventArgs e)
    {
      CMainFrame_Help_About_Click(m_p_native_target, sender, e);
    }

    internal void OnItemMouseEnter(object sender, EventArgs e)
    {
      CMainFrame_OnItemMouseEnter(m_p_native_target, sender, e);
    }

    internal void OnItemMouseLeave(object sender, EventArgs e)
    {
      CMainFrame_OnItemMouseLeave(m_p_native_target, sender, e);
    }
  }
}

internal partial class Module1
{
  static unsafe void** CMainFrame_vftable;
  static unsafe CRuntimeClass* CMainFrame_classCMainFrame;
  static unsafe AFX_MSGMAP* CMainFrame_messageMap;

  internal static unsafe CMainFrame* CMainFrame_CMainFrame(CMainFrame* @this)
  {
    // The CFrameWnd constructor runs first, so the first AfxVtable call copies the frame's table,
    // with CFrameWnd_OnCmdMsg, before the slots below are overwritten.
    CFrameWnd_CFrameWnd((CFrameWnd*)@this);
    void** vftable = AfxVtable(ref CMainFrame_vftable, @this);
    vftable[AfxSlot.GetMessageMap] = (delegate*<CMainFrame*, AFX_MSGMAP*>)&CMainFrame_GetMessageMap;
    vftable[AfxSlot.PreCreateWindow] = (delegate*<CMainFrame*, tagCREATESTRUCTW*, int>)&CMainFrame_PreCreateWindow;
    vftable[AfxSlot.PreTranslateMessage] = (delegate*<CMainFrame*, tagMSG*, int>)&CMainFrame_PreTranslateMessage;
    vftable[AfxSlot.Destructor] = (delegate*<CMainFrame*, void>)&CMainFrame_destructor;
    *(int*)((nint)@this + 216) = (int)GCHandle.ToIntPtr(GCHandle.Alloc(null));
    return @this;
  }

  internal static unsafe void CMainFrame_destructor(CMainFrame* @this)
  {
    // The order is the handle at 216, then the menu and tool strip CWnds through their own
    // destructor slots, then the CWnd part of the frame.
    DelegateHandle_destructor((DelegateHandle*)((nint)@this + 216));
    CWnd* pMenu = @this->m_pFormsControl->m_pWndCtrl;
    CWnd* pStrip = @this->m_pStripControl->m_pWndCtrl;
    ((delegate*<CWnd*, void>)AfxVfn(pMenu, AfxSlot.Destructor))(pMenu);
    ((delegate*<CWnd*, void>)AfxVfn(pStrip, AfxSlot.Destructor))(pStrip);
    CWnd_destructor((CWnd*)@this);
  }

  internal static unsafe CRuntimeClass* CMainFrame_OnRuntimeClass()
  {
    return AfxRuntimeClass(ref CMainFrame_classCMainFrame, "CMainFrame", 732, (delegate*<CObject*>)&CMainFrame_CreateObject);
  }

  internal static unsafe AFX_MSGMAP* CMainFrame_GetThisMessageMap()
  {
    // Message 1, sent by CFrameWnd_LoadFrame with the creation struct, reaches OnCreate. Message
    // 5, sent on each resize with the width in the low 16 bits and the height in the high 16,
    // reaches OnSize, so 544 by 330 arrives as cx 544, cy 330.
    return AfxMessageMap(ref CMainFrame_messageMap, null, AfxMsg(1u, 0u, 0u, AfxSig.@is, (delegate*<CMainFrame*, tagCREATESTRUCTW*, int>)&CMainFrame_OnCreate), AfxMsg(5u, 0u, 0u, AfxSig.vwii, (delegate*<CMainFrame*, uint, int, int, void>)&CMainFrame_OnSize));
  }

  internal static unsafe int CMainFrame_OnCreate(CMainFrame* @this, tagCREATESTRUCTW* lpCreateStruct)
  {
    CWnd* pMenu = (CWnd*)CWinFormsMenuControl_CWinFormsMenuControl((CWinFormsMenuControl*)operator_new((uint)sizeof(CWinFormsMenuControl)));
    CWnd* pStrip = (CWnd*)CWinFormsStripControl_CWinFormsStripControl((CWinFormsStripControl*)operator_new((uint)sizeof(CWinFormsStripControl)));
    CStatusBar* statusBar = (CStatusBar*)((nint)@this + 220);
    // Pane 0 carries messages, and pane 1, with ID 134, holds the count that
    // SetStatusBarPanelWidths sizes.
    uint* indicators = stackalloc uint[] { 0u, 134u };
    // The || chain stops at the first failure; returning -1 makes CFrameWnd_LoadFrame return 0.
    if (CWinFormsControl_CreateManagedControl(pMenu, typeof(MenuStrip), (CWnd*)@this) == 0 || CWinFormsControl_CreateManagedControl(pStrip, typeof(ToolStrip), (CWnd*)@this) == 0 || CStatusBar_Create(statusBar, (CWnd*)@this) == 0 || CStatusBar_SetIndicators(statusBar, indicators, 2) == 0)
    {
      return -1;
    }
    @this->m_pFormsControl = pMenu->m_pCtrlSite;
    @this->m_pStripControl = pStrip->m_pCtrlSite;
    // These need the controls created above, so they come last; the view's OnUpdate later replaces
    // the 0 count.
    CMainFrame_MainMenu(@this);
    CMainFrame_ToolStrip(@this);
    CMainFrame_SetStatusBarText(@this, 0u);
    return 0;
  }

  // The count pane is as wide as its text; the message pane stretches over the rest.
  internal static unsafe void CMainFrame_SetStatusBarPanelWidths(CMainFrame* @this)
  {
    CStatusBar* statusBar = (CStatusBar*)((nint)@this + 220);
    string count = new string(CString_GetString((ATL.CString*)((nint)@this + 724)));
    // Pane 1 gets the count text's width in the status bar's own font plus 12 pixels, so text
    // measuring 58 pixels gives a 70-pixel pane.
    CStatusBar_SetPaneInfo(statusBar, 1, 134u, 0u, TextRenderer.MeasureText(count, AfxControl(statusBar).Font).Width + 12);
  }

  internal static unsafe void CMainFrame_OnItemMouseEnter(CMainFrame* @this, object sender, EventArgs e)
  {
    // Shows the hovered item's Name, not its Text.
    CStatusBar_SetPaneText((CStatusBar*)((nint)@this + 220), 0, ((ToolStripItem)sender).Name);
  }

  internal static unsafe void CMainFrame_OnItemMouseLeave(CMainFrame* @this, object sender, EventArgs e)
  {
    // Puts back string 57345, the text pane 0 got from CStatusBar_SetIndicators.
    CStatusBar_SetPaneText((CStatusBar*)((nint)@this + 220), 0, AfxLoadString(57345u));
  }

  internal static unsafe void CMainFrame_File_New_Click(CMainFrame* @this, object sender, EventArgs e)
  {
    // Each click sends message 273 with the command ID as wParam; 57600 is the ID the
    // application's map binds to CWinApp_OnFileNew.
    SendMessageW(((CWnd*)@this)->m_hWnd, 273u, 57600u, 0);
  }

  internal static unsafe void CMainFrame_File_Open_Click(CMainFrame* @this, object sender, EventArgs e)
  {
    // The application's map binds 57601 to CWinApp_OnFileOpen.
    SendMessageW(((CWnd*)@this)->m_hWnd, 273u, 57601u, 0);
  }

  internal static unsafe void CMainFrame_File_Save_Click(CMainFrame* @this, object sender, EventArgs e)
  {
    // The document's map binds 57603 to CDocument_OnFileSave.
    SendMessageW(((CWnd*)@this)->m_hWnd, 273u, 57603u, 0);
  }

  internal static unsafe void CMainFrame_File_SaveAs_Click(CMainFrame* @this, object sender, EventArgs e)
  {
    // The document's map binds 57604 to CDocument_OnFileSaveAs.
    SendMessageW(((CWnd*)@this)->m_hWnd, 273u, 57604u, 0);
  }

  internal static unsafe void CMainFrame_File_Update_Click(CMainFrame* @this, object sender, EventArgs e)
  {
    // The view's map binds 32771 to CQCEView_OnFileUpdate.
    SendMessageW(((CWnd*)@this)->m_hWnd, 273u, 32771u, 0);
  }

  internal static unsafe void CMainFrame_File_Exit_Click(CMainFrame* @this, object sender, EventArgs e)
  {
    // The application's map binds 57665 to CWinApp_OnAppExit.
    SendMessageW(((CWnd*)@this)->m_hWnd, 273u, 57665u, 0);
  }

  internal static unsafe void CMainFrame_Word_Add_Click(CMainFrame* @this, object sender, EventArgs e)
  {
    // The view's map binds 32772 to CQCEView_OnWordAdd.
    SendMessageW(((CWnd*)@this)->m_hWnd, 273u, 32772u, 0);
  }

  internal static unsafe void CMainFrame_Word_Delete_Click(CMainFrame* @this, object sender, EventArgs e)
  {
    // The view's map binds 32773 to CQCEView_OnWordDelete.
    SendMessageW(((CWnd*)@this)->m_hWnd, 273u, 32773u, 0);
  }

  internal static unsafe void CMainFrame_Help_How_Click(CMainFrame* @this, object sender, EventArgs e)
  {
    // The application's map binds 57670 to CWinApp_OnHelp.
    SendMessageW(((CWnd*)@this)->m_hWnd, 273u, 57670u, 0);
  }

  internal static unsafe void CMainFrame_Help_About_Click(CMainFrame* @this, object sender, EventArgs e)
  {
    // The application's map binds 57664 to CQCEApp_OnAppAbout.
    SendMessageW(((CWnd*)@this)->m_hWnd, 273u, 57664u, 0);
  }
}
