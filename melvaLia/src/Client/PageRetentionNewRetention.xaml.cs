/*
 * A wizard page that asks whether to apply a new retention to the copied or moved items, and edits
 * that retention in ucEditRetention on a fresh, blank document model. RetentionedItem returns the
 * edited model only while chkApplyRetention is checked, so a null result tells the caller that no
 * retention was chosen.
 */
using weldeRel.Classes;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for PageRetentionNewRetention.xaml
    /// </summary>
    public partial class PageRetentionNewRetention : Page, IWizardPage
    {
        public AldenoDocModel RetentionedItem
        {
            get
            {
                // An unchecked or indeterminate checkbox gives null, and so does a Doc that is not
                // an AldenoDocModel.
                return (chkApplyRetention.IsChecked.GetValueOrDefault()) ? ucEditRetention.Doc as AldenoDocModel : null;
            }
        }
        
        public PageRetentionNewRetention(Boolean isCopy) : base()
        {
            InitializeComponent();
            
            string isCopyOrMove = isCopy ? "Copied".GetStringFromResource() : "Moved".GetStringFromResource();
            // The checkbox's content serves as a format string, and the localized word Copied or
            // Moved fills its {0}.
            chkApplyRetention.Content = string.Format(chkApplyRetention.Content as string, isCopyOrMove);

            this.Loaded += PageRetentionNewRetention_Loaded;
        }

        void PageRetentionNewRetention_Loaded(object sender, RoutedEventArgs e)
        {
            // Every Loaded event assigns a new blank AldenoFile model, so values edited earlier
            // are replaced when the page is shown again.
            ucEditRetention.Doc = new AldenoDocModel(new AldenoFile());
            ucEditRetention.LoadForRetentionWizard();
        }
        
        #region IWizardPage Implementation

        /// <summary>
        /// Navigation is never blocked; the page counts as complete whether or not a retention is
        /// applied.
        /// </summary>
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
            return WizardItemStatus.Complete;
        }
        public string GetStatusText()
        {
            return string.Empty;
        }

        public bool IsWorking { get; set; }
        public event Action WorkStarted;
        public event Action<bool> WorkEnded;
        public event Action NextTriggered;
        public void Cancel()
        {
        }
        #endregion
    }
}
