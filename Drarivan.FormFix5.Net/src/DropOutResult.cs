using System;

namespace Drarivan.FormFixSdk
{
	/// <summary>
	/// Data structure containing the result from drop out as well as the confidence.
	/// </summary>
	public class DropOutResult : IDisposable
	{

		private int confidence;
		/// <summary>
		/// The result owns this image and disposes it together with the result.
		/// </summary>
		private FormImage image;

		/// <summary>
		/// Constructor.
		/// </summary>
		public DropOutResult()
		{
		}

		/// <summary>
		/// Disposes this object.
		/// </summary>
		~DropOutResult()
		{
			Dispose(false);
		}

		/// <summary>
		/// Sets the values for confidence and image.
		/// </summary>
		/// <param name="newConfidence">The new confidence.</param>
		/// <param name="newImage">The new form image.</param>
		internal void SetValues(int newConfidence, FormImage newImage)
		{
			// This is set only by DropOutProcessor, which hands over ownership of newImage.
			confidence = newConfidence;
			image = newImage;
		}

		/// <summary>
		/// Gets the result.
		/// </summary>
		public int Confidence
		{
			get
			{
				return confidence;
			}
		}

		/// <summary>
		/// Gets the image.
		/// </summary>
		public FormImage Image
		{
			get
			{
				return image;
			}
		}

		/// <summary>
		/// Cleans up the object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Performs resource cleanup.
		/// </summary>
		/// <param name="disposing">if <see langword="true"/>, also dispose
		/// managed resources.</param>
		protected virtual void Dispose(bool disposing)
		{
			// The image is a managed wrapper, so it is released only on the disposing path and
			// never from the finalizer.
			if(disposing)
			{
				if(Image != null)
				{
					Image.Dispose();
					image = null;
				}
			}
		}
	}
}
