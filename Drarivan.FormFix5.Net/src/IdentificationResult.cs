/*
 * Holds the outcome of one identification run. The native result object is filled by
 * IdentificationProcessor.Identify, and PopulateResults then copies the managed side from it: the
 * processor, a snapshot of the model count, the matched FormModel and the list of best matches.
 * State, orientation and comparison flags are read from the native object on every access.
 * Confidence and secondary registration lookups are checked against the snapshot count before they
 * reach the worker. The result owns its primary RegistrationResult and disposes it along with
 * itself.
 */
using System;
using System.ComponentModel;

namespace Drarivan.FormFixSdk
{
    public class IdentificationResult : IDisposable
    {
        #region Fields

        /// <summary>
        /// Stays 0 until PopulateResults runs, so before that every index check in GetConfidence
        /// and GetOtherRegistrationResult throws.
        /// </summary>
        internal int countOfFormModels = 0;
        /// <summary>
        /// Null until PopulateResults sets it.
        /// </summary>
        internal IdentificationProcessor identificationProcessor = null;

        private readonly FormFix workspace;
        internal SatelliteHandle pObject = null;

        internal FormModel formModel;

        /// <summary>
        /// Created in the constructor so Identify can pass its native handle to the worker.
        /// </summary>
        internal RegistrationResult registrationResult = null;

        /// <summary>
        /// Readonly reference; PopulateResults clears and refills it instead of replacing it.
        /// </summary>
        internal readonly IdentificationMatchCollection bestMatches = new IdentificationMatchCollection();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates the native result first, then the RegistrationResult that Identify fills at the
        /// same time.
        /// </summary>
        internal IdentificationResult(FormFix workspace)
        {
            this.workspace = workspace;

            ErrorInfo pErrorInfo = new ErrorInfo();
            if (WorkerImports.WorkerIdentificationResult_Constructor(workspace.Worker, out pObject, pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);

            registrationResult = new RegistrationResult(workspace);
        }

        #endregion Constructors

        #region Protected Methods

        /// <summary>
        /// The RegistrationResult is disposed only on the explicit Dispose path. The native handle
        /// is disposed only if it is still open, and is then set to null so later calls skip it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (registrationResult != null &&
                disposing)
            {
                registrationResult.Dispose();
                registrationResult = null;
            }

            if (pObject != null && !pObject.IsInvalid && !pObject.IsClosed)
            {
                pObject.Dispose();
                pObject = null;
            }
        }

        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// Returns the worker's confidence for one model in one of the four orientations.
        /// </summary>
        public int GetConfidence(int formModelIndex, IdentificationOrientation orientation)
        {
            // Example: with a count of 3, index 2 is accepted while 3 and -1 throw
            // ArgumentOutOfRangeException.
            if (formModelIndex < 0 || formModelIndex >= countOfFormModels)
                throw new ArgumentOutOfRangeException("formModelIndex", formModelIndex, "This parameter must be between 0 and countOfFormModels - 1.");

            // Only the four named orientations pass; any other cast value throws
            // InvalidEnumArgumentException before the native call.
            switch (orientation)
            {
                case IdentificationOrientation.NoRotation:
                case IdentificationOrientation.Rotate90:
                case IdentificationOrientation.Rotate180:
                case IdentificationOrientation.Rotate270:
                    break;
                default:
                    throw new InvalidEnumArgumentException("orientation", (int)orientation, typeof(IdentificationOrientation));
            }

            ErrorInfo pErrorInfo = new ErrorInfo();
            int confidence;
            if (WorkerImports.WorkerIdentificationResult_GetConfidence(pObject, out confidence, formModelIndex, orientation, pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);

            return confidence;
        }

        /// <summary>
        /// Returns a new RegistrationResult for a model and orientation other than the primary
        /// match. The caller owns it and must dispose it.
        /// </summary>
        public RegistrationResult GetOtherRegistrationResult(int formModelIndex, IdentificationOrientation orientation)
        {
            if (formModelIndex < 0 || formModelIndex >= countOfFormModels)
                throw new ArgumentOutOfRangeException("formModelIndex", formModelIndex, "This parameter must be between 0 and countOfFormModels - 1.");

            switch (orientation)
            {
                case IdentificationOrientation.NoRotation:
                case IdentificationOrientation.Rotate90:
                case IdentificationOrientation.Rotate180:
                case IdentificationOrientation.Rotate270:
                    break;
                default:
                    throw new InvalidEnumArgumentException("orientation", (int)orientation, typeof(IdentificationOrientation));
            }

            RegistrationResult otherRegistrationResult = new RegistrationResult(workspace);

            try
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                if (WorkerImports.WorkerIdentificationResult_GetSecondaryRegistrationResult(pObject, otherRegistrationResult.pObject, formModelIndex, (int)orientation, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                // The index was already checked against the count copied from this same processor.
                otherRegistrationResult.FormModel = identificationProcessor.FormModels[formModelIndex];
            }
            catch (Exception)
            {
                // Frees the new object on any failure, so a partly built registration result never
                // leaks to the caller.
                otherRegistrationResult.Dispose();
                throw;
            }

            return otherRegistrationResult;
        }

        /// <summary>
        /// Must run after the native Identify has filled pObject. It copies the model count, looks
        /// up the matched model and rebuilds the list of best matches.
        /// </summary>
        internal void PopulateResults(IdentificationProcessor processor)
        {
            identificationProcessor = processor;
            countOfFormModels = processor.FormModels.Count;

            // A negative index means no model matched, so FormModel and the registration's
            // FormModel are set to null.
            int formModelIndex = FormModelIndex;
            if (formModelIndex >= 0)
            {
                formModel = processor.FormModels[formModelIndex];
                registrationResult.FormModel = formModel;
            }
            else
            {
                formModel = null;
                registrationResult.FormModel = null;
            }

            // Get the best matches.
            ErrorInfo pErrorInfo = new ErrorInfo();
            int countOfBestMatches = 0;
            if (WorkerImports.WorkerIdentificationResult_GetCountOfBestMatches(pObject, out countOfBestMatches, pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);

            // Cleared first so that a second call does not append duplicate matches.
            bestMatches.Clear();

            // Each match is fetched by position from 0 to countOfBestMatches - 1. A count of 0
            // leaves the list empty.
            for (int i = 0; i < countOfBestMatches; i++)
            {
                int currentFormModelIndex, currentOrientation;
                if (WorkerImports.WorkerIdentificationResult_GetBestMatch(
                    pObject, i, out currentFormModelIndex, out currentOrientation, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                IdentificationMatch im = new IdentificationMatch();
                im.FormModelIndex = currentFormModelIndex;
                // The worker's integer orientation is cast directly to the enum without a range
                // check.
                im.Orientation = (IdentificationOrientation)currentOrientation;

                bestMatches.Add(im);
            }
        }

        #endregion Public Methods

        #region Public Properties

        public IdentificationProcessor IdentificationProcessor
        {
            get
            {
                return identificationProcessor;
            }
        }

        /// <summary>
        /// Read from the native object on each access, not cached.
        /// </summary>
        public IdentificationState State
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                IdentificationState state;
                if (WorkerImports.WorkerIdentificationResult_GetState(pObject, out state, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return state;
            }
        }

        public IdentificationOrientation DetectedOrientation
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                IdentificationOrientation detectedOrientation;
                if (WorkerImports.WorkerIdentificationResult_GetDetectedOrientation(pObject, out detectedOrientation, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return detectedOrientation;
            }
        }

        /// <summary>
        /// Read from the native object on each access; a negative value means there was no match.
        /// </summary>
        public int FormModelIndex
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                int formModelIndex;
                if (WorkerImports.WorkerIdentificationResult_GetFormModelIndex(pObject, out formModelIndex, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return formModelIndex;
            }
        }

        /// <summary>
        /// Cached by PopulateResults, so it is null before that call or when no model matched.
        /// </summary>
        public FormModel FormModel
        {
            get
            {
                return formModel;
            }
        }

        /// <summary>
        /// A snapshot taken in PopulateResults; later changes to the processor's FormModels do not
        /// update it.
        /// </summary>
        public int CountOfFormModels
        {
            get
            {
                return countOfFormModels;
            }
        }

        /// <summary>
        /// This and the two properties below report whether the worker compared at that rotation;
        /// they are read live and a nonzero value counts as true.
        /// </summary>
        public bool ComparedRotated90
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                int comparedRotated90;
                if (WorkerImports.WorkerIdentificationResult_GetComparedRotated90(pObject, out comparedRotated90, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return comparedRotated90 != 0;
            }
        }

        public bool ComparedRotated180
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                int comparedRotated180;
                if (WorkerImports.WorkerIdentificationResult_GetComparedRotated180(pObject, out comparedRotated180, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return comparedRotated180 != 0;
            }
        }

        public bool ComparedRotated270
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                int comparedRotated270;
                if (WorkerImports.WorkerIdentificationResult_GetComparedRotated270(pObject, out comparedRotated270, pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return comparedRotated270 != 0;
            }
        }

        public RegistrationResult RegistrationResult
        {
            get
            {
                return registrationResult;
            }
        }

        public IdentificationMatchCollection BestMatches
        {
            get
            {
                return bestMatches;
            }
        }

        #endregion Public Properties

        #region Destructor

        // Do not re-create Dispose clean-up code here.
        // Calling Dispose(false) is optimal for readability and maintainability.
        ~IdentificationResult()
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
