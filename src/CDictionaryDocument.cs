/*
 * Keeps the dictionary as an array of CCustomPronunciation entries that the document owns. AddWord
 * allocates and appends one, DeleteContents frees them all, and Serialize turns them into text
 * lines and back. CDocument_DoFile runs DeleteContents before a load, so the loading branch only
 * appends. The view and CSpeaker read m_aWords directly.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Size = 1156)]
internal struct CDictionaryDocument
{
  [FieldOffset(0)] internal CDocument @base;
  [FieldOffset(40)] internal CObArray m_aWords;
}

internal partial class Module1
{
  static unsafe void** CDictionaryDocument_vftable;
  static unsafe CRuntimeClass* CDictionaryDocument_classCDictionaryDocument;

  internal static unsafe CDictionaryDocument* CDictionaryDocument_CDictionaryDocument(CDictionaryDocument* @this)
  {
    CDocument_CDocument((CDocument*)@this);
    void** vftable = AfxVtable(ref CDictionaryDocument_vftable, @this);
    vftable[AfxSlot.Serialize] = (delegate*<CDictionaryDocument*, CArchive*, void>)&CDictionaryDocument_Serialize;
    vftable[AfxSlot.DeleteContents] = (delegate*<CDictionaryDocument*, void>)&CDictionaryDocument_DeleteContents;
    return @this;
  }

  internal static unsafe CRuntimeClass* CDictionaryDocument_OnRuntimeClass()
  {
    // 1156 must equal the StructLayout Size above.
    return AfxRuntimeClass(ref CDictionaryDocument_classCDictionaryDocument, "CDictionaryDocument", 1156, (delegate*<CObject*>)&CDictionaryDocument_CreateObject);
  }

  internal static unsafe void CDictionaryDocument_AddWord(CDictionaryDocument* @this, char* lpszWord, char* lpszPhones)
  {
    CCustomPronunciation* pEntry = CCustomPronunciation_CCustomPronunciation((CCustomPronunciation*)CObject_operator_new((uint)sizeof(CCustomPronunciation)));
    CCustomPronunciation_SetWordData(pEntry, lpszWord);
    CCustomPronunciation_SetPhoneData(pEntry, lpszPhones);
    // There is no check for a repeated word, so the same word can be stored twice.
    CObArray_Add(&@this->m_aWords, (CObject*)pEntry);
  }

  // One entry a line: the word, a tab, the phones.
  internal static unsafe void CDictionaryDocument_Serialize(CDictionaryDocument* @this, CArchive* ar)
  {
    ATL.CString line = new ATL.CString();
    if (CArchive_IsStoring(ar) != 0)
    {
      for (int i = 0; i < @this->m_aWords.m_nSize; i++)
      {
        CCustomPronunciation* pEntry = (CCustomPronunciation*)@this->m_aWords.m_pData[i];
        fixed (char* p = new string(CString_GetString(&pEntry->m_strWord)) + "\t" + new string(CString_GetString(&pEntry->m_strPhones)) + "\n")
        {
          CArchive_WriteString(ar, p);
        }
      }
    }
    else
    {
      while (CArchive_ReadString(ar, &line) != 0)
      {
        // The added tab gives every line at least two fields. "hello" yields the word "hello" with
        // empty phones, an empty line adds an entry with an empty word, and "a\tb\tc" keeps only
        // "b" as the phones.
        string[] fields = (new string(CString_GetString(&line)) + "\t").Split('\t');
        fixed (char* lpszWord = fields[0], lpszPhones = fields[1])
        {
          CDictionaryDocument_AddWord(@this, lpszWord, lpszPhones);
        }
      }
    }
    CString_destructor(&line);
  }

  internal static unsafe void CDictionaryDocument_DeleteContents(CDictionaryDocument* @this)
  {
    // Freeing from the end means RemoveAt shifts nothing. The entry is destroyed before its slot
    // goes, while the pointer can still be read.
    while (@this->m_aWords.m_nSize > 0)
    {
      CCustomPronunciation_scalar_deleting_destructor((CCustomPronunciation*)@this->m_aWords.m_pData[@this->m_aWords.m_nSize - 1]);
      CObArray_RemoveAt(&@this->m_aWords, @this->m_aWords.m_nSize - 1);
    }
  }
}
