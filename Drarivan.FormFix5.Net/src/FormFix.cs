using System;
using System.Security.Permissions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography;
using Drarivan.Common.Net;

namespace Drarivan.FormFixSdk
{
	/// <summary>
	/// Defines a workspace for a set of Forms.
	/// Also defines default behaviors.
	/// </summary>
	[ToolboxBitmap(typeof(FormFix), "FF.ico")]
	public class FormFix : Component {

		/// <summary>
		/// Defines the workspace that every processor is constructed from. Processors reach the
		/// native worker through its Worker property.
		/// </summary>
		private const int USELESS_PARAM = 17;
		private Licensing licensing;
		private WorkerHandle worker;
		private WorkerImports.DesignRunProc ptrDesignRun;
		private DefaultResolution resolution;
		private System.ComponentModel.Container components;

		/// <summary>
		/// Constructor that accepts a container argument.
		/// </summary>
		/// <param name="container">The <see cref="System.ComponentModel.IContainer"/>
		/// that holds this object.
		/// </param>
		public FormFix(System.ComponentModel.IContainer container)
		{
			container.Add(this);
			InitializeComponent();
			ConstructorHelper();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public FormFix()
		{
			InitializeComponent();
			ConstructorHelper();
		}

		TensorFlowDependency _tensorFlow = new TensorFlowDependency();

		private void ConstructorHelper()
		{
			// A static lock serialises initialization across all instances, because deployment
			// rewrites a shared file on disk and the process PATH.
			lock (dllProtector)
			{
				// TensorFlow has to be on disk and on PATH before the worker DLL loads and
				// resolves it.
				_tensorFlow.Deploy();
				// Load our Interop wrapper
				WorkerImports.LoadWorkerDllFromResource();
				
				// You need to pass along an int to the initialize function
				// for it to tell the worker that it is in design mode.
				int designRun;
				// The worker expects 0 for design mode and 1 at run time.
				if (DesignMode)
					designRun = 0;
				else
					designRun = 1;

                System.Text.StringBuilder availableExtensions = new System.Text.StringBuilder();
                availableExtensions.AppendFormat(System.Globalization.CultureInfo.CurrentCulture, "Version:  {0}", this.GetType().Assembly.GetName().Version.ToString());
                availableExtensions.AppendLine();
                availableExtensions.AppendFormat(System.Globalization.CultureInfo.CurrentCulture, ".NET Runtime Version:  {0}", new object().GetType().Assembly.GetName().Version.ToString());
                availableExtensions.AppendLine();
                availableExtensions.AppendFormat(System.Globalization.CultureInfo.CurrentCulture, "Component:  {0}", this.GetType().Assembly.CodeBase);
                availableExtensions.AppendLine();

                // This reports 64 or 32 depending on the process bitness.
                availableExtensions.AppendFormat("Worker Architecture: {0}-bit ", IntPtr.Size * 8);
                availableExtensions.AppendLine();

                // Initialize our Worker.
                ptrDesignRun = new WorkerImports.DesignRunProc(OnDesignRun);
                ErrorInfo errorInfo = new ErrorInfo();
                if (0 != WorkerImports.WorkerInitialize(out worker,
					availableExtensions.ToString(),
			  "Drarivan.FormFix5.Net.dll",
					errorInfo, ptrDesignRun, IntPtr.Zero))
					FormFixException.ThrowErrorInfo(errorInfo);

				// Tell it if it is in design mode
				if (0 != WorkerImports.WorkerSetRunTime(worker, designRun, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);

				// Initialize the worker.
				IntPtr usefulPtr;
				// WorkerSetRunTime has to run before this second initialization step.
				if (0 != WorkerImports.WorkerInitialize2(worker, out usefulPtr, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);

				licensing = new Licensing(this);

				// Make sure the DLLs are the same type, Production or Development.
				int buildTypeProduction;
				// The worker must report a build type of 0, and any other value stops
				// construction.
				if (0 != WorkerImports.WorkerGetBuildType(out buildTypeProduction))
					throw new FormFixException(ErrorNumber.ComponentInitialization, "");
				if (0 != buildTypeProduction)
					throw new FormFixException(ErrorNumber.ComponentInitialization, "Mismatched DLL types");

				// DefaultResolution calls the worker through Worker, so it is created only after
				// the worker is fully initialised.
				resolution = new DefaultResolution(this);
			}
		}

		// Callback from worker when performing a design run.  Used
		// only when inserted the component in a user's application.  This
		// call back must be executed every time the Worker is initialized.
		internal bool OnDesignRun(IntPtr theWorker)
		{
			if (DesignMode)
				return true;
			return false;
		}

		/// <summary>
		/// Performs resource cleanup.
		/// </summary>
		/// <param name="disposing">if <see langword="true"/> clean up unmanaged and managed
		/// resources. if <see langword="false"/> dispose is getting
		/// called by the finalizer, and should only clean up unmanaged
		/// resources.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			
			// Always dispose this object.
			if (worker != null)
			{
				worker.Dispose();
				worker = null;
			}

			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}



		/// <summary>
		/// Show the about box from the Drarivan.Common assembly which
		/// displays licensing information.
		/// </summary>
		public void AboutBox()
		{
			using(AboutBox dlg = new AboutBox())
			{
				dlg.ShowDialog(null);
			}
		}

		/// <summary>
		/// The Licensing Object
		/// </summary>
		public Licensing Licensing
		{
			get
			{
				return licensing;
			}
		}

		/// <summary>
		/// Whether <see cref="FormFix"/> operations enable/disable logging.
		/// </summary>
		/// <remarks>
		/// Modifies a <see cref="FormFix"/> component property, which is <see langword="static"/>,
		/// so modifying <see cref="Debug"/> will affect every <see cref="FormFix"/> object
		/// in a running program.
		/// <para>
		/// Also, any <see cref="IDisposable"/> (meaning all) <see cref="FormFix"/>
		/// objects should be disposed before modifying this property. Behavior is undefined
		/// otherwise.
		/// </para>
		/// <para>
		/// <seealso cref="ErrorLevel"/>
		/// <seealso cref="DebugLogFile"/>
		/// </para>
		/// </remarks>
		/// <exception cref="System.InvalidOperationException">If there are
		/// any worker objects in existence when this property is changed
		/// (<see cref="IDisposable"/> objects have not been <see cref="IDisposable.Dispose">Dispose()</see>'d).
		/// </exception>
		public bool Debug
		{
			get
			{
				ErrorInfo errorInfo = new ErrorInfo();
				int tmp;
				if (0 != WorkerImports.WorkerGetDebug(worker, out tmp, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
				// Any nonzero native value means logging is on.
				return tmp != 0 ? true : false;
			}
			set
			{
				ErrorInfo errorInfo = new ErrorInfo();
				if (0 != WorkerImports.WorkerSetDebug(worker, value == true ? 1 : 0, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
			}
		}

		/// <summary>
		/// If logging is enabled, and <see cref="ErrorLevel"/> is not
		/// <see cref="ErrorLevel.Detailed"/> then a file path is needed to
		/// log output to.
		/// </summary>
		public string DebugLogFile
		{
			get
			{
				ErrorInfo errorInfo = new ErrorInfo();
				IntPtr tmp;
				if (0 != WorkerImports.WorkerGetDebugLogFile(worker, out tmp, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
				// Marshal.PtrToStringUni returns null when the worker gives back a zero pointer.
				return System.Runtime.InteropServices.Marshal.PtrToStringUni(tmp);
			}
			set
			{
				ErrorInfo errorInfo = new ErrorInfo();
				if (0 != WorkerImports.WorkerSetDebugLogFile(worker, value, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
			}
		}

		/// <summary>
		/// If logging is enabled, defines the information verbosity.
		/// </summary>
		public ErrorLevel ErrorLevel
		{
			get
			{
				ErrorInfo errorInfo = new ErrorInfo();
				ErrorLevel tmp;
				if (0 != WorkerImports.WorkerGetErrorLevel(worker, out tmp, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
				return tmp;
			}
			set
			{
				// Only the defined values are forwarded, because an arbitrary int can be cast to
				// ErrorLevel.
				switch(value)
				{
					case ErrorLevel.Production:
					case ErrorLevel.Development:
					case ErrorLevel.Detailed:
						ErrorInfo errorInfo = new ErrorInfo();
						if (0 != WorkerImports.WorkerSetErrorLevel(worker, value, errorInfo))
							FormFixException.ThrowErrorInfo(errorInfo);
						break;
					default:
						throw new InvalidEnumArgumentException("value", (int)value, typeof(ErrorLevel));
				}
			}
		}

		/// <summary>
		/// SubProcessor classes in this API need to be able to access
		/// this handle.  That is accomplished with this property.
		/// </summary>
		internal WorkerHandle Worker
		{
			get
			{
				if (worker == null)
					throw new FormFixException("An instance of the FormFix class must be initialized before you perform this operation.");
				return worker;
			}
		}

		/// <summary>
		/// Returns a reference to the default resolution object.
		/// </summary>
		public DefaultResolution DefaultResolution
		{
			get
			{
				return resolution;
			}
		}

		/// <summary>
		/// Marshalls the release of pObject to the worker.  This is necessary because
		/// the C# static garbage collector does not always dispose of dependent objects.
		/// </summary>
		/// <param name="pObject">A pointer to the secondary object's memory space.</param>
		internal static void DisposeOfSecondaryObject(ref IntPtr pObject)
		{
			// A zero pointer means there is nothing to release.
			if (pObject == IntPtr.Zero)
				return;
			
			ErrorInfo errorInfo = new ErrorInfo();
			if (0 != WorkerImports.WorkerDestructor(pObject, errorInfo))
				FormFixException.ThrowErrorInfo(errorInfo);

			// The pointer is cleared only after a successful release, so a repeated call does not
			// free it twice. If the release fails, the pointer is kept.
			pObject = IntPtr.Zero;
		}


		// For accessing elements from a thread safe section.
		private static object dllProtector = new object();
	}

	/// <summary>
	/// Helper class to dynamically support TensorFlow
	/// </summary>
	class TensorFlowDependency
	{
		/// <summary>
		/// File name of the TensorFlow dll we are deploying.
		/// </summary>
		private const string _fileName = "tensorflow.dll";
		/// <summary>
		/// Folder guid to deploy to.
		/// </summary>
		private const string _guid =
@"{AAEA65FE-F8FE-4E8A-A339-0CFB515D579F}";
		/// <summary>
		/// sha1 of the file.
		/// </summary>
		private const string _sha1 =
@"59FD8EB8C4CD213B06B04B657E672369D6EF18BD";

		/// <summary>
		/// Path within the assembly manifest, used for debugging purposes
		/// to verify we are able to correctly retrieve the TensorFlow.dll
		/// from our embedded assembly resources.
		/// </summary>
		private const string _resourcePath =
@"Drarivan.FormFixSdk.tensorflow.dll";

		/// <summary>
		/// Full path (on disk) to the directory we will deploy TensorFlow to.
		/// </summary>
		private string _deployDirectory;
		/// <summary>
		/// Full path (on disk) to where we will deploy the TensorFlow dll to.
		/// </summary>
		private string _deployPath;

		/// <summary>
		/// Constructor for this object.  Sets instance variable state to
		/// allow disk lookup and assembly resource fetching.
		/// </summary>
		public TensorFlowDependency()
		{
			if (8 != System.IntPtr.Size)
			{
				// We only support TensorFlow in 64-bit.
				return;
			}

			// The path is TEMP\Drarivan\<guid>\x64. On 32-bit these paths stay null, and Deploy
			// returns before using them.
			_deployDirectory = Path.Combine(System.Environment.GetEnvironmentVariable("TEMP"),
				Path.Combine("Drarivan",
				Path.Combine(_guid,
				"x64")));
			_deployPath = Path.Combine(_deployDirectory, _fileName);
		}

		/// <summary>
		/// Deploy the TensorFlow to the file-system, if necessary.
		/// </summary>
		public void Deploy()
		{
			if (8 != System.IntPtr.Size)
			{
				// We only support TensorFlow in 64-bit.
				return;
			}

			// We want to always create the directory.
			Directory.CreateDirectory(_deployDirectory);

			// Prepare our environment for TensorFlow deployment
			string envPathNew =
				_deployDirectory + ";" +
				System.Environment.GetEnvironmentVariable("PATH");
			// Putting the deploy directory first on PATH makes the native loader find this copy
			// ahead of any other tensorflow.dll.
			System.Environment.SetEnvironmentVariable("PATH", envPathNew);

			// A level of 2 hides TensorFlow's informational and warning console output. It must be
			// set before the native library loads.
			System.Environment.SetEnvironmentVariable("TF_CPP_MIN_LOG_LEVEL", "2");

			// Always write out the tensorflow.dll to the appropriate deployment path.
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(_resourcePath))
			{
				byte[] expectedHash;
				using (SHA256 sha = SHA256.Create())
				{
					// ComputeHash reads the stream to its end, so the position is reset to 0
					// before the copy.
					expectedHash = sha.ComputeHash(stream);
				}
				stream.Position = 0;

				byte[] buffer = new byte[4096];
				try
				{
					// FileMode.Create truncates any earlier copy before writing.
					using (BinaryWriter binaryWriter = new BinaryWriter(File.Open(_deployPath, System.IO.FileMode.Create)))
					{
						int bytesRead = stream.Read(buffer, 0, 4096);

						while (bytesRead > 0)
						{
							binaryWriter.Write(buffer, 0, bytesRead);
							bytesRead = stream.Read(buffer, 0, 4096);
						}
					}
				}
				catch
				{
					// This means the file is load-locked.
					// Do nothing.
				}

				// The file on disk must be identical to the embedded copy before it can be loaded.
				if (!FileMatchesHash(_deployPath, expectedHash))
					throw new FormFixException(ErrorNumber.ComponentInitialization, "The deployed tensorflow.dll does not match the embedded copy.");
			}
		}

		private static bool FileMatchesHash(string path, byte[] expectedHash)
		{
			try
			{
				// The sharing flags let the file be read while another process holds it open or
				// loaded. Any I/O or access error counts as a mismatch.
				using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
				using (SHA256 sha = SHA256.Create())
				{
					byte[] actual = sha.ComputeHash(fs);
					if (actual.Length != expectedHash.Length)
						return false;
					for (int i = 0; i < actual.Length; i++)
					{
						if (actual[i] != expectedHash[i])
							return false;
					}
					return true;
				}
			}
			catch (IOException)
			{
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}

	}
}
