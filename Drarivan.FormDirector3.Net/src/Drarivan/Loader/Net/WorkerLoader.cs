using System;
using System.Reflection;       // to get the Assembly Manifest Resource
using System.Globalization;    // to change case on the DLL name
using System.IO;               // to write out DLL and SSM
using System.Runtime.InteropServices; // to call native functions
using System.Text; // to work with MAX_PATH as a string builder
using System.Threading;


namespace Drarivan.Loader.Net
{
	/// <summary>
	/// Unpacks a worker DLL embedded as a manifest resource into a temp folder, loads it with
	/// LoadLibrary, and hands the handle and path to WorkerCleanUp for unloading at process exit.
	/// All state is static, so every instance shares one loaded worker.
	/// </summary>
	internal class WorkerLoader
	{
		//--------------------------------- SSM Header in Assembly   ---------------------------------------

		internal const ushort PROCESSOR_ARCHITECTURE_INTEL = 0;
		internal const ushort PROCESSOR_ARCHITECTURE_AMD64 = 9;
		internal const ushort PROCESSOR_ARCHITECTURE_X86_WIN64 = 10;
		internal const ushort PROCESSOR_ARCHITECTURE_UNKNOWN = 0xFFFF;

		// The sets the length of the name field in the header
		const int _SSMHEAD_SIZEOF_NAME = 12;

		// The standard header for compressed images
		[CLSCompliant(false)]
			private struct _SSMHEAD
		{
			/// <summary>
			/// Structs cannot declare a parameterless constructor, so the name size is passed in to
			/// allocate the Name array.
			/// </summary>
			public _SSMHEAD(int iNameSize)
			{
				Name = new byte[iNameSize];
				Sig = 0;
				Date = 0;
				Time = 0;
				UPSize = 0;
				WinSize = 0;
			}
			/// <summary>
			/// Read as a little-endian UInt32 from the first four bytes of the resource. Only an
			/// exact match with _SSM_SIGNATURE selects the compressed path.
			/// </summary>
			public uint Sig;       // ID tag:  "SSM"
			public byte[] Name;    // The filename (12 chars, no '.' with null terminator)  
			public ushort Date;    // The system date compressed as SEG 16 format
			public ushort Time;    // The system time compressed as SEG 16 format
			public uint UPSize;    // The uncompressed long data size (may be 0 as unknown )
			public int WinSize;    // The size of the data in the original window (x,y).

		}

		// This is the current string in the resource file...
		const uint _SSM_SIGNATURE = 0x4D5353;

		//--------------------------------  local variables-------------------------------

		// A global variable used for starting, ending usages of the dll
		internal static IntPtr m_hWorkerLib = IntPtr.Zero;

		// Internal controls to assist the worker dll in registering as needed
		private static bool m_bInitialized = false;
		/// <summary>
		/// Counts WorkerLoaderInitialize calls. Only the call that moves it from 0 to 1 does any
		/// extraction or loading.
		/// </summary>
		private static int m_iRefCount = 0;

		// How much of a read/write buffer will we expand to when unpacking the data to the disk
		private static int m_iReadWriteBufferSize = 512000;

		/// <summary>
		/// This enum is not referenced by the loading logic below.
		/// </summary>
		public enum Platform : int
		{
			X86 = 0x0,
			X64 = 0x1,
			Unknown = 0x2,

		};

		//------------------------ .Net interop wrapped API calls ------------------------------

		// DLL Extraction
		private static string m_strWorkerLibNameAndPath;

		// kernel32 API's/////////////////////////////////////////////////////////
		[DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
		private static extern IntPtr LoadLibrary(string strDllName);

		[DllImport("kernel32.dll", EntryPoint = "GetLongPathName")]
		private static extern uint GetLongPathName(
		string strShortPath,
		[Out] StringBuilder sbLongPath,
		uint nBufferLength);

		[DllImport("kernel32.dll", EntryPoint = "GetSystemDirectory")]
		private static extern uint GetSystemDirectory(
		[Out] StringBuilder sbSystemDir,
		uint nBufferLength);

		[DllImport("kernel32.dll", EntryPoint = "GetWindowsDirectory")]
		private static extern uint GetWindowsDirectory(
		[Out] StringBuilder sbWindowsDir,
		uint nBufferLength);

		[DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
		private static extern uint GetPrivateProfileString(
		string strSectionName,
		string strKeyName,
		string strDefaulValue,
		[Out] StringBuilder sbValue,
		uint dwValueSize,
		string strIniName);

		[DllImport("kernel32.dll", EntryPoint = "GetModuleFileName")]
		private static extern uint GetModuleFileName(
		IntPtr hModule,
		[Out] StringBuilder sbModuleFilename,
		uint dwFilenameSize);

		// SYSTEM_INFO struct
		public struct SYSTEM_INFO
		{
			public ushort processorArchitecture;
			ushort reserved;
			public uint pageSize;
			public IntPtr minimumApplicationAddress;
			public IntPtr maximumApplicationAddress;
			public IntPtr activeProcessorMask;
			public uint numberOfProcessors;
			public uint processorType;
			public uint allocationGranularity;
			public ushort processorLevel;
			public ushort processorRevision;
		}

		// GetNativeSystemInfo DLL declaration
		[DllImport("kernel32.dll", EntryPoint = "GetNativeSystemInfo")]
		internal static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);


		//------------------------------------ Constructor ----------------------------------------------

		// Note the constructor is here for documentation only
		internal WorkerLoader()
		{
		}

		internal int WorkerLoaderRefCount()
		{
			return m_iRefCount;
		}

		// CheckSupportedPlatform - throws when the current platform is not supported
		internal static bool CheckSupportedPlatform()
		{
			return CheckSupportedPlatform(true);
		} // CheckSupportedPlatform()


		/// <summary>
		/// Returns true on x86 or x64. On any other architecture it returns false, or throws
		/// PlatformNotSupportedException when bThrowException is true.
		/// </summary>
		internal static bool CheckSupportedPlatform(bool bThrowException)
		{
			// Avoid making the following call (and dying) on support platforms when
			// running on Win2k in particular (causes a probem with worker loading)
			if (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor == 0)
			{
				// On Windows 2000 (version 5.0) the native query is skipped and the platform is
				// accepted without checking.
				return true;
			}

			// Check the machine type
			WorkerLoader.SYSTEM_INFO si = new WorkerLoader.SYSTEM_INFO();
			// GetNativeSystemInfo reports the real machine architecture, even for a 32-bit process
			// running under WOW64.
			GetNativeSystemInfo(ref si);

			// Only x86 and x64 are supported; all other architectures are identified
			// as not supported...
			switch (si.processorArchitecture)
			{
				case PROCESSOR_ARCHITECTURE_INTEL:
					// x86 platform...
					return true;
				case PROCESSOR_ARCHITECTURE_AMD64:
					// x64 platform...
					return true;
				default:
					// All others
					break;

			} // switch()

			// If we are NOT supported, this code causes an exception to be thrown
			// when requested (default).
			if (bThrowException)
			{
				Assembly a = Assembly.GetExecutingAssembly();
				AssemblyName name = a.GetName();
				// Construct a message...
				String Message = "The " + name.Name + " component does not support this environment." +
					si.processorArchitecture.ToString();

				// Bail out with an error...
				throw new PlatformNotSupportedException(Message);
			}

			// If we are NOT supported BUT asked to not throw exception, causes us to return
			// false as a Boolean value
			return false;
		} // CheckSupportedPlatform(bool bThrowException)

		/// <summary>
		/// Thread-safe, reference-counted startup. The first caller extracts and loads the worker,
		/// unless the debug marker file exists. Later callers only bump the count. Returns whether
		/// the worker has been initialized; it stays false when the marker file suppressed loading.
		/// </summary>
		internal bool WorkerLoaderInitialize(string strWorkerDllName, string strGUID,
			string strResourceName)
		{
			// Locking on the Type object serializes initialization across every caller in the
			// AppDomain.
			lock (typeof(WorkerLoader))
			{
				// Throws before the count is incremented, so an unsupported platform leaves
				// m_iRefCount unchanged.
				CheckSupportedPlatform();

				// Simple increment of a counter w/ zero beginning refCount
				if ((++m_iRefCount) == 1)
				{
					try
					{
					StringBuilder sbSystemPath = new StringBuilder(MAX_PATH_AND_FILENAME);
					GetSystemDirectory(sbSystemPath, MAX_PATH_AND_FILENAME);
					string strSlash = new string(Path.DirectorySeparatorChar, 1);
					if (!sbSystemPath.ToString().EndsWith(strSlash))
					{
						sbSystemPath.Append(strSlash);
					}
					// The marker file's presence in the system directory disables extraction, for
					// example so a separately deployed worker can be debugged.
					sbSystemPath.Append("PicWorkerLoaderDebug.txt");

					// If the PicWorkerLoaderDebug.txt file is present in the system directory,
					// the worker is neither extracted nor loaded here.
					if (File.Exists(sbSystemPath.ToString()) != true)
					{
						// If already initialized, don't bother a second time
						if (m_bInitialized == false)
						{
							// Extract the worker dll from this loader instance assembly resource
							LoadWorkerDllFromAssemblyResource(strWorkerDllName,
								strGUID, strResourceName);

							// The worker has been loaded and extracted as needed.  Now, simply init the
							// worker cleanup class...
							WorkerCleanUp.Initialize(GetExtractionNameAndPath(), WorkerLoader.m_hWorkerLib);
							// Set only after both extraction and cleanup registration succeed. If
							// extraction throws, the count is restored and this
							// flag stays false.
							WorkerLoader.m_bInitialized = true;
						} // if( ! m_bInitialized )
					}  // File.Exists( sbSystemPath.ToString() ) != true
					}
					catch
					{
						m_iRefCount--;
						throw;
					}
				} // increment iRefCount == 1...
			} // lock

			// return false to indicate that we couldn't start so the caller knows not to uninit()
			// the dll assembly that is running
			return m_bInitialized;
		}  // WorkerLoaderInitialize()

		internal bool WorkerLoaded()
		{
			return WorkerCleanUp.WorkerLoaded();
		} // WorkerLoaded()

		/// <summary>
		/// Only decrements the shared count and always returns false. The worker is never unloaded
		/// here; unloading happens in WorkerCleanUp at process exit.
		/// </summary>
		internal bool WorkerLoaderTerminate()
		{
			bool bSucceeded = false;

			// Take care of re-entrant protection and thread safety on no reference contention
			Interlocked.Decrement(ref m_iRefCount);

			return bSucceeded;
		} // WorkerLoaderTerminate


		internal string GetExtractionNameAndPath()
		{
			return m_strWorkerLibNameAndPath;
		}
		//*************************** Critical Load Path ***************************

		private void LoadWorkerDllFromAssemblyResource(string strWorkerDllName, string strGUID,
			string strResourceName)
		{
			// The resource lookup targets this assembly, not the calling one.
			Assembly a = Assembly.GetExecutingAssembly();
			// Deliberate NULL value for default resource preservation
			if (null == strResourceName)
			{
				// Extract assembly class name from assembly name using the last period ('.') to
				// find the class name...
				// NOTE: This must be used for assemblies that are signed as well since then the
				// GUID is added and the class name is no longer visible...
				int iClassOffset = a.GetName().Name.LastIndexOf(".");
				if (iClassOffset > -1)
				{
					// Keeps the text after the last dot. For example, an assembly named
					// "A.B.Loader" with "Worker.dll" gives the resource "Loader.WORKER.ssm".
					strResourceName = a.GetName().Name.Remove(0, iClassOffset + 1);
				}
				else
				{
					strResourceName = a.GetName().Name;
				}

				// Convert the DLL name for an SSM resource name...
				String strResourceSSM = strWorkerDllName.ToUpper(CultureInfo.InvariantCulture);
				// The name is upper-cased with the invariant culture before the extension is
				// changed. The resulting resource name must match the embedded name exactly,
				// because GetManifestResourceStream is case-sensitive.
				strResourceSSM = Path.ChangeExtension(strResourceSSM, ".ssm");

				// Build the full resource name..
				strResourceName = strResourceName + "." + strResourceSSM;
			} // Load default assembly resource with the worker dll included in it...

			// Get the manifest resource from this assembly (DLL)
			Stream AssemblyFileStream = a.GetManifestResourceStream(strResourceName);

			// Must exist as we expect it to
			if (AssemblyFileStream == null)
			{
				string strMsg = "No resource found by the name of ";
				strMsg += strResourceName;
				throw new WorkerLoaderException(strMsg);
			}
			// Zero length is rejected here, which guarantees the four-byte signature read below
			// has data to read.
			if (0L == AssemblyFileStream.Length)
			{
				string strMsg = "Zero length resource found by the name of ";
				strMsg += strResourceName;
				throw new WorkerLoaderException(strMsg);
			}
			BinaryReader binaryReader = new BinaryReader(AssemblyFileStream);

			// Setup controls to deal with unpacking SSM data, as needed...
			_SSMHEAD SSMhead = new _SSMHEAD(_SSMHEAD_SIZEOF_NAME);
			bool bSSM = false;

			// Attempt to read the SSMHeader.
			SSMhead.Sig = binaryReader.ReadUInt32();
			// Without the signature, the stream is rewound so the full resource, including the
			// first four bytes, is written out unchanged.
			if (_SSM_SIGNATURE == SSMhead.Sig)
			{
				// We've found a header so extract it...
				bSSM = true;
				SSMhead.Name = binaryReader.ReadBytes(_SSMHEAD_SIZEOF_NAME);
				SSMhead.Date = binaryReader.ReadUInt16();
				SSMhead.Time = binaryReader.ReadUInt16();
				SSMhead.UPSize = binaryReader.ReadUInt32();
				// After this point the stream is positioned just past the 28-byte header (4 + 12 +
				// 2 + 2 + 4 + 4). The compressed payload that follows is read into inData.
				SSMhead.WinSize = binaryReader.ReadInt32();
			} // got the SSM header
			else
			{
				// This is not a PCI image, undo the read of the header turning control back over ot the
				// simple write through path below.
				AssemblyFileStream.Seek(0L, SeekOrigin.Begin);
			} // Not SSM encoded image...

			// Attempt to extract the temp dir from the [PegasusWorkerLoader] tempdir= and use it if present
			string strSlash = new string(Path.DirectorySeparatorChar, 1);
			// An empty string means no override was found. A tempdir= entry in
			// pegasusworkerloader.ini next to the host executable takes priority over the system
			// temp path.
			string strTempDir = "";
			try
			{
				StringBuilder sbModuleFilename = new StringBuilder(MAX_PATH_AND_FILENAME);
				// A null module handle returns the path of the process executable, not of this
				// assembly.
				if (GetModuleFileName(IntPtr.Zero, sbModuleFilename, MAX_PATH_AND_FILENAME) > 0)
				{
					// Extract off just the .ini file
					int iIniStart = sbModuleFilename.ToString().LastIndexOf(Path.DirectorySeparatorChar);
					if (iIniStart > 0)
					{
						int iSize = sbModuleFilename.Length;
						// Cuts the path at the last separator, keeping the executable's folder,
						// before the ini file name is appended.
						sbModuleFilename.Remove(iIniStart, iSize - iIniStart);
						sbModuleFilename.Append("\\pegasusworkerloader.ini");

						// Attempt to extract the custom temp field from the current .ini file...
						StringBuilder sbRetTempPath = new StringBuilder(MAX_PATH_AND_FILENAME);
						if (GetPrivateProfileString("pegasusworkerloader", "tempdir", "", sbRetTempPath,
							MAX_PATH_AND_FILENAME,
							sbModuleFilename.ToString()) > 0)
						{
							if (sbRetTempPath.Length > 0)
							{
								// Strip any trailing / or \ in the path name
								if (sbRetTempPath[sbRetTempPath.Length - 1] == Path.DirectorySeparatorChar)
								{
									// Only a single trailing separator is removed, because a
									// separator is appended again when the DLL path is built.
									sbRetTempPath.Remove(sbRetTempPath.Length - 1, 1);
								}
								strTempDir = sbRetTempPath.ToString();
							}
						}
					} // At least one DirecorySeparatorChar in the path
				} // GotModuleFirectoryname
			} // try-catch to protect when no PegasusWorkerLoader.ini is present
			catch
			{
				// Nothing, we just don't pickup an .ini based temp path
			} // catch

			// If we don't have a useable temp path, build one...
			if (0 == strTempDir.Length)
			{
				bool bIsAtLeastWin2000 = false;

				try
				{
					// On NT/2000/XP+ use the temp path; otherwise use the
					// common application data folder.

					bIsAtLeastWin2000 = Environment.OSVersion.Platform == PlatformID.Win32NT
						&& Environment.OSVersion.Version.Major > 4;
					// Windows NT with a major version above 4 uses the user temp path. Anything
					// else uses the common application data folder.
					if (bIsAtLeastWin2000)
					{
						strTempDir = Path.GetTempPath();
					}
					else
					{
						strTempDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
					}
				}
				catch   // projected  platform incompatibilities
				{
					// Nothing...
				}

				// Last fallback: the Windows directory, used when both lookups above failed or
				// returned nothing.
				if (0 == strTempDir.Length)
				{
					StringBuilder sbTempPath = new StringBuilder(MAX_PATH_AND_FILENAME);

					GetWindowsDirectory(sbTempPath, MAX_PATH_AND_FILENAME);
					strTempDir = sbTempPath.ToString();
				}

				// Under 2000+, we need to use the long path and file name whenever we can...
				if (bIsAtLeastWin2000)
				{
					StringBuilder sbLongPath = new StringBuilder(MAX_PATH_AND_FILENAME);
					// Expands 8.3 short names in the temp path.
					GetLongPathName(strTempDir, sbLongPath, MAX_PATH_AND_FILENAME);
					strTempDir = sbLongPath.ToString();
				}

				// Only the default temp location gets the "Drarivan\<GUID>" subfolder. The ini
				// override is used exactly as given.
				strTempDir = Path.Combine(strTempDir, "Drarivan");

				// Build the temp place to store the file...
				if (false == strTempDir.EndsWith(strSlash))
				{
					strTempDir += strSlash;
				}

				strTempDir += strGUID;

			} // RetTempPath.Length == 0
			// A 64-bit process gets its own x64 subfolder, so 32-bit and 64-bit workers never
			// share one file name.
			if (IntPtr.Size == 8)
				strTempDir = strTempDir + strSlash + "x64";

			// This path is also handed to WorkerCleanUp, which deletes the file at exit.
			m_strWorkerLibNameAndPath = strTempDir + strSlash + strWorkerDllName;

			// Build the worker image from the resource, unpacking the SSM data as needed...
			byte[] inData = new byte[AssemblyFileStream.Length];
			// Loops because Stream.Read may return fewer bytes than requested. For an SSM resource
			// the stream was already advanced past the header, so the tail of inData stays zero.
			int iRemaining = (int)AssemblyFileStream.Length;
			int offset = 0;
			while (iRemaining > 0)
			{
				int iRead = AssemblyFileStream.Read(inData, offset, iRemaining);
				if (iRead == 0)
					break;

				offset += iRead;
				iRemaining -= iRead;
			}

			byte[] workerData;
			if (false == bSSM)
			{
				workerData = inData;
			}
			else
			{
				// Unpack the file with the SSMPROCESSOR architecture-independent decompressor
				workerData = new byte[SSMhead.UPSize];
				// The output buffer is sized exactly to the header's UPSize. A mismatch makes
				// SSMUnpack return false or throw IndexOutOfRangeException.
				if (!SSMUnpack(inData, workerData))
				{
					StringBuilder ssb = new StringBuilder(2056);
					ssb.Append("Error occurred decompressing resource: ");
					ssb.Append(strResourceName);
					throw new WorkerLoaderException(ssb.ToString());
				}
			}

			// Now, attempt to access the dll and write it out, as needed...
			FileStream workerFileStream = null;
			FileStream workerFileStreamOut = null;

			// Retry up to 100 times, sleeping between attempts, to complete the DLL check and/or write
			int iSleepForAtLeastHowLong = 100;
			// Up to 100 attempts with 100 ms sleeps, about 10 seconds in all, absorb races with
			// other processes extracting or loading the same file.
			for (int iCount = 0; iCount < 100; iCount++)
			{
				workerFileStream = null;
				try
				{
					// Opening with FileShare.Read lets other loaders read and load the file while
					// blocking anyone from writing it.
					workerFileStream = File.Open(m_strWorkerLibNameAndPath, FileMode.Open,
						FileAccess.Read, FileShare.Read);
				}
				catch (DirectoryNotFoundException)
				{
					try
					{
						Directory.CreateDirectory(strTempDir);
						// Once the directory is created, the next attempt finds the file missing
						// and takes the write path.
						continue;
					}
					catch (IOException)
					{
						System.Threading.Thread.Sleep(iSleepForAtLeastHowLong);
						if (System.IO.Directory.Exists(strTempDir) == false)
						{
							// Rethrows only when the directory is still missing. If another
							// process created it concurrently, the loop just retries.
							throw;
						}
						continue;
					}
				}
				catch (System.IO.FileNotFoundException)
				{
					try
					{
						// CreateNew fails if another process created the file in the meantime, and
						// that IOException leads to a retry.
						workerFileStreamOut = File.Open(m_strWorkerLibNameAndPath,
							FileMode.CreateNew, FileAccess.Write, FileShare.None);

						// See if we have an SSM header (PCI/SSM); the data has been unpacked as needed...
						if (false == bSSM)
						{
							// Copy the data through the read/write buffer, shrunk to the resource size
							// when the resource is smaller...
							if (m_iReadWriteBufferSize > workerData.Length)
							{
								// This shrinks the shared static buffer size permanently; any
								// later extraction in the process uses the smaller value.
								m_iReadWriteBufferSize = workerData.Length;
							}
							for (int iOffset = 0; iOffset < workerData.Length; iOffset += m_iReadWriteBufferSize)
							{
								workerFileStreamOut.Write(workerData, iOffset,
									Math.Min(m_iReadWriteBufferSize, workerData.Length - iOffset));
							}

						} // 1:1 with file...
						else
						{
							workerFileStreamOut.Write(workerData, 0, workerData.Length);
						}

					}
					catch (IOException)
					{
						System.Threading.Thread.Sleep(iSleepForAtLeastHowLong);
						continue;
					}
				}
				catch (IOException)
				{
					System.Threading.Thread.Sleep(iSleepForAtLeastHowLong);
					continue;
				}

				// Close the FileStream to release any locks in place
				if (workerFileStreamOut != null)
				{
					workerFileStreamOut.Close();
					workerFileStreamOut = null;
				}

				// We have a file that we can use or have written; hold it open for reading
				// only so that it cannot be changed before it is loaded...
				if (workerFileStream == null)
				{
					try
					{
						// The file is reopened for reading after the write handle is closed, so
						// the content check and LoadLibrary see a file that nobody can be writing.
						workerFileStream = File.Open(m_strWorkerLibNameAndPath, FileMode.Open,
							FileAccess.Read, FileShare.Read);
					}
					catch (IOException)
					{
						System.Threading.Thread.Sleep(iSleepForAtLeastHowLong);
						continue;
					}
				}

				// Make sure the file holds exactly the worker from the resource...
				bool bContentMatches = FileContentMatches(workerFileStream, workerData);
				// The DLL is loaded only when the file matches the resource byte for byte, so a
				// stale or partly written file from another run is never loaded.
				if (bContentMatches)
				{
					// Load the dll now so that the file cannot be overwritten expect from
					// the same thread...
					m_hWorkerLib = LoadLibrary(m_strWorkerLibNameAndPath);
				}

				// Close the FileStream to release any locks in place
				workerFileStream.Close();

				// Another loader could have completed the task while we were copying, so we
				// might have a file left over that does not match the resource, delete as necessary...
				if (!bContentMatches)
				{
					try
					{
						// A mismatching file is deleted so that the next attempt writes a fresh
						// copy. If deletion fails, the loop sleeps and retries.
						File.Delete(m_strWorkerLibNameAndPath);
					}
					// Another thread may have it open currently...
					catch (IOException)
					{
						// Sleep and try once more through the loop
						System.Threading.Thread.Sleep(iSleepForAtLeastHowLong);
						continue;
					}
				} // bad size file

				// If we've got something we can use, leave the loop...
				if (m_hWorkerLib != IntPtr.Zero)
				{
					// The loop also ends when LoadLibrary returned null for a matching file; after
					// 100 such attempts the exception below is thrown.
					break;
				}
			} // file i/o counter

			// If the dll is still not loaded, fail
			if (m_hWorkerLib == IntPtr.Zero)
			{
				string strMsg = "Failed to load worker dll: ";
				strMsg += m_strWorkerLibNameAndPath;
				throw new WorkerLoaderException(strMsg);
			}
		}  // LoadWorkerDllFromAssemblyResource()


		//---------------------------------- PSC/SSM Routines -------------------------
		// PSC Compression/Decompression for SSM...

#pragma warning disable 169
		private const int MAX_PATH_AND_FILENAME = 516;
#pragma warning restore 169

		// Compares the whole content of the file with the expected worker image.
		private static bool FileContentMatches(FileStream fileStream, byte[] expected)
		{
			// A length mismatch fails the check before any bytes are read. The stream is assumed
			// to be positioned at offset 0.
			if (fileStream.Length != expected.Length)
				return false;

			byte[] actual = new byte[expected.Length];
			int offset = 0;
			while (offset < actual.Length)
			{
				int iRead = fileStream.Read(actual, offset, actual.Length - offset);
				// A short file or early end of stream counts as a mismatch rather than an error.
				if (iRead == 0)
					return false;
				offset += iRead;
			}

			for (int i = 0; i < expected.Length; i++)
			{
				if (actual[i] != expected[i])
					return false;
			}
			return true;
		}

		// The SSM decompression engine (architecture independent implementation).

		bool SSMUnpack(byte[] InBuffer, byte[] OutBuffer)
		{
			// Decoder for the token stream. Bytes below 0xC0 are single symbols. Bytes 0xF0 to
			// 0xFE begin literal runs, 0xFF 0xFF ends the stream, and 0xC0 to 0xEF begin back
			// references into already-written output.
			uint n;
			uint d;
			int j = 0;
			int k = 0;
			int o = 0;

			//  Main decompression routine
			while (true)
			{
				byte t;

				t = InBuffer[j++];

				if (t < 0xC0)
				{
					// A single byte mapped through the inverse frequency table
					OutBuffer[k++] = SSMInverseFreq[t];
					continue;
				}
				else if (t >= 0xF0)
				{
					// End marker: 0xFF 0xFF
					if (t == 0xFF)
					{
						if (InBuffer[j++] == 0xFF)
							break;
						return false;
					}

					// Keeps the low four bits, so 0xF0 copies 1 byte and 0xFE copies 15. 0xFF
					// never reaches this line.
					t &= 15;

					// Literal run of (t + 1) bytes copied straight from the input
					do
					{
						OutBuffer[k++] = InBuffer[j++];
					}
					while (t-- != 0);

				}  // literal copy
				else
				{
					int q;
					// Bit 0x2000 of q is set exactly when the token is 0xE0 to 0xEF, which selects
					// the long form.
					q = (t << 8) + InBuffer[j++];
					if ((q & 0x2000) == 0)
					{
						// Short form for tokens 0xC0 to 0xDF: length 3 to 10, distance 0 to 1023.
						// For example, 0xC5 0x10 gives q = 0xC510, length ((0xC510 >> 10) & 7) + 3
						// = 4, and distance 0x110 = 272.
						n = (((uint)q >> 10) & 7) + 3;           /* length */
						d = (uint)q & 1023;                /* distance */
					}
					else
					{
						// Long form takes a third byte: length 4 to 67 and a 14-bit distance from
						// 0 to 16383.
						n = (((uint)q >> 6) & 63) + 4;   /* length */
						d = ((uint)(q & 0x3F) << 8) + InBuffer[j++];        /* distance */
					}
					// The copy starts d + 1 bytes back, so distance 0 repeats the previous byte.
					// In the example, 4 bytes are copied from 273 back.
					o = k - ((int)d + 1);
					// Copying byte by byte lets the source overlap the destination, which expands
					// short repeated runs.
					while ((n--) > 0)
						OutBuffer[k++] = OutBuffer[o++];
				} // back reference
			} // while( true )


			// The data is valid when the whole output buffer was filled...	
			return (j <= InBuffer.Length) && (OutBuffer.Length == k);
		} // SSM_Unpack

		static byte[] SSMInverseFreq =
			{
			0,255,139,1,69,3,128,232,2,102,137,8,38,4,103,5,
			131,119,16,80,195,205,10,118,15,203,6,144,12,192,11,235,
			133,183,233,161,85,71,199,20,117,240,116,70,9,32,24,136,
			7,76,86,236,138,141,196,193,28,94,49,224,14,184,248,59,
			64,63,254,208,194,114,125,129,68,82,106,182,36,228,87,216,
			31,13,93,30,142,95,22,252,52,229,17,160,210,48,250,51,
			18,200,140,101,148,43,198,126,83,220,50,53,26,100,21,25,
			124,56,78,244,176,81,211,115,91,163,41,40,77,61,130,88,
			246,201,202,54,44,57,120,247,226,132,209,112,90,19,104,212,
			251,154,108,243,189,33,204,180,105,62,46,96,66,60,152,110,
			29,84,179,164,219,37,178,165,111,45,225,97,73,149,92,89,
			109,234,242,23,214,188,74,168,218,239,58,55,253,34,134,42,
			65,99,123,156,238,249,72,127,146,67,227,107,122,185,186,98,
			230,121,79,241,217,47,222,167,191,75,245,206,113,215,237,150,
			174,172,162,157,207,197,27,175,170,190,177,135,181,187,223,166,
			153,145,39,231,221,158,35,169,147,173,143,213,155,159,171,151
		};

	} // class WorkerLoader


	// The cleanup class for the worker...
	internal class WorkerCleanUp
	{
		/// <summary>
		/// Set once by Initialize and read by the process-exit handler. IntPtr.Zero means nothing
		/// is loaded or the worker has been freed.
		/// </summary>
		public static IntPtr hWorkerLib = IntPtr.Zero;

		// The name and path to extract to something that will allow cleanup...
		public static string strFilePath;

		// FreeLibrary API for cleanup
		[DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
		static extern bool FreeLibrary( IntPtr hModule );

		// Asks the worker whether it is safe to unload it
		[DllImport( "Drarivan.FormDirector3.Common.3.2.0.61.ssm", EntryPoint = "WorkerCanDestroy" )]
		internal static extern bool WorkerCanDestroy();

		public static bool WorkerLoaded()
		{
			return hWorkerLib != IntPtr.Zero;
		}

		/// <summary>
		/// Runs at process exit. Unloads the worker only when the worker itself agrees, then
		/// deletes the extracted file. The file is deleted only if the handle was cleared, because
		/// a loaded DLL cannot be deleted.
		/// </summary>
		public static void ProcessExitHandler( Object sender, System.EventArgs e )
		{
			// Clean up any garbage that the collector may have for this class
			System.GC.Collect();
			// Finalizers that may still call into the worker run here, before it is unloaded.
			System.GC.WaitForPendingFinalizers();

			// Try to unload our worker dll if we have one
			if( hWorkerLib != IntPtr.Zero )
			{
				// Determine if we are safe to UnloadLibarry...
				bool bSafeToDestroy = false;
				// This call goes through a separate DllImport name, which is resolved by the
				// loader independently of hWorkerLib.
				bSafeToDestroy = WorkerCanDestroy();
				if( bSafeToDestroy )
				{
					bool bUnLoaded = false;
					do
					{
						// FreeLibrary is called until it fails, dropping every reference count
						// held on the module.
						bUnLoaded = FreeLibrary( hWorkerLib );

					} while( bUnLoaded ); // loop incase of multiple loads with same handle from GetModuleHandle

					// Zero out the handle
					hWorkerLib = IntPtr.Zero;
				} // Worker says we can destroy
			} // We have a library to unload

			// If the file path exists, and we're not loaded, use it to clean it up if we put it there
			try
			{
				// If the worker refused unloading, the handle is still set and the file is left in
				// place.
				if( strFilePath != null && hWorkerLib == IntPtr.Zero && strFilePath.Length > 0 )
				{
					File.Delete( strFilePath );
				}
			}
			catch( IOException )
			{
				// nothing to do
			}
			catch( UnauthorizedAccessException )
			{
				// Nothing to do if we don't have permission to delete the file...
			}

		} // ProcessExitHandler()


		/// <summary>
		/// This field is not used by Initialize, which subscribes a new delegate.
		/// </summary>
		static EventHandler eventH = new EventHandler( ProcessExitHandler );

		/// <summary>
		/// Every call overwrites the stored path and handle and adds another ProcessExit
		/// subscription. WorkerLoader calls it only once, guarded by m_bInitialized.
		/// </summary>
		public static void Initialize( string FilePath, IntPtr WorkerLib )
		{
			// Init path information and the worker lib to cleanup...
			strFilePath = FilePath;
			hWorkerLib = WorkerLib;

			// Register a callback for the cleanup with the AppDomain...
			// on the appdomain exit process...
			try // Expected to fail on platforms that do not support this (2003 Server Web Server)
			{
				AppDomain.CurrentDomain.ProcessExit += new EventHandler( ProcessExitHandler );
			}
			catch
			{
				// Nothing to do
			} // catch

		} // Initialize
	} // class WorkerCleanUp
} // namespace
