using System;
using System.Collections.Generic;
using System.Drawing;
using Drarivan.HdibMethods;
using System.Runtime.InteropServices;

namespace Drarivan.FormDirectorSdk
{
#pragma warning disable 0433
	// Suppress the warning that arises when the user includes the classic HdibMethods code in a project
	// AND the source for this file as well. The two classes are functionally the same in this case.
	/// <summary>
	/// TemplateImages are references to the FormFix image repositories used as part of the recognition process.
	/// </summary>
	public class TemplateImage : IDisposable, IToAndFromHdib
	{
		private WorkerHandle worker = null;
		private string type = "";
		private byte[] compressedData;
		internal int imageWidth;
		internal int imageHeight;
		internal float horizontalResolution;
		internal float verticalResolution;
		private bool hasChanged = false;

		/// <summary>
		/// TemplateImage constructor.
		/// </summary>
		/// <param name="workspace">An instance of the FormDirector class.</param>
		public TemplateImage(FormDirector workspace)
		{
			// This worker reference is released in Dispose.
			worker = workspace.Worker;
			if (worker != null)
			{
				WorkerImports.WorkerAddReference(worker);
			}
			else
			{
				throw new FormDirectorException("A new instance of the FormDirector object has not been created.");
			}
		}

		internal TemplateImage(WorkerHandle intworker)
		{
			worker = intworker;
			if (worker != null)
			{
				WorkerImports.WorkerAddReference(worker);
			}
			else
			{
				throw new FormDirectorException("A new instance of the FormDirector object has not been created.");
			}
		}

		/// <summary>
		/// Ensures that unmanaged resources are cleaned up when the object was not disposed explicitly.
		/// </summary>
		~TemplateImage()
		{
			Dispose(false);
		}

		/// <summary>
		/// Releases all memory (or resources) used by this object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Ensures that resources are released, memory freed, and handles cleaned up.
		/// </summary>
		/// <param name="disposing">Indicates whether the dispose call is being made by the user (or programmer) or
		/// the GC. This differentiation is necessary because managed objects that are referenced in this
		/// object's dispose method should only be disposed WHEN disposing == true (user's call).
		/// But, unmanaged memory held by that managed object must be freed when this object is disposed
		/// in the GC based cleanup (disposing == false). This is because the managed object may be cleaned up
		/// by the GC itself (i.e. before this dispose call).</param>
		private void Dispose(bool disposing)
		{
			// Just clean up native worker resources
			FormDirector.DisposeUnmanagedContent(ref worker);
		}

		// Needed to clear handle after Win32 memory has been deleted
		[DllImport("kernel32.dll", SetLastError = true)]
		static extern IntPtr GlobalFree(IntPtr hMem);

		/// <summary>
		/// Indicates whether this TemplateImage instance or its nested objects have been changed since
		/// it was last written out or populated.
		/// </summary>
		public bool HasChanged
		{
			get
			{
				return hasChanged;
			}
			set
			{
				hasChanged = value;
			}
		}

		internal void WriteToXml(WorkerHandle intworker)
		{
			// An image without compressed data is left out of the output entirely, type included.
			if (CompressedData != null)
			{
				ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerWriteFormTemplateImage(intworker, this.Type, this.CompressedData, this.CompressedData.Length, this.Width, this.Height, this.HorizontalResolution, this.VerticalResolution));
			}
		}

		internal void ReadFromXml(string imageType, byte[] compressedImage, int length, int imgWidth, int imgHeight, float resX, float resY)
		{
			// Width, height and resolution are assigned to the fields directly, so only the Type
			// and CompressedData setters touch hasChanged.
			this.Type = imageType;
			this.CompressedData = compressedImage;
			this.imageWidth = imgWidth;
			this.imageHeight = imgHeight;
			this.horizontalResolution = resX;
			this.verticalResolution = resY;
		}

		/// <summary>
		/// The compressed image data for this template image.
		/// </summary>
		public byte[] CompressedData
		{
			get
			{
				return compressedData;
			}
			set
			{
				// This setter marks the image changed even when the same array is assigned. The
				// array is stored by reference, so later edits to it are not flagged.
				hasChanged = true;
				compressedData = value;
			}
		}

		/// <summary>
		/// The raw XML type for this template image.
		/// </summary>
		public string Type
		{
			get
			{
				return type;
			}
			set
			{
				if (type != value)
				{
					type = value;
					hasChanged = true;
				}
			}
		}

		/// <summary>
		/// The width of the image in pixels.
		/// </summary>
		public int Width
		{
			get
			{
				return imageWidth;
			}
			set
			{
				if (imageWidth != value)
				{
					imageWidth = value;
					hasChanged = true;
				}
			}
		}

		/// <summary>
		/// The height of the image in pixels.
		/// </summary>
		public int Height
		{
			get
			{
				return imageHeight;
			}
			set
			{
				if (imageHeight != value)
				{
					imageHeight = value;
					hasChanged = true;
				}
			}
		}

		/// <summary>
		/// The desired resolution of the image in horizontal dots per inch.
		/// </summary>
		public float HorizontalResolution
		{
			get
			{
				return horizontalResolution;
			}
			set
			{
				if (horizontalResolution != value)
				{
					horizontalResolution = value;
					hasChanged = true;
				}
			}
		}

		/// <summary>
		/// The desired resolution of the image in vertical dots per inch.
		/// </summary>
		public float VerticalResolution
		{
			get
			{
				return verticalResolution;
			}
			set
			{
				if (verticalResolution != value)
				{
					verticalResolution = value;
					hasChanged = true;
				}
			}
		}

		/// <summary>
		/// The image represented as a .NET Bitmap.
		/// </summary>
		public System.Drawing.Bitmap Bitmap
		{
			get
			{
				if (compressedData == null)
				{
					return null;
				}

				int retVal = 0;
				IntPtr hDIB = IntPtr.Zero;
				System.Drawing.Bitmap image = null;

				retVal = WorkerImports.WorkerExportToHbitmap(worker, compressedData, compressedData.Length, ref hDIB);
				if (retVal != 0)
				{
					ErrorHandler.HandleFormDirectorError(retVal);
				}

				if (hDIB != IntPtr.Zero)
				{
					// FromHbitmap copies the pixels into a new Bitmap, so the GDI handle can be
					// deleted straight away. SetResolution applies the stored DPI.
					image = System.Drawing.Image.FromHbitmap(hDIB);
					image.SetResolution(HorizontalResolution, VerticalResolution);
					FormDirector.DeleteObject(hDIB);
				}

				return image;
			}
			set
			{
				int retVal = 0;
				int length = 0;
				IntPtr temp = IntPtr.Zero;
				RGBQUAD[] palette = null;

				Bitmap img = (System.Drawing.Bitmap)value;

				if (img == null)
				{
					// nothing to do.
					return;
				}

				// Get the necessary bitmap info
				BitmapInfo bmi = FormDirector.GetBitmapInfo(img);
				palette = FormDirector.TranslateToGDIColorTable(img.Palette);

				// The native call writes width, height and resolution straight into the fields by
				// ref, bypassing the setters. hasChanged is set once at the end.
				retVal = WorkerImports.WorkerImportFromImage(worker, ref temp, ref length, ref imageWidth, ref imageHeight, ref horizontalResolution, ref verticalResolution, ref bmi, palette);
				Marshal.FreeHGlobal(bmi.buf);
				if (retVal != 0)
				{
					ErrorHandler.HandleFormDirectorError(retVal);
				}

				// If the worker returns no data, compressedData keeps its old bytes, although the
				// size fields may already hold new values.
				if (length > 0 && temp != IntPtr.Zero)
				{
					compressedData = new byte[length];
					// The native buffer is copied into a managed array and then returned to the
					// worker, which allocated it.
					Marshal.Copy(temp, compressedData, 0, compressedData.Length);
					WorkerImports.WorkerDeleteNativeMemory(worker, temp);
				}

				hasChanged = true;
			}
		}

		/// <summary>
		/// The image represented as a .NET Image object.
		/// </summary>
		public System.Drawing.Image Image
		{
			get
			{
				return this.Bitmap;
			}
			set
			{
				// A non-Bitmap Image, such as a Metafile, throws InvalidCastException here.
				this.Bitmap = (System.Drawing.Bitmap)value;
			}
		}

		/// <summary>
		/// The image represented as a Win32 bitmap handle (hBitmap).
		/// </summary>
		public nint Hbitmap
		{
			get
			{
				// Each get returns a new handle that is neither stored nor released here, so the
				// caller keeps it. Zero is returned when there is no data.
				nint realHdib = new IntPtr(0);

				if (compressedData != null)
				{
					ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerExportToHbitmap(worker, compressedData, compressedData.Length, ref realHdib));
				}

				return realHdib;
			}
			set
			{
				int retVal = 0;
				int length = 0;
				IntPtr temp = IntPtr.Zero;

				// A zero handle is ignored. The handle passed in is not released here and stays
				// with the caller.
				if (value == IntPtr.Zero)
				{
					// Nothing to do.
					return;
				}

				retVal = WorkerImports.WorkerImportFromHbitmap(worker, ref temp, ref length, ref imageWidth, ref imageHeight, ref horizontalResolution, ref verticalResolution, value);
				if (retVal != 0)
				{
					ErrorHandler.HandleFormDirectorError(retVal);
				}

				if (length > 0 && temp != IntPtr.Zero)
				{
					compressedData = new byte[length];
					Marshal.Copy(temp, compressedData, 0, compressedData.Length);
					WorkerImports.WorkerDeleteNativeMemory(worker, temp);
				}

				hasChanged = true;
			}
		}

		/// <summary>
		/// The image represented as a Win32 handle to a DIB (hDIB).
		/// </summary>
		public nint Hdib
		{
			get
			{
				// Each get returns a new DIB that is neither stored nor released here, so the
				// caller keeps it. Zero is returned when there is no data.
				nint realHdib = new IntPtr(0);

				if (compressedData != null)
				{
					ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerExportToHdib(worker, compressedData, compressedData.Length, ref realHdib));
				}

				return realHdib;
			}
			set
			{
				int retVal = 0;
				int length = 0;
				IntPtr temp = IntPtr.Zero;

				// A zero handle is ignored. The handle passed in is not released here and stays
				// with the caller.
				if (value == IntPtr.Zero)
				{
					// Nothing to do.
					return;
				}

				retVal = WorkerImports.WorkerImportFromHdib(worker, ref temp, ref length, ref imageWidth, ref imageHeight, ref horizontalResolution, ref verticalResolution, value);
				if (retVal != 0)
				{
					ErrorHandler.HandleFormDirectorError(retVal);
				}

				if (length > 0 && temp != IntPtr.Zero)
				{
					compressedData = new byte[length];
					Marshal.Copy(temp, compressedData, 0, compressedData.Length);
					WorkerImports.WorkerDeleteNativeMemory(worker, temp);
				}

				hasChanged = true;
			}
		}

		/// <summary>
		/// Only TransferInternal is accepted. The image is first copied into compressedData through
		/// the Hdib setter, and only then is the DIB freed, so ownership passes to this object.
		/// </summary>
		void Drarivan.HdibMethods.IToAndFromHdib.FromHdib(IntPtr hdib, Drarivan.HdibMethods.HdibMethods.ExpectedPrivateFromHdibMethods method)
		{
			if (method == Drarivan.HdibMethods.HdibMethods.ExpectedPrivateFromHdibMethods.TransferInternal)
			{
				this.Hdib = hdib;
				if (hdib != IntPtr.Zero)
				{
					GlobalFree(hdib);
				}
			}
			else
			{
				throw new System.InvalidOperationException("Cannot accept anything else than a TransferInternal call on FromHdib");
			}
		}

		/// <summary>
		/// TransferInternal is refused here; every other method gets a freshly exported DIB.
		/// </summary>
		nint Drarivan.HdibMethods.IToAndFromHdib.ToHdib(Drarivan.HdibMethods.HdibMethods.ExpectedPrivateToHdibMethods method)
		{
			if (method == Drarivan.HdibMethods.HdibMethods.ExpectedPrivateToHdibMethods.TransferInternal)
			{
				throw new System.InvalidOperationException("Cannot make a TransferInternal call on ToHdib");
			}

			return this.Hdib;
		}

		/// <summary>
		/// Copies any relevant image settings from this object to another object
		/// that supports the IToAndFromHdib interface...eg. classic .NET imaging
		/// objects such as Bitmap, or classic Drarivan image objects such as
		/// ImageX1 or ImagXpress8.PICTureBox.
		/// </summary>
		/// <param name="destination">Object to copy to.</param>
		/// <exception cref="ArgumentException">Thrown when the passed
		/// in object does not support the IToAndFromHdibInterface interface.
		/// </exception>
		public void CopyTo(object destination)
		{
			Drarivan.HdibMethods.HdibMethods.CopyTo(this, destination);
		}

		/// <summary>
		/// A hash code used to identify and compare two images. It is computed from the
		/// image type and the compressed image data. Hashcode comparison is quick if the 
		/// images are different. However, the hashcodes require a byte-exact order comparison
		/// to ensure that the two images are indeed identical. This is a comparatively slow
		/// operation and should not be done every time a hashcode is generated. Only when an
		/// actual image equality check is required. For example, if you are using image capture
		/// base recognition, the hashcode may be used to expedite the detection of a "new" image.
		/// </summary>
		/// <returns>Hash code of this TemplateImage.</returns>
		public override int GetHashCode()
		{
			// Only type and data count toward the hash; size and resolution do not. The +5
			// separates an empty array from null. With no type and data {2,3}: 11 + 5 + 1×2 + 2×3
			// = 24. The work grows with data length, and sums wrap on overflow.
			int retVal = 11;
			int tempHash = 0;

			/*
			Hash for a compression type is simply the CRC value of its
			string.
			*/
			if (type != null)
			{
				CrcAccumulator crc = new CrcAccumulator();
				tempHash = (int)crc.Accumulate(type);
				retVal += (tempHash *= 13);
			}

			if (compressedData != null)
			{
				retVal += 5;
				for (int i = 0; i < compressedData.Length; i++)
				{
					retVal += ((i + 1) * compressedData[i]);
				}
			}

			return retVal;
		}
	}
#pragma warning restore 0433
}
