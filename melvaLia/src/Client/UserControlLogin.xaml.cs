using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using LumenWorks.Framework.IO.Csv;
using weldeRel.Ext;
using weldeRel.Settings;
using weldeRel.Util;
using pelvaLia;
using Microsoft.Win32;
using weldeRel.GUI;
using System.Threading;



namespace melvaLia.GUI.Client {
  /// <summary>
  /// UserControl displaying login interface GUI
  /// </summary>
  public partial class UserControlLogin : UserControl, INotifyPropertyChanged {

    private const string upperImageUrl = @"http://marketing.example/images/marketing/desktopLoginScreenTopImage360x250.png";
      private const string lowerImageUrl = @"http://marketing.example/images/marketing/desktopLoginScreenBottomImage360x100.png";

	   #region Properties

	  /// <summary>
	  /// User name associated with login GUI
	  /// </summary>
	  public string UserName {
		 get { return this.textBoxUserName.Text; }
		 set { this.textBoxUserName.Text = value; }
	  }

	  /// <summary>
	  /// Password associated with login GUI
	  /// </summary>
	  public string Password {
		 get { return this.textBoxPassword.Password; }
	  }

	  private pelvaLia.ServerInfo _manualServerInfo;
	  private bool _performAutoLogin;

	  /// <summary>
	  /// Property indicating whether an auto login request should be performed.
	  /// An auto login is distinguished from a login because it would suppress 
	  /// the login error dialog.
	  /// </summary>
	  public bool PerformAutoLogin {
		 get { return this._performAutoLogin; }
		 set {
			if ( this._performAutoLogin != value ) {
			   this._performAutoLogin = value;
			   this.Changed( "PerformAutoLogin" );
			}
		 }
	  }

	  private ObservableCollection<pelvaLia.ServerInfo> _servers = new ObservableCollection<ServerInfo>();

	  #endregion Properties

	  #region Public Methods

	  /// <summary>
	  /// Constructor
	  /// </summary>
	  public UserControlLogin() {
			this.InitializeComponent();
         // The marketing images load only when the WindowTitle resource contains the branded name.
         // Otherwise the panel is collapsed so its 360 width is not reserved.
         if ("WindowTitle".GetStringFromResource().Contains("sybeLix"))
         {
             LoadImages();

         }
         else
         {
             spnlMarketingImages.Visibility = Visibility.Collapsed;
         }
		 
		 

		 this.DataContext = this;
		 
		 this.CommandBindings.Add( new CommandBinding( aldenoCommands.RefreshServers, this.ExecuteRefreshServersCommand, aldenoCommands.CanExecuteRefreshServersCommand ) );

		 aldenoCommands.RefreshServersAlowed = true;
		 this.buttonRefreshServers.Command = aldenoCommands.RefreshServers;
		 this.btnLogIn.Command = aldenoCommands.LogIn;
		 this.btnClose.Command = aldenoCommands.Close;

		 
		 
		 // The list box gets its own DataContext, so its ItemsSource="{Binding}" resolves to
		 // _servers rather than to this control.
		 this.listBoxServer.DataContext = this._servers;
		 // The list is filled in the constructor, before Loaded, so SelectMostRecentServer can
		 // already look servers up in _servers.
		 this.refreshServerList();

		 this.UserName = UserSettings.Instance.DefaultUserName;

		 this.Loaded += this.userControlLogin_Loaded;
	  }

      private void LoadImages()
      {
          try
          {
              // When the ping does not succeed, neither image source is set. The packaged images
              // below are used only when an exception is thrown.
              if (InternetConnectionCheck())
              {
                  this.MarketingUpperImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(upperImageUrl));

                  this.MarketingLowerImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(lowerImageUrl));
              }
          }
          catch (Exception e)
          {
              MarketingUpperImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/melvaLia;component/GUI/Client/Resource/desktopLoginScreenTopImage.png", UriKind.RelativeOrAbsolute));
              MarketingLowerImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/melvaLia;component/GUI/Client/Resource/desktopLoginScreenBottomImage.png", UriKind.RelativeOrAbsolute));
              DebugLogger.WriteExceptionWithComments(e, "Cannot load login images");
          }
      }

      private const string googleDomain = "google.com";

      private bool InternetConnectionCheck()
      {
          try
          {
              Ping myPing = new Ping();

              string host = googleDomain;

              // test data
              byte[] buffer = new byte[32];

              //wait time
              int timeout = 1000;

              //ping options
              PingOptions pingOptions = new PingOptions();

              //send ping 
              PingReply reply = myPing.Send(host, timeout, buffer, pingOptions);
              // Any status other than Success counts as offline, and so does any exception. The
              // 1000 ms timeout is spent inside the constructor.
              if (reply.Status == IPStatus.Success)
                  return true;
              else
                  return false;
          }
          catch (Exception)
          {
              return false;
          }
      }
	  

	  /// <summary>
	  /// IP 
	  /// </summary>
	  public string SelectedServerIP {
		 get {
			// Precondition: the header must hold a ServerInfo. When nothing is selected, the
			// as-cast yields null and this throws.
			return ( this.textBlockSelectedServer.DataContext as pelvaLia.ServerInfo ).Address.ToString();
		 }
	  }

	  /// <summary>
	  /// port address of selected server
	  /// </summary>
	  public int SelectedServerPort {
		 get {
			return ( this.textBlockSelectedServer.DataContext as pelvaLia.ServerInfo ).Port;
		 }
	  }


	  /// <summary>
	  /// Selected Server
	  /// </summary>
	  public pelvaLia.ServerInfo SelectedServer {
		 get { return this.textBlockSelectedServer.DataContext as pelvaLia.ServerInfo; }
		 private set { this.textBlockSelectedServer.DataContext = value; }
	  }


	  /// <summary>
	  /// Displays error due to a failed login
	  /// </summary>
	  /// <param name="errorText"></param>
	  public void LoginErrorDisplay( string errorText ) {
		 // Only a failed auto login changes stored settings: the auto flag and the saved password
		 // are cleared and written to disk. Failures of an interactive login leave settings
		 // untouched.
		 this.textBlockLoginError.Text = errorText;
		 this.textBlockLoginError.Visibility = Visibility.Visible;

		 //Auto login should buzz off in the case of a failure
		 if ( this.PerformAutoLogin ) {
			this.PerformAutoLogin = false;

			//we keep the key, but reset the auto setting
			UserSettings.Instance.AttemptAutoLogin = false;

			//PRIVACY: clear out the password to avoid exposing it on an open area.
			UserSettings.Instance.DefaultUserPassword = string.Empty;

			UserSettings.Instance.SaveSettingsToDisk();
		 }

	  }

	  public void MakeUserNameErrorColaps() {
		 this.textBlockLoginError.Visibility = Visibility.Collapsed;
	  }
	  #endregion Public Methods

	  #region Private Methods

	  private void refreshServerList() {

		 ServerDiscovery.Instance.StartDiscoveringServers();
		 // Discovery runs for only 100 ms on the calling thread, then stops. The list below is
		 // built from whatever Servers holds at that point.
		 System.Threading.Thread.Sleep(100);
		 ServerDiscovery.Instance.StopDiscoveringServers();

		 _servers.Clear();
		 // This sorts the shared discovery list in place by Name, so the list box shows servers in
		 // alphabetical order. Entries are then compared by AllInfo, not by reference.
		 ServerDiscovery.Instance.Servers.Sort( ( s1, s2 ) => s1.Name.CompareTo( s2.Name ) );
		 ServerDiscovery.Instance.Servers.ForEach( c =>
		 {
			_servers.AddIfUnique( c, ( s1, s2 ) => s1.AllInfo == s2.AllInfo );
		 } );

		 this.textBlockNoServers.Visibility = ( this._servers.Count < 1 ) ? Visibility.Visible : Visibility.Collapsed;
		 // When nothing was found, the expander is forced open so the manual address fields can be
		 // reached. An expander that is already open is never closed here.
		 this.expanderServers.IsExpanded = this.expanderServers.IsExpanded || this._servers.Count < 1;

		 //Stop everything cause we don't want to connect to yourself
		 ServerDiscovery.Instance.StopSpammers();
		 ServerDiscovery.Instance.StopListening();


	  }

	  /// <summary>
	  /// Attempts to retrieve the GUID associated with the current domain user
	  /// </summary>
	  /// <returns>The GUID string of the current domain user, or empty upon failure</returns>
	  private string GetCurrentUserGuid() {
		 Mouse.SetCursor( Cursors.Wait );

		 var guidString = string.Empty;

		 try {
			// Any failure shows its own error and returns an empty string. Callers only need to
			// check for empty.
			var currentGuid = UserPrincipal.Current.Guid;

			if ( currentGuid.HasValue && currentGuid.HasValue ) {
			   guidString = currentGuid.Value.ToString();
			} else {
			   this.LoginErrorDisplay( "UserClientDecoratorLoginErrorEmptyUserGuid".GetStringFromResource() );
			}
		 } catch ( Exception e ) {
			this.LoginErrorDisplay( "UserClientDecoratorLoginErrorUnableToRetrieveCurrentUser".GetStringFromResource() );
			DebugLogger.WriteExceptionWithComments( e, "Attempting to retrieve current domain user" );
		 }

		 // This is reached on both the success and the failure path, because the catch does not
		 // rethrow.
		 Mouse.SetCursor( Cursors.Arrow );

		 return guidString;
	  }


	  private void SelectMostRecentServer() {
		 //get
		 // the user's most recent server go 
		 this.SelectedServer = UserSettings.Instance.MostRecentServer;

		 //credence!
		 if ( this.SelectedServer == null ) {
			if ( this._servers.Count > 0 ) {
			   // Setting the index raises SelectionChanged, which points the header at the first
			   // server.
			   this.listBoxServer.SelectedIndex = 0;
			}
			// else turn on manual
			else {
			   // Checking raises the Checked handler, which creates the manual ServerInfo and
			   // makes it the selected server.
			   this.checkBoxManualAddress.IsChecked = true;
			}
		 }
		 //I think the content of selected may be different than what i find in list :(
		 else {
			// When the stored server is not in the list, the header still shows it from settings
			// while the list has no selection.
			if ( this._servers.Contains( this.SelectedServer ) ) {
			   this.listBoxServer.SelectedItem = this.SelectedServer;
			}
		 }
	  }
		
	  private void userControlLogin_Loaded( object sender, RoutedEventArgs e ) {

		 this.SelectMostRecentServer();

		 // A stored domain GUID takes priority over password auto login. Focus goes to the
		 // password box only when neither applies.
		 if ( !string.IsNullOrEmpty( UserSettings.Instance.DefaultUserGuid ) ) {
			aldenoCommands.LogInWindows.Execute( UserSettings.Instance.DefaultUserGuid, this );
		 } else if ( UserSettings.Instance.AttemptAutoLogin ) {
			this.textBoxPassword.Password = UserSettings.Instance.DefaultUserPassword;
			this.PerformAutoLogin = true;
			aldenoCommands.LogIn.Execute( null, this );
		 } else {
			Keyboard.Focus( this.textBoxPassword );
			this.textBoxPassword.SelectAll();

			//replace manual server info with what we got before
			if ( this.checkBoxManualAddress.IsChecked.GetValueOrDefault() ) {
			   this.stackPanelManuslServerInfo.DataContext = this._manualServerInfo;
			   this.textBlockSelectedServer.DataContext = this._manualServerInfo;
			}

			
		 }
	  }


	  /// <summary>
	  /// Handler for server button being clicked
	  /// Toggles visibility of server browse GUI
	  /// </summary>
	  /// <param name="sender"></param>
	  /// <param name="e"></param>
	  private void buttonShowServers_Click( object sender, RoutedEventArgs e ) {
		 if ( this.stackPanelServerDisplayArea.Visibility != Visibility.Visible ) {
			this.stackPanelServerDisplayArea.Visibility = Visibility.Visible;
		 } else {
			this.stackPanelServerDisplayArea.Visibility = Visibility.Collapsed;
		 }
	  }

	  private void ExecuteRefreshServersCommand( object sender, ExecutedRoutedEventArgs e ) {
		 this.refreshServerList();
		 e.Handled = true;
	  }



	  /// <summary>
	  /// Handler for server selection changed
	  /// Sets the text node showing current server
	  /// Relays Fixed or Manual Address Mode 
	  /// </summary>
	  /// <param name="sender"></param>
	  /// <param name="e"></param>
	  private void listBoxServer_SelectionChanged( object sender, SelectionChangedEventArgs e ) {

		 //if user clicks into list (ie changes the selection - set manual address to false)
		if ( this.checkBoxManualAddress.IsChecked == true ) {
		   // Unchecking raises the Unchecked handler, which already points the header at the list
		   // selection. The next line sets it again to the new item.
		   this.checkBoxManualAddress.IsChecked = false;
		}

		this.textBlockSelectedServer.DataContext = this.listBoxServer.SelectedItem;

	  }


	  /// <summary>
	  /// Handler for clicking on Login with Windows TextBlock, handling clicking of it
	  /// </summary>
	  /// <param name="sender"></param>
	  /// <param name="e"></param>
	  private void txtLoginWindows_MouseDown( object sender, MouseButtonEventArgs e ) {
		 var guidString = this.GetCurrentUserGuid();
		 if ( !String.IsNullOrEmpty( guidString ) )
			aldenoCommands.LogInWindows.Execute( guidString, this );
	  }


	  #endregion Private Methods


	  private void checkBoxManualAddress_Checked( object sender, RoutedEventArgs e ) {
		 this.textBoxManualIpAddress.IsEnabled = true;
		 this.textBoxManualPort.IsEnabled = true;

		 //backup of manual server info
		 _manualServerInfo = new ServerInfo();
		 // A fresh ServerInfo is made on every check, so an earlier manual entry is discarded.
		 // 4321 is the port shown in the port box until the user changes it.
		 _manualServerInfo.Port = 4321;
		 
		 
		 this.stackPanelManuslServerInfo.DataContext = this._manualServerInfo;
		 this.textBlockSelectedServer.DataContext = this._manualServerInfo;

		 
	  }

	  private void checkBoxManualAddress_Unchecked( object sender, RoutedEventArgs e ) {
		 this.textBoxManualIpAddress.IsEnabled = false;
		 this.textBoxManualPort.IsEnabled = false;

		 
		 //reset to server list
		 this.stackPanelManuslServerInfo.DataContext = null;
		 this.textBlockSelectedServer.DataContext = this.listBoxServer.SelectedItem;
	  }


	  /// <summary>
	  /// Invoked when the server list obtains focus, will hide manual addess info pane 
	  /// </summary>
	  /// <param name="sender"></param>
	  /// <param name="e"></param>
	  private void listBoxServer_GotFocus( object sender, RoutedEventArgs e ) {
		if ( this.checkBoxManualAddress.IsChecked == true ) {
		   this.checkBoxManualAddress.IsChecked = false;
		   this.textBlockSelectedServer.DataContext = this.listBoxServer.SelectedItem;
		}
	  }

	  private void Changed( string propertyName ) {
		 // The handler is copied to a local, so an unsubscribe between the null check and the call
		 // cannot leave it null.
		 var propChanged = PropertyChanged;
		 if ( propChanged != null ) {
			propChanged( this, new PropertyChangedEventArgs( propertyName ) );
		 }
	  }

	  public event PropertyChangedEventHandler PropertyChanged;

      private void MarketingUpperImage_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
      {
          if (this.Name.Contains("sybeLix"))
          {
              AldenoUtil.LaunchWebSite("http://marketing.example/images/marketing/desktopTopImageUrl.html");
          }
      }

      private void MarketingLowerImage_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
      {
          AldenoUtil.LaunchWebSite("http://marketing.example/images/marketing/desktopBottomImageUrl.html");
      }

	}

}
