using System;

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// Contains methods and properties relating to licensing.
	/// </summary>
	public class Licensing
	{
		private FormDirector workspace;

		internal Licensing(FormDirector workspace)
		{
			this.workspace = workspace;
		}

		/// <summary>
		/// An EvaluationMode indicating the desired mode of evaluation.
		/// </summary>
		public EvaluationMode EvaluationMode
		{
			get
			{
				int retVal = 0;
				int mode = 0;
				retVal = WorkerImports.WorkerGetEvalMode(workspace.Worker, out mode);
				if (retVal != 0)
				{
					ErrorHandler.HandleFormDirectorError(retVal);
				}
				// No range check is done, so a mode the enum does not define comes back as an
				// undefined EvaluationMode value.
				return (EvaluationMode)mode;
			}
			set
			{
				// Only Automatic and Timeout reach the worker; any other value throws before the
				// native call.
				switch (value)
				{
					case EvaluationMode.Automatic:
					case EvaluationMode.Timeout:
						{
							int retVal = 0;
							retVal = WorkerImports.WorkerSetEvalMode(workspace.Worker, value);
							if (retVal != 0)
							{
								ErrorHandler.HandleFormDirectorError(retVal);
							}
							break;
						}
					default:
						{
							throw new ArgumentException("value");
						}
				}
			}
		}

		/// <summary>
		/// Sets the OEM license key.
		/// OEM license keys must be set prior to using any other Forms FormDirector functionality.
		/// </summary>
		/// <param name="OEMLicenseKey">A string containing the desired license key</param>
		public void SetOEMLicenseKey(string OEMLicenseKey)
		{
			int retVal = 0;
			retVal = WorkerImports.WorkerSetOEMLicenseKey(workspace.Worker, OEMLicenseKey);
			if (retVal != 0)
			{
				ErrorHandler.HandleFormDirectorError(retVal);
			}
		}

		/// <summary>
		/// Sets the name of the current solution.
		/// This method must be called prior to using any other Forms FormDirector functionality.
		/// </summary>
		/// <param name="solutionName">A string containing the name of the desired solution.</param>
		public void SetSolutionName(string solutionName)
		{
			int retVal = 0;
			retVal = WorkerImports.WorkerSetSolutionName(workspace.Worker, solutionName);
			if (retVal != 0)
			{
				ErrorHandler.HandleFormDirectorError(retVal);
			}
		}

		/// <summary>
		/// Sets the necessary key values to allow evaluation or input validation of the solution.
		/// This method must be called prior to using any other Forms FormDirector functionality.
		/// </summary>
		public void SetSolutionKey(long pw1, long pw2, long pw3, long pw4)
		{
			// Each key may be anything from Int32.MinValue to UInt32.MaxValue, so a key can be
			// given in either signed or unsigned 32-bit form.
			if (pw1 < 0)
			{
				if (pw1 < Int32.MinValue)
				{
					throw new ArgumentOutOfRangeException("key1", "Please use a supplied solution key.");
				}
			}
			else
			{
				if (pw1 > UInt32.MaxValue)
				{
					throw new ArgumentOutOfRangeException("key1", "Please use a supplied solution key.");
				}
			}
			if (pw2 < 0)
			{
				if (pw2 < Int32.MinValue)
				{
					throw new ArgumentOutOfRangeException("key2", "Please use a supplied solution key.");
				}
			}
			else
			{
				if (pw2 > UInt32.MaxValue)
				{
					throw new ArgumentOutOfRangeException("key2", "Please use a supplied solution key.");
				}
			}
			if (pw3 < 0)
			{
				if (pw3 < Int32.MinValue)
				{
					throw new ArgumentOutOfRangeException("key3", "Please use a supplied solution key.");
				}
			}
			else
			{
				if (pw3 > UInt32.MaxValue)
				{
					throw new ArgumentOutOfRangeException("key3", "Please use a supplied solution key.");
				}
			}
			if (pw4 < 0)
			{
				if (pw4 < Int32.MinValue)
				{
					throw new ArgumentOutOfRangeException("key4", "Please use a supplied solution key.");
				}
			}
			else
			{
				if (pw4 > UInt32.MaxValue)
				{
					throw new ArgumentOutOfRangeException("key4", "Please use a supplied solution key.");
				}
			}

			int retVal = 0;
			// The unchecked cast keeps the low 32 bits, so -1 becomes 4294967295, the same key as
			// UInt32.MaxValue.
			retVal = WorkerImports.WorkerSetSolutionKey(workspace.Worker, (uint)pw1, (uint)pw2, (uint)pw3, (uint)pw4);
			if (retVal != 0)
			{
				ErrorHandler.HandleFormDirectorError(retVal);
			}
		}
	}
}
