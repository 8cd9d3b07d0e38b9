/*
 * Wizard page that asks for the current user's password before a purge goes ahead. Next is allowed
 * only when the typed password matches.
 */
using System;
using System.Windows.Controls;
using weldeRel.Classes;
using melvaLia.GUI.Client;
using weldeRel.Data;
using weldeRel.Cryptography;

namespace melvaLia.GUI.Client
{
	/// <summary>
	/// Interaction logic for PageRetentionConfirmPurge.xaml
	/// </summary>
	public partial class PageRetentionConfirmPurge : Page, IWizardPage
	{
		public PageRetentionConfirmPurge()
		{
			InitializeComponent();
		}

		#region IWizardPage Members

		public bool CanGoNext()
		{
			// Hashes the typed password with PasswordHasher and compares it to the stored hash of
			// AldenoUser.Current. Every call also shows or hides the error text, so the check
			// doubles as validation feedback.
			var valid = PasswordHasher.ComputePasswordHash(txtPassword.Password) ==
				AldenoUser.Current.PasswordHash;

			txtError.Visibility = valid ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;

			return valid;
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
