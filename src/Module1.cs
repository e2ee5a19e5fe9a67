/*
 * Supports a mixed native/managed module's load and unload, and builds the main frame's menu,
 * toolbar and status bar for a word-and-pronunciation editor. At load, LanguageSupport_add_exe
 * puts a GCHandle into the native object's first slot. Each setup step stores a failure message in
 * that handle, so that when initialization throws, get_reason_for_managed_exception reports the
 * step that failed. Appdomain and process exit callbacks run through a shared counter, a one-shot
 * unload guard and a reference-counted global lock. The frame's menu and toolbar get every click
 * handler from one proxy per frame. SetStatusBarText and ControlToolStrip find items by position,
 * so CMainFrame_MainMenu and CMainFrame_ToolStrip must run before them.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using CrtImplementationDetails;
using Microsoft.VisualC.MFC;
using msclr.delegate_map.@internal;

internal partial class Module1
{
  /// <summary>
  /// Returns true when the dllmain reason still holds the all-ones value, or when the vcclrit
  /// reason has been set to anything else. Otherwise it returns true only for a dllmain reason
  /// other than 0 and 1. Example: a dllmain reason of 1 with the vcclrit reason at uint.MaxValue
  /// gives false.
  /// </summary>
  internal static bool IsAnExeFile()
  {
    if (__native_dllmain_reason == uint.MaxValue)
    {
      return true;
    }
    if (__native_vcclrit_reason != uint.MaxValue)
    {
      return true;
    }
    return __native_dllmain_reason != 1u && __native_dllmain_reason != 0u;
  }

  internal static unsafe int OnInitExe(void* cookie)
  {
    GC.KeepAlive(2147483647);
    return 0;
  }

  internal static bool IsAnAspxFile()
  {
    // True in either of two cases. One is a C++ module that has not yet been loaded. The other is
    // a mixed module whose domain unload has not been called and whose native startup is still
    // uninitialized.
    return (IsAnMCppModuleFile() && !_has_been_loaded) || (IsAnMCppMixedModuleFile() && !_is_domain_unload_called && __native_startup_state == __enative_startup_state.__uninitialized);
  }

  internal static void on_process_detach_cleanup()
  {
    // With the sentinel at zero, on_domain_unload skips all of its work, so no unload callbacks or
    // process exit are raised after this.
    sentinel_for_unload_events = 0;
  }

  internal static void del_m()
  {
    // Zeroing re-arms the one-shot guard in on_domain_unload. That method swaps this field to 1,
    // so only the first unload after each reset runs callbacks.
    unload_events_raised = 0;
  }

  internal static void reset__has_restarted_main()
  {
    _has_restarted_main_inside_coreclr = false;
  }

  internal static void reset_native_startup_for_clr_restart()
  {
    startup_progress = Progress.State.NotStarted;
  }

  internal static void dowhile_condition()
  {
    __defer_cctor_cctor_do_initialization_no_failure_args = Progress.State.NotStarted;
  }

  internal static void reset__native_startup_lock()
  {
    do_initialization = Progress.State.NotStarted;
  }

  internal static void reset_native_startup_for_restart()
  {
    _has_restarted_cctor_inside_coreclr = Progress.State.NotStarted;
  }

  internal static unsafe void setup_reasons(LanguageSupport* language_support)
  {
    // The message must be stored before the step it describes, so a failure inside that step
    // reports this text. setup_reasons_helper reads the handle slot, so LanguageSupport_add_exe
    // must already have filled it.
    setup_reasons_helper((System__Object*)language_support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
    has_failed_while_initializing_the_default_appdomain();
  }

  [DebuggerStepThrough]
  internal static unsafe void setup_reasons_app_domain(LanguageSupport* language_support)
  {
    setup_reasons_helper((System__Object*)language_support, "The C++ module failed to load during registration for the unload events.\n");
    // The reason is recorded first, so that if registering on_domain_unload fails, the reported
    // message names the registration.
    __on_unload_for_current_appdomain(new EventHandler(on_domain_unload));
  }

  internal static void initializing_in_default_appdomain_raise_on_exit()
  {
    _app_exit_callback();
  }

  internal static unsafe int OnDestroyExe(void* cookie)
  {
    // The exit callback runs first and the loaded flag is cleared. Only after that, and only when
    // has_restarted_cexit is set, do _cexit and the reset of native startup happen.
    _exit_callback();
    _has_been_loaded = false;
    if (has_restarted_cexit)
    {
      _cexit();
      __native_startup_state = __enative_startup_state.__uninitialized;
      // Clearing the flag stops a second call from running _cexit again until something sets the
      // flag once more.
      has_restarted_cexit = false;
    }
    _is_domain_unload_called = false;
    return 0;
  }

  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  [PrePrepareMethod]
  internal static void on_domain_unload(object source, EventArgs arguments)
  {
    // Both conditions must hold: the sentinel is armed and this is the first raise since the last
    // reset. Interlocked.Exchange sets the guard to 1 atomically, so two concurrent unload events
    // cannot both pass.
    if (sentinel_for_unload_events != 0 && Interlocked.Exchange(ref unload_events_raised, 1) == 0)
    {
      // The count is decremented before the callbacks run, and only the domain that brings it to
      // zero also raises process exit. Example: with two initialized domains, the first unload
      // takes 2 to 1 and raises only the appdomain exit.
      bool flag = Interlocked.Decrement(ref initialized_appdomain_count) == 0;
      _app_exit_callback();
      if (flag)
      {
        raise_on_process_exit();
      }
    }
  }

  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  [DebuggerStepThrough]
  internal static unsafe void LanguageSupport_Cleanup(LanguageSupport* language_support, Exception innerException)
  {
    try
    {
      // Undoes the increment made in LanguageSupport_Initialize, using the same rule as
      // on_domain_unload: the last domain out also raises process exit.
      bool flag = Interlocked.Decrement(ref initialized_appdomain_count) == 0;
      initializing_in_default_appdomain_raise_on_exit();
      if (flag)
      {
        raise_on_process_exit();
      }
    }
    catch (Exception exType)
    {
      // A failure during cleanup is thrown nested with the original initialization exception, so
      // both are reported.
      throw_nested_module_load_exception(innerException, exType);
    }
    catch
    {
      // Covers thrown objects that are not Exception instances; there is no cleanup exception to
      // pass, so it passes null.
      throw_nested_module_load_exception(innerException, null);
    }
  }

  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  [DebuggerStepThrough]
  internal static unsafe void LanguageSupport_Initialize(LanguageSupport* language_support)
  {
    // Records whether the domain count was raised, so the catch blocks undo the increment only
    // when it actually happened.
    bool flag = false;
    RuntimeHelpers.PrepareConstrainedRegions();
    try
    {
      setup_reasons_helper((System__Object*)language_support, "The C++ module failed to load.\n");
      RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
      }
      finally
      {
        // The increment sits in the finally of an empty try inside a constrained region. Finally
        // blocks are not interrupted by a thread abort, so the count and the flag change together.
        Interlocked.Increment(ref initialized_appdomain_count);
        flag = true;
      }
      // Any exception from here on is caught below, after the count has already been raised, so
      // cleanup must run.
      _default_domain_init(language_support);
    }
    catch (Exception exType)
    {
      if (flag)
      {
        LanguageSupport_Cleanup(language_support, exType);
      }
      // Raises with whatever reason was most recently stored in the handle, wrapping the caught
      // exception.
      _raise_safe_exception(get_reason_for_managed_exception((System__Object*)language_support), exType);
    }
    catch
    {
      if (flag)
      {
        LanguageSupport_Cleanup(language_support, null);
      }
      _raise_safe_exception(get_reason_for_managed_exception((System__Object*)language_support), null);
    }
  }

  internal static unsafe LanguageSupport* LanguageSupport_add_exe(LanguageSupport* language_support)
  {
    // Must run before any setup_reasons_helper or get_reason_for_managed_exception call on the
    // same object, because they read the handle it stores.
    handle_init((System__Object*)language_support);
    return language_support;
  }

  internal static unsafe void LanguageSupport_delete(LanguageSupport* language_support)
  {
    handle_free((System__Object*)language_support);
  }

  [DebuggerStepThrough]
  internal static unsafe System__Object* handle_init(System__Object* p)
  {
    // The handle starts with a null target. Its integer value is written into the first 4 bytes of
    // the native object, the slot that the reason helpers and handle_free all read.
    IntPtr handle = (IntPtr)GCHandle.Alloc(null);
    *(int*)p = (int)handle.ToPointer();
    return p;
  }

  [DebuggerStepThrough]
  internal static unsafe void handle_free(System__Object* p)
  {
    // Rebuilds the handle from the stored slot, frees it, and then zeroes the slot, so the object
    // no longer refers to a freed handle.
    IntPtr ptr = new IntPtr(*(int*)p);
    GCHandle gCHandle = (GCHandle)ptr;
    gCHandle.Free();
    *(int*)p = 0;
  }

  [DebuggerStepThrough]
  internal static unsafe System__Object* setup_reasons_helper(System__Object* p, string s)
  {
    IntPtr ptr = new IntPtr(*(int*)p);
    GCHandle gCHandle = (GCHandle)ptr;
    // Replaces any earlier message; only the last reason stored is kept.
    gCHandle.Target = s;
    return p;
  }

  internal static unsafe string get_reason_for_managed_exception(System__Object* p)
  {
    IntPtr ptr = new IntPtr(*(int*)p);
    GCHandle gCHandle = (GCHandle)ptr;
    // Returns null if no reason has been stored since handle_init, because the handle was
    // allocated with a null target.
    return (string)gCHandle.Target;
  }

  [DebuggerStepThrough]
  internal static unsafe ValueType __global_lock_check_for_ptr_to_delete()
  {
    // A zero slot means no lock handle has been recorded, and the method returns null. Otherwise
    // it returns the rebuilt GCHandle, boxed.
    if (__global_lock != 0)
    {
      IntPtr ptr = new IntPtr(__global_lock);
      return GCHandle.FromIntPtr(ptr);
    }
    return null;
  }

  [DebuggerStepThrough]
  internal static bool __global_lock_is_there_a_handle()
  {
    return __global_lock_get_handle() != null;
  }

  [DebuggerStepThrough]
  internal static unsafe void __global_lock_alloc()
  {
    // Only the first caller creates the lock object and sets the count to zero. Every call,
    // including the first, then adds one. Example: three calls leave the count at 3.
    if (!__global_lock_is_there_a_handle())
    {
      object o = new object();
      __global_lock = 0;
      __global_lock_set_handle(o);
      __reference_count_for_global_lock = 0;
    }
    __reference_count_for_global_lock = __reference_count_for_global_lock + 1;
  }

  [DebuggerStepThrough]
  internal static bool __global_lock_enter()
  {
    bool result = false;
    if (__global_lock_is_there_a_handle())
    {
      // Callers must pair this with __global_lock_exit. Both only act when a handle exists, so a
      // true result from one implies the other will also act.
      Monitor.Enter(__global_lock_get_handle());
      result = true;
    }
    return result;
  }

  [DebuggerStepThrough]
  internal static bool __global_lock_exit()
  {
    bool result = false;
    if (__global_lock_is_there_a_handle())
    {
      Monitor.Exit(__global_lock_get_handle());
      result = true;
    }
    return result;
  }

  [DebuggerStepThrough]
  internal static bool __global_lock_add_helper()
  {
    __global_lock_alloc();
    return __global_lock_is_there_a_handle();
  }

  [DebuggerStepThrough]
  internal static void __global_lock_release_helper()
  {
    // Each release takes one reference. When the count returns to zero, as after three releases
    // following three allocs, the lock is destroyed.
    __reference_count_for_global_lock = __reference_count_for_global_lock - 1;
    if (__reference_count_for_global_lock == 0)
    {
      __global_lock_destruct_helper_if_required();
    }
  }

  [DebuggerStepThrough]
  internal static unsafe int _initatexit_m()
  {
    int result = 0;
    // The exit list is set up only if the global lock handle exists after taking a reference; the
    // method returns 1 on success and 0 otherwise.
    if (__global_lock_add_helper())
    {
      // 128 bytes for 32 entries gives 4 bytes per function pointer entry.
      IntPtr intPtr = Marshal.AllocHGlobal(128);
      __onexitbegin_m = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
      // Begin equal to end marks an empty list; the begin pointer is kept encoded by
      // _encode_pointer.
      __onexitend_m = __onexitbegin_m;
      __exit_list_size = 32u;
      result = 1;
    }
    return result;
  }

  [DebuggerStepThrough]
  internal static unsafe int _initatexit_app_domain()
  {
    // Same setup as _initatexit_m for the appdomain list, except that it returns 1 whether or not
    // the lock handle exists.
    if (__global_lock_add_helper())
    {
      IntPtr intPtr = Marshal.AllocHGlobal(128);
      __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
      __onexitend_app_domain = __onexitbegin_app_domain;
      __exit_list_size_app_domain = 32u;
    }
    return 1;
  }

  [DebuggerStepThrough]
  internal static ModuleHandle __get_module_handle_helper()
  {
    return typeof(ThisModule).Module.ModuleHandle;
  }

  [DebuggerStepThrough]
  internal static unsafe delegate*<void*> __get_user_PE_entry_point_helper(delegate*<void*> methodToken)
  {
    IntPtr functionPointer;
    RuntimeMethodHandle runtimeMethodHandle;
    ModuleHandle moduleHandle = __get_module_handle_helper();
    // The pointer argument is used as a metadata token in this module. It is resolved to a method,
    // and that method's native function pointer is returned.
    runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
    functionPointer = runtimeMethodHandle.GetFunctionPointer();
    return (delegate*<void*>)functionPointer.ToPointer();
  }

  internal static unsafe CRuntimeClass* CCustomPronunciation_cls()
  {
    return CCustomPronunciation_OnRuntimeClass();
  }

  internal static unsafe void CCustomPronunciation_SetWordData(CCustomPronunciation* @this, char* lpszInWord)
  {
    // Copies the word text into m_strWord; SetPhoneData does the same for m_strPhones.
    __InternalSetAnnotatedCString(&@this->m_strWord, lpszInWord);
  }

  internal static unsafe void CCustomPronunciation_SetPhoneData(CCustomPronunciation* @this, char* lpszInPhones)
  {
    __InternalSetAnnotatedCString(&@this->m_strPhones, lpszInPhones);
  }

  /// <summary>
  /// Empty body, so dumping writes nothing for this type; AssertValid and Serialize below are empty
  /// too, and Serialize neither reads nor writes the archive.
  /// </summary>
  internal static unsafe void CCustomPronunciation_Dump(CObject* @this, CDumpContext* dc)
  {
  }

  internal static unsafe void CCustomPronunciation_AssertValid(CObject* @this)
  {
  }

  internal static unsafe void CCustomPronunciation_Serialize(CObject* @this, CArchive* ar)
  {
  }

  internal static unsafe void CObject_operator_delete(void* p)
  {
    operator_delete(p);
  }

  internal static unsafe CObject* CDictionaryDocument_CreateObject()
  {
    // Allocates 1156 bytes and runs the constructor in place. A null allocation returns null
    // without constructing anything.
    CDictionaryDocument* ptr = (CDictionaryDocument*)operator_new(1156u);
    bool flag = false;
    CDictionaryDocument* result;
    try
    {
      if (ptr != null)
      {
        result = CDictionaryDocument_CDictionaryDocument(ptr);
      }
      else
      {
        result = null;
      }
      // The flag is set only after the constructor returns. If the constructor throws, the finally
      // block releases the raw memory through CObject_operator_delete, so the allocation is not
      // leaked.
      flag = true;
    }
    finally
    {
      if (!flag)
      {
        ___CxxCallUnwindDelDtor(&CObject_operator_delete, ptr);
      }
    }
    return (CObject*)result;
  }

  internal static unsafe CRuntimeClass* CDictionaryDocument_cls()
  {
    return CDictionaryDocument_OnRuntimeClass();
  }

  internal static unsafe void CDocument_SetModifiedFlag(CDocument* @this, int bModified)
  {
    @this->m_bModified = bModified;
  }

  internal static unsafe int CDocument_GetModifiedFlag(CDocument* @this)
  {
    return @this->m_bModified;
  }

  internal static unsafe CWinApp* AfxGetApp()
  {
    return AfxGetModuleState()->m_pCurrentWinApp;
  }

  /// <summary>
  /// Appends by writing at index m_nSize through SetAtGrow, which grows the array when the index
  /// equals the size.
  /// </summary>
  internal static unsafe int CObArray_Add(CObArray* @this, CObject* newElement)
  {
    // Example: with three elements, the new element is written at index 3 and 3 is returned.
    int nIndex = @this->m_nSize;
    CObArray_SetAtGrow(@this, nIndex, newElement);
    return nIndex;
  }

  internal static unsafe void* CObject_operator_new(uint nSize)
  {
    return operator_new(nSize);
  }

  internal static unsafe CObject* CMainFrame_CreateObject()
  {
    // Same construct-or-release pattern as CDictionaryDocument_CreateObject, with 732 bytes.
    CMainFrame* ptr = (CMainFrame*)operator_new(732u);
    bool flag = false;
    CMainFrame* result;
    try
    {
      if (ptr != null)
      {
        result = CMainFrame_CMainFrame(ptr);
      }
      else
      {
        result = null;
      }
      flag = true;
    }
    finally
    {
      if (!flag)
      {
        ___CxxCallUnwindDelDtor(&CObject_operator_delete, ptr);
      }
    }
    return (CObject*)result;
  }

  internal static unsafe CRuntimeClass* CMainFrame_cls()
  {
    return CMainFrame_OnRuntimeClass();
  }

  internal static unsafe AFX_MSGMAP* CMainFrame_GetMessageMap(CMainFrame* @this)
  {
    return CMainFrame_GetThisMessageMap();
  }

  internal static unsafe void CWinFormsMenuControl_destructor(CWinFormsMenuControl* @this)
  {
    CWnd_destructor((CWnd*)@this);
  }

  internal static unsafe void CWinFormsStripControl_destructor(CWinFormsStripControl* @this)
  {
    CWnd_destructor((CWnd*)@this);
  }

  internal static unsafe int CMainFrame_PreCreateWindow(CMainFrame* @this, tagCREATESTRUCTW* cs)
  {
    *(int*)((nint)cs + 32) = 13565952;
    int result;
    // Normalizes the base result: any nonzero value becomes 1.
    if (CFrameWnd_PreCreateWindow((CFrameWnd*)@this, cs) != 0)
    {
      result = 1;
    }
    else
    {
      result = 0;
    }
    return result;
  }

  internal static unsafe int CMainFrame_PreTranslateMessage(CMainFrame* @this, tagMSG* pMsg)
  {
    ToolStripMenuItem toolStripMenuItem;
    IEnumerator enumerator;
    IDisposable disposable;
    CWinFormsControlSite* m_pFormsControl;
    // Acts only when the 32-bit field at offset 4 of the message equals 260; every other message
    // goes straight to the base frame handler.
    if (*(int*)((nint)pMsg + 4) == 260)
    {
      m_pFormsControl = @this->m_pFormsControl;
      Control control = null;
      if (m_pFormsControl != null)
      {
        control = CWinFormsControlSite_get_Control(m_pFormsControl);
      }
      // Walks the top-level menu items. Each one is cast to ToolStripMenuItem, which holds for
      // every item that CMainFrame_MainMenu adds.
      enumerator = ((ToolStrip)control).Items.GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          toolStripMenuItem = (ToolStripMenuItem)enumerator.Current;
          // Compares the upper-cased first letter of the item text with the low 16 bits of the
          // field at offset 8. Example: a value equal to the code of 'E' matches "Edit" and opens
          // its drop-down.
          if (char.ToUpper(toolStripMenuItem.Text[0]) == (ushort)(*(int*)((nint)pMsg + 8)))
          {
            toolStripMenuItem.ShowDropDown();
            if (toolStripMenuItem.HasDropDownItems)
            {
              toolStripMenuItem.DropDownItems[0].Select();
            }
            // Returning 1 consumes the message, so the base handler does not see it; only the
            // first matching item is opened.
            return 1;
          }
        }
      }
      finally
      {
        // The enumerator is disposed on every exit, including the early return.
        disposable = enumerator as IDisposable;
        if (disposable != null)
        {
          disposable.Dispose();
        }
      }
    }
    return CFrameWnd_PreTranslateMessage((CFrameWnd*)@this, pMsg);
  }

  internal static unsafe void CMainFrame_MainMenu(CMainFrame* @this)
  {
    ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem();
    toolStripMenuItem.Text = "File";
    ToolStripMenuItem topItem;
    ToolStripMenuItem toolStripMenuItem2;
    ToolStripMenuItem toolStripMenuItem3;
    CWinFormsControlSite* m_pFormsControl2;
    CWinFormsControlSite* m_pFormsControl3 = @this->m_pFormsControl;
    Control control = null;
    if (m_pFormsControl3 != null)
    {
      control = CWinFormsControlSite_get_Control(m_pFormsControl3);
    }
    ((ToolStrip)control).Items.Add((ToolStripItem)toolStripMenuItem);
    // Every handler comes from the one per-frame proxy factory, at offset 212 in the frame.
    CMainFrame_AddMenuItem(@this, toolStripMenuItem, "&New", "Ctrl+N", 130u, new EventHandler(delegate_proxy_factory_get_proxy((delegate_proxy_factory*)((nint)@this + 212), @this).File_New_Click), "Creates an empty file");
    CMainFrame_AddMenuItem(@this, toolStripMenuItem, "&Open", "Ctrl+O", 131u, new EventHandler(delegate_proxy_factory_get_proxy((delegate_proxy_factory*)((nint)@this + 212), @this).File_Open_Click), "Opens an existing dictionary file");
    CMainFrame_AddMenuItem(@this, toolStripMenuItem, "&Save", "Ctrl+S", 132u, new EventHandler(delegate_proxy_factory_get_proxy((delegate_proxy_factory*)((nint)@this + 212), @this).File_Save_Click), "Saves the current word list");
    CMainFrame_AddMenuItem(@this, toolStripMenuItem, "Save &As...", "", 0u, new EventHandler(delegate_proxy_factory_get_proxy((delegate_proxy_factory*)((nint)@this + 212), @this).File_SaveAs_Click), "Saves the current word list to a new file");
    CMainFrame_AddMenuItem(@this, toolStripMenuItem, "&Update AT&&T Natural Voices", "", 0u, new EventHandler(delegate_proxy_factory_get_proxy((delegate_proxy_factory*)((nint)@this + 212), @this).File_Update_Click), "Updates Natural Voices with new user dictionary");
    CMainFrame_AddMenuItem(@this, toolStripMenuItem, "E&xit", "Alt+F4", 0u, new EventHandler(delegate_proxy_factory_get_proxy((delegate_proxy_factory*)((nint)@this + 212), @this).File_Exit_Click), "Terminates the program");
    toolStripMenuItem2 = new ToolStripMenuItem();
    toolStripMenuItem2.Text = "Edit";
    CWinFormsControlSite* m_pFormsControl4 = @this->m_pFormsControl;
    Control control3 = null;
    if (m_pFormsControl4 != null)
    {
      control3 = CWinFormsControlSite_get_Control(m_pFormsControl4);
    }
    ((ToolStrip)control3).Items.Add((ToolStripItem)toolStripMenuItem2);
    CMainFrame_AddMenuItem(@this, toolStripMenuItem2, "&Add", "", 138u, new EventHandler(delegate_proxy_factory_get_proxy((delegate_proxy_factory*)((nint)@this + 212), @this).Word_Add_Click), "Adds a new word to the list");
    CMainFrame_AddMenuItem(@this, toolStripMenuItem2, "&Delete", "", 139u, new EventHandler(delegate_proxy_factory_get_proxy((delegate_proxy_factory*)((nint)@this + 212), @this).Word_Delete_Click), "Removes the current word from the list");
    ((ToolStripMenuItem)toolStripMenuItem2.DropDownItems[1]).Enabled = false;
    toolStripMenuItem3 = new ToolStripMenuItem();
    toolStripMenuItem3.Text = "View";
    CWinFormsControlSite* m_pFormsControl5 = @this->m_pFormsControl;
    Control control4 = null;
    if (m_pFormsControl5 != null)
    {
      control4 = CWinFormsControlSite_get_Control(m_pFormsControl5);
    }
    ((ToolStrip)control4).Items.Add((ToolStripItem)toolStripMenuItem3);
    CMainFrame_AddMenuItem(@this, toolStripMenuItem3, "&Toolbar", "", 0u, new EventHandler(delegate_proxy_factory_get_proxy((delegate_proxy_factory*)((nint)@this + 212), @this).View_Toolbar_Click), "Hides/Shows the toolbar");
    ((ToolStripMenuItem)toolStripMenuItem3.DropDownItems[0]).Checked = true;
    topItem = new ToolStripMenuItem();
    topItem.Text = "Help";
    m_pFormsControl2 = @this->m_pFormsControl;
    Control control5 = null;
    if (m_pFormsControl2 != null)
    {
      control5 = CWinFormsControlSite_get_Control(m_pFormsControl2);
    }
    ((ToolStrip)control5).Items.Add((ToolStripItem)topItem);
    CMainFrame_AddMenuItem(@this, topItem, "&Online Help", "", 164u, new EventHandler(delegate_proxy_factory_get_proxy((delegate_proxy_factory*)((nint)@this + 212), @this).Help_How_Click), "Displays QDS online help system");
    CMainFrame_AddMenuItem(@this, topItem, "&About", "", 0u, new EventHandler(delegate_proxy_factory_get_proxy((delegate_proxy_factory*)((nint)@this + 212), @this).Help_About_Click), "Displays version of program");
  }

  internal static unsafe void CMainFrame_ToolStrip(CMainFrame* @this)
  {
    // Button order becomes New 0, Open 1, Save 2, separator 3, Add 4, Delete 5, separator 6, Help
    // 7. The Items[5] lookups here and in SetStatusBarText depend on that order.
    delegate_proxy_factory* delegateMap = (delegate_proxy_factory*)((nint)@this + 212);
    CMainFrame_AddToolStripButton(@this, "New", 130u, new EventHandler(delegate_proxy_factory_get_proxy(delegateMap, @this).File_New_Click));
    CMainFrame_AddToolStripButton(@this, "Open", 131u, new EventHandler(delegate_proxy_factory_get_proxy(delegateMap, @this).File_Open_Click));
    CMainFrame_AddToolStripButton(@this, "Save", 132u, new EventHandler(delegate_proxy_factory_get_proxy(delegateMap, @this).File_Save_Click));
    CWinFormsControlSite* m_pFormsControl = @this->m_pStripControl;
    Control control = null;
    if (m_pFormsControl != null)
    {
      control = CWinFormsControlSite_get_Control(m_pFormsControl);
    }
    ((ToolStrip)control).Items.Add((ToolStripItem)new ToolStripSeparator());
    CMainFrame_AddToolStripButton(@this, "Add", 138u, new EventHandler(delegate_proxy_factory_get_proxy(delegateMap, @this).Word_Add_Click));
    CMainFrame_AddToolStripButton(@this, "Delete", 139u, new EventHandler(delegate_proxy_factory_get_proxy(delegateMap, @this).Word_Delete_Click));
    CWinFormsControlSite* m_pFormsControl2 = @this->m_pStripControl;
    Control control2 = null;
    if (m_pFormsControl2 != null)
    {
      control2 = CWinFormsControlSite_get_Control(m_pFormsControl2);
    }
    ((ToolStripButton)((ToolStrip)control2).Items[5]).Enabled = false;
    CWinFormsControlSite* m_pFormsControl3 = @this->m_pStripControl;
    Control control3 = null;
    if (m_pFormsControl3 != null)
    {
      control3 = CWinFormsControlSite_get_Control(m_pFormsControl3);
    }
    ((ToolStrip)control3).Items.Add((ToolStripItem)new ToolStripSeparator());
    CMainFrame_AddToolStripButton(@this, "Help", 164u, new EventHandler(delegate_proxy_factory_get_proxy(delegateMap, @this).Help_How_Click));
  }

  internal static unsafe void CMainFrame_AddMenuItem(CMainFrame* @this, ToolStripMenuItem topItem, string text, string shortcutkey, uint icon, EventHandler eh, string name)
  {
    ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem();
    toolStripMenuItem.Text = text;
    toolStripMenuItem.Name = name;
    // An empty shortcut string leaves the display string unset. The display string is only shown
    // text and does not bind any key.
    if (shortcutkey.Length > 0)
    {
      toolStripMenuItem.ShortcutKeyDisplayString = shortcutkey;
    }
    delegate_proxy_factory* ptr;
    // An icon id of 0 means the item gets no image.
    if (icon != 0)
    {
      // Loads the resource with id icon from the current module instance at default size. The
      // handle goes to Bitmap.FromHicon, so it is treated as an icon.
      IntPtr intPtr = (IntPtr)LoadImageW(AfxGetModuleState()->m_hCurrentInstanceHandle, (ushort)icon, 1u, 0, 0, 0u);
      toolStripMenuItem.Image = (Image)Bitmap.FromHicon(intPtr);
    }
    toolStripMenuItem.Click += eh;
    ptr = (delegate_proxy_factory*)((nint)@this + 212);
    // Mouse enter and leave handlers come from the same per-frame proxy as the click handlers.
    toolStripMenuItem.MouseLeave += new EventHandler(delegate_proxy_factory_get_proxy(ptr, @this).OnItemMouseLeave);
    toolStripMenuItem.MouseEnter += new EventHandler(delegate_proxy_factory_get_proxy(ptr, @this).OnItemMouseEnter);
    topItem.DropDownItems.Add((ToolStripItem)toolStripMenuItem);
  }

  internal static unsafe void CMainFrame_AddToolStripButton(CMainFrame* @this, string tooltip, uint icon, EventHandler eh)
  {
    ToolStripButton toolStripButton = new ToolStripButton();
    // Buttons are a fixed 25 by 25 pixels, and ImageScaling None keeps the icon at its own size.
    System.Drawing.Size size = new System.Drawing.Size(25, 25);
    toolStripButton.Size = size;
    toolStripButton.ToolTipText = tooltip;
    // Unlike menu items, every button loads an image; each caller passes a nonzero id.
    IntPtr intPtr = (IntPtr)LoadImageW(AfxGetModuleState()->m_hCurrentInstanceHandle, (ushort)icon, 1u, 0, 0, 0u);
    toolStripButton.Image = (Image)Bitmap.FromHicon(intPtr);
    toolStripButton.ImageScaling = ToolStripItemImageScaling.None;
    toolStripButton.Click += eh;
    CWinFormsControlSite* m_pFormsControl = @this->m_pStripControl;
    Control control = null;
    if (m_pFormsControl != null)
    {
      control = CWinFormsControlSite_get_Control(m_pFormsControl);
    }
    ((ToolStrip)control).Items.Add((ToolStripItem)toolStripButton);
  }

  internal static unsafe void CMainFrame_OnSize(CMainFrame* @this, uint nType, int cx, int cy)
  {
    CFrameWnd_OnSize((CFrameWnd*)@this, nType, cx, cy);
    // The status bar is embedded at offset 220 of the frame. Pane widths are recomputed only once
    // its window exists, because m_hWnd is null before creation.
    CWnd* statusBar = (CWnd*)((nint)@this + 220);
    if (statusBar != null && statusBar->m_hWnd != null)
    {
      CMainFrame_SetStatusBarPanelWidths(@this);
    }
  }

  internal static unsafe void CMainFrame_SetStatusBarText(CMainFrame* @this, uint nCount)
  {
    // One word uses string resource 136. Any other count, including 0, formats resource 134 with
    // the count. Example: nCount 5 formats 134 with 5.
    if (nCount == 1)
    {
      CString_Format((ATL.CString*)((nint)@this + 724), 136u, 1u);
    }
    else
    {
      CString_Format((ATL.CString*)((nint)@this + 724), 134u, nCount);
    }
    // The formatted text, kept in the CString at offset 724, is shown in pane 1. Widths are then
    // recomputed, because the text length may have changed.
    CStatusBar_SetPaneText((CStatusBar*)((nint)@this + 220), 1, new string(CString_GetString((ATL.CString*)((nint)@this + 724))));
    CMainFrame_SetStatusBarPanelWidths(@this);
    ToolStripMenuItem toolStripMenuItem;
    ToolStripButton toolStripButton;
    CWinFormsControlSite* m_pFormsControl = @this->m_pFormsControl;
    Control control = null;
    if (m_pFormsControl != null)
    {
      control = CWinFormsControlSite_get_Control(m_pFormsControl);
    }
    toolStripMenuItem = (ToolStripMenuItem)((ToolStripMenuItem)((ToolStrip)control).Items[1]).DropDownItems[1];
    CWinFormsControlSite* m_pFormsControl2 = @this->m_pStripControl;
    Control control2 = null;
    if (m_pFormsControl2 != null)
    {
      control2 = CWinFormsControlSite_get_Control(m_pFormsControl2);
    }
    toolStripButton = (ToolStripButton)((ToolStrip)control2).Items[5];
    // The Delete menu item and the Delete button are enabled together exactly when there is at
    // least one word.
    if (nCount != 0)
    {
      toolStripMenuItem.Enabled = true;
      toolStripButton.Enabled = true;
    }
    else
    {
      toolStripMenuItem.Enabled = false;
      toolStripButton.Enabled = false;
    }
  }

  internal static unsafe void CMainFrame_ControlToolStrip(CMainFrame* @this, object sender, EventArgs e)
  {
    CWinFormsControlSite* m_pFormsControl;
    ToolStripMenuItem toolStripMenuItem;
    CWinFormsControlSite* m_pStripControl;
    CWinFormsControlSite* m_pStripControl2 = @this->m_pStripControl;
    Control control = null;
    if (m_pStripControl2 != null)
    {
      control = CWinFormsControlSite_get_Control(m_pStripControl2);
    }
    // Toggles the toolbar: it is hidden if visible and shown if hidden.
    bool flag = !control.Visible;
    m_pFormsControl = @this->m_pStripControl;
    Control control2 = null;
    if (m_pFormsControl != null)
    {
      control2 = CWinFormsControlSite_get_Control(m_pFormsControl);
    }
    control2.Visible = flag;
    // Pane widths are recomputed after the toolbar's visibility changes.
    CMainFrame_SetStatusBarPanelWidths(@this);
    CWinFormsControlSite* m_pFormsControl3 = @this->m_pFormsControl;
    Control control3 = null;
    if (m_pFormsControl3 != null)
    {
      control3 = CWinFormsControlSite_get_Control(m_pFormsControl3);
    }
    toolStripMenuItem = (ToolStripMenuItem)((ToolStripMenuItem)((ToolStrip)control3).Items[2]).DropDownItems[0];
    m_pStripControl = @this->m_pStripControl;
    Control control4 = null;
    if (m_pStripControl != null)
    {
      control4 = CWinFormsControlSite_get_Control(m_pStripControl);
    }
    // The View > Toolbar check is read back from the toolbar's actual visibility instead of from
    // the flag, so the two stay in step.
    if (control4.Visible)
    {
      toolStripMenuItem.Checked = true;
    }
    else
    {
      toolStripMenuItem.Checked = false;
    }
  }

  /// <summary>
  /// Returns one proxy per frame, created lazily. The GCHandle stored 4 bytes into the factory
  /// holds it, so every menu item and button handler binds to the same proxy instance.
  /// </summary>
  internal static unsafe CMainFrame.delegate_proxy_type delegate_proxy_factory_get_proxy(delegate_proxy_factory* @this, CMainFrame* pNativeTarget)
  {
    IntPtr ptr = new IntPtr(*(int*)((nint)@this + 4));
    // Only the first call creates the proxy, bound to pNativeTarget; later calls return that proxy
    // and ignore the pNativeTarget they pass.
    if (((GCHandle)ptr).Target == null)
    {
      CMainFrame.delegate_proxy_type target = new CMainFrame.delegate_proxy_type(pNativeTarget);
      IntPtr ptr2 = new IntPtr(*(int*)((nint)@this + 4));
      GCHandle val = (GCHandle)ptr2;
      val.Target = target;
    }
    IntPtr ptr3 = new IntPtr(*(int*)((nint)@this + 4));
    GCHandle val2 = (GCHandle)ptr3;
    return (CMainFrame.delegate_proxy_type)val2.Target;
  }

  [DebuggerStepThrough]
  internal static unsafe void DelegateHandle_destructor(DelegateHandle* @this)
  {
    // Frees the handle stored in the first 4 bytes and zeroes the slot.
    IntPtr ptr = new IntPtr(*(int*)@this);
    GCHandle val = (GCHandle)ptr;
    val.Free();
    *(int*)@this = 0;
  }

  internal static unsafe void CWnd_EnableWindow(CWnd* @this)
  {
    EnableWindow(@this->m_hWnd, 1);
  }

  internal static unsafe void CWnd_DisableWindow(CWnd* @this)
  {
    EnableWindow(@this->m_hWnd, 0);
  }

  internal static unsafe void CWnd_DoDataExchange(CWnd* @this, CDataExchange* pDX)
  {
  }

  internal static unsafe void CControlCreationInfoEx_destructor(CControlCreationInfoEx* @this)
  {
    // The handle here lives at offset 4; it is freed and the slot is then zeroed.
    GCHandle val = (GCHandle)new IntPtr(*(int*)((nint)@this + 4));
    val.Free();
    *(int*)((nint)@this + 4) = 0;
  }

  internal static unsafe Control CWinFormsControlSite_get_Control(CWinFormsControlSite* @this)
  {
    Control result;
    // The handle at offset 240 targets a CWinFormsEventsHelper whose m_pControl is the hosted
    // control. A null control ends in AfxThrowInvalidArgException instead of being returned.
    IntPtr ptr = new IntPtr(*(int*)((nint)@this + 240));
    GCHandle val = (GCHandle)ptr;
    result = ((CWinFormsEventsHelper)val.Target).m_pControl;
    IntPtr ptr2 = new IntPtr(*(int*)((nint)@this + 240));
    GCHandle val2 = (GCHandle)ptr2;
    if (val2.Target == null || result == null)
    {
      AfxThrowInvalidArgException();
    }
    return result;
  }

  internal static unsafe AFX_MSGMAP* CQCEApp_GetMessageMap(CQCEApp* @this)
  {
    return CQCEApp_GetThisMessageMap();
  }

  internal static unsafe void CQCEApp_AddToRecentFileList(CQCEApp* @this, char* lpszPathName)
  {
    CWinApp_AddToRecentFileList((CWinApp*)@this, lpszPathName);
  }

  internal static unsafe void CAboutDlg_scalar_deleting_destructor(CAboutDlg* @this)
  {
    CDialog_destructor((CDialog*)@this);
  }

  internal static unsafe void CAboutDlg_DoDataExchange(CAboutDlg* @this, CDataExchange* pDX)
  {
  }

  internal static unsafe int CDialog_Create(CDialog* @this, uint nIDTemplate, CWnd* pParentWnd)
  {
    // Passes the template id in the pointer argument, the integer-resource form that Win32 accepts
    // for resource names.
    return CDialog_Create(@this, (char*)(ushort)nIDTemplate, pParentWnd);
  }

  internal static unsafe CObject* CQCEView_CreateObject()
  {
    // Same construct-or-release pattern as the other CreateObject methods, with 180 bytes.
    CQCEView* ptr = (CQCEView*)operator_new(180u);
    bool flag = false;
    CQCEView* result;
    try
    {
      if (ptr != null)
      {
        result = CQCEView_CQCEView(ptr);
      }
      else
      {
        result = null;
      }
      flag = true;
    }
    finally
    {
      if (!flag)
      {
        ___CxxCallUnwindDelDtor(&CObject_operator_delete, ptr);
      }
    }
    return (CObject*)result;
  }

  internal static unsafe CRuntimeClass* CQCEView_cls()
  {
    return CQCEView_OnRuntimeClass();
  }

  internal static unsafe AFX_MSGMAP* CQCEView_GetMessageMap(CQCEView* @this)
  {
    return CQCEView_GetThisMessageMap();
  }

  internal static unsafe void CQCEView_DoDataExchange(CQCEView* @this, CDataExchange* pDX)
  {
  }

  internal static unsafe int CQCEView_PreCreateWindow(CQCEView* @this, tagCREATESTRUCTW* cs)
  {
    return CView_PreCreateWindow((CView*)@this, cs);
  }

  internal static unsafe void CQCEView_OnInitialUpdate(CQCEView* @this)
  {
    CView_OnInitialUpdate((CView*)@this);
    // The speaker pointer lives at offset 168. It is created only when that slot is empty, so
    // repeated initial updates reuse one speaker.
    if (*(CSpeaker**)((nint)@this + 168) == null)
    {
      CSpeaker* ptr;
      CSpeaker* ptr2;
      // Allocates 28 bytes. If the constructor throws, the raw memory is freed before the
      // exception leaves.
      CSpeaker* ptr3 = (CSpeaker*)operator_new(28u);
      bool flag = false;
      try
      {
        if (ptr3 != null)
        {
          ptr2 = CSpeaker_CSpeaker(ptr3);
        }
        else
        {
          ptr2 = null;
        }
        flag = true;
      }
      finally
      {
        if (!flag)
        {
          operator_delete(ptr3);
        }
      }
      *(CSpeaker**)((nint)@this + 168) = ptr2;
      // If creation fails, the message is taken from the CString at offset 12 of the speaker and
      // shown with style 48. The speaker is then closed and deleted, and the slot is cleared, so
      // the next initial update tries again.
      if (CSpeaker_Create(ptr2) == 0)
      {
        AfxMessageBox(CString_GetString((ATL.CString*)((nint)(*(CSpeaker**)((nint)@this + 168)) + 12)), 48u, 0u);
        ptr = *(CSpeaker**)((nint)@this + 168);
        if (ptr != null)
        {
          CSpeaker_CloseSpeech(ptr);
          operator_delete(ptr);
        }
        *(CSpeaker**)((nint)@this + 168) = null;
      }
      else if (CSpeaker_SelectSpeaker(*(CSpeaker**)((nint)@this + 168), (CWnd*)@this, 1124) == 0)
      {
        AfxMessageBox(CString_GetString((ATL.CString*)((nint)(*(CSpeaker**)((nint)@this + 168)) + 12)), 48u, 0u);
        ptr = *(CSpeaker**)((nint)@this + 168);
        if (ptr != null)
        {
          CSpeaker_CloseSpeech(ptr);
          operator_delete(ptr);
        }
        *(CSpeaker**)((nint)@this + 168) = null;
      }
    }
  }

  internal static unsafe int CQCEView_OnSynthDone(CQCEView* @this, uint wParam, int lParam)
  {
    // Ignores its arguments and always returns 0.
    return 0;
  }

  internal static unsafe void CQCEView_CheckSynthDone(CQCEView* @this)
  {
    // The result is stored at offset 152 of the view, and the phones edit shows that word's phones.
    HWND__* m_hWnd = CWnd_GetDlgItem((CWnd*)@this, 1006)->m_hWnd;
    *(int*)((nint)@this + 152) = SendMessageW(m_hWnd, 327u, 0u, 0);
    // A negative result leaves the phones edit unchanged. Any other value indexes the document's
    // m_aWords directly, so the list order must match the array order.
    if (*(int*)((nint)@this + 152) >= 0)
    {
      CWnd_SetDlgItemTextW((CWnd*)@this, 1007, CString_GetString(&((CCustomPronunciation*)((CDictionaryDocument*)((CView*)@this)->m_pDocument)->m_aWords.m_pData[*(int*)((nint)@this + 152)])->m_strPhones));
    }
  }

  internal static unsafe void CQCEView_OnEditCopy(CQCEView* @this)
  {
    // Acts on whichever window has focus, not only edits. The cast to CEdit does not check the
    // window's type, and the message is sent to any focused window.
    CEdit* ptr = (CEdit*)CWnd_FromHandle(GetFocus());
    if (ptr != null)
    {
      SendMessageW(ptr->m_hWnd, 769u, 0u, 0);
    }
  }

  internal static unsafe void CQCEView_OnEditPaste(CQCEView* @this)
  {
    // Same focus-based dispatch as OnEditCopy, sending message 770 instead.
    CEdit* ptr = (CEdit*)CWnd_FromHandle(GetFocus());
    if (ptr != null)
    {
      SendMessageW(ptr->m_hWnd, 770u, 0u, 0);
    }
  }

  internal static unsafe void CQCEView_OnEditCut(CQCEView* @this)
  {
    // Same focus-based dispatch as OnEditCopy, sending message 768 instead.
    CEdit* ptr = (CEdit*)CWnd_FromHandle(GetFocus());
    if (ptr != null)
    {
      SendMessageW(ptr->m_hWnd, 768u, 0u, 0);
    }
  }
}
