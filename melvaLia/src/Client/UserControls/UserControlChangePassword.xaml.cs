/*
 * Hosts an in-page panel where the current user changes their password, with WPF data binding to
 * the control itself. Each property setter raises change notices for the computed image and
 * validity properties so check and cross icons follow typing. Clicking OK, or pressing Enter once
 * the old password matches and the two new entries agree, checks the server's password policy,
 * sends the old and new hashes to the server, and updates the cached hash only if the server call
 * succeeds. CloseOutAction reports the result to the host: true after a stored change, false on
 * cancel.
 */
using System.Windows;
using System.Windows.Input;
using System;
using System.ServiceModel;
using weldeRel.GUI;
using weldeRel.Cryptography;
using System.Text.RegularExpressions;
using weldeRel.Data;
using weldeRel.Settings;
using weldeRel.Ext;
using weldeRel.Util;
using System.ComponentModel;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using OperationCanceledException = System.OperationCanceledException;

namespace melvaLia.GUI.Client.UserControls
{
  public partial class UserControlChangePassword : UserControl, IClosableInPageControl, INotifyPropertyChanged
  {
    private string _oldPassword;
    private string _newPassword1;
    private string _newPassword2;
    private bool _requireChange;
    private bool _passwordUpdated;

    public UserControlChangePassword()
    {
      InitializeComponent();
      DataContext = this;
      // Both new-password fields start as empty strings rather than null, so the Length check in
      // IsPolicyMatch works before the user types anything; the old password stays null.
      NewPassword1 = NewPassword2 = string.Empty;
      Loaded += UserControlChangePassword_Loaded;
    }

    public UserControlChangePassword(bool requireChange) : this()
    {
      // When a change is forced, Cancel is disabled and IsPolicyMatch rejects a new password whose
      // hash equals the current one.
      _requireChange = requireChange;
      btnCancel.IsEnabled = !requireChange;
    }

    public string OldPassword
    {
      get { return _oldPassword; }
      set
      {
        if (_oldPassword != value)
        {
          _oldPassword = value;
          Changed("OldPassword");
          // The image and validity properties are computed from this value, so their bindings are
          // notified here as well.
          Changed("OldPasswordImage");
          Changed("IsOldPasswordValid");
          Changed("IsPasswordsEntered");
        }
      }
    }

    public string OldPasswordImage
    {
      get
      {
        if (!string.IsNullOrEmpty(OldPassword))
        {
          // Checked by hashing the typed text and comparing it with the cached hash; a null return
          // hides the icon while the box is empty.
          if (AldenoUser.Current.PasswordHash == PasswordHasher.ComputePasswordHash(OldPassword))
          {
            return @"/selnoTo;component/Resource/check48x48.png";
          }
          else
          {
            return @"/selnoTo;component/Resource/close48x48.png";
          }
        }
        return null;
      }
    }

    public string NewPassword1
    {
      get { return _newPassword1; }
      set
      {
        if (_newPassword1 != value)
        {
          _newPassword1 = value;
          Changed("NewPassword1");
          // NewPasswordImage2 compares both entries, so editing either field must refresh it.
          Changed("NewPasswordImage2");
          Changed("IsPasswordsEntered");
        }
      }
    }

    public string NewPassword2
    {
      get { return _newPassword2; }
      set
      {
        if (_newPassword2 != value)
        {
          _newPassword2 = value;
          Changed("NewPassword2");
          Changed("NewPasswordImage2");
          Changed("IsPasswordsEntered");
        }
      }
    }

    public string NewPasswordImage2
    {
      get
      {
        if (!string.IsNullOrEmpty(NewPassword2))
        {
          if (NewPassword2 == NewPassword1)
          {
            return @"/selnoTo;component/Resource/check48x48.png";
          }
          else
          {
            return @"/selnoTo;component/Resource/close48x48.png";
          }
        }
        return null;
      }
    }

    /// <summary>
    /// The no-op default lets the control invoke the event without a null check when nobody has
    /// subscribed.
    /// </summary>
    public event Action<bool> CloseOutAction = b => { };

    public bool IsOldPasswordValid
    {
      get
      {
        if (AldenoUser.Current.PasswordHash == PasswordHasher.ComputePasswordHash(OldPassword))
        {
          return true;
        }

        return false;
      }
    }

    /// <summary>
    /// True only if the old password hashes to the cached hash and both new entries are equal; two
    /// empty new entries count as equal.
    /// </summary>
    public bool IsPasswordsEntered
    {
      get
      {
        if (AldenoUser.Current.PasswordHash != PasswordHasher.ComputePasswordHash(OldPassword))
        {
          return false;
        }

        if (NewPassword2 != NewPassword1)
        {
          return false;
        }

        return true;
      }
    }

    /// <summary>
    /// The policy runs first, so its message boxes can appear even when the old password is wrong;
    /// that case then fails here without a message.
    /// </summary>
    public bool IsInfoValid()
    {
      if (!IsPolicyMatch(NewPassword1))
      {
        return false;
      }

      if (!IsPasswordsEntered)
      {
        return false;
      }

      return true;
    }

    private bool IsPolicyMatch(string potentialPassword)
    {
      // Checks stop at the first failure, which shows one message. Example: with a minimum of 8,
      // "abc1" has length 4 and fails here. A minimum of 0 or less disables this check.
      if (ServerSettings.Instance.MinimumPasswordLength > 0 &&
          potentialPassword.Length < ServerSettings.Instance.MinimumPasswordLength)
      {
        MessageBox.Show(Application.Current.MainWindow,
          string.Format(StringExt.GetStringFromResource("ChangePasswordIsPolicyMatchMinimumLength"),
            ServerSettings.Instance.MinimumPasswordLength),
          StringExt.GetStringFromResource("ChangePasswordIsPolicyMatchInvalidPassword"));
        return false;
      }

      if (ServerSettings.Instance.RequireNumbersInPassword &&
          !Regex.IsMatch(potentialPassword, @"\d"))
      {
        MessageBox.Show(Application.Current.MainWindow,
          StringExt.GetStringFromResource("ChangePasswordIsPolicyNumberRequired"),
          StringExt.GetStringFromResource("ChangePasswordIsPolicyMatchInvalidPassword"));
        return false;
      }

      if (ServerSettings.Instance.RequireNonAlphaNumericInPassword &&
          !Regex.IsMatch(potentialPassword, @"[^A-Za-z0-9]"))
      {
        MessageBox.Show(Application.Current.MainWindow,
          StringExt.GetStringFromResource("ChangePasswordIsPolicyNonAlphaNumericRequired"),
          StringExt.GetStringFromResource("ChangePasswordIsPolicyMatchInvalidPassword"));
        return false;
      }

      if (_requireChange)
      {
        if (PasswordHasher.ComputePasswordHash(NewPassword1) == AldenoUser.Current.PasswordHash)
        {
          MessageBox.Show(Application.Current.MainWindow,
            StringExt.GetStringFromResource("ChangePasswordIsPolicyRequireChange"),
            StringExt.GetStringFromResource("ChangePasswordIsPolicyMatchInvalidPassword"));
          return false;
        }
      }

      return true;
    }

    private void UpdatePassword()
    {
      using (var serverTasksClient = ServerTaskClientExt.GetServerTaskClient())
      {
        try
        {
          // Reset first, so a failed attempt after an earlier one cannot leave this flag true.
          _passwordUpdated = false;
          var newpassword = PasswordHasher.ComputePasswordHash(NewPassword1);
          // The server gets the cached old hash, not a hash of the typed text; the local hash and
          // the change date are updated only after this call returns without an exception.
          serverTasksClient.UserChangePassword(AldenoUser.Current.PasswordHash, newpassword);
          AldenoUser.Current.PasswordHash = newpassword;
          UserSettings.Instance.LastPasswordChangeDate = DateTime.Now;
          _passwordUpdated = true;

        }
        catch (EndpointNotFoundException e)
        {
          DebugLogger.WriteException(e);
          MessageBox.Show(Application.Current.MainWindow, e.Message);
        }
        catch (FaultException<weldeRel.Commands.AldenoServerError> ex)
        {
          AldenoUtil.RunServerErrorHandler(ex.Detail);
        }
        finally
        {
          // Runs on success, on the two caught faults and on any other exception, which still
          // propagates to the caller.
          serverTasksClient.CloseOrAbort();
        }
      }

    }

    private void OnOK()
    {
      if (IsInfoValid())
      {
        UpdatePassword();
        // UpdatePassword catches endpoint and server faults itself, so the panel closes with true
        // only after the server accepted the change.
        if (_passwordUpdated)
        {
          CloseOutAction(true);
        }
      }
    }

    private void OK_Click(object sender, RoutedEventArgs e)
    {
      OnOK();
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
      CloseOutAction(false);
    }

    private void txtPassword_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return || e.Key == Key.Enter)
      {
        // Enter only submits once the old password matches and the new entries agree; the OK
        // button submits without this precheck.
        if (IsPasswordsEntered)
        {
          OnOK();
        }
      }
    }

    private void UserControlChangePassword_Loaded(object sender, RoutedEventArgs e)
    {
      // If the cached hash equals the hash of an empty string, the old-password box is disabled
      // and focus moves to the first new-password box.
      if (AldenoUser.Current.PasswordHash == PasswordHasher.ComputePasswordHash(string.Empty))
      {
        txtOldPassword.IsEnabled = false;
        txtNewPassword1.Focus();
      }
      else
      {
        txtOldPassword.Focus();
      }
    }

    public Window CurentWindow { get; set; }

    public string Title
    {
      // The title always comes from the resource string; the setter discards any value assigned.
      get { return StringExt.GetStringFromResource("ChangePasswordTitle"); }

      set { }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged with the given name; nothing happens when no binding is listening.
    /// </summary>
    private void Changed(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
