// Stand-in for the C++/CLI runtime: module start-up and shut-down state, exit tables, operator new/delete.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CrtImplementationDetails;

namespace CrtImplementationDetails
{
  internal struct LanguageSupport
  {
    internal int m_handle;
  }

  internal struct System__Object
  {
  }

  internal class ThisModule
  {
  }

  internal class Progress
  {
    internal enum State { NotStarted, Started, Finished }
  }

  internal enum __enative_startup_state { __uninitialized, __initializing, __initialized }

  internal class ModuleLoadException : Exception
  {
    internal ModuleLoadException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}

internal partial class Module1
{
  internal static uint __native_dllmain_reason = uint.MaxValue, __native_vcclrit_reason = uint.MaxValue;
  internal static bool _has_been_loaded, _is_domain_unload_called, _has_restarted_main_inside_coreclr, has_restarted_cexit;
  internal static __enative_startup_state __native_startup_state;
  internal static int sentinel_for_unload_events, unload_events_raised, initialized_appdomain_count, __global_lock, __reference_count_for_global_lock;
  internal static Progress.State startup_progress, __defer_cctor_cctor_do_initialization_no_failure_args, do_initialization, _has_restarted_cctor_inside_coreclr;
  internal static unsafe void* __onexitbegin_m, __onexitend_m, __onexitbegin_app_domain, __onexitend_app_domain;
  internal static uint __exit_list_size, __exit_list_size_app_domain;
  static readonly nint __security_cookie = new Random().Next() | 1;

  internal static bool IsAnMCppModuleFile()
  {
    return false;
  }

  internal static bool IsAnMCppMixedModuleFile()
  {
    return true;
  }

  internal static void has_failed_while_initializing_the_default_appdomain()
  {
  }

  internal static void __on_unload_for_current_appdomain(EventHandler handler)
  {
    AppDomain.CurrentDomain.DomainUnload += handler;
    AppDomain.CurrentDomain.ProcessExit += handler;
    sentinel_for_unload_events = 1;
  }

  internal static unsafe void* _encode_pointer(void* p)
  {
    return (void*)((nint)p ^ __security_cookie);
  }

  internal static unsafe void _default_domain_init(LanguageSupport* language_support)
  {
    __native_startup_state = __enative_startup_state.__initializing;
    _initatexit_m();
    _initatexit_app_domain();
    __native_startup_state = __enative_startup_state.__initialized;
    startup_progress = Progress.State.Finished;
    _has_been_loaded = true;
  }

  // Adds a global's destructor to the app-domain exit table, as the compiler does.
  internal static unsafe void _atexit_app_domain(delegate*<void> function)
  {
    void** end = (void**)_encode_pointer(__onexitend_app_domain);
    // A full table drops the function here; the C runtime's version enlarges the table instead.
    if ((nint)end - (nint)_encode_pointer(__onexitbegin_app_domain) < __exit_list_size_app_domain * 4)
    {
      *end = _encode_pointer(function);
      __onexitend_app_domain = _encode_pointer(end + 1);
    }
  }

  // Runs a table's callbacks last first, then frees it and releases the global lock.
  static unsafe void _run_exit_table(ref void* begin, void* end)
  {
    if (begin == null)
    {
      return;
    }
    void** first = (void**)_encode_pointer(begin);
    begin = null;
    for (void** p = (void**)_encode_pointer(end); --p >= first;)
    {
      ((delegate*<void>)_encode_pointer(*p))();
    }
    Marshal.FreeHGlobal((IntPtr)first);
    __global_lock_release_helper();
  }

  internal static unsafe void _app_exit_callback()
  {
    _run_exit_table(ref __onexitbegin_app_domain, __onexitend_app_domain);
  }

  internal static unsafe void _exit_callback()
  {
    _run_exit_table(ref __onexitbegin_m, __onexitend_m);
  }

  internal static void _cexit()
  {
    _exit_callback();
  }

  internal static void raise_on_process_exit()
  {
    _exit_callback();
  }

  internal static void throw_nested_module_load_exception(Exception innerException, Exception nestedException)
  {
    throw new ModuleLoadException(nestedException?.Message, innerException);
  }

  internal static void _raise_safe_exception(string message, Exception innerException)
  {
    throw new ModuleLoadException(message, innerException);
  }

  internal static object __global_lock_get_handle()
  {
    return __global_lock == 0 ? null : GCHandle.FromIntPtr((IntPtr)__global_lock).Target;
  }

  internal static void __global_lock_set_handle(object o)
  {
    __global_lock = (int)GCHandle.ToIntPtr(GCHandle.Alloc(o));
  }

  internal static void __global_lock_destruct_helper_if_required()
  {
    if (__global_lock != 0)
    {
      GCHandle.FromIntPtr((IntPtr)__global_lock).Free();
      __global_lock = 0;
    }
  }

  internal static unsafe void* operator_new(uint size)
  {
    // Memory comes back zeroed here, unlike C++ operator new, which leaves it uninitialized; a
    // failed allocation throws OutOfMemoryException, not std::bad_alloc.
    IntPtr p = Marshal.AllocHGlobal((int)size);
    Marshal.Copy(new byte[size], 0, p, (int)size);
    return (void*)p;
  }

  internal static unsafe void operator_delete(void* p)
  {
    Marshal.FreeHGlobal((IntPtr)p);
  }

  internal static unsafe void ___CxxCallUnwindDelDtor(delegate*<void*, void> pDtor, void* pThis)
  {
    pDtor(pThis);
  }
}
