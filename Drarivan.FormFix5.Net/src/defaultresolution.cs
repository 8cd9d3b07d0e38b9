using System.Drawing;

namespace Drarivan.FormFixSdk
{
	/// <summary>
	/// Provides access to the default image resolution settings.  The default settings are
	/// used when the FormFix object needs to create a FormImage itself.
	/// </summary>
	public class DefaultResolution
	{
		private FormFix formFix;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="formFix">The <see cref="FormFix"/> component object this object belongs to.</param>
		internal DefaultResolution(FormFix formFix)
		{
			// This object keeps no values of its own. Every read and write goes to the worker of
			// the owning FormFix.
			this.formFix = formFix;
		}

		/// <summary>
		/// Horizontal and vertical resolution of the document, in the units
		/// specified by the <see cref="Unit"/> property.
		/// </summary>
		public SizeF Dimensions
		{
			get
			{
				return new SizeF(this.HorizontalResolution, this.VerticalResolution);
			}
			set
			{
				// These are two separate native calls, so if the vertical set throws, the
				// horizontal value has already been applied.
				HorizontalResolution = value.Width;
				VerticalResolution = value.Height;
			}
		}

		/// <summary>
		/// Unit of measurement used for horizontal and vertical resolution.
		/// </summary>
		public GraphicsUnit Unit
		{
			get
			{
				return ResolutionUnit;
			}
			set
			{
				ResolutionUnit = value;
			}
		}

		private float HorizontalResolution
		{
			get
			{
				float horizontalResolution;
				ErrorInfo errorInfo = new ErrorInfo();
				if (0 != WorkerImports.WorkerGetDefaultHorizontalResolution(formFix.Worker, out horizontalResolution, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
				return horizontalResolution;
			}
			set
			{
				ErrorInfo errorInfo = new ErrorInfo();
				if (0 != WorkerImports.WorkerSetDefaultHorizontalResolution(formFix.Worker, value, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
			}
		}

		private float VerticalResolution
		{
			get
			{
				float verticalResolution;
				ErrorInfo errorInfo = new ErrorInfo();
				if (0 != WorkerImports.WorkerGetDefaultVerticalResolution(formFix.Worker, out verticalResolution, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
				return verticalResolution;
			}
			set
			{
				ErrorInfo errorInfo = new ErrorInfo();
				if (0 != WorkerImports.WorkerSetDefaultVerticalResolution(formFix.Worker, value, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
			}
		}

		private GraphicsUnit ResolutionUnit
		{
			get
			{
				int resolutionUnit;
				ErrorInfo errorInfo = new ErrorInfo();
				if (0 != WorkerImports.WorkerGetDefaultResolutionUnit(formFix.Worker, out resolutionUnit, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
				// The native unit is an int that is cast straight to GraphicsUnit.
				return (GraphicsUnit)resolutionUnit;
			}
			set
			{
				ErrorInfo errorInfo = new ErrorInfo();
				if (0 != WorkerImports.WorkerSetDefaultResolutionUnit(formFix.Worker, value, errorInfo))
					FormFixException.ThrowErrorInfo(errorInfo);
			}
		}
	}
}
