/// <summary>
/// One dictionary entry, a word and its phone string, stored as a CObject in the document's array
/// and freed through its scalar deleting destructor.
/// </summary>
internal struct CCustomPronunciation
{
  internal CObject @base;
  internal ATL.CString m_strWord, m_strPhones;
}

internal partial class Module1
{
  static unsafe void** CCustomPronunciation_vftable;
  static unsafe CRuntimeClass* CCustomPronunciation_classCCustomPronunciation;

  internal static unsafe CCustomPronunciation* CCustomPronunciation_CCustomPronunciation(CCustomPronunciation* @this)
  {
    // All entries share one table, built on the first construction from the object's current vfptr
    // and reused after that.
    void** vftable = AfxVtable(ref CCustomPronunciation_vftable, @this);
    vftable[AfxSlot.Serialize] = (delegate*<CObject*, CArchive*, void>)&CCustomPronunciation_Serialize;
    vftable[AfxSlot.Destructor] = (delegate*<CCustomPronunciation*, void>)&CCustomPronunciation_scalar_deleting_destructor;
    return @this;
  }

  internal static unsafe void CCustomPronunciation_scalar_deleting_destructor(CCustomPronunciation* @this)
  {
    CString_destructor(&@this->m_strWord);
    CString_destructor(&@this->m_strPhones);
    CObject_operator_delete(@this);
  }

  internal static unsafe CRuntimeClass* CCustomPronunciation_OnRuntimeClass()
  {
    // No creation function is given, so CRuntimeClass_CreateObject can't build this class; entries
    // come from CDictionaryDocument_AddWord instead.
    return AfxRuntimeClass(ref CCustomPronunciation_classCCustomPronunciation, "CCustomPronunciation", sizeof(CCustomPronunciation), null);
  }
}
