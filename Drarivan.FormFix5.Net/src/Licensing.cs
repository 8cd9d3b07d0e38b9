/*
 * Forwards licensing settings to the workspace's native worker: evaluation mode, OEM key, solution
 * name and a four-part solution key. Each native call that fails is turned into a
 * FormFixException.
 */
using System;

namespace Drarivan.FormFixSdk
{
    public class Licensing
    {
        #region Fields

        private FormFix workspace;

        #endregion Fields

        #region Constructors

        internal Licensing(FormFix workspace)
        {
            this.workspace = workspace;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// The getter casts the worker's integer straight to EvaluationMode. The setter accepts
        /// only Normal or Timeout and throws for any other value before calling the worker.
        /// </summary>
        public EvaluationMode EvaluationMode
        {
            get
            {
                ErrorInfo pErrorInfo = new ErrorInfo();
                int evaluationMode;
                if (WorkerImports.WorkerGetEvalMode(
                    workspace.Worker,
                    out evaluationMode,
                    pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);

                return (EvaluationMode)evaluationMode;
            }
            set
            {
                if (value != Drarivan.FormFixSdk.EvaluationMode.Normal && value != Drarivan.FormFixSdk.EvaluationMode.Timeout)
                    throw new System.ComponentModel.InvalidEnumArgumentException("value", (int)value, typeof(EvaluationMode));

                ErrorInfo pErrorInfo = new ErrorInfo();
                if (WorkerImports.WorkerSetEvalMode(
                    workspace.Worker,
                    value,
                    pErrorInfo) != 0)
                    FormFixException.ThrowErrorInfo(pErrorInfo);
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// The key string is passed to the worker as given, with no checks here.
        /// </summary>
        public void SetOEMLicenseKey(string OEMLicenseKey)
        {
            ErrorInfo pErrorInfo = new ErrorInfo();
            if (WorkerImports.WorkerSetOEMLicenseKey(
                workspace.Worker,
                OEMLicenseKey,
                pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);
        }

        public void SetSolutionName(string solutionName)
        {
            ErrorInfo pErrorInfo = new ErrorInfo();
            if (WorkerImports.WorkerSetSolutionName(
                workspace.Worker,
                solutionName,
                pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);
        }

        /// <summary>
        /// Each part must lie between Int32.MinValue and UInt32.MaxValue, so both a signed and an
        /// unsigned reading of a 32-bit key are accepted.
        /// </summary>
        public void SetSolutionKey(long pw1, long pw2, long pw3, long pw4)
        {
            // make sure the values are in the proper range
            // casting will turn negative numbers into high bit storage

            // key 1
            if (pw1 < 0)
            {
                // Example: -1 passes and later becomes 4294967295, the same as passing 4294967295
                // directly; -2147483649 fails here.
                if (pw1 < Int32.MinValue)
                    throw new ArgumentOutOfRangeException("key1", "Please use a supplied solution key.");
            }
            else if ((ulong)pw1 > UInt32.MaxValue)
                throw new ArgumentOutOfRangeException("key1", "Please use a supplied solution key.");
            // key 2
            if (pw2 < 0)
            {
                if (pw2 < Int32.MinValue)
                    throw new ArgumentOutOfRangeException("key2", "Please use a supplied solution key.");
            }
            else if ((ulong)pw2 > UInt32.MaxValue)
                throw new ArgumentOutOfRangeException("key2", "Please use a supplied solution key.");

            // key 3
            if (pw3 < 0)
            {
                if (pw3 < Int32.MinValue)
                    throw new ArgumentOutOfRangeException("key3", "Please use a supplied solution key.");
            }
            else if ((ulong)pw3 > UInt32.MaxValue)
                throw new ArgumentOutOfRangeException("key3", "Please use a supplied solution key.");

            // key 4
            if (pw4 < 0)
            {
                if (pw4 < Int32.MinValue)
                    throw new ArgumentOutOfRangeException("key4", "Please use a supplied solution key.");
            }
            else if ((ulong)pw4 > UInt32.MaxValue)
                throw new ArgumentOutOfRangeException("key4", "Please use a supplied solution key.");

            ErrorInfo pErrorInfo = new ErrorInfo();
            // In the default unchecked context, each long keeps only its low 32 bits when cast to
            // uint, which maps accepted negative parts onto the high unsigned range.
            if (WorkerImports.WorkerSetSolutionKey(
                workspace.Worker,
                (uint)pw1,
                (uint)pw2,
                (uint)pw3,
                (uint)pw4,
                pErrorInfo) != 0)
                FormFixException.ThrowErrorInfo(pErrorInfo);
        }

        #endregion Public Methods
    }
}
