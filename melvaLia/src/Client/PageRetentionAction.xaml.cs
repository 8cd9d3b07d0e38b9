/*
 * Wizard page where the user picks a suggested retention action with radio buttons. The chosen
 * action is read back through Action, and the second constructor pre-selects a button from a given
 * action. Its wizard checks are fixed: the page never blocks Next, can always be revisited, and
 * always reports Pass with empty status text.
 */
using System;
using System.Windows.Controls;
using weldeRel.Classes;
using melvaLia.GUI.Client;
using System.Windows;
using weldeRel.Commands;

namespace melvaLia.GUI.Client
{
	/// <summary>
	/// Interaction logic for PageRetentionAction.xaml
	/// </summary>
	public partial class PageRetentionAction : Page, IWizardPage
	{
		public SuggestedRetentionAction Action
		{
			// Buttons are tested in the order Move, Purge, Copy, and the first checked one wins.
			// With none checked the result is Delay.
			get 
			{ 
				if (rdbMove.IsChecked == true) return SuggestedRetentionAction.MoveToInactive;
				if (rdbPurge.IsChecked == true) return SuggestedRetentionAction.PurgeAfterConfirming;
				if (rdbCopy.IsChecked == true) return SuggestedRetentionAction.CopyToInactive;

				return SuggestedRetentionAction.Delay;
			}
		}

		public PageRetentionAction()
		{
			InitializeComponent();

			this.Loaded += new RoutedEventHandler(PageRetentionAction_Loaded);
		}

		public PageRetentionAction(SuggestedRetentionAction action): this()
		{
			// Delay and any other value check nothing, leaving the buttons as InitializeComponent
			// set them.
			switch (action)
			{
				case SuggestedRetentionAction.MoveToInactive :
					rdbMove.IsChecked = true;
					break;
				case SuggestedRetentionAction.PurgeAfterConfirming:
					rdbPurge.IsChecked = true;
					break;
				case SuggestedRetentionAction.CopyToInactive :
					rdbCopy.IsChecked = true;
					break;
				default:
				break;
			}
		}

		void PageRetentionAction_Loaded(object sender, RoutedEventArgs e)
		{
		}

		#region IWizardPage Members

		public bool CanGoNext()
		{
			return true;
		}

		public bool CanRevisit()
		{
			return true;
		}

		public WizardItemStatus GetStatus()
		{
			return WizardItemStatus.Pass;
		}

		public string GetStatusText()
		{
			return string.Empty;
		}

		public bool IsWorking { get; set; }

		public event Action WorkStarted;

		public event Action<bool> WorkEnded;

		public event Action NextTriggered;

		#endregion
		#region ILifeCycle Members

		public void Cancel()
		{
			
		}

		#endregion
	}
}
