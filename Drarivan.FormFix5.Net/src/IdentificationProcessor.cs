/*
 * Wraps a native identification processor that matches an unknown form image against a list of
 * form models and returns an IdentificationResult. The constructor creates the native object and
 * registers three managed callbacks. The native side calls these callbacks, and they forward to
 * the ReadChecksum, ReadDataItem and WriteDataItem events. Before each native operation that
 * depends on the models, the current FormModels list is pushed to the worker as raw handles, and
 * the subset is pushed too when it is enabled. Settings properties read and write the native
 * object on every access. The processor owns the models added to it and disposes them when it is
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Drarivan.FormFixSdk
{
    public class IdentificationProcessor : IDisposable
    {
        #region Fields

        /// <summary>
        /// Backing store shared by Tag and UserTag, so setting either one changes what both return.
        /// </summary>
        private object tag = null;

        /// <summary>
        /// Supplies the Worker handle for the native constructor and is passed on to each
        /// IdentificationResult created by Identify.
        /// </summary>
        private readonly FormFix workspace;
        /// <summary>
        /// Native handle that every worker call in this class uses; Dispose sets it to null.
        /// </summary>
        private SatelliteHandle pObject = null;

        /// <summary>
        /// Owned by this processor: Dispose disposes every FormModel still in it, so a model must
        /// not be used elsewhere after the processor is disposed.
        /// </summary>
        private FormModelCollection formModels = new FormModelCollection();
        /// <summary>
        /// Copied to the worker on each Identify, but only while LimitIdentificationToSubset is
        /// true.
        /// </summary>
        private IntegerCollection identificationSubset = new IntegerCollection();

        /// <summary>
        /// Passed as the dwUser argument to all three callback registrations; none of the callbacks
        /// reads dwUser.
        /// </summary>
        const int USELESS_PARAM = 17;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The native object is created first because every callback registration needs pObject; if
        /// any native step fails, a FormFixException is thrown from the constructor.
        /// </summary>
        public IdentificationProcessor(FormFix workspace)
        {
            this.workspace = workspace;

            ErrorInfo pErrorInfo = new ErrorInfo();
            if (WorkerImports.WorkerIdentificationProcessor_Constructor(workspace.Worker, out pObject, pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);

            // Set the event handlers.
            readChecksumCallback = new WorkerImports.ReadChecksumCallback(ReadChecksumCallback);
            readDataItemCallback = new WorkerImports.ReadDataItemCallback(ReadDataItemCallback);
            writeDataItemCallback = new WorkerImports.WriteDataItemCallback(WriteDataItemCallback);

            // Each registration gives the native object a function pointer for a delegate stored
            // in a field of this object.
            if (WorkerImports.WorkerIdentificationProcessor_SetReadChecksumCallback(pObject, readChecksumCallback, USELESS_PARAM, pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);

            if (WorkerImports.WorkerIdentificationProcessor_SetReadDataItemCallback(pObject, readDataItemCallback, USELESS_PARAM, pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);

            if (WorkerImports.WorkerIdentificationProcessor_SetWriteDataItemCallback(pObject, writeDataItemCallback, USELESS_PARAM, pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);
        }

        #endregion Constructors

        #region Event handler implementation

        /// <summary>
        /// Required: with no handler attached, the native side receives an error from
        /// ReadChecksumCallback.
        /// </summary>
        public event ReadChecksumEventHandler ReadChecksum;
        /// <summary>
        /// Optional: with no handler attached, the data item callbacks report success and do
        /// nothing.
        /// </summary>
        public event DataItemEventHandler ReadDataItem, WriteDataItem;

        /// <summary>
        /// Stored in a field so the delegate stays reachable for as long as this processor does,
        /// because the native side holds only a function pointer to it.
        /// </summary>
        WorkerImports.ReadChecksumCallback readChecksumCallback;
        /// <summary>
        /// Native callback contract: returns 0 on success, or 1 with errorInfo filled in. No
        /// exception leaves the method, because each one is caught below and turned into an error
        /// code.
        /// </summary>
        private int ReadChecksumCallback(
            out int Checksum,
            [In, Out]ErrorInfo errorInfo,
            int dwUser)
        {
            // The out parameter has to be assigned on every path, including the catch blocks that
            // return early.
            Checksum = 0;

            try
            {
                if (ReadChecksum == null)
                {
                    Checksum = 0;
                    // Caught by the first catch below, so the native side gets
                    // ErrorNumber.EventHandler along with this message.
                    throw new FormFixException(ErrorNumber.EventHandler, "The IdentificationProcessor.ReadChecksum event is not being handled. It must be handled for proper operation.");
                }

                ReadChecksumEventArgs e = new ReadChecksumEventArgs();
                // If several handlers are subscribed, each one runs on the same args object and
                // the last value written to Checksum is the one returned.
                ReadChecksum(this, e);
                Checksum = e.Checksum;
            }
            catch (FormFixException ex)
            {
                // A FormFixException keeps its own error number, while any other exception is
                // reported as CallbackUnknown with its message.
                errorInfo.Number = (int)ex.ErrorNumber;
                errorInfo.Message = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                errorInfo.Number = (int)ErrorNumber.CallbackUnknown;
                errorInfo.Message = ex.Message;
                return 1;
            }

            return 0;
        }

        WorkerImports.ReadDataItemCallback readDataItemCallback;
        /// <summary>
        /// Asks the handler for the content of the data item named by Type, then returns that
        /// content to native code as a BSTR through Content.
        /// </summary>
        private int ReadDataItemCallback(
            string Type,
            out IntPtr Content,
            [In, Out]ErrorInfo errorInfo,
            int dwUser)
        {
            Content = IntPtr.Zero;

            try
            {
                if (ReadDataItem == null)
                {
                    // With no handler, Content stays IntPtr.Zero and the call still counts as a
                    // success.
                    return 0;
                }

                DataItemEventArgs args = new DataItemEventArgs();
                args.Type = Type;

                ReadDataItem(this, args);

                // The BSTR is allocated here with Marshal and handed to native code through the
                // out parameter; this method does not release it.
                Content = Marshal.StringToBSTR(args.Content);
            }
            catch (FormFixException ex)
            {
                errorInfo.Number = (int)ex.ErrorNumber;
                errorInfo.Message = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                errorInfo.Number = (int)ErrorNumber.CallbackUnknown;
                errorInfo.Message = ex.Message;
                return 1;
            }

            return 0;
        }

        WorkerImports.WriteDataItemCallback writeDataItemCallback;
        /// <summary>
        /// Passes a data item's type and content from native code to the WriteDataItem handlers.
        /// Only the status code goes back.
        /// </summary>
        private int WriteDataItemCallback(
            string Type,
            string Content,
            [In, Out]ErrorInfo errorInfo,
            int dwUser)
        {
            try
            {
                if (WriteDataItem == null)
                {
                    // With no handler, the item is dropped and the call still reports success.
                    return 0;
                }

                DataItemEventArgs args = new DataItemEventArgs();
                args.Type = Type;
                args.Content = Content;

                WriteDataItem(this, args);
            }
            catch (FormFixException ex)
            {
                errorInfo.Number = (int)ex.ErrorNumber;
                errorInfo.Message = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                errorInfo.Number = (int)ErrorNumber.CallbackUnknown;
                errorInfo.Message = ex.Message;
                return 1;
            }

            return 0;
        }

        #endregion Event handler implementation

        #region Private Methods

        /// <summary>
        /// Builds the handle array in collection order, so index i on the worker side refers to
        /// FormModels[i]. Result indices, the subset and GetSimilarFormModels all depend on this
        /// match. An empty collection sends a zero-length array.
        /// </summary>
        private void TransferModelsToWorker()
        {
            // transfer the form model handles from managed FormModel objects to a native list
            IntPtr[] nativeFormModels = new IntPtr[formModels.Count];
            for (int i = 0; i < nativeFormModels.Length; i++)
            {
                // The raw pointer stays valid only while that FormModel is not disposed.
                nativeFormModels[i] = formModels[i].pObject.DangerousGetHandle();
            }

            // send the native collection of form model wrappers to the identification processor worker
            ErrorInfo pErrorInfo = new ErrorInfo();
            if (WorkerImports.WorkerIdentificationProcessor_SetFormModels(
                            pObject,
                            nativeFormModels,
                            nativeFormModels.Length,
                            pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);
        }

        #endregion Private Methods

        #region Protected Methods

        /// <summary>
        /// Runs the same steps for Dispose() and for the finalizer: it disposes every model,
        /// empties the collection, then disposes the native handle.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            foreach (FormModel fm in formModels)
            {
                fm.Dispose();
            }

            // Emptying the list means a second Dispose call finds no models to dispose again.
            formModels.Clear();

            // The null check, together with the assignment below, makes a repeated Dispose skip
            // the native handle.
            if (pObject != null)
            {
                pObject.Dispose();
                pObject = null;
            }
        }

        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// Checks its inputs, syncs models and subset to the worker, and runs native identification
        /// into a new result. It then fills in the managed side of the result and, optionally,
        /// aligns the image. The caller owns and must dispose the returned result.
        /// </summary>
        public IdentificationResult Identify(FormImage unknownImage)
        {
            if (unknownImage == null)
                throw new ArgumentNullException("unknownImage", "The argument must not have a null value.");

            if (!unknownImage.IsImagePresent)
                throw new ArgumentException("There is no image data stored within the supplied FormImage object. It might be that no image data has been imported to the FormImage object, or that image data has been released by passing the value 'true' to one of the following methods: ToHdib(), ToHbitmap(), ToBitmap(), or ToImage().", "unknownImage");

            // Checked before any native work, so an empty model list never reaches the worker.
            if (FormModels.Count <= 0)
                throw new InvalidOperationException("This object's FormModels collection is empty. Identification cannot be performed with this object in its current state.");

            // Reading LimitIdentificationToSubset here makes a native call. Example: the flag is
            // true and the subset is empty, so this throws before the result is created.
            if (LimitIdentificationToSubset && IdentificationSubset.Count <= 0)
                throw new InvalidOperationException("This object is configured to limit identification to a subset of the FormModels collection, but the IdentificationSubset collection is empty. Identification cannot be performed with this object in its current state.");

            // Created before the try block so that the catch can dispose it if any later step
            // fails.
            IdentificationResult result = new IdentificationResult(workspace);

            try
            {
                ErrorInfo pErrorInfo = new ErrorInfo();

                // If new models have been added post construction/load, then the
                // object we pass to the worker needs to be reset.
                if (formModels.FormModelsChanged)
                {
                    // The native list is cleared only when FormModelsChanged is set;
                    // TransferModelsToWorker then sends the whole current list either way.
                    if (WorkerImports.WorkerIdentificationProcessor_ClearFormModels(pObject, pErrorInfo) != 0)
                        FormFixException.ThrowErrorInfo(pErrorInfo);
                }

                // transfer the form model handles from managed FormModel objects to a native list
                // and send the native collection of form model wrappers to the identification processor worker
                TransferModelsToWorker();

                // set the identification subset, if appropriate
                pErrorInfo = new ErrorInfo();
                // A fresh ErrorInfo is made above so nothing from the earlier calls carries into
                // the subset or Identify calls.
                if (LimitIdentificationToSubset)
                {
                    // The array is sized to Count, so CopyTo fills it completely. Example: a
                    // subset {2, 5} becomes int[] {2, 5} with length 2.
                    int[] subset = new int[identificationSubset.Count];
                    identificationSubset.CopyTo(subset, 0);

                    if (WorkerImports.WorkerIdentificationProcessor_SetIdentificationSubset(
                        pObject,
                        subset,
                        subset.Length,
                        pErrorInfo) != 0)
                        FormFixException.ThrowErrorInfo(pErrorInfo);
                }

                // The worker writes into the native objects of both the result and its
                // RegistrationResult, which are passed as output targets.
                if (WorkerImports.WorkerIdentificationProcessor_Identify(
                                pObject,
                                unknownImage.pObject,
                                result.pObject,
                                result.RegistrationResult.pObject,
                                pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                // Must come after the native Identify call, because it reads the matched index and
                // best matches back from the filled native result.
                result.PopulateResults(this);
            }
            catch (Exception)
            {
                // Frees the partly filled result on any failure. The bare throw rethrows the
                // original exception with its stack trace.
                result.Dispose();
                throw;
            }

            // Alignment runs only when both identification and registration report Complete. The
            // same FormImage is passed as source and target, so the caller's image is changed in
            // place.
            if (AutoAlign && result.State == IdentificationState.Complete &&
                result.RegistrationResult != null && result.RegistrationResult.State == RegistrationState.Complete)
                result.RegistrationResult.AlignImage(unknownImage, unknownImage);

            return result;
        }

        [Obsolete("This method is deprecated. It is not required for testing a ReadChecksum event handler.")]
        public int TestReadChecksumEvent()
        {
            // Each test method requires exactly one subscribed handler and throws FormFixException
            // for none or for more than one.
            if (ReadChecksum == null || ReadChecksum.GetInvocationList().Length < 1)
                throw new FormFixException(ErrorNumber.EventHandler, "The IdentificationProcessor.ReadChecksum event is not being handled. It must be handled for proper operation.");

            if (ReadChecksum.GetInvocationList().Length > 1)
                throw new FormFixException(ErrorNumber.EventHandler, "There are multiple IdentificationProcessor.ReadChecksum event handlers. There can be only one.");

            ReadChecksumEventArgs args = new ReadChecksumEventArgs();

            // Unlike the native callback path, exceptions from the handler reach the caller
            // directly here.
            ReadChecksum(this, args);

            return args.Checksum;
        }

        [Obsolete("This method is deprecated. It is not required for testing a ReadDataItem event handler.")]
        public string TestReadDataItemEvent(string type)
        {
            if (ReadDataItem == null || ReadDataItem.GetInvocationList().Length < 1)
                throw new FormFixException(ErrorNumber.EventHandler, "The IdentificationProcessor.ReadDataItem event is not being handled. For best operation, it should be handled.");

            if (ReadDataItem.GetInvocationList().Length > 1)
                throw new FormFixException(ErrorNumber.EventHandler, "There are multiple IdentificationProcessor.ReadDataItem event handlers. There can be only one.");


            DataItemEventArgs args = new DataItemEventArgs();
            args.Type = type;

            ReadDataItem(this, args);

            return args.Content;
        }

        [Obsolete("This method is deprecated. It is not required for testing a WriteDataItem event handler.")]
        public void TestWriteDataItemEvent(string type, string content)
        {
            if (WriteDataItem == null || WriteDataItem.GetInvocationList().Length < 1)
                throw new FormFixException(ErrorNumber.EventHandler, "The IdentificationProcessor.WriteDataItem event is not being handled. For best operation, it should be handled.");

            if (WriteDataItem.GetInvocationList().Length > 1)
                throw new FormFixException(ErrorNumber.EventHandler, "There are multiple IdentificationProcessor.WriteDataItem event handlers. There can be only one.");


            DataItemEventArgs args = new DataItemEventArgs();
            args.Type = type;
            args.Content = content;

            WriteDataItem(this, args);
        }


        /// <summary>
        /// The worker gets uniqueIdentifier and model i gets uniqueIdentifier + i. Example: with
        /// 100 and three models, the worker uses 100 and the models use 100, 101 and 102, so the
        /// worker and the first model share an identifier.
        /// </summary>
        [Obsolete("This method is deprecated. It is not required for testing that your data item event handlers can store large data items, small data items, and multiple data items. It also not required for testing that your event handlers overwrite an existing data item of the same type.")]
        public void ConstructTestDataItems(int uniqueIdentifier)
        {
            ErrorInfo pErrorInfo = new ErrorInfo();

            if (WorkerImports.WorkerIdentificationProcessor_ConstructTestDataItems(
                pObject, uniqueIdentifier, pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);

            for (int i = 0; i < formModels.Count; i++)
            {
                formModels[i].ConstructTestDataItems(uniqueIdentifier + i);
            }
        }

        /// <summary>
        /// Uses the same numbering as ConstructTestDataItems, so it has to be given the same
        /// uniqueIdentifier to check the same items.
        /// </summary>
        [Obsolete("This method is deprecated. It is not required for testing your data item event handlers.")]
        public void VerifyTestDataItems(int uniqueIdentifier)
        {
            ErrorInfo pErrorInfo = new ErrorInfo();

            if (WorkerImports.WorkerIdentificationProcessor_VerifyTestDataItems(
                pObject, uniqueIdentifier, pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);

            for (int i = 0; i < formModels.Count; i++)
            {
                formModels[i].VerifyTestDataItems(uniqueIdentifier + i);
            }
        }


        /// <summary>
        /// Sends the current model list first, so the worker constructs data items against the same
        /// models as FormModels.
        /// </summary>
        public void ConstructDataItems()
        {
            // transfer the form model handles from managed FormModel objects to a native list
            // and send the native collection of form model wrappers to the identification processor worker
            TransferModelsToWorker();

            // construct data items, if any
            ErrorInfo pErrorInfo = new ErrorInfo();
            if (WorkerImports.WorkerIdentificationProcessor_ConstructDataItems(pObject, pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);
        }

        /// <summary>
        /// Returns the indices, in FormModels order, of models the worker reports as similar to the
        /// model at indexOfModel. The index is passed to the worker without being checked here.
        /// </summary>
        public IntegerCollection GetSimilarFormModels(int indexOfModel)
        {
            // transfer the form model handles from managed FormModel objects to a native list
            // and send the native collection of form model wrappers to the identification processor worker
            TransferModelsToWorker();

            ErrorInfo pErrorInfo = new ErrorInfo();
            int indicesCount;
            // Two-step native query: the first call returns how many indices there are, and the
            // second fills a caller-supplied array of that size. Both calls go to the same
            // pObject, one after the other.
            if (WorkerImports.WorkerIdentificationProcessor_GetSimilarFormModels_1(pObject, out indicesCount, indexOfModel, pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);

            // Example: a count of 2 gives int[2], which the second call fills, say with {1, 4}.
            int[] indices = new int[indicesCount];
            if (WorkerImports.WorkerIdentificationProcessor_GetSimilarFormModels_2(pObject, indices, pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);

            // Each index is copied into a new IntegerCollection, so the caller can change the
            // result without affecting the worker.
            IntegerCollection retColl = new IntegerCollection();
            for (int i = 0; i < indicesCount; i++)
            {
                retColl.Add(indices[i]);
            }

            return retColl;
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// Reads and writes the same field as UserTag.
        /// </summary>
        [Obsolete("This method is deprecated. It has been replaced by UserTag property.")]
        public object Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }

        public object UserTag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }

        /// <summary>
        /// Returns the live collection rather than a copy, so additions made through it are picked
        /// up by the next Identify or TransferModelsToWorker.
        /// </summary>
        public FormModelCollection FormModels
        {
            get { return formModels; }
        }

        /// <summary>
        /// This property and the other numeric settings are not range-checked here. Each access
        /// makes a native call, and a value the worker rejects comes back as a FormFixException.
        /// </summary>
        public int IdentificationQuality
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                int value;
                if (WorkerImports.WorkerIdentificationProcessor_GetIdentificationQuality(
                    pObject, out value, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return value;
            }
            set
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                if (WorkerImports.WorkerIdentificationProcessor_SetIdentificationQuality(
                    pObject, value, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);
            }
        }

        public int IdentificationCertainty
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                int value;
                if (WorkerImports.WorkerIdentificationProcessor_GetIdentificationCertainty(
                    pObject, out value, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return value;
            }
            set
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                if (WorkerImports.WorkerIdentificationProcessor_SetIdentificationCertainty(
                    pObject, value, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);
            }
        }

        public int MinimumIdentificationConfidence
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                int value;
                if (WorkerImports.WorkerIdentificationProcessor_GetMinimumIdentificationConfidence(
                    pObject, out value, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return value;
            }
            set
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                if (WorkerImports.WorkerIdentificationProcessor_SetMinimumIdentificationConfidence(
                    pObject, value, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);
            }
        }

        /// <summary>
        /// Boolean settings are sent to the worker as 1 or 0, and any nonzero value read back
        /// counts as true.
        /// </summary>
        public bool IdentifyRotated90
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                int value;
                if (WorkerImports.WorkerIdentificationProcessor_GetIdentifyRotated90(
                    pObject, out value, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return value != 0;
            }
            set
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                if (WorkerImports.WorkerIdentificationProcessor_SetIdentifyRotated90(
                    pObject, (value ? 1 : 0), pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);
            }
        }

        public bool IdentifyRotated180
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                int value;
                if (WorkerImports.WorkerIdentificationProcessor_GetIdentifyRotated180(
                    pObject, out value, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return value != 0;
            }
            set
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                if (WorkerImports.WorkerIdentificationProcessor_SetIdentifyRotated180(
                    pObject, (value ? 1 : 0), pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);
            }
        }

        public bool IdentifyRotated270
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                int value;
                if (WorkerImports.WorkerIdentificationProcessor_GetIdentifyRotated270(
                    pObject, out value, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return value != 0;
            }
            set
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                if (WorkerImports.WorkerIdentificationProcessor_SetIdentifyRotated270(
                    pObject, (value ? 1 : 0), pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);
            }
        }

        public bool EnableIdentificationAdaptation
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                int value;
                if (WorkerImports.WorkerIdentificationProcessor_GetEnableIdentificationAdaptation(
                    pObject, out value, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return value != 0;
            }
            set
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                if (WorkerImports.WorkerIdentificationProcessor_SetEnableIdentificationAdaptation(
                    pObject, (value ? 1 : 0), pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);
            }
        }

        public int MaximumIdentificationBestMatches
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                int value;
                if (WorkerImports.WorkerIdentificationProcessor_GetMaximumIdentificationBestMatches(
                    pObject, out value, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return value;
            }
            set
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                if (WorkerImports.WorkerIdentificationProcessor_SetMaximumIdentificationBestMatches(
                    pObject, value, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);
            }
        }

        public bool IncludeBestMatchesBelowConfidence
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                int value;
                if (WorkerImports.WorkerIdentificationProcessor_GetIncludeBestMatchesBelowConfidence(
                    pObject, out value, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return value != 0;
            }
            set
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                if (WorkerImports.WorkerIdentificationProcessor_SetIncludeBestMatchesBelowConfidence(
                    pObject, (value ? 1 : 0), pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);
            }
        }

        /// <summary>
        /// When true, Identify requires a non-empty IdentificationSubset and sends its indices to
        /// the worker before identifying.
        /// </summary>
        public bool LimitIdentificationToSubset
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                int value;
                if (WorkerImports.WorkerIdentificationProcessor_GetLimitIdentificationToSubset(
                    pObject, out value, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return value != 0;
            }
            set
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                if (WorkerImports.WorkerIdentificationProcessor_SetLimitIdentificationToSubset(
                    pObject, (value ? 1 : 0), pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);
            }
        }

        public bool AcceptMultipleMatches
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                int value;
                if (WorkerImports.WorkerIdentificationProcessor_GetAcceptMultipleMatches(
                    pObject, out value, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return value != 0;
            }
            set
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                if (WorkerImports.WorkerIdentificationProcessor_SetAcceptMultipleMatches(
                    pObject, (value ? 1 : 0), pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);
            }
        }

        /// <summary>
        /// Live collection; its contents are read only when Identify runs with
        /// LimitIdentificationToSubset set.
        /// </summary>
        public IntegerCollection IdentificationSubset
        {
            get { return identificationSubset; }
        }

        /// <summary>
        /// Read by Identify after a successful run to decide whether to align the input image in
        /// place.
        /// </summary>
        public bool AutoAlign
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                int value;
                if (WorkerImports.WorkerIdentificationProcessor_GetAutoAlign(
                    pObject, out value, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return value != 0;
            }
            set
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                if (WorkerImports.WorkerIdentificationProcessor_SetAutoAlign(
                    pObject, (value ? 1 : 0), pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);
            }
        }

        /// <summary>
        /// Passes the whole string to the worker, which loads its state from it; a failure is
        /// thrown as FormFixException.
        /// </summary>
        public void ReadFromStream(string stream)
        {
            ErrorInfo pErrorInfo = new ErrorInfo();
            if (WorkerImports.WorkerIdentificationProcessor_ReadFromStream(pObject, stream, pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);
        }

        public string WriteToStream()
        {
            string retVal = "";

            IntPtr pRetVal;
            ErrorInfo pErrorInfo = new ErrorInfo();
            if (WorkerImports.WorkerIdentificationProcessor_WriteToStream(pObject, out pRetVal, pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);

            // Decodes the pointer returned by the worker as a null-terminated UTF-16 string.
            retVal = Marshal.PtrToStringUni(pRetVal);

            return retVal;
        }

        #endregion Public Properties

        #region Destructor

        // Do not re-create Dispose clean-up code here.
        // Calling Dispose(false) is optimal for readability and maintainability.
        ~IdentificationProcessor()
        {
            Dispose(false);
        }

        #endregion Destructor

        #region IDisposable Members

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);

            // Take yourself off of the finalization queue
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Members
    }
}
