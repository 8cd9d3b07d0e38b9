/*
 * Asks the user whether to apply a template to a newly created drawer. It is meant to be shown by
 * an in-page host through IClosableInPageControl. Each button can save the answer and stop future
 * prompts, then raises CloseOutAction with true for yes or false for no.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Ext;
using weldeRel.GUI;

namespace melvaLia.GUI.Client {
  /// <summary>
  /// Interaction logic for UserControlApplyTemplateDialog.xaml
  /// </summary>
  public partial class UserControlApplyTemplateDialog : UserControl, IClosableInPageControl {
    public UserControlApplyTemplateDialog() {
      this.InitializeComponent();
    }

    public event Action<bool> CloseOutAction;
    /// <summary>
    /// The dialog result reaches whatever subscribed, such as the in-page host's close handler.
    /// With no subscriber, nothing happens.
    /// </summary>
    void CallClosing(bool dialogResult) {
      if (this.CloseOutAction != null)
        this.CloseOutAction(dialogResult);
    }

    public System.Windows.Window CurentWindow { get; set; }

    #region IClosableInPageControl

    /// <summary>
    /// The title always comes from the resource lookup. Assigned values are discarded.
    /// </summary>
    public string Title {
      get { return "ApplyTemplateToNewDrawerDialogTitle".GetStringFromResource(); }
      set { }
    }

    #endregion

    private void btnYes_Click(object sender, RoutedEventArgs e) {
      // IsChecked is a nullable bool, so an unchecked or indeterminate box leaves the settings
      // unchanged.
      if (this.cbxRememberAnswer.IsChecked.GetValueOrDefault()) {
        weldeRel.Settings.UserSettings.Instance.AskApplyTemplateOnNewDrawer = false;
        weldeRel.Settings.UserSettings.Instance.ApplyTemplateOnNewDrawer = true;
      }

      this.CallClosing(true);
    }

    private void btnNo_Click(object sender, RoutedEventArgs e) {
      if (this.cbxRememberAnswer.IsChecked.GetValueOrDefault()) {
        weldeRel.Settings.UserSettings.Instance.AskApplyTemplateOnNewDrawer = false;
        weldeRel.Settings.UserSettings.Instance.ApplyTemplateOnNewDrawer = false;
      }

      this.CallClosing(false);
    }
  }
}
