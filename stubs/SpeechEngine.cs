// Stand-in for the speech engine, a host program these machines don't have. Its folder comes from the
// QCE_ENGINE_DIR environment variable (by default the engine folder beside QCE.exe) and holds its voice list,
// voices.txt (a voice a line), and its user dictionary, userdict.txt (word, a tab, phones, a line), which it
// replaces when told to. Without the folder it fails plainly.
using System;
using System.IO;

internal class SpeechEngine
{
  readonly string m_strFolder = Environment.GetEnvironmentVariable("QCE_ENGINE_DIR") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "engine");

  internal SpeechEngine()
  {
    if (!Directory.Exists(m_strFolder))
    {
      throw new DirectoryNotFoundException("The speech engine is not installed: " + m_strFolder + " is missing.");
    }
  }

  internal string[] GetVoices()
  {
    return File.ReadAllLines(Path.Combine(m_strFolder, "voices.txt"));
  }

  internal void SetUserDictionary(string[] entries)
  {
    File.WriteAllLines(Path.Combine(m_strFolder, "userdict.txt"), entries);
  }
}
