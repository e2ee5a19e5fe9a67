/*
 * Wraps a managed SpeechEngine behind a native struct: Create stores a GCHandle to a new engine in
 * m_hEngine, the other calls turn it back into the engine, and CloseSpeech frees it along with the
 * failure text. Results are 1 on success and 0 on failure. Create must succeed before
 * SelectSpeaker or SetUserDictionary, since both read the handle.
 */
using System.IO;
using System.Runtime.InteropServices;

// The program's link to the speech engine; the reason of its last failure is the CString at 12.
[StructLayout(LayoutKind.Explicit, Size = 28)]
internal struct CSpeaker
{
  [FieldOffset(0)] internal int m_hEngine;
}

internal partial class Module1
{
  internal static unsafe CSpeaker* CSpeaker_CSpeaker(CSpeaker* @this)
  {
    return @this;
  }

  static unsafe int CSpeaker_Fail(CSpeaker* @this, string reason)
  {
    fixed (char* p = reason)
    {
      __InternalSetAnnotatedCString((ATL.CString*)((nint)@this + 12), p);
    }
    return 0;
  }

  static unsafe SpeechEngine CSpeaker_GetEngine(CSpeaker* @this)
  {
    return (SpeechEngine)GCHandle.FromIntPtr((System.IntPtr)@this->m_hEngine).Target;
  }

  internal static unsafe int CSpeaker_Create(CSpeaker* @this)
  {
    // Only an IOException becomes a failure, here and in SelectSpeaker; other exceptions
    // propagate.
    try
    {
      @this->m_hEngine = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new SpeechEngine()));
      return 1;
    }
    catch (IOException e)
    {
      return CSpeaker_Fail(@this, e.Message);
    }
  }

  internal static unsafe int CSpeaker_SelectSpeaker(CSpeaker* @this, CWnd* pWnd, int nID)
  {
    string[] voices;
    try
    {
      voices = CSpeaker_GetEngine(@this).GetVoices();
    }
    catch (IOException e)
    {
      return CSpeaker_Fail(@this, e.Message);
    }
    // An engine with no voices counts as a failure, so the control never gets an empty list.
    if (voices.Length == 0)
    {
      return CSpeaker_Fail(@this, "The speech engine has no voices.");
    }
    HWND__* hWnd = CWnd_GetDlgItem(pWnd, nID)->m_hWnd;
    foreach (string voice in voices)
    {
      fixed (char* p = voice)
      {
        SendMessageW(hWnd, 323u, 0u, p);
      }
    }
    SendMessageW(hWnd, 334u, 0u, 0);
    return 1;
  }

  internal static unsafe int CSpeaker_SetUserDictionary(CSpeaker* @this, CObArray* pWords)
  {
    string[] entries = new string[pWords->m_nSize];
    for (int i = 0; i < entries.Length; i++)
    {
      CCustomPronunciation* pEntry = (CCustomPronunciation*)pWords->m_pData[i];
      // Same word, tab, phones form as a line of the document's file, but without the line break.
      entries[i] = new string(CString_GetString(&pEntry->m_strWord)) + "\t" + new string(CString_GetString(&pEntry->m_strPhones));
    }
    // Nothing is caught here, unlike Create and SelectSpeaker; an empty array is still sent and 0
    // returned.
    CSpeaker_GetEngine(@this).SetUserDictionary(entries);
    return entries.Length;
  }

  internal static unsafe void CSpeaker_CloseSpeech(CSpeaker* @this)
  {
    // 0 means no handle was ever stored.
    if (@this->m_hEngine != 0)
    {
      GCHandle.FromIntPtr((System.IntPtr)@this->m_hEngine).Free();
    }
    CString_destructor((ATL.CString*)((nint)@this + 12));
  }
}
