/*
 * The application object and the entry point. Main prepares the module's runtime state, creates
 * the single CQCEApp, queues its teardown among the app-domain exit functions and runs AfxWinMain,
 * then undoes the start-up in reverse. InitInstance ties the document, frame and view classes into
 * one template and opens an empty document.
 */
using System;
using CrtImplementationDetails;

internal struct CQCEApp
{
  internal CWinApp @base;
}

internal partial class Module1
{
  internal static unsafe CQCEApp* theApp;
  static unsafe void** CQCEApp_vftable;
  static unsafe AFX_MSGMAP* CQCEApp_messageMap;

  // The module's start-up, the application, then the module's shut-down.
  [STAThread]
  internal static unsafe int Main()
  {
    LanguageSupport languageSupport = new LanguageSupport();
    LanguageSupport* language_support = LanguageSupport_add_exe(&languageSupport);
    LanguageSupport_Initialize(language_support);
    setup_reasons_app_domain(language_support);
    if (IsAnExeFile())
    {
      OnInitExe(null);
    }
    // The CWinApp constructor records theApp in the module state, which has to happen before
    // AfxWinMain looks up the application.
    theApp = CQCEApp_CQCEApp((CQCEApp*)operator_new((uint)sizeof(CQCEApp)));
    _atexit_app_domain(&theApp_dynamic_atexit_destructor);
    int result = AfxWinMain();
    on_domain_unload(null, EventArgs.Empty);
    if (IsAnExeFile())
    {
      OnDestroyExe(null);
    }
    LanguageSupport_delete(language_support);
    return result;
  }

  internal static unsafe void theApp_dynamic_atexit_destructor()
  {
    CWinApp_destructor((CWinApp*)theApp);
    operator_delete(theApp);
    theApp = null;
  }

  internal static unsafe CQCEApp* CQCEApp_CQCEApp(CQCEApp* @this)
  {
    CWinApp_CWinApp((CWinApp*)@this);
    void** vftable = AfxVtable(ref CQCEApp_vftable, @this);
    vftable[AfxSlot.GetMessageMap] = (delegate*<CQCEApp*, AFX_MSGMAP*>)&CQCEApp_GetMessageMap;
    vftable[AfxSlot.InitInstance] = (delegate*<CQCEApp*, int>)&CQCEApp_InitInstance;
    vftable[AfxSlot.AddToRecentFileList] = (delegate*<CQCEApp*, char*, void>)&CQCEApp_AddToRecentFileList;
    return @this;
  }

  internal static unsafe AFX_MSGMAP* CQCEApp_GetThisMessageMap()
  {
    // Save and save-as are left to the document's map, and update, add and delete to the view's.
    return AfxMessageMap(ref CQCEApp_messageMap, null, AfxMsg(273u, 0u, 57664u, AfxSig.vv, (delegate*<CQCEApp*, void>)&CQCEApp_OnAppAbout), AfxMsg(273u, 0u, 57600u, AfxSig.vv, (delegate*<CWinApp*, void>)&CWinApp_OnFileNew), AfxMsg(273u, 0u, 57601u, AfxSig.vv, (delegate*<CWinApp*, void>)&CWinApp_OnFileOpen), AfxMsg(273u, 0u, 57665u, AfxSig.vv, (delegate*<CWinApp*, void>)&CWinApp_OnAppExit), AfxMsg(273u, 0u, 57670u, AfxSig.vv, (delegate*<CWinApp*, void>)&CWinApp_OnHelp));
  }

  internal static unsafe int CQCEApp_InitInstance(CQCEApp* @this)
  {
    // 128 goes to the frame: LoadFrame titles it with string 128, and PreTranslateMessage reads
    // accelerator table 128.
    CSingleDocTemplate* pDocTemplate = CSingleDocTemplate_CSingleDocTemplate((CSingleDocTemplate*)operator_new((uint)sizeof(CSingleDocTemplate)), 128u, CDictionaryDocument_cls(), CMainFrame_cls(), CQCEView_cls());
    CWinApp_AddDocTemplate((CWinApp*)@this, pDocTemplate);
    // With no document yet, this first call makes the document, frame and view and sets
    // m_pMainWnd.
    CWinApp_OnFileNew((CWinApp*)@this);
    if (((CWinApp*)@this)->m_pMainWnd == null)
    {
      return 0;
    }
    CWnd_ShowWindow(((CWinApp*)@this)->m_pMainWnd, 5);
    return 1;
  }

  internal static unsafe void CQCEApp_OnAppAbout(CQCEApp* @this)
  {
    CAboutDlg* aboutDlg = CAboutDlg_CAboutDlg((CAboutDlg*)operator_new((uint)sizeof(CAboutDlg)));
    // Each call shows a new modeless dialog from template 100. It is not freed here, because the
    // form's closing runs its destructor slot.
    CDialog_Create((CDialog*)aboutDlg, 100u, ((CWinApp*)@this)->m_pMainWnd);
  }
}
