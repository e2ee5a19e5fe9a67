/*
 * Runs the QCE program in process and drives it through its Windows Forms controls. Start points
 * the engine folder at a fresh temporary directory holding two voices, builds theApp and runs
 * InitInstance, then keeps the main Form for the helpers that find menus, controls by numeric ID,
 * the toolbar and the status panes. Answer must be armed before any call that opens a modal
 * message box, because its timer is what clicks the button. The tests share static program state,
 * so the assembly attribute runs them one at a time, and Dispose closes every form between tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using CrtImplementationDetails;
using Xunit;

using static Module1;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public unsafe class QCETests : IDisposable
{
  /// <summary>
  /// Static because CountExit must be static to be passed as a function pointer.
  /// </summary>
  static int exits;
  /// <summary>
  /// xUnit builds a new instance for each test, so each test gets its own engine directory.
  /// </summary>
  readonly string engine = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
  Form frame;

  // Starts the program as Main does, up to the message loop.
  Form Start(bool withEngine = true)
  {
    // Set before the app is built, so the engine reads this folder when it is created.
    Environment.SetEnvironmentVariable("QCE_ENGINE_DIR", engine);
    File.WriteAllLines(Path.Combine(engine, "voices.txt"), new[] { "Anna", "Ben" });
    if (!withEngine)
    {
      // With the folder gone, the engine cannot start; Answer is armed first so the expected
      // message box cannot block InitInstance.
      Directory.Delete(engine, true);
      Answer("OK");
    }
    theApp = CQCEApp_CQCEApp((CQCEApp*)operator_new((uint)sizeof(CQCEApp)));
    // DoEvents lets pending window messages run before the frame's Form is looked up.
    Assert.Equal(1, CQCEApp_InitInstance(theApp));
    Application.DoEvents();
    return frame = (Form)AfxControl(AfxGetApp()->m_pMainWnd);
  }

  public void Dispose()
  {
    // Copied to an array because disposing a form removes it from OpenForms during the loop.
    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
    {
      form.Dispose();
    }
  }

  ToolStripMenuItem Menu(int menu, int item = -1)
  {
    // menu indexes the top-level menu and item its drop-down; for example, Menu(1, 0) is the first
    // Edit item, which AddWord clicks.
    ToolStripMenuItem top = (ToolStripMenuItem)frame.Controls.OfType<MenuStrip>().Single().Items[menu];
    return item < 0 ? top : (ToolStripMenuItem)top.DropDownItems[item];
  }

  Control Item(int id)
  {
    // Controls are named by their numeric ID, so 1006 finds the word combo box and 1007 the phones
    // box.
    return frame.Controls.Find(id.ToString(), true)[0];
  }

  ToolStrip Toolbar()
  {
    // The toolbar is reached through the main frame's strip control site, not through the frame's
    // Controls.
    return (ToolStrip)CWinFormsControlSite_get_Control(((CMainFrame*)AfxGetApp()->m_pMainWnd)->m_pStripControl);
  }

  string Pane(int index)
  {
    // Pane 0 holds the prompt or "Ready", pane 1 the word count.
    return frame.Controls.OfType<StatusStrip>().Single().Items[index].Text;
  }

  static void Answer(string button)
  {
    Timer timer = new Timer { Interval = 50 };
    timer.Tick += (sender, e) =>
    {
      foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
      {
        // Disposed on the first match, so each call clicks one box; "&" is removed because button
        // texts carry mnemonics.
        timer.Dispose();
        form.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
      }
    };
    timer.Start();
  }

  void AddWord(string word, string phones)
  {
    Item(1006).Text = word;
    Item(1007).Text = phones;
    Menu(1, 0).PerformClick();
  }

  static void Raise(string name, ToolStripItem item)
  {
    // The handlers are protected, so they are invoked through reflection.
    typeof(ToolStripItem).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, new object[] { EventArgs.Empty });
  }

  static int Translate(tagMSG* msg)
  {
    CWnd* pFrame = AfxGetApp()->m_pMainWnd;
    // Calls the frame's PreTranslateMessage through its virtual slot, as the message loop would; a
    // result of 1 means the message was handled.
    return ((delegate*<CWnd*, tagMSG*, int>)AfxVfn(pFrame, AfxSlot.PreTranslateMessage))(pFrame, msg);
  }

  static void CountExit()
  {
    exits++;
  }

  [Fact]
  public void StartShowsMenusToolbarAndCount()
  {
    Start();
    Assert.Equal("Untitled - QCE", frame.Text);
    Assert.Equal(new[] { "File", "Edit", "View", "Help" }, frame.Controls.OfType<MenuStrip>().Single().Items.Cast<ToolStripItem>().Select(i => i.Text));
    Assert.Equal(new[] { 6, 2, 1, 2 }, Enumerable.Range(0, 4).Select(i => Menu(i).DropDownItems.Count));
    Assert.Equal(new[] { "New", "Open", "Save", "", "Add", "Delete", "", "Help" }, Toolbar().Items.Cast<ToolStripItem>().Select(i => i.ToolTipText ?? ""));
    Assert.False(Toolbar().Items[5].Enabled);
    Assert.Equal("0 words", Pane(1));
  }

  [Fact]
  public void StartUpAndShutDownRunTheExitEntriesOnce()
  {
    LanguageSupport languageSupport = new LanguageSupport();
    // Registers, initializes and unloads in the order start-up and shutdown use, then checks that
    // the exit entry ran once and the counter and lock both return to zero.
    LanguageSupport_add_exe(&languageSupport);
    LanguageSupport_Initialize(&languageSupport);
    setup_reasons_app_domain(&languageSupport);
    Assert.Equal(1, initialized_appdomain_count);
    _atexit_app_domain(&CountExit);
    on_domain_unload(null, EventArgs.Empty);
    // The second unload must do nothing, so exits stays at 1.
    on_domain_unload(null, EventArgs.Empty);
    OnDestroyExe(null);
    LanguageSupport_delete(&languageSupport);
    Assert.Equal(1, exits);
    Assert.Equal(0, initialized_appdomain_count);
    Assert.Equal(0, __global_lock);
  }

  [Fact]
  public void OpenSaveAndTheSavePrompt()
  {
    Start();
    string path = Path.Combine(engine, "words.txt");
    // Each line is a word, a tab, then its phones.
    File.WriteAllLines(path, new[] { "one\tw ah n", "two\tt uw", "three\tth r iy" });
    CSingleDocTemplate_OpenDocumentFile(AfxGetApp()->m_pDocTemplate, path);
    Assert.Equal(new object[] { "one", "two", "three" }, ((ComboBox)Item(1006)).Items.Cast<object>());
    Assert.Equal("3 words", Pane(1));
    Assert.Equal("words.txt - QCE", frame.Text);
    AddWord("four", "f ao r");
    // File item 2 saves to the opened path; item 0 starts a new list and asks to save first:
    // Cancel keeps the five words and No drops them.
    Menu(0, 2).PerformClick();
    Assert.Equal(new[] { "one\tw ah n", "two\tt uw", "three\tth r iy", "four\tf ao r" }, File.ReadAllLines(path));
    AddWord("five", "f ay v");
    Answer("Cancel");
    Menu(0, 0).PerformClick();
    Assert.Equal("5 words", Pane(1));
    Answer("No");
    Menu(0, 0).PerformClick();
    Assert.Equal("0 words", Pane(1));
    Assert.Equal("Untitled - QCE", frame.Text);
    Answer("OK");
    Assert.True(CSingleDocTemplate_OpenDocumentFile(AfxGetApp()->m_pDocTemplate, Path.Combine(engine, "missing.txt")) == null);
  }

  [Fact]
  public void AddChooseAndDeleteWords()
  {
    Start();
    // An empty word is not added, so the count stays at 0.
    AddWord("", "x");
    Assert.Equal("0 words", Pane(1));
    AddWord("hello", "hh ah l ow");
    AddWord("world", "w er l d");
    Assert.Equal("2 words", Pane(1));
    Assert.True(Menu(1, 1).Enabled);
    ((ComboBox)Item(1006)).SelectedIndex = 0;
    // Choosing a word fills the phones box with its phones.
    Assert.Equal("hh ah l ow", Item(1007).Text);
    Menu(1, 1).PerformClick();
    Assert.Equal(new object[] { "world" }, ((ComboBox)Item(1006)).Items.Cast<object>());
    Assert.Equal("1 word", Pane(1));
    ((ComboBox)Item(1006)).SelectedIndex = 0;
    Menu(1, 1).PerformClick();
    Assert.Equal("0 words", Pane(1));
    // Delete is disabled once the list is empty.
    Assert.False(Menu(1, 1).Enabled);
  }

  [Fact]
  public void UpdateHandsTheWordsToTheEngine()
  {
    Start();
    // The voice combo box lists the lines of voices.txt in order.
    Assert.Equal(new object[] { "Anna", "Ben" }, ((ComboBox)Item(1124)).Items.Cast<object>());
    AddWord("hello", "hh ah l ow");
    AddWord("world", "w er l d");
    Answer("OK");
    // File item 4 hands the words to the engine, which writes them as word-tab-phones lines.
    Menu(0, 4).PerformClick();
    Assert.Equal(new[] { "hello\thh ah l ow", "world\tw er l d" }, File.ReadAllLines(Path.Combine(engine, "userdict.txt")));
  }

  [Fact]
  public void MissingEngineLeavesTheViewWithoutASpeaker()
  {
    Start(false);
    Assert.True(*(void**)((nint)((CFrameWnd*)AfxGetApp()->m_pMainWnd)->m_pViewActive + 168) == null);
    Assert.Empty(((ComboBox)Item(1124)).Items);
  }

  [Fact]
  public void ToolbarHoverTextAltAndShortcuts()
  {
    Start();
    // View item 0 toggles the toolbar, and its check mark follows.
    Menu(2, 0).PerformClick();
    Assert.False(Toolbar().Visible);
    Assert.False(Menu(2, 0).Checked);
    Raise("OnMouseEnter", Menu(1, 0));
    Assert.Equal("Adds a new word to the list", Pane(0));
    Raise("OnMouseLeave", Menu(1, 0));
    Assert.Equal("Ready", Pane(0));
    tagMSG msg = new tagMSG { message = 260u, wParam = 'E' };
    // Translating 'E' here opens the Edit drop-down.
    Assert.Equal(1, Translate(&msg));
    Assert.True(Menu(1).DropDown.Visible);
    Menu(1).HideDropDown();
    Item(1007).Text = "hh ah";
    ((TextBox)Item(1007)).SelectAll();
    Item(1007).Focus();
    // Needs xdotool and an X display: Ctrl is held down at the display level while 'C' and 'V' are
    // translated, then released.
    Process.Start("xdotool", "mousemove --window " + frame.Handle + " 200 100 keydown ctrl").WaitForExit();
    Application.DoEvents();
    msg = new tagMSG { message = 256u, wParam = 'C' };
    Translate(&msg);
    Item(1006).Focus();
    msg.wParam = 'V';
    // The selected phones text copied from box 1007 is pasted into the word combo box.
    Translate(&msg);
    Process.Start("xdotool", "keyup ctrl").WaitForExit();
    Assert.Equal("hh ah", Item(1006).Text);
  }

  [Fact]
  public void AboutBoxAndOnlineHelp()
  {
    Start();
    Menu(3, 1).PerformClick();
    Form about = Application.OpenForms.Cast<Form>().Single(f => f.Text == "About QCE");
    ((Button)about.Controls.Find("1", false)[0]).PerformClick();
    Assert.True(about.IsDisposed);
    Menu(3, 0).PerformClick();
    // Help shows the text of QCE.hlp from the program's base directory in a form titled "Help".
    Assert.Equal(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QCE.hlp")), Application.OpenForms.Cast<Form>().Single(f => f.Text == "Help").Controls[0].Text);
  }
}
