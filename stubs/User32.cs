// Stand-in for user32 over Windows Forms: a window handle is its Control's Handle.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

internal struct HWND__
{
}

internal partial class Module1
{
  static readonly Dictionary<ushort, Icon> afxIcons = new Dictionary<ushort, Icon>();

  /// <summary>
  /// Width, height, type, load flags and instance are ignored here, and one icon per name is cached
  /// and reused, unlike Windows LoadImageW, which honours the requested size.
  /// </summary>
  internal static unsafe void* LoadImageW(void* hInst, ushort name, uint type, int cx, int cy, uint fuLoad)
  {
    if (!afxIcons.ContainsKey(name))
    {
      afxIcons[name] = new Icon(typeof(Module1).Assembly.GetManifestResourceStream(AfxFindResource("ICON " + name)[0][0]));
    }
    return (void*)afxIcons[name].Handle;
  }

  internal static unsafe int SendMessageW(HWND__* hWnd, uint msg, uint wParam, int lParam)
  {
    return SendMessageW(hWnd, msg, wParam, (void*)lParam);
  }

  internal static unsafe int SendMessageW(HWND__* hWnd, uint msg, uint wParam, void* lParam)
  {
    if (msg == 273u)
    {
      return AfxWndProc((CWnd*)afxMapHWND[(IntPtr)hWnd], msg, wParam, lParam);
    }
    Control control = Control.FromHandle((IntPtr)hWnd);
    ComboBox comboBox = control as ComboBox;
    PropertyInfo selection = control.GetType().GetProperty("SelectedText");
    switch (msg)
    {
      case 768u:
      case 769u:
        if ((string)selection.GetValue(control) != "")
        {
          Clipboard.SetText((string)selection.GetValue(control));
        }
        if (msg == 768u)
        {
          selection.SetValue(control, "");
        }
        return 0;
      case 770u:
        selection.SetValue(control, Clipboard.GetText());
        return 0;
      case 323u:
        return comboBox.Items.Add(new string((char*)lParam));
      case 327u:
        return comboBox.SelectedIndex;
      case 331u:
        comboBox.Items.Clear();
        return 0;
      case 334u:
        comboBox.SelectedIndex = (int)wParam;
        return (int)wParam;
    }
    // Any other message returns 0 here without reaching the control, unlike Windows, which hands
    // each message to the window procedure.
    return 0;
  }

  internal static unsafe int EnableWindow(HWND__* hWnd, int bEnable)
  {
    Control control = Control.FromHandle((IntPtr)hWnd);
    int wasDisabled = control.Enabled ? 0 : 1;
    control.Enabled = bEnable != 0;
    return wasDisabled;
  }

  internal static unsafe HWND__* GetFocus()
  {
    foreach (Form form in Application.OpenForms)
    {
      if (form.ActiveControl != null && form.ActiveControl.ContainsFocus)
      {
        return (HWND__*)form.ActiveControl.Handle;
      }
    }
    return null;
  }
}
