/*
 * Wraps a native worker library as a Windows Forms component and maps the library's numeric error
 * codes to .NET exceptions. Construction takes a static lock, loads the worker DLL, initializes a
 * worker handle with a diagnostics string and a design-mode callback, adds a reference to it, and
 * creates the Licensing object. The Debug, DebugLogFile and ErrorLevel properties forward to
 * native getters and setters and pass every non-zero return code to ErrorHandler, which throws a
 * typed exception. Dispose releases the reference and unloads the DLL. Static helpers convert a
 * palette to an RGBQUAD table and copy a 1bpp bitmap into unmanaged memory for the engine.
 */
#undef TRACE
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Security;
using System.Globalization;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Drarivan.PicSdk;
using Drarivan.Common.Net;

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// Gives the designer toolbox an icon, loaded from the FormDirector.ico resource embedded next
	/// to this type.
	/// </summary>
	[ToolboxBitmapAttribute(typeof(FormDirector), "FormDirector.ico")]
	public class FormDirector : Component
	{
		#region Attributes

		private const int USELESS_PARAM = 17;

		/// <summary>
		/// Native worker handle, filled by WorkerInitialize and shared with other SDK classes
		/// through Worker. DisposeUnmanagedContent sets it to null, so a second Dispose finds
		/// nothing to release.
		/// </summary>
		private WorkerHandle			worker;
		/// <summary>
		/// Created last in ConstructorHelper, after the worker is ready, so Licensing can use this
		/// component's handle.
		/// </summary>
		private Licensing				licensing;
		/// <summary>
		/// Set only in ConstructorHelper; see the note there on why it must stay a field.
		/// </summary>
		private WorkerImports.DesignRunProc	ptrDesignRun;
		/// <summary>
		/// Created lazily by AboutBox(owner) and reused on later calls; Dispose closes it.
		/// </summary>
		internal AboutBox				aboutBox;
		/// <summary>
		/// Created in InitializeComponent and disposed only by Dispose(true).
		/// </summary>
		private System.ComponentModel.Container components;

		private IntPtr					PegLicenseId = IntPtr.Zero;

		/// <summary>
		/// Static, so one lock covers every instance: DLL loading and worker initialization on two
		/// threads cannot interleave.
		/// </summary>
		private static Object dllProtector = new Object();

		#endregion


		#region InitMethodsProperties

		/// <summary>
		/// Adding the component to the container means that disposing the container also disposes
		/// it. The null check runs before Add, so a null container throws before any native work
		/// starts.
		/// </summary>
		public FormDirector(IContainer container)
		{
			if (container == null)
			{
				throw new ArgumentNullException("container");
			}

			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			InitializeComponent();

			ConstructorHelper();		// consistent initialization between constructors
		}

		/// <summary>
		/// This instance belongs to no container, so the caller must Dispose it to release the
		/// worker reference and unload the DLL.
		/// </summary>
		public FormDirector()
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			InitializeComponent();

			ConstructorHelper();		// consistent initialization between constructors
		}


		/// <summary>
		/// Tasks that both constructors have in common.
		/// </summary>
		private void ConstructorHelper()
		{
			// Held across loading, initialization and AddReference, so another instance never sees
			// a half-initialized DLL. The lock is released even when ErrorHandler throws.
			lock (dllProtector)
			{
				int retVal = 0;

				// Must run before WorkerInitialize, because every later WorkerImports call goes
				// into the DLL loaded here.
				WorkerImports.LoadWorkerDllFromResource();

				////////////////////////////////////////////////////////////////
				//
				//     Instead of passing NULL for the initialization string,
				//     we pass platform specific version information.  This
				//     should greatly aid diagnostics.
				//
				////////////////////////////////////////////////////////////////

				StringBuilder sb = new StringBuilder();
				sb.AppendFormat(CultureInfo.CurrentCulture,
								"Version:  {0}",
								GetType().Assembly.GetName().Version.ToString());
				sb.AppendLine();
				sb.AppendFormat(CultureInfo.CurrentCulture,
								".NET Runtime Version:  {0}",
								new Object().GetType().Assembly.GetName().Version.ToString());
				sb.AppendLine();
				sb.AppendFormat(CultureInfo.CurrentCulture,
								"Component:  {0}",
								GetType().Assembly.CodeBase);
				sb.AppendLine();
				// Pointer size gives the process bitness: 4 bytes yields "32-bit" and 8 bytes
				// yields "64-bit".
				sb.AppendFormat("Worker Architecture: {0}-bit ",
								IntPtr.Size * 8);
				sb.AppendLine();

				String tempVersion = sb.ToString();

				// The delegate is kept in a field so it stays reachable for as long as this object
				// lives, and it is created before WorkerInitialize so that call receives it.
				ptrDesignRun = new WorkerImports.DesignRunProc(OnDesignRun);
				// The native side fills worker and returns 0 on success. The design-run delegate
				// lets it ask, through OnDesignRun, whether the component is running in a
				// designer.
				retVal = WorkerImports.WorkerInitialize(out worker,
														"Drarivan.FormDirector3.Net.dll",
														tempVersion,
														ptrDesignRun,
														IntPtr.Zero);

				// ErrorHandler throws for every non-zero code, so a failed initialization leaves
				// the constructor before AddReference runs and before licensing is created.
				if (retVal != 0)
				{
					ErrorHandler.HandleFormDirectorError(retVal);
				}

				// Increment FormDirector reference count
				WorkerImports.WorkerAddReference(worker);

				if (retVal != 0)
				{
					ErrorHandler.HandleFormDirectorError(retVal);
				}

				// Built last so the Licensing object receives a fully initialized component.
				licensing = new Licensing(this);
			}
		}
		#endregion InitMethodsProperties

		#region PrivateMethods

		/// <summary>
		/// Creates only the components container; there are no child components to set up.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}



		/// <summary>
		/// Null before initialization succeeds and after Dispose, so internal callers that use it
		/// after disposal hand a null handle to the native calls.
		/// </summary>
		internal WorkerHandle Worker
		{
			get { return worker; }
		}
		#endregion PrivateMethods

		#region ProtectedMethods

		/// <summary>
		/// Managed members are released only when disposing is true. The native reference and the
		/// DLL are released on both paths, including the finalizer path, where Component calls
		/// Dispose(false).
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Let's de-initialize the worker DLL if it was even loaded.  If it wasn't (like if the
			// app was just designed, but not run, this will not be called and the worker
			// object should be null)
			try
			{
				// When disposing is false the call comes from the finalizer, and managed objects
				// may already be finalized, so components and aboutBox are not touched.
				if(disposing)
				{
					if(components != null)
					{
						components.Dispose();
						components = null;
					}

					if (aboutBox != null)
					{
						aboutBox.Close();
						aboutBox = null;
					}
				}

				// Must run before UnloadWorkerDll, because WorkerDeleteReference calls into the
				// DLL that the next line unloads.
				DisposeUnmanagedContent(ref worker);

				WorkerImports.UnloadWorkerDll();
			}
			finally
			{
				// Runs in finally so Component's own cleanup, such as leaving its container and
				// raising Disposed, still happens when unloading throws.
				base.Dispose(disposing);
			}
			#endregion ProtectedMethods
		}

		/// <summary>
		/// Takes the handle by ref so the caller's field is cleared. The handle object is disposed
		/// only when WorkerDeleteReference returns 0; otherwise only the field is cleared. A null
		/// handle makes the call do nothing.
		/// </summary>
		internal static void DisposeUnmanagedContent(ref WorkerHandle worker)
		{
			if (worker != null)
			{
				if (WorkerImports.WorkerDeleteReference(worker) == 0)
				{
					worker.Dispose();
					worker = null;
				}
				worker = null;
			}
		}


		/// <summary>
		/// Callback given to WorkerInitialize. It answers with DesignMode, which is true only while
		/// the component is sited in a designer, and it ignores dwID.
		/// </summary>
		internal bool OnDesignRun(IntPtr dwID)
		{
			if (DesignMode)
			{
				return true;
			}
			return false;
		}


		/// <summary>
		/// Win32 GDI call that frees a GDI object handle and returns false if the handle could not
		/// be deleted.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern bool DeleteObject(IntPtr hObject);



		/// <summary>
		/// Shows the dialog modally with no owner window.
		/// </summary>
		public void AboutBox()
		{
			AboutBox(null);
		}


		/// <summary>
		/// ShowDialog blocks until the user closes the dialog. A modally shown form is hidden
		/// rather than disposed when closed, so the same instance can be shown again on the next
		/// call.
		/// </summary>
		public void AboutBox(IWin32Window owner)
		{
			if (this.aboutBox == null)
			{
				this.aboutBox = new AboutBox();
			}
			aboutBox.ShowDialog(owner);
		}

		/// <summary>
		/// Returns the object created in ConstructorHelper; it is null only if construction failed
		/// before that point.
		/// </summary>
		public Licensing Licensing
		{
			get { return licensing; }
		}

		#region DebugProperties

		/// <summary>
		/// The native side stores the flag as an int: the getter treats any non-zero value as true,
		/// and the setter sends true as 1 and false as 0.
		/// </summary>
		[Browsable(true)]
		public bool Debug
		{
			get
			{
				int retVal = 0;
				int enabled = 0;

				// The returned error code is checked before enabled is used, so a failed read
				// throws instead of returning false.
				retVal = WorkerImports.WorkerGetDebug(worker, out enabled);
				if (retVal != 0)
				{
					ErrorHandler.HandleFormDirectorError(retVal);
				}
				return Convert.ToBoolean(enabled);
			}
			set
			{
				int retVal = 0;

				retVal = WorkerImports.WorkerSetDebug(worker, Convert.ToInt32(value));
				if (retVal != 0)
				{
					ErrorHandler.HandleFormDirectorError(retVal);
				}
			}
		}


		/// <summary>
		/// The path string goes to and from the native side unchanged. A code of 18010 from the
		/// worker becomes a FormDirectorException with the message about the log file name.
		/// </summary>
		[Browsable(true)]
		public string DebugLogFile
		{
			get
			{
				int retVal = 0;
				// The initial value is always replaced by the out parameter before it is returned.
				string name = "";

				retVal = WorkerImports.WorkerGetDebugLogFile(worker, out name);
				if (retVal != 0)
				{
					ErrorHandler.HandleFormDirectorError(retVal);
				}
				return name;
			}

			set
			{
				int retVal = 0;

				retVal = WorkerImports.WorkerSetDebugLogFile(worker, value);
				if (retVal != 0)
				{
					ErrorHandler.HandleFormDirectorError(retVal);
				}
			}
		}


		/// <summary>
		/// The native int is cast to ErrorLevel with no range check, so a value the enum does not
		/// define still comes back as an ErrorLevel.
		/// </summary>
		[Browsable(true)]
		public ErrorLevel ErrorLevel
		{
			get
			{
				int retVal = 0;
				int level = 0;

				retVal = WorkerImports.WorkerGetErrorLevel(worker, out level);
				if (retVal != 0)
				{
					ErrorHandler.HandleFormDirectorError(retVal);
				}
				// For example, a native level of 2 returns the ErrorLevel member whose value is 2.
				return (ErrorLevel)level;
			}
			set
			{
				int retVal = 0;

				retVal = WorkerImports.WorkerSetErrorLevel(worker, (int)value);
				if (retVal != 0)
				{
					ErrorHandler.HandleFormDirectorError(retVal);
				}
			}
		}

		#endregion  DebugProperties

		#region MiscHelpers

		/// <summary>
		/// Copies the palette into GDI order: blue, green, red, reserved. An empty palette returns
		/// null rather than an empty array, so callers must check for null. Example: the entry
		/// Color(R=255, G=0, B=0) becomes rgbBlue 0, rgbGreen 0, rgbRed 255, rgbReserved 0.
		/// </summary>
		internal static RGBQUAD[] TranslateToGDIColorTable(ColorPalette colorPalette)
		{
			int count;

			count = colorPalette.Entries.GetLength(0);
			if (count == 0)
			{
				return null;
			}
			RGBQUAD[] retVal = new RGBQUAD[count];
			// Palette.Entries is an ordinary zero-based Color array, so the bounds run from 0 to
			// count - 1 and match the indexes of retVal.
			for (int i = colorPalette.Entries.GetLowerBound(0); i <= colorPalette.Entries.GetUpperBound(0); i++)
			{
				retVal[i].rgbBlue = colorPalette.Entries[i].B;
				retVal[i].rgbGreen = colorPalette.Entries[i].G;
				retVal[i].rgbRed = colorPalette.Entries[i].R;
				retVal[i].rgbReserved = 0;
			}

			return retVal;
		}


		/// <summary>
		/// This accepts only Format1bppIndexed bitmaps and throws UnsupportedImageFormatException
		/// for any other format. It reads the geometry and resolution from locked bitmap data.
		/// The caller frees the returned buf with Marshal.FreeHGlobal once the engine has read it.
		/// </summary>
		internal static BitmapInfo GetBitmapInfo(Bitmap bitmap)
		{
			int bpp = 0;
			int zeroColor = 0;

			BitmapData bitmapData = null;

			// first make sure this bitmap is valid for form processing
			PixelFormat pixelFormat = bitmap.PixelFormat;
			if (pixelFormat == PixelFormat.Format1bppIndexed)
			{
				bpp = 1;
				// Only the red channel of the first palette entry decides zeroColor. A palette of
				// black then white gives 0, and white then black gives 1, which tells the engine
				// what colour a 0 bit stands for.
				if (bitmap.Palette.Entries[bitmap.Palette.Entries.GetLowerBound(0)].R == 0)
				{
					zeroColor = 0;
				}
				else
				{
					zeroColor = 1;
				}
			}
			else
			{
				// The format check runs before the try block, so an unsupported bitmap throws
				// without ever reaching LockBits or UnlockBits.
				throw new UnsupportedImageFormatException("The FormDirector component only allows 1 bit per pixel (bitonal) images.");
			}

			BitmapInfo info;
			try
			{
				// Locks the whole image in its own pixel format, so the copied bytes keep the 1bpp
				// row layout that stride describes.
				Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
				bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadOnly, bitmap.PixelFormat);
				info.bpp = bpp;
				info.planes = 1;
				// GDI+ pads each row to a multiple of 4 bytes. For example, a 100-pixel-wide 1bpp
				// row needs 13 bytes and gets a stride of 16, so buf holds 16 × height bytes.
				info.stride = bitmapData.Stride;
				info.xres = bitmap.HorizontalResolution;
				info.yres = bitmap.VerticalResolution;
				info.width = bitmapData.Width;
				info.height = bitmapData.Height;
				info.zeroColor = zeroColor;
				// UnlockBits in the finally block below releases the locked memory, so buf gets a
				// copy of the bits in memory of its own.
				byte[] bits = new byte[bitmapData.Stride * bitmapData.Height];
				Marshal.Copy(bitmapData.Scan0, bits, 0, bits.Length);
				// This memory is outside the garbage collector; only Marshal.FreeHGlobal releases
				// it.
				info.buf = Marshal.AllocHGlobal(bits.Length);
				Marshal.Copy(bits, 0, info.buf, bits.Length);
				// Read from the palette rather than fixed at 2, so the count matches whatever
				// palette the bitmap carries.
				info.nColors = bitmap.Palette.Entries.GetLength(0);
			}
			finally
			{
				// Runs even when copying or allocation throws, so the bitmap is not left locked.
				bitmap.UnlockBits(bitmapData);
			}
			return info;
		}
		#endregion helpers
	}


	#region ExceptionTypes
	/// <summary>
	/// Thrown for code 18000. It is a different type from System.OutOfMemoryException, so a handler
	/// that catches the System type does not catch this one.
	/// </summary>
	[Serializable]
	public sealed class OutOfMemoryException : FormDirectorException
	{
		public OutOfMemoryException()
		{
		}

		public OutOfMemoryException(Int32 errorNumber)
		{
		}

		public OutOfMemoryException(String message)
			: base(message)
		{
		}

		public OutOfMemoryException(Int32 errorNumber, String message)
			: base(message)
		{
		}

		public OutOfMemoryException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Serialization constructor, which a [Serializable] exception needs so it can be rebuilt
		/// from SerializationInfo.
		/// </summary>
		private OutOfMemoryException(System.Runtime.Serialization.SerializationInfo info,
										System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// Thrown by ErrorHandler for code 18001; catchable as FormDirectorException.
	/// </summary>
	[Serializable]
	public sealed class InvalidParameterException : FormDirectorException
	{
		public InvalidParameterException()
		{
		}

		public InvalidParameterException(Int32 errorNumber)
		{
		}

		public InvalidParameterException(String message)
			: base(message)
		{
		}

		public InvalidParameterException(Int32 errorNumber, String message)
			: base(message)
		{
		}

		public InvalidParameterException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		private InvalidParameterException(System.Runtime.Serialization.SerializationInfo info,
											System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// Thrown by ErrorHandler for code 18006; catchable as FormDirectorException.
	/// </summary>
	[Serializable]
	public sealed class InvalidLicenseException : FormDirectorException
	{
		public InvalidLicenseException()
		{
		}

		public InvalidLicenseException(Int32 errorNumber)
		{
		}

		public InvalidLicenseException(String message)
			: base(message)
		{
		}

		public InvalidLicenseException(Int32 errorNumber, String message)
			: base(message)
		{
		}

		public InvalidLicenseException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		private InvalidLicenseException(System.Runtime.Serialization.SerializationInfo info,
											System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// Thrown for code 18041. It derives directly from Exception, so catching FormDirectorException
	/// does not catch it.
	/// </summary>
	[Serializable]
	public sealed class PathNotFoundException : Exception
	{
		public PathNotFoundException()
		{
		}

		public PathNotFoundException(Int32 errorNumber)
		{
		}

		public PathNotFoundException(String message)
			: base(message)
		{
		}

		public PathNotFoundException(Int32 errorNumber, String message)
			: base(message)
		{
		}

		public PathNotFoundException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		private PathNotFoundException(System.Runtime.Serialization.SerializationInfo info,
										System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// Thrown for code 18042; derives from Exception, not from FormDirectorException.
	/// </summary>
	[Serializable]
	public sealed class FileAlreadyLockedException : Exception
	{
		public FileAlreadyLockedException()
		{
		}

		public FileAlreadyLockedException(Int32 errorNumber)
		{
		}

		public FileAlreadyLockedException(String message)
			: base(message)
		{
		}

		public FileAlreadyLockedException(Int32 errorNumber, String message)
			: base(message)
		{
		}

		public FileAlreadyLockedException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		private FileAlreadyLockedException(System.Runtime.Serialization.SerializationInfo info,
											System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// Thrown for code 18047; derives from Exception, not from FormDirectorException.
	/// </summary>
	[Serializable]
	public sealed class FileNotLockedException : Exception
	{
		public FileNotLockedException()
		{
		}

		public FileNotLockedException(Int32 errorNumber)
		{
		}

		public FileNotLockedException(String message)
			: base(message)
		{
		}

		public FileNotLockedException(Int32 errorNumber, String message)
			: base(message)
		{
		}

		public FileNotLockedException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		private FileNotLockedException(System.Runtime.Serialization.SerializationInfo info,
										System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// Thrown for code 18048, which means the Filename property has not been set; derives from
	/// Exception.
	/// </summary>
	[Serializable]
	public sealed class InvalidFilenameException : Exception
	{
		public InvalidFilenameException()
		{
		}

		public InvalidFilenameException(Int32 errorNumber)
		{
		}

		public InvalidFilenameException(String message)
			: base(message)
		{
		}

		public InvalidFilenameException(Int32 errorNumber, String message)
			: base(message)
		{
		}

		public InvalidFilenameException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		private InvalidFilenameException(System.Runtime.Serialization.SerializationInfo info,
											System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// Thrown for code 18050, when the input file cannot be parsed; derives from Exception.
	/// </summary>
	[Serializable]
	public sealed class InvalidFileFormatException : Exception
	{
		public InvalidFileFormatException()
		{
		}

		public InvalidFileFormatException(Int32 errorNumber)
		{
		}

		public InvalidFileFormatException(String message)
			: base(message)
		{
		}

		public InvalidFileFormatException(Int32 errorNumber, String message)
			: base(message)
		{
		}

		public InvalidFileFormatException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		private InvalidFileFormatException(System.Runtime.Serialization.SerializationInfo info,
											System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// Thrown for code 18056, when the input image handle is null; derives from Exception.
	/// </summary>
	[Serializable]
	public sealed class ImageNullException : Exception
	{
		public ImageNullException()
		{
		}

		public ImageNullException(Int32 errorNumber)
		{
		}

		public ImageNullException(String message)
			: base(message)
		{
		}

		public ImageNullException(Int32 errorNumber, String message)
			: base(message)
		{
		}

		public ImageNullException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		private ImageNullException(System.Runtime.Serialization.SerializationInfo info,
									System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// Thrown for code 18058, when the compressed data length is zero or less; derives from
	/// Exception.
	/// </summary>
	[Serializable]
	public sealed class ZeroDataLengthException : Exception
	{
		public ZeroDataLengthException()
		{
		}

		public ZeroDataLengthException(Int32 errorNumber)
		{
		}

		public ZeroDataLengthException(String message)
			: base(message)
		{
		}

		public ZeroDataLengthException(Int32 errorNumber, String message)
			: base(message)
		{
		}

		public ZeroDataLengthException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		private ZeroDataLengthException(System.Runtime.Serialization.SerializationInfo info,
										System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// Thrown for code 18005; catchable as FormDirectorException.
	/// </summary>
	[Serializable]
	public sealed class InvalidBitmapException : FormDirectorException
	{
		public InvalidBitmapException()
		{
		}

		public InvalidBitmapException(Int32 errorNumber)
		{
		}

		public InvalidBitmapException(String message)
			: base(message)
		{
		}

		public InvalidBitmapException(Int32 errorNumber, String message)
			: base(message)
		{
		}

		public InvalidBitmapException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		private InvalidBitmapException(System.Runtime.Serialization.SerializationInfo info,
										System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// Thrown both by GetBitmapInfo, for a bitmap that is not 1bpp, and by ErrorHandler for code
	/// 18060, with the same message, so managed and native rejections look alike to callers.
	/// </summary>
	[Serializable]
	public sealed class UnsupportedImageFormatException : Exception
	{
		public UnsupportedImageFormatException()
		{
		}

		public UnsupportedImageFormatException(Int32 errorNumber)
		{
		}

		public UnsupportedImageFormatException(String message)
			: base(message)
		{
		}

		public UnsupportedImageFormatException(Int32 errorNumber, String message)
			: base(message)
		{
		}

		public UnsupportedImageFormatException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		private UnsupportedImageFormatException(System.Runtime.Serialization.SerializationInfo info,
												System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// Thrown for codes 18062 to 18069, one code for each property whose Type string is invalid;
	/// only the message tells those properties apart.
	/// </summary>
	[Serializable]
	public sealed class InvalidTypeStringException : Exception
	{
		public InvalidTypeStringException()
		{
		}

		public InvalidTypeStringException(Int32 errorNumber)
		{
		}

		public InvalidTypeStringException(String message)
			: base(message)
		{
		}

		public InvalidTypeStringException(Int32 errorNumber, String message)
			: base(message)
		{
		}

		public InvalidTypeStringException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		private InvalidTypeStringException(System.Runtime.Serialization.SerializationInfo info,
											System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
	#endregion  errorCodes


}

/*************************************************************************************************/
namespace Drarivan.FormDirectorSdk
{
	//This function needs to reside in this namespace to prevent error codes from
	//being un-mapped after hopping into to the custom exceptions.

	class ErrorHandler
	{
		/// <summary>
		/// The private constructor means no instances can be made; the class is used only through
		/// its static method.
		/// </summary>
		private ErrorHandler() { }

		/// <summary>
		/// Returns normally only for 0; every other code throws, so call sites can check retVal !=
		/// 0 and call this with no code after it.
		/// </summary>
		internal static void HandleFormDirectorError(int errorNumber)
		{
			string formattedErrorString;
			CultureInfo enUS = new CultureInfo("");

			switch (errorNumber)
			{
				case 0:
					return;
				// Each case throws a type chosen for the code. Most pass errorNumber along with a
				// message, but some, such as 18040 and 18055 to 18060, pass only a message.
				case 18000:
					throw new OutOfMemoryException(errorNumber, "Out of Memory. Using the 64-bit component may address this.");
				case 18001:	
					throw new InvalidParameterException(errorNumber, "Invalid Parameter");
				case 18005:
					throw new InvalidBitmapException(errorNumber, "Invalid bitmap");
				case 18006:
					throw new InvalidLicenseException(errorNumber, "Invalid license");
				case 18008:
				// Codes 18008 and 18009 share one exception and one message, so only the error
				// number passed in tells them apart.
				case 18009:
					throw new InternalErrorException(errorNumber, "Internal Error");
				case 18010:
					throw new FormDirectorException(errorNumber, "Invalid debug log filename.");
				case 18011:
					throw new FormDefinitionReadException(errorNumber, "The root <Form> element was not found in the specified file.");
				case 18012:
					throw new FormDefinitionReadException(errorNumber, "The version is missing in the specified file.");
				case 18013:
					throw new FormDefinitionReadException(errorNumber, "The version of the specified file is newer than expected.");
				case 18014:
					throw new FormDefinitionReadException(errorNumber, "The version of the specified file is older than expected.");
				case 18015:
					throw new FormDefinitionReadException(errorNumber, "The template image length is invalid in the specified file.");
				case 18016:
					throw new FormDefinitionReadException(errorNumber, "A form set file was detected during a form definition file read.");
				case 18017:
					throw new FormDefinitionReadException(errorNumber, "The namespace of the specified field is invalid for the version of the file.");
				case 18020:
					throw new FormSetReadException(errorNumber, "The root <FormSet> element was not found in the specified file.");
				case 18021:
					throw new FormSetReadException(errorNumber, "The version is missing in the specified file.");
				case 18022:
					throw new FormSetReadException(errorNumber, "The version of the specified file is newer than expected.");
				case 18023:
					throw new FormSetReadException(errorNumber, "The version of the specified file is older than expected.");
				case 18024:
					throw new FormSetReadException(errorNumber, "A form definition file was detected during a form set file read.");
				case 18025:
					throw new FormSetReadException(errorNumber, "The namespace of the specified field is invalid for the version of the file.");
				case 18030:
					throw new GeneralReadException(errorNumber, "An error occurred while initializing the file reader system.");
				case 18031:
					throw new GeneralReadException(errorNumber, "An error occurred while terminating the file reader system.");
				case 18032:
					throw new GeneralReadException(errorNumber, "This file is a FormFix version 2 table file and it is unsupported by this component.");
				case 18033:
					throw new GeneralReadException(errorNumber, "This file is a SmartScan Xpress FDT file and it is unsupported by this component.");
				case 18034:
					throw new GeneralReadException(errorNumber, "This file is a PrizmIP file and it is unsupported by this component.");
				case 18040:
					// The standard FileNotFoundException carries only the message, not the native
					// code.
					throw new System.IO.FileNotFoundException("The specified file was not found for the current Read operation.");
				case 18041:
					throw new PathNotFoundException(errorNumber, "The specified path of the filename was not found.");
				case 18042:
					throw new FileAlreadyLockedException(errorNumber, "The file is in use by another process, and cannot be opened.");
				case 18043:
					// The second argument of IOException sets its HResult, so callers can read the
					// native code, here 18043, from HResult.
					throw new System.IO.IOException("The file open operation could not be completed.", errorNumber);
				case 18044:
					throw new System.IO.IOException("The file close operation could not be completed.", errorNumber);
				case 18045:
					throw new System.IO.IOException("The file write operation could not be completed.", errorNumber);
				case 18046:
					throw new System.IO.IOException("The file read operation could not be completed.", errorNumber);
				case 18047:
					throw new FileNotLockedException(errorNumber, "The current file has not been locked.");
				case 18048:
					throw new InvalidFilenameException(errorNumber, "The Filename property has not been set.");
				case 18049:
					throw new System.IO.IOException("The file reset operation could not be completed.", errorNumber);
				case 18050:
					throw new InvalidFileFormatException(errorNumber, "The input file is invalid or corrupt and could not be parsed.");
				case 18055:
					throw new PicToolsException("An Drarivan OpCode returned an error. See logfile for more information.");
				case 18056:
					throw new ImageNullException("The input HDIB or HBITMAP handle is null.");
				case 18057:
					throw new InternalErrorException("The input compressed image data is null.");
				case 18058:
					throw new ZeroDataLengthException("The input compressed image data length is less than or equal to 0.");
				case 18059:
					throw new PicToolsException("An Drarivan OpCode failed to load from this component's resources.");
				case 18060:
					throw new UnsupportedImageFormatException("The FormDirector component only allows 1 bit per pixel (bitonal) images.");
				case 18062:
					throw new InvalidTypeStringException(errorNumber, "The FormSet.Identification.Type property contains an invalid string. See help file for supported strings, or begin the string with an underscore '_' to indicate a custom string.");
				case 18063:
					throw new InvalidTypeStringException(errorNumber, "The FormSet.Operation.Type property contains an invalid string. See help file for supported strings, or begin the string with an underscore '_' to indicate a custom string.");
				case 18064:
					throw new InvalidTypeStringException(errorNumber, "The FormSet.OtherDataItem.Type property contains an invalid string. See help file for supported strings, or begin the string with an underscore '_' to indicate a custom string.");
				case 18065:
					throw new InvalidTypeStringException(errorNumber, "The Field.Construction.Type property contains an invalid string. See help file for supported strings, or begin the string with an underscore '_' to indicate a custom string.");
				case 18066:
					throw new InvalidTypeStringException(errorNumber, "The Field.Operation.Type property contains an invalid string. See help file for supported strings, or begin the string with an underscore '_' to indicate a custom string.");
				case 18067:
					throw new InvalidTypeStringException(errorNumber, "The Field.OtherDataItem.Type property contains an invalid string. See help file for supported strings, or begin the string with an underscore '_' to indicate a custom string.");
				case 18068:
					throw new InvalidTypeStringException(errorNumber, "The FormDefinition.Operation.Type property contains an invalid string. See help file for supported strings, or begin the string with an underscore '_' to indicate a custom string.");
				case 18069:
					throw new InvalidTypeStringException(errorNumber, "The FormDefinition.OtherDataItem.Type property contains an invalid string. See help file for supported strings, or begin the string with an underscore '_' to indicate a custom string.");

				// Any code without a case ends up here. For example, 18099 throws
				// FormDirectorException with the message "General FormDirector error  --> 18099".
				default:
					formattedErrorString = errorNumber.ToString(enUS);
					throw new FormDirectorException(errorNumber, "General FormDirector error  --> " + formattedErrorString);
			}
		}
	}
}
