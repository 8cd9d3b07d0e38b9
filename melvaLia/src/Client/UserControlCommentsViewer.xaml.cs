/*
 * Shows the comments of one document in a list, loads them from the server and lets the user add
 * or delete comments. Setting Doc or loading the control creates a blank comment model bound to
 * the input box and reloads the list. Adding saves the model, puts it at the top of the list and
 * replaces it with a fresh blank one. Each change updates the "no comments" filler text and the
 * document's HasComments flag. Ctrl+Enter in the input box is caught from raw thread messages and
 * submits the comment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel;

using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Commands;

using weldeRel.Classes.Util;
using weldeRel.Ext;
using weldeRel.Util;
using Keys = System.Windows.Forms.Keys;
using System.Windows.Interop;
using System.Windows.Input;

namespace melvaLia.GUI.Client {
    public partial class UserControlCommentsViewer : UserControl {
        /// <summary>
        /// The list's ItemsSource, so adding or removing items here updates the view directly.
        /// </summary>
        private ObservableCollection<AldenoCommentModel> Comments = new ObservableCollection<AldenoCommentModel>();
        /// <summary>
        /// The blank model bound to the input box; it is replaced after each save, so a saved
        /// comment is never edited again through the box.
        /// </summary>
        private AldenoCommentModel newComment = null;
        private AldenoDocModel doc = null;

        public UserControlCommentsViewer() {
            InitializeComponent();

            // Bind the list of Comments to be displayed
            commentList.ItemsSource = Comments;

            // This is a static dispatcher event, so every Win32 message on this UI thread passes
            // through the handler, not just those sent to this control.
            ComponentDispatcher.ThreadPreprocessMessage += new ThreadMessageEventHandler(ComponentDispatcher_ThreadPreprocessMessage);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            // An expired subscription disables the control, but comments are still loaded below.
            this.IsEnabled = !SubscriptionManager.Instance.IsSubscriptionExpired();
            SetupNewComment();
            LoadDocumentComments();
        }

        public AldenoDocModel Doc {
            get {
                return doc;
            }
            set {
                // Assigning the same document again does not reload, so a reload then needs an
                // explicit LoadDocumentComments call.
                if (doc != value) {
                    doc = value;
                    SetupNewComment();
                    LoadDocumentComments();
                }
            }
        }

        public void LoadDocumentComments() {
            if (doc != null) {
                BackgroundWorker bgw = new BackgroundWorker();
                txtblkNoCommentsFiller.Visibility = System.Windows.Visibility.Collapsed;
                // DoWork only queues a delegate on the dispatcher, so clearing the list, the
                // server call and filling the list all run on the UI thread when that delegate is
                // processed.
                bgw.DoWork += (a, b) => { bgwLoadDocumentComments(); };
                bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwLoadDocumentComments_RunWorkerCompleted);
                bgw.RunWorkerAsync();
            } else {
                return;
            }
        }

        private void bgwLoadDocumentComments() {
            this.Dispatcher.BeginInvoke(new Action(delegate() {
                this.Comments.Clear();
                txtblkLoadingComments.Visibility = Visibility.Visible;
                // This local variable hides the field; the this.Comments references are the bound
                // collection.
                List<AldenoCommentModel> Comments = DocumentComments();
                txtblkLoadingComments.Visibility = Visibility.Collapsed;
                foreach (AldenoCommentModel comment in Comments) {
                    this.Comments.Add(comment);
                }
            }));
        }

        private List<AldenoCommentModel> DocumentComments() {
            List<AldenoCommentModel> rv = new List<AldenoCommentModel>();

            // The client is disposed when this block ends, whether the call succeeds or throws.
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient()) {
                try {
                    List<weldeRel.Data.AldenoComment> comments = client.DocGetAllCommentsByDoc(doc.DocID);
                    // A null reply shows an error window, while thrown exceptions are only logged
                    // or passed to the server error handler. Every failure path returns an empty
                    // list.
                    if (comments != null) {
                        foreach (weldeRel.Data.AldenoComment comment in comments) {
                            rv.Add(new AldenoCommentModel(comment, doc));
                        }
                    } else {
                        this.Dispatcher.BeginInvoke(new Action(delegate() {
                            WindowExceptionViewer.Show(Application.Current.MainWindow, StringExt.GetStringFromResource("UnableToLoadDocumentComments"));
                        }));
                    }
                }
                catch (EndpointNotFoundException e) {
                    DebugLogger.WriteLine("UserControlCommentsViewer", "Failed to talk to server in DocumentComments()");
                    DebugLogger.WriteException(e);
                }
                catch (FaultException<AldenoServerError> e) {
                    AldenoUtil.RunServerErrorHandler(e.Detail);
                }
                catch (Exception exc) {
                    DebugLogger.WriteLine("UserControlCommentsViewer", "Exception in DocumentComments()");
                    DebugLogger.WriteException(exc);
                }
            }

            return rv;
        }

        private void bgwLoadDocumentComments_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            SetNoCommentsFiller();
        }

        private void SetNoCommentsFiller() {
            // Visible only when the list is empty; loading also hides it first so it does not show
            // while comments are fetched.
            if (Comments.Count == 0) {
                txtblkNoCommentsFiller.Visibility = Visibility.Visible;
            } else {
                txtblkNoCommentsFiller.Visibility = Visibility.Collapsed;
            }
        }

        private void AddNewCommentToViewer() {
            // Index 0 keeps the newest comment at the top of the list.
            Comments.Insert(0, newComment);
        }

        private void RemoveCommentFromViewer(AldenoCommentModel comment) {
            Comments.Remove(comment);
            RefreshDocHasComments();
        }

        private void AddNewComment() {
            // The trimmed text is written to the model even when it is empty. For example, "  "
            // becomes "", so nothing is saved and the box keeps its content.
            newComment.Description = txtNewComment.Text.Trim();
            if (string.IsNullOrEmpty(newComment.Description)) {
                return;
            } else {                    
                newComment.Save();
                AddNewCommentToViewer();
                SetNoCommentsFiller();
                // Runs after the insert, so the saved model stays in the list and the box is
                // rebound to a new blank one.
                SetupNewComment();
                RefreshDocHasComments();
            }
        }

        private void SetupNewComment() {
            // With no document, the previous newComment and binding stay in place.
            if (doc != null) {
                newComment = new AldenoCommentModel(doc);
                newComment.DocID = doc.DocID;
                txtNewComment.DataContext = newComment;
            }
        }

        private void RefreshDocHasComments() {
            Doc.HasComments = Comments.Count > 0;
        }

        private void UserControlCommentView_DeleteComment(object sender) {
            // A sender whose DataContext is not a comment model is ignored without deleting
            // anything.
            AldenoCommentModel comment = (sender as UserControlCommentView).DataContext as AldenoCommentModel;
            if (comment != null) {
                comment.Delete();
                RemoveCommentFromViewer(comment);
                SetNoCommentsFiller();
            }
        }

        private void AddNewComment_Click(object sender, RoutedEventArgs e) {
            AddNewComment();
            e.Handled = true;
        }

        #region Win32 API Calls and Message pre-processing for Ctrl+Enter

        private const int WM_KEYDOWN = 0x100;
        private const int WM_SYSKEYDOWN = 0x104;

        private void ComponentDispatcher_ThreadPreprocessMessage(ref MSG msg, ref bool handled) {
            if (msg.message == WM_KEYDOWN) {
                // Combines the virtual key code from wParam with the currently held modifiers. For
                // Ctrl+Enter, 0x0D | Keys.Control gives 0x2000D; masking with KeyCode leaves 0x0D,
                // which is Return.
                Keys keyData = (Keys)(int)msg.wParam | System.Windows.Forms.Control.ModifierKeys;
                if ((keyData & (Keys.Control)) == Keys.Control &&
                    (keyData & (Keys.KeyCode)) == Keys.Return) {

                    // Only acts when the new-comment box has focus. handled is left false, so the
                    // key message still reaches the box.
                    if (Keyboard.FocusedElement == txtNewComment) {
                        AddNewComment();
                    }
                }
            } else if (msg.message == WM_SYSKEYDOWN) {
                // WM_SYSKEYDOWN is sent while Alt is held, so this branch makes Ctrl+Alt+Enter
                // submit the same way.
                Keys keyData = (Keys)(int)msg.wParam | System.Windows.Forms.Control.ModifierKeys;
                if ((keyData & (Keys.Control)) == Keys.Control &&
                    (keyData & (Keys.KeyCode)) == Keys.Return) {

                    if (Keyboard.FocusedElement == txtNewComment) {
                        AddNewComment();
                    }
                }
            }
        }

        #endregion
    }
}
