/*
 * Uploads a list of file models in the background and reports the outcome in one dialog. SendFiles
 * stores the list and starts a worker thread, and Thread_SendFiles does the rest. It creates a
 * sender for DrawerName, subscribes the handlers, queues every file under its DocID, resets the
 * per-run state and sends to FolderId. The handlers look each DocID up in the files list and
 * forward progress to the status bar. They also collect error lines and completed names in the
 * shared StringBuilders, which DisplayErrors turns into a summary once the sender's SendFiles call
 * returns.
 */
using System.Collections.Generic;
using System.Threading;
using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Classes;
using weldeRel.Classes.Util.MelreRa;
using weldeRel.Ext;
using weldeRel.Util;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using System.Text;

namespace melvaLia.GUI.Client.UserControls {
	/// <summary>
	/// Interaction logic for UserControlMelreRaFileUploadSilentDriver.xaml
	/// </summary>
	public partial class UserControlMelreRaFileUploadSilentDriver : UserControl {
		private MelreRaFileSender fileSender;
		private List<AldenoFileModel> files;
		private string erroredFile = string.Empty;
		/// <summary>
		/// Holds per-file and overall error lines. It is recreated at the start of each run, so it
		/// is null until Thread_SendFiles has run once.
		/// </summary>
		private StringBuilder fileUploadMessages;
		/// <summary>
		/// Holds one completed file's display name per line, for the summary.
		/// </summary>
		private StringBuilder filesCompleted;
		/// <summary>
		/// Set by the CompleteFileUploadError handler. It makes DisplayErrors add the "unable to
		/// upload" header and skip the success list.
		/// </summary>
		private bool errorCompletingFileUpload;
		/// <summary>
		/// Raised by the initializing and error handlers and shown against files.Count in the
		/// status text. It is only ever incremented, never reset.
		/// </summary>
		private long fileUploadCount;
		/// <summary>
		/// Per-run key passed with every status update, so that all updates from one run share the
		/// same value.
		/// </summary>
		private string fileMoveHash;

		public UserControlMelreRaFileUploadSilentDriver() {
			InitializeComponent();

			files = new List<AldenoFileModel>();
		}

		public int FolderId { get; set; }
		public string DrawerName { get; set; }

		/// <summary>
		/// Returns at once and does the work on a new thread. The handlers enumerate this list
		/// during the upload, so the caller must not change it until the run is over.
		/// </summary>
		public void SendFiles(List<AldenoFileModel> files) {
			this.files = files;
			Thread t = new Thread(() => Thread_SendFiles());
			t.Start();
		}

		private void Thread_SendFiles() {
			bool success = true;
			string message = string.Empty;
			long totalBytes = 0;

			List<long> docIDs = new List<long>();
			files.ForEach(f => totalBytes += f.SizeInBytes);
			if (!success) {
				Dispatcher.BeginInvoke(new Action(() => {
					WindowExceptionViewer.Show(Application.Current.MainWindow, message, "UserControlMelreRaSendFilesToMelreRa".GetStringFromResource());
				}));
				return;
			}
			// The handlers are subscribed before any file is queued or sent, so no event from this
			// run goes unhandled.
			fileSender = new MelreRaFileSender(DrawerName);

			fileSender.AllFilesSendError += sender_AllFilesSendError;
			fileSender.FileSendInitializingSilentMode += sender_FileSendInitializing;
			fileSender.FileSendError += sender_FileSendError;
			fileSender.FileSendStatusUpdate += sender_FileSendStatusUpdate;
			fileSender.FileSendCompleted += sender_FileSendCompleted;
			fileSender.CompleteFileUploadError += fileSender_CompleteFileUploadError;

			// The DocID given here is the key that every handler later uses to find the file
			// again.
			foreach (var file in files) {
				docIDs.Add(file.DocID);
				fileSender.AddFile(file, file.DocID, string.Empty, string.Empty, DateTime.MinValue);
			}

			// The run state is reset before sending because the handlers append to these builders
			// while SendFiles runs.
			errorCompletingFileUpload = false;
			fileUploadMessages = new StringBuilder();
			filesCompleted = new StringBuilder();
            fileMoveHash = DateTime.Now.Ticks.ToString();
			fileSender.SendFiles(FolderId);

			// Builds the summary from whatever the handlers recorded by the time SendFiles
			// returned.
			DisplayErrors();
		}

		/// <summary>
		/// Shows nothing when there are no messages and no completion error. Both headers are
		/// inserted at index 0, so the later one comes first: on a completion error the text reads
		/// "unable to upload", then "errors uploading", then the messages. Otherwise the one header
		/// comes before the messages, followed by the completed names or "No files were uploaded".
		/// The dialog is posted to the UI thread because this method runs on the worker thread.
		/// </summary>
		private void DisplayErrors() {
			if (fileUploadMessages.Length > 0 || errorCompletingFileUpload) {
				fileUploadMessages.Insert(0, string.Format("MelreRaFileSenderErrorsUploadingFiles".GetStringFromResource(), Environment.NewLine));
				if (errorCompletingFileUpload) {
					fileUploadMessages.Insert(0, string.Format("UnableToUploadFilesToMelreRa".GetStringFromResource(), Environment.NewLine));
				} else {
					fileUploadMessages.AppendLine();
					fileUploadMessages.AppendLine("FilesSuccessfullyUploaded".GetStringFromResource());
					fileUploadMessages.AppendLine(string.Format("{0}{1}", filesCompleted.Length > 0 ? filesCompleted.ToString() : "No files were uploaded", Environment.NewLine));
				}

				this.Dispatcher.BeginInvoke(new Action(() => {
					WindowExceptionViewer.Show(Application.Current.MainWindow, fileUploadMessages.ToString(), "UserControlMelreRaSendFilesToMelreRa".GetStringFromResource());
				}));
			}
		}

		private void sender_AllFilesSendError(string error) {
			fileUploadMessages.AppendLine(error);
		}

		/// <summary>
		/// The handlers act on the first file whose DocID matches and then stop. An ID that is not
		/// in the list is ignored.
		/// </summary>
		private void sender_FileSendInitializing(long docID) {
			foreach (var file in files) {
				if (file.DocID == docID) {
					fileUploadCount++;
					UpdateStatusBar(file.DisplayName, file.DocID, file.SizeInBytes, 0);
					break;
				}
			}
		}

		private void sender_FileSendError(long docID, string error) {
			foreach (var file in files) {
				if (file.DocID == docID) {
				    fileUploadCount++;
				    erroredFile = file.DisplayName;
					fileUploadMessages.AppendLine(string.Format("{0}: {1}", file.DisplayName, error));
					// Reports bytes sent equal to the size, so the progress for a failed file
					// reads as finished, just as it does for a completed one.
					UpdateStatusBar(file.DisplayName, file.DocID, file.SizeInBytes, file.SizeInBytes);
					break;
				}
			}
		}

		private void sender_FileSendStatusUpdate(long docID, long bytesSent, long sizeInBytes) {
			foreach (var file in files) {
				if (file.DocID == docID) {
					UpdateStatusBar(file.DisplayName, file.DocID, file.SizeInBytes, bytesSent);
					break;
				}
			}
		}

		private void sender_FileSendCompleted(long docID) {
			foreach (var file in files) {
				if (file.DocID == docID) {
					filesCompleted.AppendLine(file.DisplayName);
					UpdateStatusBar(file.DisplayName, file.DocID, file.SizeInBytes, file.SizeInBytes);
					break;
				}
			}
		}

		private void fileSender_CompleteFileUploadError() {
			errorCompletingFileUpload = true;
		}

		/// <summary>
		/// Formats the localized status text with the running count, the list total and the file
		/// name, then passes it on with the byte figures and the run's hash.
		/// </summary>
		private void UpdateStatusBar(string displayName, long docID, long sizeInBytes, long bytesSent) {
			AldenoUtil.RunFileMoveStatusUpdateHandler(new UpdateFileStatusArgs(docID, string.Format("UserControlMelreRaFileUploadSilentDriverUpdateSTatusBar".GetStringFromResource(), fileUploadCount, files.Count, displayName), sizeInBytes, bytesSent, false, fileMoveHash, true));
		}
    }
}
