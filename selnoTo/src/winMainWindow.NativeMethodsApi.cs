/*
 * Lets other code drive the main window through Task-returning calls: each method posts its work
 * to the window's Dispatcher, runs it on the thread pool, or both, and logs the exceptions it
 * catches instead of rethrowing them. Dialog calls finish their task through a
 * TaskCompletionSource once the dialog's callback or StoreComplete event reports a result.
 * MainWindowInvokeTask wraps fire-and-forget UI actions. SelectedNode carries the document id,
 * type and parent id read from the current selection.
 */
using selnoTo.Windows;
using weldeRel.Classes;
using weldeRel.GUI;
using weldeRel.Util;
using Infragistics.Windows.Ribbon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace selnoTo
{
    /// <summary>
    /// Interaction logic for winMainWindow.xaml
    /// </summary>
    public partial class winMainWindow : XamRibbonWindow, IFileMoveStatus
    {
        #region ../../_Core/Native Methods instance

        internal partial class NativeMethodsApi
        {
            /// <summary>
            /// shows store dialog with destination path.
            /// </summary>
            /// <param name="destinationPath">destination path.</param>
            /// <returns>Task with stored doc ids.</returns>
            public Task<List<long>> ShowStoreDialog( string destinationPath )
            {
                // The task completes only when StoreComplete fires, and its result is the DocID of
                // each stored file, in StoredFiles order.
                var taskCompletionSource = new TaskCompletionSource<List<long>>();
                try
                {
                    // The window is built on the UI thread; the try covers only queuing this
                    // delegate, not the window setup that later runs on the Dispatcher.
                    _mainWindow.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var storeDialogWindow = new WindowStoreDialog();
                        storeDialogWindow.SelectedFolderPath = destinationPath;

                        storeDialogWindow.ucStoreDialog.StoreComplete += ( o, e ) =>
                        {
                            taskCompletionSource.SetResult( e.StoredFiles.Select( f => f.DocID ).ToList() );
                        };

                        _mainWindow.ShowStoreDialog( storeDialogWindow );
                    } ) );
                }
				catch(Exception ex)
				{
					DebugLogger.WriteExceptionWithComments(ex, "Cannot show store dialog");
				}
                return taskCompletionSource.Task;
            }


			/// <summary>
			/// Selected node element.
			/// </summary>
			public class SelectedNode
			{
				/// <summary>
				/// DataMember marks each property for data contract serialization of the node.
				/// </summary>
				[DataMember]
				public long DocId { get; set; }
				[DataMember]
				public int DocType { get; set; }
				[DataMember]
				public long? ParentId { get; set; }
			}

            /// <summary>
            /// Gets selected doc models.
            /// </summary>
            /// <returns>Task list with selected doc models.</returns>
            public Task<List<SelectedNode>> GetSelectedDocs()
            {
                return Task<List<SelectedNode>>.Factory.StartNew( () =>
                {
                    try
                    {
                        var docGrid = _mainWindow.SelectedItems;
                        // For a Drawer, ParentId is the cabinet id; for any other type it is the
                        // parent id. For example, a drawer in cabinet 12 yields ParentId 12.
                        return docGrid.Select( item => new SelectedNode
                        {
                            DocId = item.GetDoc().DocID,
                            DocType = (int)item.GetDoc().DocType,
                            ParentId = item.GetDoc().DocType == weldeRel.Data.DocType.Drawer ? item.GetDoc().Doc.CabinetID : item.GetDoc().Doc.ParentID
                        } ).ToList();
                    }
                    catch(Exception e )
                    {
                        DebugLogger.WriteExceptionWithComments(e, "Cannot get selected docs");
                        // Any failure while reading the selection yields an empty list rather than
                        // a faulted task.
                        return new List<SelectedNode>();
                    }
                } );

            }

			/// <summary>
			/// Open file.
			/// </summary>
			/// <param name="id">doc model id.</param>
			/// <returns>task for open file.</returns>
			public Task OpenFile(long id)
            {
                return Task.Factory.StartNew( () =>
                {
                    try
                    {
                        // The lookup and the opening run on the thread pool; a failure is logged
                        // with the id, and the task still completes successfully.
                        var doc = AldenoFileModel.GetDocByDocID( id );
                        doc.OpenFile();
                    }
                    catch(Exception e )
                    {
                        DebugLogger.WriteExceptionWithComments( e, string.Format( "Cannot open file with {0}", id ) );
                    }
                } );
            }
            /// <summary>
            /// Show melrera login dialog.
            /// </summary>
            /// <returns>Task for melrera login.</returns>
            public Task<bool> ShowMelreRaLoginDialog()
            {
                var taskCompletionSource = new TaskCompletionSource<bool>();
                try
                {
                    _mainWindow.Dispatcher.BeginInvoke( new Action( () =>
                    {
                        // The task result is whatever bool ShowMelreRaLogin passes to its
                        // callback; until then the task stays incomplete.
                        _mainWindow.ShowMelreRaLogin( result => { taskCompletionSource.SetResult( result ); } );
                    } ) );
                }
                catch(Exception e )
                {
                    DebugLogger.WriteExceptionWithComments(e, "Cannot show melrera login dialog");
                }
                return taskCompletionSource.Task;
            }


            /// <summary>
            /// close all workflow dialog.
            /// </summary>
            /// <returns></returns>
            public Task CloseWorkflows()
            {
                // Uses the shared invoke helper, so the returned task means the hide was queued,
                // not that it has run.
                return MainWindowInvokeTask(() =>
                {
                    _mainWindow.HideNewWorkflows();
                } );
            }

			/// <summary>
			/// set has changes.
			/// </summary>
			/// <param name="hasChanges">hasChanges.</param>
			/// <returns></returns>
			public Task SetHasChanges(bool hasChanges)
			{
				return MainWindowInvokeTask(() =>
				{
					// The flag is passed unchanged to the window on its Dispatcher.
					_mainWindow.SetHasChanges(hasChanges);
				});
			}

            /// <summary>
            /// Go to main out look page.
            /// </summary>
            /// <param name="docId">doc model id.</param>
            /// <param name="isCabinet">is cabinet</param>
            /// <returns>go to main page task.</returns>
            public Task GoToMainOutLookPage(long docId, bool isCabinet = false)
            {
                return MainWindowInvokeTask(() =>
                {
                    // Workflow dialogs are hidden before navigating. A cabinet id is handed to the
                    // cabinet browser and returns early; any other id goes through NavigateToDoc.
                    _mainWindow.HideNewWorkflows();
                    if ( isCabinet )
                    {
                        _mainWindow._mainOutLookPage.ucCabinetFolderBrowser.SelectCabinet( docId );
                        return;
                    }
                    _mainWindow.NavigateToDoc(docId);
                } );
            }

            /// <summary>
            /// The returned task finishes once the action has been queued on the Dispatcher, not
            /// once it has run. An exception thrown by the action itself escapes this try.
            /// </summary>
            private Task MainWindowInvokeTask(Action action)
            {
                return Task.Factory.StartNew(() =>
                {
                    try
                    {
                        _mainWindow.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            action.Invoke();
                        }));
                    }
                    catch(Exception e)
                    {
                        DebugLogger.WriteExceptionWithComments(e, "Cannot do native method");
                    }
                });
            }
        }

		#endregion
    }
}
