using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// The retention wizard: pick the files whose retention date has passed
    /// (PageRetentionSelectItems), choose what to do with them (PageRetentionAction), then either
    /// confirm and purge them, or choose where they go (PageRetentionMoveLocation), give the
    /// moved or copied files a new retention (PageRetentionNewRetention) and move or copy them
    /// into a cabinet (PageRetentionMoveCabinet) or out to a Windows folder
    /// (PageRetentionMoveWindows). When the work is done the caller's update action runs, which
    /// tells the server to recount the retention items.
    /// </summary>
    public partial class UserControlHandleRetentionItems : UserControl, IClosableInPageControl
    {
        private readonly Action _updateRetentionMessages;
        private readonly Stack<Page> _history = new Stack<Page>();

        private PageRetentionSelectItems _selectItems;
        private PageRetentionAction _action;
        private PageRetentionConfirmPurge _confirmPurge;
        private PageRetentionMoveLocation _moveLocation;
        private PageRetentionNewRetention _newRetention;

        private List<AldenoDocModel> _items = new List<AldenoDocModel>();
        private SuggestedRetentionAction _chosenAction;
        private bool _workDone;

        public event Action<bool> CloseOutAction = (b) => { };

        public UserControlHandleRetentionItems(Action updateRetentionMessages)
        {
            InitializeComponent();
            _updateRetentionMessages = updateRetentionMessages;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_selectItems == null)
            {
                _selectItems = new PageRetentionSelectItems();
                ShowPage(_selectItems, false);
            }
        }

        /// <summary>
        /// The page last navigated to (the frame's Content changes only once the navigation has
        /// run).
        /// </summary>
        private Page CurrentPage { get; set; }

        private void ShowPage(Page page, bool remember)
        {
            if (remember && CurrentPage != null)
                _history.Push(CurrentPage);

            var wizardPage = page as IWizardPage;
            if (wizardPage != null && IsWorkPage(page))
            {
                wizardPage.WorkStarted += WizardPage_WorkStarted;
                wizardPage.WorkEnded += WizardPage_WorkEnded;
            }

            CurrentPage = page;
            frmWizard.Navigate(page);
            UpdateButtons();
        }

        /// <summary>
        /// The pages that start their work when shown.
        /// </summary>
        private static bool IsWorkPage(Page page)
        {
            return page is PageRetentionPurge || page is PageRetentionMoveCabinet || page is PageRetentionMoveWindows;
        }

        private void UpdateButtons()
        {
            Page page = CurrentPage;
            bool working = page is IWizardPage && ((IWizardPage)page).IsWorking;
            bool isWorkPage = page != null && IsWorkPage(page);

            btnBack.IsEnabled = !working && !isWorkPage && _history.Count > 0;
            // A work page starts on its own; it can be closed once its work has ended.
            btnNext.IsEnabled = !working && (!isWorkPage || _workDone);
            btnNext.Content = isWorkPage || (page == _action && _action.Action == SuggestedRetentionAction.None) ? "Close" : "Next >";
            btnCancel.IsEnabled = !working && !_workDone && !isWorkPage;
            txtStep.Text = working ? "Working..." : string.Empty;
        }

        private void WizardPage_WorkStarted()
        {
            UpdateButtons();
        }

        private void WizardPage_WorkEnded(bool success)
        {
            _workDone = true;
            UpdateButtons();
            txtStep.Text = success ? "Finished." : "Finished with errors.";
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (_history.Count == 0)
                return;
            var previous = _history.Pop();
            if (previous is IWizardPage && !((IWizardPage)previous).CanRevisit())
                return;
            CurrentPage = previous;
            frmWizard.Navigate(previous);
            UpdateButtons();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            Page page = CurrentPage;
            var wizardPage = page as IWizardPage;
            if (wizardPage != null && !wizardPage.CanGoNext())
                return;

            if (page == _selectItems)
            {
                _items = _selectItems.SelectedItems;
                // The first selected file's suggestion preselects the action.
                SuggestedRetentionAction suggested = _items.Count > 0 && _items[0].Doc != null
                    ? _items[0].Doc.RetentionSuggestedAction
                    : SuggestedRetentionAction.None;
                _action = new PageRetentionAction(suggested);
                ShowPage(_action, true);
                // The page's radio buttons decide whether Next closes; refresh on every choice.
                _action.AddHandler(System.Windows.Controls.Primitives.ToggleButton.CheckedEvent, new RoutedEventHandler((s, a) => UpdateButtons()));
            }
            else if (page == _action)
            {
                _chosenAction = _action.Action;
                switch (_chosenAction)
                {
                    case SuggestedRetentionAction.Purge:
                        _confirmPurge = new PageRetentionConfirmPurge();
                        ShowPage(_confirmPurge, true);
                        break;
                    case SuggestedRetentionAction.Move:
                    case SuggestedRetentionAction.Copy:
                        _moveLocation = new PageRetentionMoveLocation(_chosenAction)
                        {
                            CurrentCabinetId = _items.Count > 0 ? _items[0].CabID : -1
                        };
                        ShowPage(_moveLocation, true);
                        break;
                    default:
                        // Delay: nothing is done with the files.
                        Finish(false);
                        break;
                }
            }
            else if (page == _confirmPurge)
            {
                ShowPage(new PageRetentionPurge { FilesToPurge = _items }, true);
            }
            else if (page == _moveLocation)
            {
                _newRetention = new PageRetentionNewRetention(_chosenAction == SuggestedRetentionAction.Copy);
                ShowPage(_newRetention, true);
            }
            else if (page == _newRetention)
            {
                AldenoDocModel retention = _newRetention.RetentionedItem;
                IDocumentRetention newRetention = retention as IDocumentRetention
                    ?? (retention != null && retention.Doc != null ? new DocRetention(retention) : null);

                if (_moveLocation.MoveToWindows)
                {
                    ShowPage(new PageRetentionMoveWindows
                    {
                        FilesToExport = _items,
                        ExportDirectory = _moveLocation.StoragePath,
                        RetentionAction = _chosenAction,
                        NewRetention = newRetention,
                    }, true);
                }
                else
                {
                    ShowPage(new PageRetentionMoveCabinet
                    {
                        FilesToMove = _items,
                        TargetCabinet = _moveLocation.DestinationCabinet,
                        CopyPath = _moveLocation.CopyPathStructure,
                        IsCopyFile = _chosenAction == SuggestedRetentionAction.Copy,
                        NewRetention = newRetention,
                    }, true);
                }
            }
            else
            {
                // A work page: Next is Close.
                Finish(_workDone);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            var wizardPage = CurrentPage as IWizardPage;
            if (wizardPage != null)
                wizardPage.Cancel();
            Finish(false);
        }

        /// <summary>
        /// Closes the wizard; after any work the retention counts are refreshed on the server.
        /// </summary>
        private void Finish(bool workDone)
        {
            if (workDone && _updateRetentionMessages != null)
                _updateRetentionMessages();

            // The hosting dialog closes on CloseOutAction.
            CloseOutAction(workDone);
        }

        /// <summary>
        /// The new retention the wizard's retention page produced, read from the blank file model
        /// it edits (for as long as AldenoDocModel is no IDocumentRetention itself).
        /// </summary>
        private class DocRetention : IDocumentRetention
        {
            public DocRetention(AldenoDocModel doc)
            {
                RetentionDate = doc.RetentionDate;
                RetentionDateYears = doc.RetentionDateYears;
                RetentionDateMonths = doc.RetentionDateMonths;
                RetentionDateDays = doc.RetentionDateDays;
                RetentionSuggestedAction = doc.RetentionSuggestedAction;
                RetentionProtectDelete = doc.RetentionProtectDelete;
                RetentionProtectModify = doc.RetentionProtectModify;
            }

            public DateTime RetentionDate { get; set; }
            public int RetentionDateYears { get; set; }
            public int RetentionDateMonths { get; set; }
            public int RetentionDateDays { get; set; }
            public SuggestedRetentionAction RetentionSuggestedAction { get; set; }
            public bool RetentionProtectDelete { get; set; }
            public bool RetentionProtectModify { get; set; }
            public string RetentionDateString
            {
                get { return RetentionDate == DateTime.MinValue ? string.Empty : RetentionDate.ToShortDateString(); }
            }
            public string SuggestedActionString { get { return RetentionSuggestedAction.ToString(); } }
            public string ProtectDeleteString { get { return RetentionProtectDelete ? "Yes" : "No"; } }
            public string ProtectModifyString { get { return RetentionProtectModify ? "Yes" : "No"; } }
        }

        #region IClosableInPageControl Members

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return "Retention Items"; }
            set { }
        }

        #endregion
    }
}
