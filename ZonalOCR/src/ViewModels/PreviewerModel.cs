/*
 * Wraps an ImagePreviewer for binding. It exposes page navigation and zoom as commands, mirrors
 * the previewer's page number, page count and navigation flags as change-notifying properties, and
 * places form field zones on the displayed page. The constructor subscribes to the previewer's
 * navigation events and to DialogActivity messages; Cleanup undoes both, and Dispose releases the
 * previewer. LoadFile sets PagesCount and resets the current page to 1, so it should run before
 * page numbers are shown.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Drarivan.ImagXpressSdk;
using Drarivan.NotateXpressSdk;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using ZonalOCR.Helpers;
using ZonalOCR.Constants;
using ZonalOCR.Messaging;
using ZonalOCR.Models;

namespace ZonalOCR.ViewModels
{
    public class PreviewerModel : ViewModelBase, IDisposable
    {
        #region Protected members

        /// <summary>
        /// Shared with subclasses; every command and image operation goes through this instance.
        /// </summary>
        protected ImagePreviewer imagePreviewer;

        #endregion

        #region Private members

        /// <summary>
        /// One-based page number shown to the user; it is set to zero by CloseImage.
        /// </summary>
        private int currentPageNumber;
        private int pagesCount;
        private bool canNavigateNextPage;
        private bool canNavigatePreviousPage;
        /// <summary>
        /// True while an image editor dialog is open, as reported through DialogActivity messages.
        /// </summary>
        private bool isDialogMode;

        #endregion

        #region Commands

        // PreviosPage command
        public ICommand PreviousPage { get; set; }

        // NextPage command
        public ICommand NextPage { get; set; }

        // ZoomIn command
        public ICommand ZoomIn { get; set; }

        // ZoomOut command
        public ICommand ZoomOut { get; set; }

        #endregion

        #region Constructors

        public PreviewerModel(ImagePreviewer imagePreviewer)
        {
            this.imagePreviewer = imagePreviewer;

            PreviousPage = new RelayCommand(PreviousPageCommand);
            NextPage = new RelayCommand(NextPageCommand);
            ZoomIn = new RelayCommand(ZoomInCommand);
            ZoomOut = new RelayCommand(ZoomOutCommand);
            
            imagePreviewer.ChangedCanNavigateNextPage += viewer_ChangedCanNavigateNextPage;
            imagePreviewer.ChangedCanNavigatePreviousPage += viewer_ChangedCanNavigatePreviousPage;

            // Seeds the flags from the previewer, because the handlers only run when the previewer
            // raises its change events.
            CanNavigateNextPage = imagePreviewer.CanNavigateNextPage;
            CanNavigatePreviousPage = imagePreviewer.CanNavigatePreviousPage;
            
            // modals blocker
            Messenger.Default.Register<DialogActivity>(this, message =>
            {
                // Messages for other veil controls are ignored, so only the image editor dialog
                // toggles IsDialogMode.
                if (message.VeilControl == VeilControlType.ImageEditor)
                    IsDialogMode = message.IsOpened;
            });
        }

        #endregion

        #region Public properties

        public ImageXView Image
        {
            // Returns whatever viewer the previewer currently holds, and raises no change
            // notification.
            get { return imagePreviewer.GetImageViewer(); }
        }

        public int CurrentPageNumber
        {
            get { return currentPageNumber; }
            set
            {
                // Each setter returns early on an equal value, so bindings are notified only of
                // real changes.
                if (currentPageNumber == value)
                {
                    return;
                }

                currentPageNumber = value;
                RaisePropertyChanged(() => CurrentPageNumber);
            }
        }

        public int PagesCount
        {
            get { return pagesCount; }
            set
            {
                if (pagesCount == value)
                {
                    return;
                }

                pagesCount = value;
                RaisePropertyChanged(() => PagesCount);
            }
        }

        public bool CanNavigateNextPage
        {
            get { return canNavigateNextPage; }
            set
            {
                if (canNavigateNextPage == value)
                {
                    return;
                }

                canNavigateNextPage = value;
                RaisePropertyChanged(() => CanNavigateNextPage);
            }
        }

        public bool CanNavigatePreviousPage
        {
            get { return canNavigatePreviousPage; }
            set
            {
                if (canNavigatePreviousPage == value)
                {
                    return;
                }

                canNavigatePreviousPage = value;
                RaisePropertyChanged(() => CanNavigatePreviousPage);
            }
        }

        public bool IsDialogMode
        {
            get { return isDialogMode; }
            set
            {
                if (isDialogMode != value)
                {
                    isDialogMode = value;
                    RaisePropertyChanged(() => IsDialogMode);
                }
            }
        }

        #endregion

        #region Commands

        // PreviosPage command
        protected virtual void PreviousPageCommand()
        {
            imagePreviewer.PreviousPage(true);

            // CurrentPageIndex is zero-based, so index 2 is shown as page 3. The number is read
            // after the move and reflects wherever the previewer ended up.
            CurrentPageNumber = imagePreviewer.CurrentPageIndex + 1;
        }

        // NextPage command
        protected virtual void NextPageCommand()
        {
            imagePreviewer.NextPage(true);

            CurrentPageNumber = imagePreviewer.CurrentPageIndex + 1;
        }

        // ZoomIn command
        protected void ZoomInCommand()
        {
            imagePreviewer.ZoomIn();
        }

        // ZoomOut command
        protected void ZoomOutCommand()
        {
            imagePreviewer.ZoomOut();
        }

        #endregion

        #region Image operations

        // Load image
        public void LoadFile(string filePath)
        {
            // Zones are cleared on every call, even when the same file stays loaded, so callers
            // must add fields again afterwards.
            imagePreviewer.ClearAllZones();

            // A null path unloads the image but leaves PagesCount and CurrentPageNumber unchanged.
            if (filePath == null)
            {
                imagePreviewer.ClearImage();
                imagePreviewer.ResetPagesLimit();
                imagePreviewer.CloseImage();
                return;
            }

            // Paths are compared ignoring case, so passing the loaded file again skips the reload;
            // the page count is still refreshed and the page resets to 1.
            if (!filePath.Equals(imagePreviewer.LoadedFilePath, StringComparison.OrdinalIgnoreCase))
            {
                imagePreviewer.ClearImage();
                imagePreviewer.ResetPagesLimit();
                imagePreviewer.CloseImage();
                imagePreviewer.LoadFile(filePath);
            }

            PagesCount = imagePreviewer.PageCount;
            CurrentPageNumber = 1;
        }

        /// <summary>
        /// The parameter currentPageNumber hides the field of the same name and is compared
        /// directly with each field's PageNumber; a negative value or null list adds nothing.
        /// </summary>
        public void AddFieldsToViewer(int currentPageNumber, ObservableCollection<FieldView> formFields, bool lockFields)
        {
            if (currentPageNumber < 0)
            {
                return;
            }

            if (formFields == null)
            {
                return;
            }

            foreach (var field in formFields)
            {
                // Fields without a Width get no zone and are skipped. When Width is set, X, Y and
                // Height are read with .Value, so they must be set too.
                if (field.Field.Width != null)
                {
                    // A new zone and description are created for every positioned field on any
                    // page, and the lock state is applied to both. Only fields on the requested
                    // page are added to the viewer.
                    field.Zone = imagePreviewer.CreateZone(field.ZoneGuid, field.Field.X.Value, field.Field.Y.Value, field.Field.Width.Value,
                        field.Field.Height.Value);
                    field.ZoneDescription = imagePreviewer.CreateDescriptionForZone(field.Zone, field.FieldName);

                    field.Zone.Locked = lockFields;
                    field.ZoneDescription.Locked = lockFields;

                    if (field.Field.PageNumber == currentPageNumber)
                    {
                        imagePreviewer.AddZone(field.Zone);
                        imagePreviewer.AddZoneDescription(field.ZoneDescription);
                    }
                }
            }
        }

        #endregion

        #region Events handlers

        private void viewer_ChangedCanNavigatePreviousPage(bool value)
        {
            CanNavigatePreviousPage = value;
        }

        private void viewer_ChangedCanNavigateNextPage(bool value)
        {
            CanNavigateNextPage = value;
        }

        #endregion

        /// <inheritdoc />
        public override void Cleanup()
        {
            // Detaching the handlers stops the previewer from calling back into this model;
            // base.Cleanup also unregisters this instance from the messenger.
            imagePreviewer.ChangedCanNavigateNextPage -= viewer_ChangedCanNavigateNextPage;
            imagePreviewer.ChangedCanNavigatePreviousPage -= viewer_ChangedCanNavigatePreviousPage;

            base.Cleanup();
        }

        #region Methods

        public virtual void CloseImage()
        {
            imagePreviewer.CloseImage();

            // Resetting both values to zero marks that no document is open.
            CurrentPageNumber = 0;
            PagesCount = 0;
        }

        public void Dispose()
        {
            // Releases only the previewer; the event handlers and messenger registration are
            // removed by Cleanup, not here.
            if (imagePreviewer != null)
            {
                imagePreviewer.Dispose();
            }
        }

        #endregion
    }
}
