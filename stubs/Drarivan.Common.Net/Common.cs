// Stand-in for the SDK maker's shared helper types that its wrappers (Drarivan.FormDirector3.Net, Drarivan.FormFix5.Net, Drarivan.SmartZoneICR.Net, Drarivan.SmartZoneOCR.Net) use and
// the tree lacks: the about box, the HDIB transfer contract, the loader and PicTools exceptions.
// Written from the callers only.
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Drarivan.Common.Net
{
	/// <summary>A plain about box for the SDK components (FormDirector.AboutBox, FormFix.AboutBox).</summary>
	public class AboutBox : Form
	{
		public AboutBox()
		{
			Text = "About";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Controls.Add(new Label { Text = GetType().Assembly.GetName().Version.ToString(), Dock = DockStyle.Fill });
		}
	}
}

namespace Drarivan.HdibMethods
{
	/// <summary>An image object that can hand its picture over as a DIB handle and take one back.</summary>
	public interface IToAndFromHdib
	{
		void FromHdib(IntPtr hdib, HdibMethods.ExpectedPrivateFromHdibMethods method);
		IntPtr ToHdib(HdibMethods.ExpectedPrivateToHdibMethods method);
	}

	public static class HdibMethods
	{
		/// <summary>TransferInternal: the receiver takes ownership of the DIB.</summary>
		public enum ExpectedPrivateFromHdibMethods
		{
			TransferInternal = 0,
			Copy = 1
		}

		/// <summary>TransferInternal: the source gives up its own DIB; Copy: it exports a new one.</summary>
		public enum ExpectedPrivateToHdibMethods
		{
			TransferInternal = 0,
			Copy = 1
		}

		/// <summary>Copies the image of source to destination through a fresh DIB.</summary>
		public static void CopyTo(object source, object destination)
		{
			IToAndFromHdib from = source as IToAndFromHdib;
			IToAndFromHdib to = destination as IToAndFromHdib;
			if (from == null)
				throw new ArgumentException("The source does not support the IToAndFromHdib interface.", "source");
			if (to == null)
				throw new ArgumentException("The destination does not support the IToAndFromHdib interface.", "destination");
			to.FromHdib(from.ToHdib(ExpectedPrivateToHdibMethods.Copy), ExpectedPrivateFromHdibMethods.TransferInternal);
		}
	}
}

namespace Drarivan.Loader.Net
{
	/// <summary>Thrown by WorkerLoader when a worker resource can't be found, unpacked or loaded.</summary>
	[Serializable]
	public class WorkerLoaderException : Exception
	{
		public WorkerLoaderException(string message)
			: base(message)
		{
		}

		protected WorkerLoaderException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}

namespace Drarivan.PicSdk
{
	/// <summary>Thrown when an image opcode of the SDK fails or can't be loaded.</summary>
	[Serializable]
	public class PicToolsException : Exception
	{
		public PicToolsException(string message)
			: base(message)
		{
		}

		protected PicToolsException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
