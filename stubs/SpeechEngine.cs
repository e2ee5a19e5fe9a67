// Stand-in for the speech engine, a host program. Its folder ($QCE_ENGINE_DIR, by default engine/ beside
// QCE.exe) holds voices.txt, a voice a line, and the user dictionary userdict.txt, which it replaces.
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
