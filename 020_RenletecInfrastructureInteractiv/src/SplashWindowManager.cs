/*
 * Keeps one shared splash window in static state and drives its progress text. Create shows the
 * window over the main window and disables that owner; Destory hides it, re-enables the owner and
 * closes it later. Progress is an action with an optional step: PushAction and PopAction nest
 * actions on a stack, ActionContext pairs them through using, and SetStep refines the current
 * action. Every public call does nothing while no window exists.
 */
using Renletec.Common.Prism.Services;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using WPF = System.Windows;

namespace Renletec.Infrastructure.Interactivity
{
  /// <summary>
  /// Represents the singleton class for managing the shared splash window instance
  /// </summary>
  public sealed class SplashWindowManager
  {
    #region Splash Window Manager

    private static SplashWindowBase m_instance = null;

    private static string m_action = null;
    private static string m_step = null;

    private static readonly Stack<string> m_actionStack = new Stack<string>();

    private static readonly StringBuilder m_progressBuilder = new StringBuilder();

    public static void Create(SplashWindowBase instance, IApplicationService appService)
    {
      // A second Create while a window exists is ignored, including its instance argument.
      if (m_instance != null)
        return;

      m_instance = instance;
      m_instance.Owner = Application.Current.MainWindow;
      m_instance.Cursor = Cursors.AppStarting;

      UpdateVersion(appService);
      m_instance.Show();

      if (m_instance.Owner != null)
        m_instance.Owner.IsEnabled = false;
    }

    public static void Destory()
    {
      if (m_instance == null)
        return;

      var wnd = m_instance;
      // Cleared before hiding so calls made from here on do nothing.
      m_instance = null;

      wnd.Hide();
      if (wnd.Owner != null)
      {
        wnd.Owner.IsEnabled = true;
        wnd.Owner.Cursor = null;
        wnd.Owner.Focus();
      }

      // Closing is posted to the context captured in m_syncCtx instead of being done inline.
      m_syncCtx.Post(_ => { wnd.Close(); }, null);
    }

    public static void PushAction(string newAction)
    {
      if (m_instance == null)
        return;

      // The previous action, possibly null, is saved so that PopAction restores it; the step is
      // reset for the new action.
      m_actionStack.Push(m_action);
      m_action = newAction;
      m_step = string.Empty;

      UpdateProgress();
    }

    public static void PopAction()
    {
      if (m_instance == null)
        return;

      // An unbalanced pop leaves an empty action instead of throwing.
      m_action = (m_actionStack.Count > 0) ? m_actionStack.Pop() : string.Empty;
      m_step = string.Empty;

      UpdateProgress();
    }

    public static void SetStep(string step)
    {
      if (m_instance == null)
        return;

      m_step = step;
      UpdateProgress();
    }

    public static void Show(bool show)
    {
      if (m_instance == null)
        return;

      if (show)
      {
        m_instance.Visibility = Visibility.Visible;
        m_instance.Cursor = Cursors.AppStarting;
        if (m_instance.Owner != null)
        {
          m_instance.Owner.IsEnabled = false;
          m_instance.Owner.Cursor = Cursors.AppStarting;
        }
      }
      else
      {
        m_instance.Visibility = Visibility.Hidden;
        m_instance.Cursor = null;
        if (m_instance.Owner != null)
        {
          m_instance.Owner.IsEnabled = true;
          m_instance.Owner.Cursor = null;
        }
      }
    }

    public static void ShowExpirationMessage(bool show)
    {
      if (m_instance != null)
      {
        m_instance.ShowExpirationMessage = show;
        UpdateProgress();
      }
    }

    /// <summary>
    /// Composes the text: action "Loading" with no step gives "Loading...", and with step "modules"
    /// gives "Loading: modules"; a step alone is shown as is, and neither gives an empty text.
    /// </summary>
    private static void UpdateProgress()
    {
      m_progressBuilder.Clear();

      var hasAction = !string.IsNullOrEmpty(m_action);
      var hasStep = !string.IsNullOrEmpty(m_step);

      if (hasAction)
      {
        m_progressBuilder.Append(m_action);

        if (hasStep)
          m_progressBuilder.AppendFormat(": {0}", m_step);
        else
          m_progressBuilder.Append("...");
      }
      else if (hasStep)
      {
        m_progressBuilder.Append(m_step);
      }

      m_instance.ProgressText = m_progressBuilder.ToString();
      // Waits until the dispatcher has processed queued work above ContextIdle priority, such as
      // rendering, or until 100 ms have passed, so the new text can be drawn while the caller
      // keeps the thread busy.
      m_instance.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ContextIdle, kUIUpdateFrame, kUIFrameAction);
    }

    private static void UpdateVersion(IApplicationService appService)
    {
      if (string.IsNullOrEmpty(appService.SpecialBuild))
      {
        m_instance.VersionText = appService.ProductVersion.ToString(2);
      }
      else
      {
        m_instance.VersionText = $"Version: {appService.ProductVersion} {appService.SpecialBuild}";
      }
    }

    private static readonly TimeSpan kUIUpdateFrame = TimeSpan.FromMilliseconds(100);
    private static readonly Action kUIFrameAction = () => { };

    #endregion

    #region Action context

    public sealed class ActionContext : IDisposable
    {
      public ActionContext(string actionText)
      {
        SplashWindowManager.PushAction(actionText);
      }

      public void Dispose()
      {
        SplashWindowManager.PopAction();
        GC.SuppressFinalize(this);
      }
    }
    #endregion
    /// <summary>
    /// Captured from the thread that is current when the type's static fields are initialized.
    /// </summary>
    static SynchronizationContext m_syncCtx = SynchronizationContext.Current;
  }
}
