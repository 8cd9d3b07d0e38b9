using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Drarivan.FormFixSdk
{
	/// <summary>
	/// The processor used to perform dropout on an image.  This is used to remove the background
	/// from an image of a filled form during processing.
	/// </summary>
	public class DropOutProcessor : IDisposable
	{
		private Rectangle area;
		private readonly FormFix workspace;
		private SatelliteHandle pObject;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="workspace">The <see cref="FormFix"/> object that this belongs to.</param>
		public DropOutProcessor(FormFix workspace)
		{
			this.workspace = workspace;
			ErrorInfo errorInfo = new ErrorInfo();
			// Creates the native drop-out processor that every later call on this object uses.
			if (0 != WorkerImports.WorkerDropOutProcessor_Constructor(workspace.Worker, out pObject, errorInfo))
				FormFixException.ThrowErrorInfo(errorInfo);

			// Copy the values we need from the worker C object.
			CopyAreaFromWorkerToWrapper();
		}

		private void CopyAreaFromWorkerToWrapper()
		{
			ErrorInfo errorInfo = new ErrorInfo();
			int left, top, width, height;
			if (0 != WorkerImports.WorkerDropOutProcessor_GetArea(pObject, out left, out top, out width, out height, errorInfo))
				FormFixException.ThrowErrorInfo(errorInfo);
			area = new Rectangle(left, top, width, height);
		}

		/// <summary>
		/// Creates a dropout image and gets the confidence as well as the image.
		/// </summary>
		/// <param name="filledImage">The image of the filled form</param>
		/// <param name="registrationInformation">The registration information from <see cref="PreprocessProcessor.Register(FormImage)"/></param>
		/// <returns>A <see cref="DropOutResult"/> object containing the confidence and dropout image.</returns>
		public DropOutResult CreateImageOfField(FormImage filledImage, RegistrationResult registrationInformation)
		{
			if (filledImage == null)
				throw new ArgumentNullException("filledImage", "The argument must not have a null value.");
			if (!filledImage.IsImagePresent)
				throw new ArgumentException("There is no image data stored within the supplied FormImage object. It might be that no image data has been imported to the FormImage object, or that image data has been released by passing the value 'true' to one of the following methods: ToHdib(), ToHbitmap(), ToBitmap(), or ToImage().", "filledImage");

			int confidence = 0;
			// Until the result is returned, this method owns the new image and disposes it if any
			// step below throws.
			FormImage dropOutImage = new FormImage(workspace);
			try
			{
				ErrorInfo errorInfo = new ErrorInfo();
				// The check sits inside the try so that a rejected argument still disposes
				// dropOutImage.
				if (registrationInformation.FormModel == null || registrationInformation.FormModel.pObject == null)
                    throw new ArgumentException("registrationInformation is corrupt", "registrationInformation");

				if (0 != WorkerImports.WorkerDropOutProcessor_CreateImageOfField(pObject, dropOutImage.pObject, out confidence, filledImage.pObject, registrationInformation.pObject, registrationInformation.FormModel.pObject, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
			}
			catch (Exception)
			{
				dropOutImage.Dispose();
				throw;
			}

			DropOutResult dropOutResult = new DropOutResult();
			// On success, ownership of the image passes to the returned DropOutResult.
			dropOutResult.SetValues(confidence, dropOutImage);
			return dropOutResult;
		}

		/// <summary>
		/// Gets or sets the area in the form image to apply dropout to.
		/// </summary>
		public Rectangle Area
		{
			get
			{
				return area;
			}
			set
			{
				area = value;
				ErrorInfo errorInfo = new ErrorInfo();
				if (0 != WorkerImports.WorkerDropOutProcessor_SetArea(pObject, area.X, area.Y, area.Width, area.Height, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
			}
		}

		/// <summary>
		/// The drop-out method to use when performing the dropout.
		/// </summary>
		public DropOutMethod DropOutMethod
		{
			get
			{
				DropOutMethod dropOutMethod;
				ErrorInfo errorInfo = new ErrorInfo();
				if (0 != WorkerImports.WorkerDropOutProcessor_GetDropOutMethod(pObject, out dropOutMethod, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
				return dropOutMethod;
			}
			set
			{
				// Only the defined methods are forwarded. Any other cast value throws before the
				// native call.
				switch(value)
				{
					case DropOutMethod.Clip:
					case DropOutMethod.DropOut:
					case DropOutMethod.ClipWithoutRescaling:
                    ErrorInfo errorInfo = new ErrorInfo();
						if (0 != WorkerImports.WorkerDropOutProcessor_SetDropOutMethod(pObject, value, errorInfo))
							FormFixException.ThrowErrorInfo(errorInfo);
						break;
					default:
						throw new InvalidEnumArgumentException("value", (int)value, typeof(DropOutMethod));
				}
			}
		}

		/// <summary>
		/// How much the form was mis-registered in an allowable manor.  This is the Euclidean distance
		/// from the forms that are expected.
		/// </summary>
		public int AllowableMisRegistration
		{
			get
			{
				int tmpAllowableMisRegistration;
				ErrorInfo errorInfo = new ErrorInfo();
				if (0 != WorkerImports.WorkerDropOutProcessor_GetAllowableMisRegistration(pObject, out tmpAllowableMisRegistration, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
				return tmpAllowableMisRegistration;
			}
			set
			{
				ErrorInfo errorInfo = new ErrorInfo();
				if (0 != WorkerImports.WorkerDropOutProcessor_SetAllowableMisRegistration(pObject, value, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
			}
		}

		/// <summary>
		/// Boolean preference of whether or not to perform
		/// table cell reconstruction.  It is done automatically,
		/// so, setting this to <see langword="false"/> will turn
		/// off that ability.
		/// </summary>
		public bool PerformReconstruction
		{
			get
			{
				ErrorInfo errorInfo = new ErrorInfo();
				int tmpPerformReconstruction;
				if (0 != WorkerImports.WorkerDropOutProcessor_GetPerformReconstruction(pObject, out tmpPerformReconstruction, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
				return tmpPerformReconstruction != 0 ? true : false;
			}
			set
			{
				ErrorInfo errorInfo = new ErrorInfo();
				if (0 != WorkerImports.WorkerDropOutProcessor_SetPerformReconstruction(pObject, value == true ? 1 : 0, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
			}
		}

		/// <summary>
		/// Reads a previously saved state from a stream, and sets appropriate properties.
		/// </summary>
		/// <param name="stream">The serialized stream</param>
		public void ReadFromStream(string stream)
		{
			ErrorInfo errorInfo = new ErrorInfo();
			if (0 != WorkerImports.WorkerDropOutProcessor_ReadFromStream(pObject, stream, errorInfo))
				FormFixException.ThrowErrorInfo(errorInfo);
		}

		/// <summary>
		/// Serializes the properties and fields of the drop-out processor and sends out the stream.
		/// </summary>
		/// <returns>The serialized string</returns>
		public string WriteToStream()
		{
			ErrorInfo errorInfo = new ErrorInfo();
			IntPtr tmp;
			if (0 != WorkerImports.WorkerDropOutProcessor_WriteToStream(pObject, out tmp, errorInfo))
				FormFixException.ThrowErrorInfo(errorInfo);
			// The native string is copied into a managed string here.
			return Marshal.PtrToStringUni(tmp);
		}

		/// <summary>
		/// Performs resource cleanup.
		/// </summary>
		/// <param name="disposing">if <see langword="true"/>, this service
		/// is clearing both manage and unmanaged obejcts.if <see langword="false"/>,
		/// only clean up unmanaged resources.
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			// This guard makes repeated Dispose calls, and a finalizer run after Dispose, do
			// nothing.
			if (pObject != null && !pObject.IsInvalid && !pObject.IsClosed)
			{
				pObject.Dispose();
				pObject = null;
			}
		}

		/// <summary>
		/// Cleans up resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Performs resource cleanup.
		/// </summary>
		~DropOutProcessor()
		{
			// The finalizer still releases the native handle when Dispose was never called.
			Dispose(false);
		}
	}
}
