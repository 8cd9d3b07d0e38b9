/*
 * Registers this main ribbon window's command bindings for workflows, several external
 * integrations, e-signature and marketing, and manages the window's look. CreateThemeResources
 * must run before SetTheme, because SetTheme picks one of the dictionaries it fills and swaps it
 * in for the application's last merged resource dictionary. The help, update and workflow button
 * routines sleep the calling thread between attempts and send each attempt to the window's
 * dispatcher, retrying every 100 ms until the ribbon's XamTabControl can be found. RunWCFCommand
 * either runs an incoming API command now or queues it in pendingCommands, depending on
 * aldenoCommands.LogOutAlowed.
 */
namespace selnoTo {
    using weldeRel;
    using weldeRel.GUI;
    using weldeRel.Classes;
    using weldeRel.Commands;
    using weldeRel.Settings;
    using weldeRel.Util;
    using weldeRel.Ext;

    using selnoTo.WorkflowIntegration;
    using selnoTo.WCF;

    using System;

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using Infragistics.Windows.Ribbon;
    using Infragistics.Windows.Ribbon.Events;
    using Infragistics.Windows.Controls;
    using Infragistics.Windows;

    using System.Threading;

    /// <summary>
    /// winMainWindow
    /// </summary>
    public partial class winMainWindow : XamRibbonWindow, IFileMoveStatus
    {
        /// <summary>
        /// Becomes true once CreateHelpButton has placed the link panel, so later attempts return
        /// true without building and assigning a second panel.
        /// </summary>
        private bool _helpButtonAdded = false;

        /// <summary>
        /// Supplies the show and hide methods handed to ChangeWorkflowControlButtons; it is
        /// dereferenced when those method groups are created, so it must be assigned before either
        /// AttemptTo method runs.
        /// </summary>
        private WorkflowContolButtons _workflowContolButtons;

        /// <summary>
        /// Theme dictionaries stay null until CreateThemeResources fills them; SetTheme only reads
        /// these fields and never creates them.
        /// </summary>
        private ResourceDictionary aldenoThemes2k7DarkBlue;
        private ResourceDictionary aldenoThemes2k7Blue;
        private ResourceDictionary aldenoThemes2k7Black;
        private ResourceDictionary aldenoThemes2k7Silver;
        private ResourceDictionary aldenoThemesDefaultOffice2013;

        /// <summary>
        /// Each binding routes a command to this window's handlers; bindings given no CanExecute
        /// handler, such as HandleWorkflowItems or UpdateAssignedWorkflowCount, are treated by WPF
        /// as always executable once they reach this window.
        /// </summary>
        private void AddWorkflowBindings()
        {
            CommandBindings.Add(new CommandBinding(aldenoCommands.ShowLegacyWorkflow, ExecuteShowLegacyWorkflow, CanShowLegacyWorkflow));
            CommandBindings.Add(new CommandBinding(aldenoCommands.AssignToUser, ExecuteAssignToUser, CanExecuteAssignToUser));
            CommandBindings.Add(new CommandBinding(aldenoCommands.FinishWorkflow, ExecuteFinishWorkflow, CanExecuteFinishWorkflow));
            CommandBindings.Add(new CommandBinding(aldenoCommands.HandleWorkflowItems, ExecuteHandleWorkflowItems));
            CommandBindings.Add(new CommandBinding(aldenoCommands.HandleAdvancedWorkflowItems, ExecuteHandleAdvancedWorkflowItems));
            CommandBindings.Add(new CommandBinding(aldenoCommands.SetWorkflowOutlookGroupVisible, ExecuteSetWorkflowOutlookGroupVisible));
            CommandBindings.Add(new CommandBinding(aldenoCommands.ManageWorkflows, ExecuteManageWorkflow, CanExecuteManageWorkflow));
            CommandBindings.Add(new CommandBinding(aldenoCommands.NewWorkflow, ExecuteNewWorkflow, CanExecuteNewWorkflow));
            CommandBindings.Add(new CommandBinding(aldenoCommands.EditWorkflow, ExecuteEditWorkflow, CanExecuteEditWorkflow));
            CommandBindings.Add(new CommandBinding(aldenoCommands.DeleteWorkflow, ExecuteDeleteWorkflow, CanExecuteDeleteWorkflow));
            CommandBindings.Add(new CommandBinding(aldenoCommands.CancelWorkflow, ExecuteCancelWorkflow, CanExecuteCancelWorkflow));
            CommandBindings.Add(new CommandBinding(aldenoCommands.SaveWorkflow, ExecuteSaveWorkflow, CanExecuteSaveWorkflow));
            CommandBindings.Add(new CommandBinding(aldenoCommands.StartNewWorkflow, ExecuteStartNewWorkflow, CanExecuteStartNewWorkflow));
            CommandBindings.Add(new CommandBinding(aldenoCommands.StartNewWorkflowExistingDoc, ExecuteStartNewWorkflowExistingDoc, CanExecuteStartNewWorkflowExistingDoc));
            CommandBindings.Add(new CommandBinding(aldenoCommands.ContinueExistingWorkflow, ExecuteContinueExistingWorkflow, CanExecuteContinueExistingWorkflow));
            CommandBindings.Add(new CommandBinding(aldenoCommands.UpdateAssignedWorkflowCount, ExecuteUpdateAssignedWorkflowCount));
            CommandBindings.Add(new CommandBinding(aldenoCommands.ImportWorkflow, ExecuteImportWorkflow, CanExecuteImportWorkflow));
            CommandBindings.Add(new CommandBinding(aldenoCommands.ExportWorkflow, ExecuteExportWorkflow, CanExecuteExportWorkflow));
        }

        /// <summary>
        /// The handlers here do not use the Execute prefix; availability for each command still
        /// comes from its paired Can method.
        /// </summary>
        private void AddNewWorkflowsBindings()
        {
            CommandBindings.Add(new CommandBinding(aldenoCommands.ShowNewWorkflows, ShowNewWorkflows, CanShowNewWorkflows));
            CommandBindings.Add(new CommandBinding(aldenoCommands.StartAutomatedWorkflowExistingDoc, StartAutomatedWorkflowFromList, CanStartAutomatedWorkflowFromList));
            CommandBindings.Add(new CommandBinding(aldenoCommands.SelectAutomaticWorkflowExistingDoc, SelectAutomaticWorkflow, CanSelectAutomaticWorkflow));
            CommandBindings.Add(new CommandBinding(aldenoCommands.GoToAutomatedWorkflowInstance, GoToAutomatedWorkflowInstance, CanGoToAutomatedWorkflowInstance));
        }

        /// <summary>
        /// UpdateMelreRaLoginStatusBar and SendTaggedFilesToMelreRa have no availability check and
        /// always run when routed here.
        /// </summary>
        private void AddMelreRaBindings()
        {
            CommandBindings.Add(new CommandBinding(aldenoCommands.LoginToMelreRa, ExecuteLoginToMelreRaCommand, CanExecuteLoginToMelreRaCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.LogoutFromMelreRa, ExecuteLogoutFromMelreRaCommand, CanExecuteLogoutFromMelreRaCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.SendToMelreRa, ExecuteSendToMelreRaCommand, CanExecuteSendToMelreRaCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.CreateNewMelreRaFolder, ExecuteNewMelreRaFoldersCommand, CanExecuteNewMelreRaFoldersCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.DeleteMelreRaFolder, ExecuteDeleteMelreRaFoldersCommand, CanExecuteDeleteMelreRaFoldersCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.EditMelreRaFolderMapping, ExecuteEditMelreRaFolderMappingCommand, CanExecuteEditMelreRaFolderMappingCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.ClearMelreRaFolderMapping, ExecuteClearMelreRaFolderMappingCommand, CanExecuteClearMelreRaFolderMappingCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.CreateMelreRaAccounts, ExecuteCreateMelreRaAccountsCommand, CanExecuteCreateMelreRaAccountsCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.MapToMelreRaAccounts, ExecuteMapToMelreRaAccountsCommand, CanExecuteMapToMelreRaAccountsCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.SyncFromMelreRa, ExecuteSyncFromMelreRaCommand, CanExecuteSyncFromMelreRaCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.ShareFileToMelreRa, ExecuteShareFileToMelreRaCommand, CanExecuteShareFileToMelreRaCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.UpdateMelreRaLoginStatusBar, ExecuteUpdateMelreRaLoginStatusBarCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.RestoreMelreRaFolderMappings, ExecuteRestoreMelreRaFolderMappingsCommand, CanExecuteRestoreMelreRaFolderMappingsCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.SendTaggedFilesToMelreRa, ExecuteSendTaggedFilesToMelreRa));
            CommandBindings.Add(new CommandBinding(aldenoCommands.WatchMelreRaVideo, ExecuteWatchMelreRaVideo, CanExecuteWatchMelreRaVideo));
        }

        /// <summary>
        /// SendToShareFile is the only command in this group bound without a CanExecute handler.
        /// </summary>
        private void AddShareFileBindings()
        {
            CommandBindings.Add(new CommandBinding(aldenoCommands.LoginToShareFile, ExecuteLoginToShareFileCommand, CanExecuteLoginToShareFileCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.LogoutOfShareFile, ExecuteLogoutOfShareFileCommand, CanExecuteLogoutOfShareFileCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.MapShareFileFolders, ExecuteMapShareFileFoldersCommand, CanExecuteMapShareFileFoldersCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.DeleteShareFileFolders, ExecuteDeleteShareFileFoldersCommand, CanExecuteDeleteShareFileFoldersCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.ShareFileWithEmail, ExecuteShareFileWithEmailCommand, CanExecuteShareFileWithEmailCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.ShareFileWithLink, ExecuteShareFileWithLinkCommand, CanExecuteShareFileWithLinkCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.ShareFileRequestWithLink, ExecuteShareFileRequestWithLinkCommand, CanExecuteShareFileRequestWithLinkCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.ShareFileRequestWithEmail, ExecuteShareFileRequestWithEmailCommand, CanExecuteShareFileRequestWithEmailCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.SendToShareFile, ExecuteSendToShareFile));
        }

        private void AddESignatureBindings()
        {
            // ESignatureTemplates takes its availability from
            // CanExecuteRightSignatureTemplatesCommand, not from a handler named after the
            // command.
            CommandBindings.Add(new CommandBinding(aldenoCommands.SendADocument, ExecuteSendADocumentCommand, CanExecuteSendADocumentCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.ESignatureTemplates, ExecuteESignatureTemplatesCommand, CanExecuteRightSignatureTemplatesCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.StoreSignedDocuments, ExecuteStoreSignedDocumentsCommand, CanExecuteStoreSignedDocumentsCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.Dashboard, ExecuteDashboardCommand, CanExecuteDashboardCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.LearnMore, ExecuteLearnMoreCommand, CanExecuteLearnMoreCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.ESignatureLogOut, ExecuteESignatureLogOutCommand, CanExecuteESignatureLogOutCommand));
        }
        /// <summary>
        /// Both send commands and the log command each have their own availability check.
        /// </summary>
        private void AddEvrinixBindings()
        {
            CommandBindings.Add(new CommandBinding(aldenoCommands.SendToEvrinix, ExecuteSendToEvrinixCommand, CanExecuteSendToEvrinixCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.SendToEvrinixExsisting, ExecuteSendToEvrinixExsistingCommand, CanExecuteSendToEvrinixExsistingCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.EvrinixLog, ExecuteEvrinixLogCommand, CanExecuteEvrinixLogCommand));
        }
        /// <summary>
        /// Availability of the integration command comes from CanExecuteShowFishbowlLogin.
        /// </summary>
        private void AddFishbowlBindings() {
            CommandBindings.Add(new CommandBinding(aldenoCommands.ShowFishbowlIntegration, ExecuteShowFishbowlIntegration, CanExecuteShowFishbowlLogin));
        }


        /// <summary>
        /// One binding; availability is decided by CanExecuteSpecialOffers.
        /// </summary>
        private void AddMarketingBindings() {
            CommandBindings.Add(new CommandBinding(aldenoCommands.SpecialOffers, ExecuteSpecialOffers, CanExecuteSpecialOffers));
        }

        /// <summary>
        /// Setting Source loads the referenced XAML at that point, so a missing or invalid theme
        /// file fails here rather than later when the theme is selected.
        /// </summary>
        void CreateThemeResources()
        {

            // Theme settings
            aldenoThemes2k7DarkBlue = new ResourceDictionary();
            // Only this dictionary gets its Uri through BrandingImageSource.GetPathUri; the other
            // four use the pack Uri directly.
            aldenoThemes2k7DarkBlue.Source = BrandingImageSource.GetPathUri("pack://application:,,,/selnoTo;component/Themes/efcthemes.2k7DarkBlue.xaml");

            // Theme settings
            aldenoThemes2k7Blue = new ResourceDictionary();
            aldenoThemes2k7Blue.Source = new Uri("pack://application:,,,/selnoTo;component/Themes/efcthemes.2k7Blue.xaml", UriKind.Absolute);

            // Theme settings
            aldenoThemes2k7Black = new ResourceDictionary();
            aldenoThemes2k7Black.Source = new Uri("pack://application:,,,/selnoTo;component/Themes/efcthemes.2k7Black.xaml", UriKind.Absolute);

            // Theme settings
            aldenoThemes2k7Silver = new ResourceDictionary();
            aldenoThemes2k7Silver.Source = new Uri("pack://application:,,,/selnoTo;component/Themes/efcthemes.2k7Silver.xaml", UriKind.Absolute);

            // Theme settings
            aldenoThemesDefaultOffice2013 = new ResourceDictionary();
            aldenoThemesDefaultOffice2013.Source = new Uri("pack://application:,,,/selnoTo;component/Themes/efcthemes.DefaultOffice2013.xaml", UriKind.Absolute);

        }

        public void SetTheme(AldenoTheme theme)
        {
            // Only the five listed theme values assign a dictionary here.
            ResourceDictionary rdNewTheme = null;
            // Assumes the active theme is the last merged dictionary; this index throws if the
            // application has no merged dictionaries.
            ResourceDictionary currentRD = Application.Current.Resources.MergedDictionaries[Application.Current.Resources.MergedDictionaries.Count - 1];

            switch (theme)
            {
                case AldenoTheme.Office2k7DarkBlue:
                    rdNewTheme = aldenoThemes2k7DarkBlue;
                    break;
                case AldenoTheme.Office2k7Blue:
                    rdNewTheme = aldenoThemes2k7Blue;
                    break;
                case AldenoTheme.Office2k7Black:
                    rdNewTheme = aldenoThemes2k7Black;
                    break;
                case AldenoTheme.Office2k7Silver:
                    rdNewTheme = aldenoThemes2k7Silver;
                    break;
                case AldenoTheme.DefaultOffice2013:
                    rdNewTheme = aldenoThemesDefaultOffice2013;
                    break;
                default:
                    break;
            }

            // The Office 2013 theme gets an extra ribbon container fill, kept in ribbonMenu's
            // local resources so that it overrides the brush the theme dictionary provides.
            if (theme == AldenoTheme.DefaultOffice2013)
            {
                // The brush is added only when ribbonMenu has no local resources, because adding
                // the same key again would throw on a repeated selection of this theme.
                if (ribbonMenu.Resources.Count == 0)
                {
                    // Vertical gradient from (0,0) to (0,1): white at the top edge fades to
                    // #ECEFF1 at 40% of the height, and the lower 60% stays solid #ECEFF1 because
                    // the last stop's colour holds past its offset.
                    LinearGradientBrush LayoutFill = new LinearGradientBrush();
                    LayoutFill.GradientStops.Add(new GradientStop(
                        (System.Windows.Media.Color)ColorConverter.ConvertFromString("White"), 0.0));
                    LayoutFill.GradientStops.Add(new GradientStop(
                        (System.Windows.Media.Color)ColorConverter.ConvertFromString("#ECEFF1"), 0.4));
                    LayoutFill.StartPoint = new Point(0, 0);
                    LayoutFill.EndPoint = new Point(0, 1);
                    ribbonMenu.Resources.Add(RibbonBrushKeys.ContainerFillKey, LayoutFill);
                }
            }
            else
            {
                // Clearing removes the Office 2013 fill and any other local resource on
                // ribbonMenu, so the newly chosen theme's container brush applies again.
                ribbonMenu.Resources.Clear();
            }

            // Comparing Source strings skips the swap when the chosen theme is already active.
            // Remove then Add leaves the new dictionary last, which the next SetTheme call relies
            // on.
            if (currentRD.Source.ToString() != rdNewTheme.Source.ToString())
            {
                Application.Current.Resources.MergedDictionaries.Remove(currentRD);
                Application.Current.Resources.MergedDictionaries.Add(rdNewTheme);
            }
        }

        private void galleryColorScheme_ItemSelected(object sender, GalleryItemEventArgs e)
        {
            // The theme is applied first and then stored in the user settings, so the saved choice
            // matches what is shown.
            AldenoTheme theme = GetThemeSelection();
            SetTheme(theme);
            UserSettings.Instance.UserAldenoTheme = theme;
        }

        private void AttemptAddHelpButton()
        {
            // Set inside the dispatched lambda; Dispatcher.Invoke returns only after the lambda
            // has run, so the value read below is current.
            bool finished = false;
            // There is no retry limit: the loop keeps going every 100 ms until CreateHelpButton
            // reports success.
            do
            {
                Dispatcher.Invoke(new Action(() => {
                    finished = CreateHelpButton();
                }));
                
                if (!finished)
                {
                    Thread.Sleep(100);
                }
            } while (!finished);
        }

        /// <summary>
        /// Runs on the dispatcher thread. It returns false while no XamTabControl exists below
        /// ribbonMenu, which makes AttemptAddHelpButton try again.
        /// </summary>
        private bool CreateHelpButton()
        {
            if (_helpButtonAdded)
            {
                return true;
            }

            // The third argument is passed as true to this descendant search; the result is null
            // when nothing matching is found.
            XamTabControl tabControl = Utilities.GetDescendantFromType(ribbonMenu, typeof(XamTabControl), true) as XamTabControl;

            if (tabControl != null)
            {
                AddLinksToMainWindow(tabControl);
                _helpButtonAdded = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a horizontal panel with an optional update link and the help button, then puts it
        /// in the tab control's PostTabItemContent slot, which shows it beside the ribbon tab
        /// headers.
        /// </summary>
        private void AddLinksToMainWindow(XamTabControl tabControl)
        {
            StackPanel pnl = new StackPanel();

            // The update link is added only when the window title resource contains "sybeLix";
            // otherwise the panel holds just the help button.
            if (weldeRel.Ext.StringExt.GetStringFromResource("WindowTitle").Contains("sybeLix"))
            {
                ButtonTool buttonToolsLink = new ButtonTool();
                buttonToolsLink.Content = weldeRel.Ext.StringExt.GetStringFromResource("WinMainUpdateLink");
                buttonToolsLink.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                buttonToolsLink.Margin = new Thickness(0, 0, 10, 0);
                // The URL is looked up from resources at click time, not when the button is
                // created.
                buttonToolsLink.Click += (a, b) => { weldeRel.Util.AldenoUtil.LaunchWebSite(weldeRel.Ext.StringExt.GetStringFromResource("UpdatesNewsLinkUrl")); };
                pnl.Children.Add(buttonToolsLink);
            }

            ButtonTool buttonTools = new ButtonTool();
            buttonTools.SmallImage = new System.Windows.Media.ImageSourceConverter().ConvertFromString(
                "pack://application:,,,/selnoTo;component/Resource/help.png") as System.Windows.Media.ImageSource;
            // The button raises the About command aimed at this window, so the window's own
            // command bindings handle it.
            buttonTools.Command = aldenoCommands.About;
            buttonTools.CommandTarget = this;
            // Setting both the maximum and minimum size to ImageOnly keeps the ribbon from ever
            // resizing the button to show text.
            buttonTools.SetValue(RibbonGroup.MaximumSizeProperty, RibbonToolSizingMode.ImageOnly);
            buttonTools.SetValue(RibbonGroup.MinimumSizeProperty, RibbonToolSizingMode.ImageOnly);

            pnl.Orientation = System.Windows.Controls.Orientation.Horizontal;
            pnl.Children.Add(buttonTools);

            // Assigning this replaces whatever content the slot held before, which is why
            // _helpButtonAdded stops a second run.
            tabControl.PostTabItemContent = pnl;
        }

        private void AttemptToShowCloseWorkflowButton() {
            // Passes the bound method to the shared retry loop, which keeps calling it until it
            // returns true.
            ChangeWorkflowControlButtons(_workflowContolButtons.ShowCloseWorkflowButton);
        }

        private void AttemptToHideCloseWorkflowButton() {
            ChangeWorkflowControlButtons(_workflowContolButtons.HideCloseWorkflowButton);
        }

        /// <summary>
        /// Same retry pattern as AttemptAddHelpButton, but the tab control is looked up again on
        /// every attempt and passed on even when it is null. The loop ends only when the callback
        /// returns true.
        /// </summary>
        private void ChangeWorkflowControlButtons(Func<XamTabControl, bool> ChangeWorkflowControlButtonsMethod) {
            bool finished = false;
            do {
                Dispatcher.Invoke(new Action(() => {
                    XamTabControl tabControl = Utilities.GetDescendantFromType(ribbonMenu, typeof(XamTabControl), true) as XamTabControl;
                    finished = ChangeWorkflowControlButtonsMethod.Invoke(tabControl);
                }));

                if (!finished) {
                    Thread.Sleep(100);
                }
            } while (!finished);
        }

        /// <summary>
        /// Routes an API command by the state of aldenoCommands.LogOutAlowed. When it is true,
        /// every command except LogIn runs now and LogIn commands are dropped. When it is false,
        /// LogIn runs now and every other command goes into pendingCommands. For example, a
        /// non-login command that arrives while LogOutAlowed is false is queued instead of run.
        /// </summary>
        public void RunWCFCommand(AldenoApiCommand cmd)
        {
            if (aldenoCommands.LogOutAlowed)
            {
                if (cmd.Action != AldenoApiAction.LogIn)
                {
                    ExecuteApiCommand(cmd);
                }
            }
            else
            {
                //cache logged out requests for login
                if (cmd.Action == AldenoApiAction.LogIn)
                {
                    ExecuteApiCommand(cmd);
                }
                else
                {
                    // Queued commands are only stored here; nothing in this method runs them.
                    pendingCommands.Add(cmd);
                }
            }

        }
    }
}
