// Stand-in for MFC and ATL over Windows Forms (a CWnd's m_hWnd is its Control's Handle): message maps, command
// routing, the document template, documents over text files, dialogs from QCE.rc, the recent-file list.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.VisualC.MFC;

namespace ATL
{
  internal unsafe struct CString
  {
    internal char* m_pszData;
  }
}

namespace Microsoft.VisualC.MFC
{
  internal class CWinFormsEventsHelper
  {
    internal Control m_pControl;
  }
}

namespace msclr.delegate_map.@internal
{
  internal struct DelegateHandle
  {
    internal int m_handle;
  }

  [StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct delegate_proxy_factory
  {
  }
}

internal static class AfxSlot
{
  internal const int GetMessageMap = 0, OnCmdMsg = 1, PreCreateWindow = 2, PreTranslateMessage = 3, OnInitialUpdate = 4, OnUpdate = 5, Serialize = 6, DeleteContents = 7, Destructor = 8, InitInstance = 9, AddToRecentFileList = 10, Count = 11;
}

internal static class AfxSig
{
  internal const int end = 0, vv = 1, @is = 2, vwii = 3;
}

internal unsafe struct CObject
{
  internal void** vfptr;
}

internal unsafe struct CRuntimeClass
{
  internal char* m_lpszClassName;
  internal int m_nObjectSize;
  internal void* m_pfnCreateObject;
}

internal struct CDumpContext
{
}

internal struct CDataExchange
{
}

internal struct CArchive
{
  internal int m_nMode, m_hFile;
}

internal unsafe struct AFX_MSGMAP
{
  internal void* pfnGetBaseMap;
  internal AFX_MSGMAP_ENTRY* lpEntries;
}

internal unsafe struct AFX_MSGMAP_ENTRY
{
  internal uint nMessage, nCode, nID, nLastID;
  internal int nSig;
  internal void* pfn;
}

internal unsafe struct AFX_MODULE_STATE
{
  internal CWinApp* m_pCurrentWinApp;
  internal void* m_hCurrentInstanceHandle;
}

[StructLayout(LayoutKind.Explicit, Size = 28)]
internal struct tagMSG
{
  [FieldOffset(4)] internal uint message;
  [FieldOffset(8)] internal uint wParam;
}

[StructLayout(LayoutKind.Explicit, Size = 48)]
internal struct tagCREATESTRUCTW
{
  [FieldOffset(32)] internal int style;
}

internal unsafe struct CWnd
{
  internal CObject @base;
  internal HWND__* m_hWnd;
  internal CWinFormsControlSite* m_pCtrlSite;
}

internal unsafe struct CEdit
{
  internal CObject @base;
  internal HWND__* m_hWnd;
}

internal struct CStatusBar
{
  internal CWnd @base;
}

internal struct CDialog
{
  internal CWnd @base;
}

internal unsafe struct CFrameWnd
{
  internal CWnd @base;
  internal CView* m_pViewActive;
  internal uint m_nIDResource;
}

internal unsafe struct CView
{
  internal CWnd @base;
  internal CDocument* m_pDocument;
  internal uint m_nIDTemplate;
}

internal unsafe struct CDocument
{
  internal CObject @base;
  internal int m_bModified;
  internal ATL.CString m_strPathName;
  internal CView* m_pView;
}

internal unsafe struct CSingleDocTemplate
{
  internal uint m_nIDResource;
  internal CRuntimeClass* m_pDocClass, m_pFrameClass, m_pViewClass;
  internal CDocument* m_pOnlyDoc;
}

internal unsafe struct CWinApp
{
  internal CObject @base;
  internal CWnd* m_pMainWnd;
  internal CSingleDocTemplate* m_pDocTemplate;
}

internal unsafe struct CObArray
{
  internal CObject** m_pData;
  internal int m_nSize, m_nMaxSize;
}

[StructLayout(LayoutKind.Explicit, Size = 244)]
internal unsafe struct CWinFormsControlSite
{
  [FieldOffset(0)] internal CWnd* m_pWndCtrl;
}

[StructLayout(LayoutKind.Explicit, Size = 8)]
internal struct CControlCreationInfoEx
{
}

internal partial class Module1
{
  static readonly Dictionary<IntPtr, IntPtr> afxMapHWND = new Dictionary<IntPtr, IntPtr>();
  static readonly List<string> afxRecentFileList = new List<string>();
  static Dictionary<string, List<string[]>> afxResources;
  static unsafe AFX_MODULE_STATE* afxModuleState;
  static unsafe void** afxWndVtable, afxFrameVtable, afxViewVtable, afxDialogVtable, afxDocumentVtable;
  static unsafe AFX_MSGMAP* afxDialogMessageMap, afxDocumentMessageMap;

  internal static List<string[]> AfxFindResource(string key)
  {
    if (afxResources == null)
    {
      afxResources = new Dictionary<string, List<string[]>>();
      string block = null;
      foreach (string line in new StreamReader(typeof(Module1).Assembly.GetManifestResourceStream("QCE.rc")).ReadToEnd().Split('\n'))
      {
        string[] t = Regex.Matches(line, "\"(?:[^\"]|\"\")*\"|[^\\s,]+").Cast<Match>().Select(m => m.Value.StartsWith("\"") ? m.Value.Substring(1, m.Value.Length - 2).Replace("\"\"", "\"") : m.Value).ToArray();
        if (t.Length == 0 || t[0] == "BEGIN" || t[0] == "END")
        {
          continue;
        }
        if (t[0] == "STRINGTABLE" || (t.Length > 1 && (t[1] == "ICON" || t[1] == "DIALOGEX" || t[1] == "ACCELERATORS")))
        {
          block = t[0] == "STRINGTABLE" ? t[0] : t[1] + " " + t[0];
          afxResources[block] = new List<string[]>();
          t = t.Skip(2).ToArray();
        }
        if (t.Length > 0)
        {
          afxResources[block].Add(t);
        }
      }
    }
    return afxResources[key];
  }

  internal static string AfxLoadString(uint nID)
  {
    return AfxFindResource("STRINGTABLE").First(t => t.Length > 1 && t[0] == nID.ToString())[1];
  }

  internal static unsafe AFX_MODULE_STATE* AfxGetModuleState()
  {
    if (afxModuleState == null)
    {
      afxModuleState = (AFX_MODULE_STATE*)operator_new((uint)sizeof(AFX_MODULE_STATE));
    }
    return afxModuleState;
  }

  internal static void AfxThrowInvalidArgException()
  {
    // Throws ArgumentException here; MFC throws a CInvalidArgException.
    throw new ArgumentException();
  }

  internal static int AfxMessageBox(string text, uint nType)
  {
    return (int)MessageBox.Show(text, AfxLoadString(128u), (MessageBoxButtons)(nType & 15u), (MessageBoxIcon)(nType & 240u));
  }

  internal static unsafe int AfxMessageBox(char* lpszText, uint nType, uint nIDHelp)
  {
    // nIDHelp is ignored here; in MFC it is the help context ID for the box.
    return AfxMessageBox(new string(lpszText), nType);
  }

  internal static unsafe void** AfxVtable(ref void** vftable, void* pObject)
  {
    if (vftable == null)
    {
      void** baseTable = ((CObject*)pObject)->vfptr;
      vftable = (void**)operator_new((uint)(AfxSlot.Count * sizeof(void*)));
      for (int i = 0; baseTable != null && i < AfxSlot.Count; i++)
      {
        vftable[i] = baseTable[i];
      }
    }
    return ((CObject*)pObject)->vfptr = vftable;
  }

  internal static unsafe void* AfxVfn(void* pObject, int nSlot)
  {
    return ((CObject*)pObject)->vfptr[nSlot];
  }

  internal static unsafe CRuntimeClass* AfxRuntimeClass(ref CRuntimeClass* pClass, string name, int nObjectSize, void* pfnCreateObject)
  {
    if (pClass == null)
    {
      pClass = (CRuntimeClass*)operator_new((uint)sizeof(CRuntimeClass));
      pClass->m_lpszClassName = (char*)Marshal.StringToHGlobalUni(name);
      pClass->m_nObjectSize = nObjectSize;
      pClass->m_pfnCreateObject = pfnCreateObject;
    }
    return pClass;
  }

  internal static unsafe CObject* CRuntimeClass_CreateObject(CRuntimeClass* @this)
  {
    return ((delegate*<CObject*>)@this->m_pfnCreateObject)();
  }

  internal static unsafe AFX_MSGMAP_ENTRY AfxMsg(uint nMessage, uint nCode, uint nID, int nSig, void* pfn)
  {
    return new AFX_MSGMAP_ENTRY { nMessage = nMessage, nCode = nCode, nID = nID, nLastID = nID, nSig = nSig, pfn = pfn };
  }

  internal static unsafe AFX_MSGMAP* AfxMessageMap(ref AFX_MSGMAP* pMap, void* pfnGetBaseMap, params AFX_MSGMAP_ENTRY[] entries)
  {
    if (pMap == null)
    {
      pMap = (AFX_MSGMAP*)operator_new((uint)(sizeof(AFX_MSGMAP) + (entries.Length + 1) * sizeof(AFX_MSGMAP_ENTRY)));
      pMap->pfnGetBaseMap = pfnGetBaseMap;
      pMap->lpEntries = (AFX_MSGMAP_ENTRY*)(pMap + 1);
      for (int i = 0; i < entries.Length; i++)
      {
        pMap->lpEntries[i] = entries[i];
      }
    }
    return pMap;
  }

  internal static unsafe AFX_MSGMAP_ENTRY* AfxFindMessageEntry(void* pTarget, uint nMessage, uint nCode, uint nID)
  {
    void* pfnGetMessageMap = AfxVfn(pTarget, AfxSlot.GetMessageMap);
    AFX_MSGMAP* pMap = pfnGetMessageMap == null ? null : ((delegate*<void*, AFX_MSGMAP*>)pfnGetMessageMap)(pTarget);
    for (; pMap != null; pMap = pMap->pfnGetBaseMap == null ? null : ((delegate*<AFX_MSGMAP*>)pMap->pfnGetBaseMap)())
    {
      for (AFX_MSGMAP_ENTRY* pEntry = pMap->lpEntries; pEntry->nSig != AfxSig.end; pEntry++)
      {
        if (pEntry->nMessage == nMessage && pEntry->nCode == nCode && nID >= pEntry->nID && nID <= pEntry->nLastID)
        {
          return pEntry;
        }
      }
    }
    return null;
  }

  internal static unsafe int CCmdTarget_OnCmdMsg(void* @this, uint nID, uint nCode)
  {
    AFX_MSGMAP_ENTRY* pEntry = @this == null ? null : AfxFindMessageEntry(@this, 273u, nCode, nID);
    if (pEntry == null)
    {
      return 0;
    }
    ((delegate*<void*, void>)pEntry->pfn)(@this);
    return 1;
  }

  internal static unsafe int CView_OnCmdMsg(CView* @this, uint nID, uint nCode)
  {
    return CCmdTarget_OnCmdMsg(@this, nID, nCode) != 0 || CCmdTarget_OnCmdMsg(@this->m_pDocument, nID, nCode) != 0 ? 1 : 0;
  }

  internal static unsafe int CFrameWnd_OnCmdMsg(CFrameWnd* @this, uint nID, uint nCode)
  {
    CView* pView = @this->m_pViewActive;
    if (pView != null && ((delegate*<CView*, uint, uint, int>)AfxVfn(pView, AfxSlot.OnCmdMsg))(pView, nID, nCode) != 0)
    {
      return 1;
    }
    return CCmdTarget_OnCmdMsg(@this, nID, nCode) != 0 || CCmdTarget_OnCmdMsg(AfxGetApp(), nID, nCode) != 0 ? 1 : 0;
  }

  internal static unsafe int AfxWndProc(CWnd* pWnd, uint message, uint wParam, void* lParam)
  {
    if (message == 273u)
    {
      return ((delegate*<CWnd*, uint, uint, int>)AfxVfn(pWnd, AfxSlot.OnCmdMsg))(pWnd, wParam & 65535u, wParam >> 16);
    }
    AFX_MSGMAP_ENTRY* pEntry = AfxFindMessageEntry(pWnd, message, 0u, 0u);
    if (pEntry == null)
    {
      return 0;
    }
    if (pEntry->nSig == AfxSig.@is)
    {
      return ((delegate*<CWnd*, void*, int>)pEntry->pfn)(pWnd, lParam);
    }
    ((delegate*<CWnd*, uint, int, int, void>)pEntry->pfn)(pWnd, wParam, (int)(nint)lParam & 65535, (int)(nint)lParam >> 16);
    return 0;
  }

  internal static unsafe Control AfxControl(void* pWnd)
  {
    return Control.FromHandle((IntPtr)((CWnd*)pWnd)->m_hWnd);
  }

  internal static unsafe void AfxAttach(void* pWnd, Control control)
  {
    ((CWnd*)pWnd)->m_hWnd = (HWND__*)control.Handle;
    afxMapHWND[control.Handle] = (IntPtr)pWnd;
  }

  static unsafe void AfxDeleteOnClose(void* pWnd, Form form)
  {
    IntPtr p = (IntPtr)pWnd;
    form.FormClosed += (sender, e) => ((delegate*<void*, void>)AfxVfn((void*)p, AfxSlot.Destructor))((void*)p);
  }

  internal static unsafe CWnd* CWnd_CWnd(CWnd* @this)
  {
    void** vftable = AfxVtable(ref afxWndVtable, @this);
    vftable[AfxSlot.OnCmdMsg] = (delegate*<void*, uint, uint, int>)&CCmdTarget_OnCmdMsg;
    vftable[AfxSlot.Destructor] = (delegate*<CWnd*, void>)&CWnd_destructor;
    return @this;
  }

  internal static unsafe void CWnd_destructor(CWnd* @this)
  {
    afxMapHWND.Remove((IntPtr)@this->m_hWnd);
    @this->m_hWnd = null;
  }

  internal static unsafe CWnd* CWnd_FromHandle(HWND__* hWnd)
  {
    if (hWnd == null)
    {
      return null;
    }
    if (!afxMapHWND.TryGetValue((IntPtr)hWnd, out IntPtr pWnd))
    {
      // An unknown handle gets a CWnd kept in the map for good; MFC's FromHandle makes a temporary
      // one that idle processing deletes.
      pWnd = (IntPtr)operator_new((uint)sizeof(CWnd));
      ((CWnd*)pWnd)->m_hWnd = hWnd;
      afxMapHWND[(IntPtr)hWnd] = pWnd;
    }
    return (CWnd*)pWnd;
  }

  internal static unsafe CWnd* CWnd_GetDlgItem(CWnd* @this, int nID)
  {
    // A missing ID throws IndexOutOfRangeException here, since Find returns an empty array; MFC's
    // GetDlgItem returns NULL.
    return CWnd_FromHandle((HWND__*)AfxControl(@this).Controls.Find(nID.ToString(), true)[0].Handle);
  }

  internal static unsafe void CWnd_GetDlgItemTextW(CWnd* @this, int nID, ATL.CString* rString)
  {
    fixed (char* p = AfxControl(CWnd_GetDlgItem(@this, nID)).Text)
    {
      __InternalSetAnnotatedCString(rString, p);
    }
  }

  internal static unsafe void CWnd_SetDlgItemTextW(CWnd* @this, int nID, char* lpszString)
  {
    AfxControl(CWnd_GetDlgItem(@this, nID)).Text = new string(lpszString);
  }

  internal static unsafe int CWnd_ShowWindow(CWnd* @this, int nCmdShow)
  {
    // Any nonzero nCmdShow just shows the control, and the result is always 1; Windows' ShowWindow
    // returns whether the window was visible before.
    AfxControl(@this).Visible = nCmdShow != 0;
    return 1;
  }

  // Builds a dialog template's controls; a button's click and a combo box's choice come to pWnd as WM_COMMAND.
  internal static unsafe void AfxCreateDlgControls(CWnd* pWnd, Control parent, uint nIDTemplate)
  {
    IntPtr p = (IntPtr)pWnd;
    List<string[]> template = AfxFindResource("DIALOGEX " + nIDTemplate);
    // Dialog units become pixels by fixed factors, 3/2 across and 13/8 down, so a 200 by 80
    // template gives 300 by 130. Windows scales by the dialog font's average character size
    // instead.
    parent.ClientSize = new Size(int.Parse(template[0][2]) * 3 / 2, int.Parse(template[0][3]) * 13 / 8);
    foreach (string[] t in template.Skip(1))
    {
      if (t[0] == "CAPTION")
      {
        parent.Text = t[1];
        continue;
      }
      int i = t[0] == "EDITTEXT" || t[0] == "COMBOBOX" ? 1 : 2;
      uint nID = (uint)int.Parse(t[i]);
      Control control = t[0] == "LTEXT" ? new Label() : t[0] == "EDITTEXT" ? new TextBox() : t[0] == "COMBOBOX" ? new ComboBox { DropDownStyle = t.Contains("CBS_DROPDOWNLIST") ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown } : (Control)new Button();
      control.Text = i == 2 ? t[1] : "";
      control.Name = t[i];
      control.Bounds = new Rectangle(int.Parse(t[i + 1]) * 3 / 2, int.Parse(t[i + 2]) * 13 / 8, int.Parse(t[i + 3]) * 3 / 2, int.Parse(t[i + 4]) * 13 / 8);
      control.Click += (sender, e) => AfxWndProc((CWnd*)p, 273u, nID, null);
      if (control is ComboBox comboBox)
      {
        comboBox.SelectedIndexChanged += (sender, e) => AfxWndProc((CWnd*)p, 273u, nID | 65536u, null);
      }
      parent.Controls.Add(control);
    }
  }

  internal static unsafe CFrameWnd* CFrameWnd_CFrameWnd(CFrameWnd* @this)
  {
    CWnd_CWnd((CWnd*)@this);
    void** vftable = AfxVtable(ref afxFrameVtable, @this);
    vftable[AfxSlot.OnCmdMsg] = (delegate*<CFrameWnd*, uint, uint, int>)&CFrameWnd_OnCmdMsg;
    vftable[AfxSlot.PreCreateWindow] = (delegate*<CFrameWnd*, tagCREATESTRUCTW*, int>)&CFrameWnd_PreCreateWindow;
    vftable[AfxSlot.PreTranslateMessage] = (delegate*<CFrameWnd*, tagMSG*, int>)&CFrameWnd_PreTranslateMessage;
    return @this;
  }

  internal static unsafe int CFrameWnd_PreCreateWindow(CFrameWnd* @this, tagCREATESTRUCTW* cs)
  {
    return 1;
  }

  internal static unsafe int CFrameWnd_PreTranslateMessage(CFrameWnd* @this, tagMSG* pMsg)
  {
    Keys modifiers = Control.ModifierKeys;
    foreach (string[] t in AfxFindResource("ACCELERATORS " + @this->m_nIDResource))
    {
      if (t[0][0] == pMsg->wParam && t.Contains("CONTROL") == ((modifiers & Keys.Control) != 0) && t.Contains("ALT") == ((modifiers & Keys.Alt) != 0) && t.Contains("SHIFT") == ((modifiers & Keys.Shift) != 0))
      {
        AfxWndProc((CWnd*)@this, 273u, uint.Parse(t[1]), null);
        return 1;
      }
    }
    return 0;
  }

  /// <summary>
  /// Empty here; MFC's CFrameWnd::OnSize repositions the control bars and view through
  /// RecalcLayout.
  /// </summary>
  internal static unsafe void CFrameWnd_OnSize(CFrameWnd* @this, uint nType, int cx, int cy)
  {
  }

  internal static unsafe int CFrameWnd_LoadFrame(CFrameWnd* @this, uint nIDResource)
  {
    IntPtr p = (IntPtr)@this;
    tagCREATESTRUCTW cs = new tagCREATESTRUCTW { style = 13598720 };
    @this->m_nIDResource = nIDResource;
    if (((delegate*<CFrameWnd*, tagCREATESTRUCTW*, int>)AfxVfn(@this, AfxSlot.PreCreateWindow))(@this, &cs) == 0)
    {
      return 0;
    }
    Form form = new Form { Text = AfxLoadString(nIDResource), Size = new Size(560, 400) };
    AfxAttach(@this, form);
    if (AfxWndProc((CWnd*)@this, 1u, 0u, &cs) == -1)
    {
      return 0;
    }
    form.Resize += (sender, e) => AfxWndProc((CWnd*)p, 5u, 0u, (void*)(form.ClientSize.Width | form.ClientSize.Height << 16));
    form.FormClosing += (sender, e) => e.Cancel = CDocument_SaveModified(((CFrameWnd*)p)->m_pViewActive->m_pDocument) == 0;
    AfxDeleteOnClose(@this, form);
    return 1;
  }

  internal static unsafe void CFrameWnd_CreateView(CFrameWnd* @this, CRuntimeClass* pViewClass, CDocument* pDocument)
  {
    CView* pView = (CView*)CRuntimeClass_CreateObject(pViewClass);
    tagCREATESTRUCTW cs = new tagCREATESTRUCTW { style = 1342177280 };
    ((delegate*<CView*, tagCREATESTRUCTW*, int>)AfxVfn(pView, AfxSlot.PreCreateWindow))(pView, &cs);
    Panel panel = new Panel { Dock = DockStyle.Fill };
    AfxCreateDlgControls((CWnd*)pView, panel, pView->m_nIDTemplate);
    AfxControl(@this).Controls.Add(panel);
    panel.BringToFront();
    AfxAttach(pView, panel);
    pView->m_pDocument = pDocument;
    pDocument->m_pView = pView;
    @this->m_pViewActive = pView;
  }

  internal static unsafe CView* CView_CView(CView* @this, uint nIDTemplate)
  {
    CWnd_CWnd((CWnd*)@this);
    void** vftable = AfxVtable(ref afxViewVtable, @this);
    vftable[AfxSlot.OnCmdMsg] = (delegate*<CView*, uint, uint, int>)&CView_OnCmdMsg;
    vftable[AfxSlot.PreCreateWindow] = (delegate*<CView*, tagCREATESTRUCTW*, int>)&CView_PreCreateWindow;
    @this->m_nIDTemplate = nIDTemplate;
    return @this;
  }

  internal static unsafe int CView_PreCreateWindow(CView* @this, tagCREATESTRUCTW* cs)
  {
    return 1;
  }

  internal static unsafe void CView_OnInitialUpdate(CView* @this)
  {
    ((delegate*<CView*, void>)AfxVfn(@this, AfxSlot.OnUpdate))(@this);
  }

  internal static unsafe CDialog* CDialog_CDialog(CDialog* @this)
  {
    CWnd_CWnd((CWnd*)@this);
    void** vftable = AfxVtable(ref afxDialogVtable, @this);
    vftable[AfxSlot.GetMessageMap] = (delegate*<CDialog*, AFX_MSGMAP*>)&CDialog_GetMessageMap;
    vftable[AfxSlot.Destructor] = (delegate*<CDialog*, void>)&CDialog_destructor;
    return @this;
  }

  internal static unsafe AFX_MSGMAP* CDialog_GetMessageMap(CDialog* @this)
  {
    return AfxMessageMap(ref afxDialogMessageMap, null, AfxMsg(273u, 0u, 1u, AfxSig.vv, (delegate*<CWnd*, void>)&CWnd_DestroyWindow), AfxMsg(273u, 0u, 2u, AfxSig.vv, (delegate*<CWnd*, void>)&CWnd_DestroyWindow));
  }

  /// <summary>
  /// Only a Form can be destroyed here, as the cast throws for any other control, and Close raises
  /// FormClosing, which can cancel. Windows' DestroyWindow takes any window and sends no WM_CLOSE.
  /// </summary>
  internal static unsafe void CWnd_DestroyWindow(CWnd* @this)
  {
    ((Form)AfxControl(@this)).Close();
  }

  internal static unsafe void CDialog_destructor(CDialog* @this)
  {
    CWnd_destructor((CWnd*)@this);
  }

  internal static unsafe int CDialog_Create(CDialog* @this, char* lpszTemplateName, CWnd* pParentWnd)
  {
    Form form = new Form { FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, ShowInTaskbar = false };
    AfxCreateDlgControls((CWnd*)@this, form, (uint)lpszTemplateName);
    AfxAttach(@this, form);
    AfxDeleteOnClose(@this, form);
    form.Show(pParentWnd == null ? null : AfxControl(pParentWnd));
    return 1;
  }

  internal static unsafe int CStatusBar_Create(CStatusBar* @this, CWnd* pParentWnd)
  {
    StatusStrip statusStrip = new StatusStrip();
    AfxControl(pParentWnd).Controls.Add(statusStrip);
    statusStrip.BringToFront();
    AfxAttach(@this, statusStrip);
    return 1;
  }

  // ID_SEPARATOR (0) makes the stretching message pane, which starts with the idle message.
  internal static unsafe int CStatusBar_SetIndicators(CStatusBar* @this, uint* lpIDArray, int nIDCount)
  {
    // Other IDs start with empty text here; MFC loads each indicator ID's string resource as its
    // pane text.
    for (int i = 0; i < nIDCount; i++)
    {
      ((StatusStrip)AfxControl(@this)).Items.Add(new ToolStripStatusLabel(lpIDArray[i] == 0u ? AfxLoadString(57345u) : "") { Spring = lpIDArray[i] == 0u, TextAlign = ContentAlignment.MiddleLeft });
    }
    return 1;
  }

  internal static unsafe void CStatusBar_SetPaneText(CStatusBar* @this, int nIndex, string lpszNewText)
  {
    ((StatusStrip)AfxControl(@this)).Items[nIndex].Text = lpszNewText;
  }

  internal static unsafe void CStatusBar_SetPaneInfo(CStatusBar* @this, int nIndex, uint nID, uint nStyle, int cxWidth)
  {
    ToolStripItem pane = ((StatusStrip)AfxControl(@this)).Items[nIndex];
    // nID and nStyle are ignored here; MFC's SetPaneInfo applies both.
    pane.AutoSize = false;
    pane.Width = cxWidth;
  }

  // Hosts a Windows Forms control of the given type in the window, through a CControlCreationInfoEx and a
  // CWinFormsControlSite.
  internal static unsafe int CWinFormsControl_CreateManagedControl(CWnd* @this, Type pType, CWnd* pParentWnd)
  {
    CControlCreationInfoEx info = new CControlCreationInfoEx();
    *(int*)((nint)(&info) + 4) = (int)GCHandle.ToIntPtr(GCHandle.Alloc(pType));
    Control control = (Control)Activator.CreateInstance((Type)GCHandle.FromIntPtr((IntPtr)(*(int*)((nint)(&info) + 4))).Target);
    CControlCreationInfoEx_destructor(&info);
    CWinFormsControlSite* pSite = (CWinFormsControlSite*)operator_new((uint)sizeof(CWinFormsControlSite));
    pSite->m_pWndCtrl = @this;
    *(int*)((nint)pSite + 240) = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new CWinFormsEventsHelper { m_pControl = control }));
    @this->m_pCtrlSite = pSite;
    AfxControl(pParentWnd).Controls.Add(control);
    control.BringToFront();
    AfxAttach(@this, control);
    return 1;
  }

  internal static unsafe CWinApp* CWinApp_CWinApp(CWinApp* @this)
  {
    AfxGetModuleState()->m_pCurrentWinApp = @this;
    return @this;
  }

  internal static unsafe void CWinApp_destructor(CWinApp* @this)
  {
    AfxGetModuleState()->m_pCurrentWinApp = null;
  }

  internal static unsafe void CWinApp_AddDocTemplate(CWinApp* @this, CSingleDocTemplate* pTemplate)
  {
    @this->m_pDocTemplate = pTemplate;
  }

  internal static unsafe void CWinApp_AddToRecentFileList(CWinApp* @this, char* lpszPathName)
  {
    string path = new string(lpszPathName);
    // The list here has no cap; MFC's CRecentFileList keeps at most its set number of entries.
    afxRecentFileList.Remove(path);
    afxRecentFileList.Insert(0, path);
  }

  internal static unsafe void CWinApp_OnFileNew(CWinApp* @this)
  {
    CSingleDocTemplate_OpenDocumentFile(@this->m_pDocTemplate, null);
  }

  internal static unsafe void CWinApp_OnFileOpen(CWinApp* @this)
  {
    OpenFileDialog dialog = new OpenFileDialog();
    if (dialog.ShowDialog() == DialogResult.OK)
    {
      CSingleDocTemplate_OpenDocumentFile(@this->m_pDocTemplate, dialog.FileName);
    }
  }

  internal static unsafe void CWinApp_OnAppExit(CWinApp* @this)
  {
    CWnd_DestroyWindow(@this->m_pMainWnd);
  }

  internal static unsafe void CWinApp_OnHelp(CWinApp* @this)
  {
    fixed (char* p = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QCE.hlp"))
    {
      HtmlHelpW(@this->m_pMainWnd->m_hWnd, p, 0u, null);
    }
  }

  // Runs the application: InitInstance, then the message loop, which hands each key to the main window's
  // PreTranslateMessage first.
  internal static unsafe int AfxWinMain()
  {
    // The result is always 0 and ExitInstance never runs; MFC's AfxWinMain returns what
    // ExitInstance gives, also when InitInstance fails.
    CWinApp* pApp = AfxGetApp();
    if (((delegate*<CWinApp*, int>)AfxVfn(pApp, AfxSlot.InitInstance))(pApp) == 0)
    {
      return 0;
    }
    Application.AddMessageFilter(new AfxMessageFilter());
    Application.Run((Form)AfxControl(pApp->m_pMainWnd));
    return 0;
  }

  class AfxMessageFilter : IMessageFilter
  {
    public unsafe bool PreFilterMessage(ref Message m)
    {
      CWnd* pMainWnd = AfxGetApp()->m_pMainWnd;
      // Only messages 256 and 260 reach PreTranslateMessage here; MFC's message loop offers each
      // queued message to it.
      if ((m.Msg != 256 && m.Msg != 260) || pMainWnd == null)
      {
        return false;
      }
      tagMSG msg = new tagMSG { message = (uint)m.Msg, wParam = (uint)m.WParam.ToInt64() };
      return ((delegate*<CWnd*, tagMSG*, int>)AfxVfn(pMainWnd, AfxSlot.PreTranslateMessage))(pMainWnd, &msg) != 0;
    }
  }

  internal static unsafe CSingleDocTemplate* CSingleDocTemplate_CSingleDocTemplate(CSingleDocTemplate* @this, uint nIDResource, CRuntimeClass* pDocClass, CRuntimeClass* pFrameClass, CRuntimeClass* pViewClass)
  {
    @this->m_nIDResource = nIDResource;
    @this->m_pDocClass = pDocClass;
    @this->m_pFrameClass = pFrameClass;
    @this->m_pViewClass = pViewClass;
    return @this;
  }

  internal static unsafe CDocument* CSingleDocTemplate_OpenDocumentFile(CSingleDocTemplate* @this, string lpszPathName)
  {
    CDocument* pDocument = @this->m_pOnlyDoc;
    if (pDocument == null)
    {
      pDocument = @this->m_pOnlyDoc = (CDocument*)CRuntimeClass_CreateObject(@this->m_pDocClass);
      CFrameWnd* pFrame = (CFrameWnd*)CRuntimeClass_CreateObject(@this->m_pFrameClass);
      AfxGetApp()->m_pMainWnd = (CWnd*)pFrame;
      if (CFrameWnd_LoadFrame(pFrame, @this->m_nIDResource) == 0)
      {
        return null;
      }
      CFrameWnd_CreateView(pFrame, @this->m_pViewClass, pDocument);
    }
    else if (CDocument_SaveModified(pDocument) == 0)
    {
      return null;
    }
    if (lpszPathName == null)
    {
      ((delegate*<CDocument*, void>)AfxVfn(pDocument, AfxSlot.DeleteContents))(pDocument);
      pDocument->m_bModified = 0;
      CDocument_SetPathName(pDocument, "");
    }
    else if (CDocument_DoFile(pDocument, lpszPathName, 1) == 0)
    {
      return null;
    }
    ((delegate*<CView*, void>)AfxVfn(pDocument->m_pView, AfxSlot.OnInitialUpdate))(pDocument->m_pView);
    return pDocument;
  }

  internal static unsafe CDocument* CDocument_CDocument(CDocument* @this)
  {
    void** vftable = AfxVtable(ref afxDocumentVtable, @this);
    vftable[AfxSlot.GetMessageMap] = (delegate*<CDocument*, AFX_MSGMAP*>)&CDocument_GetMessageMap;
    return @this;
  }

  internal static unsafe AFX_MSGMAP* CDocument_GetMessageMap(CDocument* @this)
  {
    return AfxMessageMap(ref afxDocumentMessageMap, null, AfxMsg(273u, 0u, 57603u, AfxSig.vv, (delegate*<CDocument*, void>)&CDocument_OnFileSave), AfxMsg(273u, 0u, 57604u, AfxSig.vv, (delegate*<CDocument*, void>)&CDocument_OnFileSaveAs));
  }

  internal static unsafe string CDocument_GetPathName(CDocument* @this)
  {
    string path = new string(CString_GetString(&@this->m_strPathName));
    // An empty path gives null here; MFC's GetPathName returns an empty string.
    return path == "" ? null : path;
  }

  internal static unsafe void CDocument_SetPathName(CDocument* @this, string lpszPathName)
  {
    fixed (char* p = lpszPathName)
    {
      __InternalSetAnnotatedCString(&@this->m_strPathName, p);
      AfxControl(AfxGetApp()->m_pMainWnd).Text = Path.GetFileName(CDocument_GetPathName(@this) ?? "Untitled") + " - " + AfxLoadString(AfxGetApp()->m_pDocTemplate->m_nIDResource);
      if (lpszPathName != "")
      {
        ((delegate*<CWinApp*, char*, void>)AfxVfn(AfxGetApp(), AfxSlot.AddToRecentFileList))(AfxGetApp(), p);
      }
    }
  }

  // Reads (CArchive load, 1) or writes (store, 0) the document through its Serialize; a file that can't be
  // opened leaves the document as it was.
  internal static unsafe int CDocument_DoFile(CDocument* @this, string lpszPathName, int nMode)
  {
    IDisposable file;
    try
    {
      file = nMode == 1 ? (IDisposable)new StreamReader(lpszPathName) : new StreamWriter(lpszPathName);
    }
    catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
    {
      AfxMessageBox(e.Message, 16u);
      return 0;
    }
    if (nMode == 1)
    {
      ((delegate*<CDocument*, void>)AfxVfn(@this, AfxSlot.DeleteContents))(@this);
    }
    CArchive ar = new CArchive { m_nMode = nMode, m_hFile = (int)GCHandle.ToIntPtr(GCHandle.Alloc(file)) };
    using (file)
    {
      ((delegate*<CDocument*, CArchive*, void>)AfxVfn(@this, AfxSlot.Serialize))(@this, &ar);
    }
    GCHandle.FromIntPtr((IntPtr)ar.m_hFile).Free();
    @this->m_bModified = 0;
    CDocument_SetPathName(@this, lpszPathName);
    return 1;
  }

  internal static unsafe int CDocument_DoSave(CDocument* @this, string lpszPathName)
  {
    if (lpszPathName == null)
    {
      SaveFileDialog dialog = new SaveFileDialog();
      if (dialog.ShowDialog() != DialogResult.OK)
      {
        return 0;
      }
      lpszPathName = dialog.FileName;
    }
    return CDocument_DoFile(@this, lpszPathName, 0);
  }

  internal static unsafe void CDocument_OnFileSave(CDocument* @this)
  {
    CDocument_DoSave(@this, CDocument_GetPathName(@this));
  }

  internal static unsafe void CDocument_OnFileSaveAs(CDocument* @this)
  {
    CDocument_DoSave(@this, null);
  }

  // A changed document asks first: Yes saves, No discards, Cancel (0) keeps all as it was.
  internal static unsafe int CDocument_SaveModified(CDocument* @this)
  {
    if (@this->m_bModified == 0)
    {
      return 1;
    }
    // The prompt is fixed text here; MFC's names the document in it.
    int nResult = AfxMessageBox("Save changes?", 51u);
    if (nResult == 6)
    {
      return CDocument_DoSave(@this, CDocument_GetPathName(@this));
    }
    return nResult == 2 ? 0 : 1;
  }

  /// <summary>
  /// Only the one view in m_pView gets OnUpdate, with no sender or hint; MFC's UpdateAllViews calls
  /// it on every view but the sender.
  /// </summary>
  internal static unsafe void CDocument_UpdateAllViews(CDocument* @this)
  {
    ((delegate*<CView*, void>)AfxVfn(@this->m_pView, AfxSlot.OnUpdate))(@this->m_pView);
  }

  internal static unsafe int CArchive_IsStoring(CArchive* @this)
  {
    return @this->m_nMode == 0 ? 1 : 0;
  }

  internal static unsafe int CArchive_ReadString(CArchive* @this, ATL.CString* rString)
  {
    string line = ((TextReader)GCHandle.FromIntPtr((IntPtr)@this->m_hFile).Target).ReadLine();
    if (line == null)
    {
      return 0;
    }
    fixed (char* p = line)
    {
      __InternalSetAnnotatedCString(rString, p);
    }
    return 1;
  }

  internal static unsafe void CArchive_WriteString(CArchive* @this, char* lpsz)
  {
    ((TextWriter)GCHandle.FromIntPtr((IntPtr)@this->m_hFile).Target).Write(new string(lpsz));
  }

  internal static unsafe void CObArray_SetAtGrow(CObArray* @this, int nIndex, CObject* newElement)
  {
    // Growth happens only when nIndex equals m_nSize, and capacity 0 becomes 4, then 12, then 28.
    // A larger index grows nothing here, while MFC's SetAtGrow enlarges the array to nIndex + 1
    // and nulls the gap.
    if (nIndex == @this->m_nSize)
    {
      if (@this->m_nSize == @this->m_nMaxSize)
      {
        @this->m_nMaxSize = @this->m_nMaxSize * 2 + 4;
        IntPtr cb = (IntPtr)(@this->m_nMaxSize * sizeof(CObject*));
        @this->m_pData = (CObject**)(@this->m_pData == null ? Marshal.AllocHGlobal(cb) : Marshal.ReAllocHGlobal((IntPtr)@this->m_pData, cb));
      }
      @this->m_nSize++;
    }
    @this->m_pData[nIndex] = newElement;
  }

  internal static unsafe void CObArray_RemoveAt(CObArray* @this, int nIndex)
  {
    // No range check here; MFC's RemoveAt throws through AfxThrowInvalidArgException on a bad
    // index.
    for (int i = nIndex + 1; i < @this->m_nSize; i++)
    {
      @this->m_pData[i - 1] = @this->m_pData[i];
    }
    @this->m_nSize--;
  }

  internal static unsafe void __InternalSetAnnotatedCString(ATL.CString* @this, char* pszSrc)
  {
    string value = new string(pszSrc);
    CString_destructor(@this);
    @this->m_pszData = (char*)Marshal.StringToHGlobalUni(value);
  }

  internal static unsafe char* CString_GetString(ATL.CString* @this)
  {
    if (@this->m_pszData == null)
    {
      @this->m_pszData = (char*)Marshal.StringToHGlobalUni("");
    }
    return @this->m_pszData;
  }

  internal static unsafe void CString_Format(ATL.CString* @this, uint nFormatID, uint n)
  {
    // Only %d is replaced, by n; CString::Format does full printf-style formatting.
    fixed (char* p = AfxLoadString(nFormatID).Replace("%d", n.ToString()))
    {
      __InternalSetAnnotatedCString(@this, p);
    }
  }

  internal static unsafe void CString_destructor(ATL.CString* @this)
  {
    Marshal.FreeHGlobal((IntPtr)@this->m_pszData);
    @this->m_pszData = null;
  }
}
