/*
 * Shows the alerts of one document in a WPF control, in one of two modes. In normal mode, alerts
 * are fetched from the server on a background task and split into open and finished lists on the
 * UI thread, and each add, edit or delete saves through the alert model and then reloads. In
 * template mode, alerts live only in the in-memory Alerts collection, kept unique by Id, and move
 * in and out as XML. Setting Doc and loading the control both start a refresh, so
 * IsManagingForTemplate should be set before either happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Xml.Linq;
using System.Threading.Tasks;
using weldeRel.GUI;
using weldeRel.Ext;
using weldeRel.GUI.Client;
using melvaLia.GUI.Client.UserControls;



namespace melvaLia.GUI
{
	/// <summary>
	/// Interaction logic for UserControlManageAlerts.xaml
	/// </summary>
	public partial class UserControlManageAlerts : UserControl
	{
		private AldenoDocModel _doc;
		public AldenoDocModel Doc
		{
			get { return _doc; }
			set
			{
				// This compares references, so assigning the same instance again does not reload.
				if (_doc != value)
				{
					_doc = value;
					RefreshAlerts();
				}
			}
		}

		public bool IsManagingForTemplate { get; set; }

		public ObservableCollection<AldenoAlertModel> Alerts { get; set; }

		public UserControlManageAlerts()
		{
			InitializeComponent();
			// Doc is set before Alerts is created; in normal mode the refresh this starts runs on
			// a background task and never reads Alerts.
			Doc = new AldenoDocModel (new weldeRel.Data.AldenoFile());
			Alerts = new ObservableCollection<AldenoAlertModel>();
			icAlerts.ItemsSource = Alerts;
			IsManagingForTemplate = false;

			this.Loaded += UserControlManageAlerts_Loaded;
		}

		public void RefreshAlerts()
		{
			if (!IsManagingForTemplate)
			{
				// LoadAlerts runs off the UI thread, so every control update it makes is queued
				// through the Dispatcher.
				Task.Factory.StartNew(LoadAlerts);
			}
			else
			{
				// In template mode the list is bound straight to Alerts, so in-place adds and
				// removes show without a fetch.
				icAlerts.ItemsSource = Alerts;
			}
			
		}

		private void LoadAlerts()
		{
			// Both dispatcher calls are queued in order, so the message is hidden before the lists
			// are filled.
			ShowHideLoadingMessage(true);

			var alerts = GetAlertsForDoc();

			ShowHideLoadingMessage(false);

			PopulateAlertsList(alerts);
		}

		private List<AldenoAlertModel> GetAlertsForDoc()
		{
			var alertList = new List<AldenoAlertModel>();
			
			// A document without a positive ID yields an empty list, which empties both lists.
			if (Doc != null && Doc.DocID > 0)
			{
				try
				{
					using (var stmClient = ServerTaskClientExt.GetServerTaskClient())
					{
						try
						{
							var alerts = stmClient.GetAlertsForDoc(Doc.DocID);

							if (alerts != null)
							{
                                alertList = alerts.ConvertAll<AldenoAlertModel>(a => new AldenoAlertModel(a));
							}
						}
						catch (System.ServiceModel.EndpointNotFoundException e)
						{
							// A missing endpoint is only logged, and the empty list is returned.
							weldeRel.Util.DebugLogger.WriteException(e);

						}
						catch (System.ServiceModel.FaultException<weldeRel.Commands.AldenoServerError> ex)
						{
							// Server faults hand their detail to the shared server error handler.
							weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
						}
						finally
						{
							if (stmClient != null)
							{
								stmClient.Close();
							}
						}
					} //end using 
				}
				catch (Exception ex)
				{
					// Any other failure, including one while creating the client, is logged, and
					// the list built so far is still returned.
					weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Getting alerts for doc");
				}
			}

			return alertList;
		}


		private void PopulateAlertsList(List<AldenoAlertModel> alerts)
		{
			this.Dispatcher.BeginInvoke(new Action(() =>
				{
					icAlerts.ItemsSource = null;
					// One fetched list feeds two filtered views. For example, three alerts with
					// one finished show two here and one in the finished list.
					icAlerts.ItemsSource = alerts.Where(a => !a.IsFinished);

					FinishedAlertsList.ItemsSource = null;
					FinishedAlertsList.ItemsSource = alerts.Where(a => a.IsFinished);
				}));
		}


		private void ShowHideLoadingMessage(bool show)
		{
			this.Dispatcher.BeginInvoke(new Action(() =>
				{
					txtLoadingAlerts.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
				}));
		}

		#region Adding / Editing / Removing Alerts

		private void AddNewAlert()
		{
			if (Doc != null)
			{
				// Normal mode needs a saved document, while template mode also accepts an unsaved
				// one.
				if (Doc.DocID > 0 || IsManagingForTemplate)
				{
					EditAlert(new AldenoAlertModel()
					{
						DocID = this.Doc.DocID,
						IsTemplateAlert = IsManagingForTemplate
					});
				}
			}
		}

        private void EditAlert(AldenoAlertModel alert)
        {
            if (alert != null)
            {
                var ucEditAlert = new UserControlEditAlert(alert, IsDocAFile());
                ucEditAlert.CloseOutAction += (saved) =>
                {
                    // Cancelling the editor changes nothing.
                    if (saved)
                    {
                        if (!IsManagingForTemplate)
                        {
                            // Saving from the editor reopens the alert: IsFinished is cleared
                            // before Save, then the lists reload from the server.
                            ucEditAlert.Alert.IsFinished = false;
                            ucEditAlert.Alert.Save();
                        }
                        else
                        {
                            // A new alert is added. An edited alert already has its Id in Alerts,
                            // so it is not duplicated.
                            Alerts.AddIfUnique(ucEditAlert.Alert, AreAlertsSame);
                        }

                        RefreshAlerts();
                    }
                };

                InitiateInPageDialog(ucEditAlert);
            }
        }

		private void DeleteAlert(AldenoAlertModel alert)
		{
			if (alert != null)
			{
				if (MessageBoxResult.Yes == MessageBox.Show(Window.GetWindow(this), string.Format("Are you certain you want to remove the alert: {0}", alert.Title), "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Question))
				{
					if (!IsManagingForTemplate)
					{
						alert.Delete();
					}
					else
					{
						Alerts.Remove(alert);
					}

					RefreshAlerts();
				}
			}
		}

		/// <summary>
		/// Alerts are treated as the same when their Id matches, whatever their other fields hold.
		/// </summary>
		private bool AreAlertsSame(AldenoAlertModel a1, AldenoAlertModel a2)
		{
			return (a1.Id == a2.Id);
		}

		#endregion

		#region template methods

		private bool IsDocAFile()
		{
			return (Doc != null && Doc.DocType == weldeRel.Data.DocType.File);
		}

		/// <summary>
		/// Outputs the list of collected alerts as xml: <Alerts><Alert ...>
		/// </summary>
		public XElement GetCurrentAlerts()
		{
			// Gives one child per alert in Alerts. An empty collection gives an empty Alerts
			// element.
			XElement alertsXml = new XElement("Alerts");

			foreach (var alt in Alerts)
			{
				alertsXml.Add(alt.ToXml());
			}

			return alertsXml;
		}

		public void SetCurrentAlerts(XElement alertsXml)
		{
			// Runs on the dispatcher, so the alerts appear after this call returns, and alerts
			// whose Id is already present are skipped.
			this.Dispatcher.BeginInvoke(new Action(() =>
			{

				foreach (var el in alertsXml.Elements())
				{
					Alerts.AddIfUnique(AldenoAlertModel.CreateFromXml(el), AreAlertsSame);
				}

			}));
		}


		#endregion

		#region in page dialog

		private void InitiateInPageDialog(IClosableInPageControl control)
		{
			// A control that is not a UserControl is ignored and no dialog opens.
			if (control is UserControl)
			{
				control.CurentWindow = Window.GetWindow(this);
				inPageDialog.Show(control);
			}
		}

		#endregion

		private void UserControlManageAlerts_Loaded(object sender, RoutedEventArgs e)
		{
			//disables the add and edit stuff if subscription is expired
			this.IsEnabled = !weldeRel.Classes.Util.SubscriptionManager.Instance.IsSubscriptionExpired();

			RefreshAlerts();

			if (IsManagingForTemplate)
			{
				this.FinishedAlertsArea.Visibility = Visibility.Collapsed; //don't show finished alerts area -- templates don't have them
			}
		}

		#region events

		private void Edit_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The clicked row's DataContext is its alert. A non-alert context becomes null, which
			// EditAlert ignores.
			EditAlert((sender as FrameworkElement).DataContext as AldenoAlertModel);
		}

		private void Delete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			DeleteAlert((sender as FrameworkElement).DataContext as AldenoAlertModel);
		}

		private void Add_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			AddNewAlert();
		}
		#endregion
    }
}
