/*
 * The form view that edits the dictionary: its handlers read the word and phone boxes to add an
 * entry, drop the chosen one, or send the whole list to the speech engine. Each change marks the
 * document modified and calls UpdateAllViews, which comes back to OnUpdate to refill the word list
 * and the frame's count. A selected index sits at offset 152, set to -1 for none by the
 * constructor, and a CSpeaker pointer sits at 168.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Size = 180)]
internal struct CQCEView
{
  [FieldOffset(0)] internal CView @base;
}

internal partial class Module1
{
  static unsafe void** CQCEView_vftable;
  static unsafe CRuntimeClass* CQCEView_classCQCEView;
  static unsafe AFX_MSGMAP* CQCEView_messageMap;

  // The form is dialog template 101: combo 1006 (the words), edit 1007 (the phones), combo 1124 (the voices).
  internal static unsafe CQCEView* CQCEView_CQCEView(CQCEView* @this)
  {
    CView_CView((CView*)@this, 101u);
    void** vftable = AfxVtable(ref CQCEView_vftable, @this);
    vftable[AfxSlot.GetMessageMap] = (delegate*<CQCEView*, AFX_MSGMAP*>)&CQCEView_GetMessageMap;
    vftable[AfxSlot.PreCreateWindow] = (delegate*<CQCEView*, tagCREATESTRUCTW*, int>)&CQCEView_PreCreateWindow;
    vftable[AfxSlot.OnInitialUpdate] = (delegate*<CQCEView*, void>)&CQCEView_OnInitialUpdate;
    vftable[AfxSlot.OnUpdate] = (delegate*<CQCEView*, void>)&CQCEView_OnUpdate;
    *(int*)((nint)@this + 152) = -1;
    return @this;
  }

  internal static unsafe CRuntimeClass* CQCEView_OnRuntimeClass()
  {
    return AfxRuntimeClass(ref CQCEView_classCQCEView, "CQCEView", 180, (delegate*<CObject*>)&CQCEView_CreateObject);
  }

  internal static unsafe AFX_MSGMAP* CQCEView_GetThisMessageMap()
  {
    // AfxCreateDlgControls sends a selection change on combo 1006 as 66542, which AfxWndProc
    // splits into ID 1006 and code 1, so only that event reaches CheckSynthDone.
    return AfxMessageMap(ref CQCEView_messageMap, null, AfxMsg(273u, 1u, 1006u, AfxSig.vv, (delegate*<CQCEView*, void>)&CQCEView_CheckSynthDone), AfxMsg(273u, 0u, 32771u, AfxSig.vv, (delegate*<CQCEView*, void>)&CQCEView_OnFileUpdate), AfxMsg(273u, 0u, 32772u, AfxSig.vv, (delegate*<CQCEView*, void>)&CQCEView_OnWordAdd), AfxMsg(273u, 0u, 32773u, AfxSig.vv, (delegate*<CQCEView*, void>)&CQCEView_OnWordDelete), AfxMsg(273u, 0u, 57634u, AfxSig.vv, (delegate*<CQCEView*, void>)&CQCEView_OnEditCopy), AfxMsg(273u, 0u, 57635u, AfxSig.vv, (delegate*<CQCEView*, void>)&CQCEView_OnEditCut), AfxMsg(273u, 0u, 57637u, AfxSig.vv, (delegate*<CQCEView*, void>)&CQCEView_OnEditPaste));
  }

  internal static unsafe void CQCEView_OnUpdate(CQCEView* @this)
  {
    CDictionaryDocument* pDoc = (CDictionaryDocument*)((CView*)@this)->m_pDocument;
    HWND__* hWnd = CWnd_GetDlgItem((CWnd*)@this, 1006)->m_hWnd;
    SendMessageW(hWnd, 331u, 0u, 0);
    // Words go in array order, one message each, so the list follows m_aWords.
    for (int i = 0; i < pDoc->m_aWords.m_nSize; i++)
    {
      SendMessageW(hWnd, 323u, 0u, CString_GetString(&((CCustomPronunciation*)pDoc->m_aWords.m_pData[i])->m_strWord));
    }
    CQCEView_CheckSynthDone(@this);
    // This assumes the application's main window is the CMainFrame; the count passed is the number
    // of entries.
    CMainFrame_SetStatusBarText((CMainFrame*)AfxGetApp()->m_pMainWnd, (uint)pDoc->m_aWords.m_nSize);
  }

  internal static unsafe void CQCEView_OnWordAdd(CQCEView* @this)
  {
    CDictionaryDocument* pDoc = (CDictionaryDocument*)((CView*)@this)->m_pDocument;
    ATL.CString word = new ATL.CString();
    ATL.CString phones = new ATL.CString();
    CWnd_GetDlgItemTextW((CWnd*)@this, 1006, &word);
    CWnd_GetDlgItemTextW((CWnd*)@this, 1007, &phones);
    // An empty word adds nothing, but empty phones are accepted.
    if (*CString_GetString(&word) != '\0')
    {
      CDictionaryDocument_AddWord(pDoc, CString_GetString(&word), CString_GetString(&phones));
      CDocument_SetModifiedFlag((CDocument*)pDoc, 1);
      CDocument_UpdateAllViews((CDocument*)pDoc);
    }
    CString_destructor(&word);
    CString_destructor(&phones);
  }

  internal static unsafe void CQCEView_OnWordDelete(CQCEView* @this)
  {
    CDictionaryDocument* pDoc = (CDictionaryDocument*)((CView*)@this)->m_pDocument;
    int nIndex = *(int*)((nint)@this + 152);
    // With nothing chosen the index is -1, and Delete does nothing.
    if (nIndex >= 0)
    {
      // The pointer is read before RemoveAt shifts the later entries down, and the entry is freed
      // after that.
      CCustomPronunciation* pEntry = (CCustomPronunciation*)pDoc->m_aWords.m_pData[nIndex];
      CObArray_RemoveAt(&pDoc->m_aWords, nIndex);
      CCustomPronunciation_scalar_deleting_destructor(pEntry);
      CDocument_SetModifiedFlag((CDocument*)pDoc, 1);
      CDocument_UpdateAllViews((CDocument*)pDoc);
    }
  }

  internal static unsafe void CQCEView_OnFileUpdate(CQCEView* @this)
  {
    CSpeaker* pSpeaker = *(CSpeaker**)((nint)@this + 168);
    // Without a speaker at 168, only string 140 is shown and nothing is sent. Its flags of 48 are
    // split by AfxMessageBox into buttons 0 and icon 48.
    if (pSpeaker == null)
    {
      AfxMessageBox(AfxLoadString(140u), 48u);
      return;
    }
    ATL.CString message = new ATL.CString();
    // The entry count returned fills %d in string 141, so with 4 words the message shows 4.
    CString_Format(&message, 141u, (uint)CSpeaker_SetUserDictionary(pSpeaker, &((CDictionaryDocument*)((CView*)@this)->m_pDocument)->m_aWords));
    AfxMessageBox(CString_GetString(&message), 64u, 0u);
    CString_destructor(&message);
  }
}
