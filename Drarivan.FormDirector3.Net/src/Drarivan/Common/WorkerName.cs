namespace Drarivan.Common  
{
	class WorkerName
	{
		/// <summary>
		/// The names of the 32-bit and 64-bit native worker files. Each name includes its version,
		/// so renaming a shipped file means changing these constants.
		/// </summary>
		public const string workerDLL = "Drarivan.FormDirector3.Common.3.2.0.61.ssm";
		public const string worker64DLL = "Drarivan.FormDirector3.Common64.3.2.0.61.ssm";

		/// <summary>
		/// This constructor is intentionally made private to indicate that this
		/// utility class should not be instantiated.
		/// </summary>
		private WorkerName()
		{
		} // constructor
	}
}
