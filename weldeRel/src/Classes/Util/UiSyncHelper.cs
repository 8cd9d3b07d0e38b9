/*
 * Runs an action on the WPF application's dispatcher thread. It runs at once when the caller is
 * already on that thread. Otherwise it is queued at Background priority, either fire-and-forget or
 * blocking until it finishes.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace weldeRel.Classes.Util {
  public static class UiSyncHelper {
    public static void RunInUiThread(Action action, bool async = true) {
      var dispatcher = Application.Current.Dispatcher;
      if (dispatcher.CheckAccess()) {
        action();
      } else {
        if (async) {
          dispatcher.BeginInvoke(action, DispatcherPriority.Background);
        } else {
          dispatcher.Invoke(action, DispatcherPriority.Background);
        }
      }
    }
  }
}
