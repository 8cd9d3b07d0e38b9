using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Imaging;
using Interpolation = System.Drawing.Drawing2D.InterpolationMode;
using Offset = System.Drawing.Drawing2D.PixelOffsetMode;

namespace Drarivan.FormFixSdk
{
	/// <summary>
	/// One classification match result from a field type identification operation.
	/// </summary>
	/// <seealso cref="FieldTypeClassificationProcessor.Identify(FormImage)"/>
	public class FieldTypeMatch
	{
		/// <summary>
		/// Gets the field type identified.
		/// </summary>
		public FieldType FieldType { get; internal set; }

		/// <summary>
		/// Gets the confidence (0 - 100) this field type is correct.
		/// </summary>
		public int Confidence { get; internal set; }
	}

	/// <summary>
	/// Collection of <see cref="FieldTypeMatch"/> values.
	/// </summary>
	/// <seealso cref="FieldTypeClassificationProcessor.Identify(FormImage)"/>
	public class FieldTypeMatchCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// The default constructor.
		/// </summary>
		public FieldTypeMatchCollection()
			: base()
		{
		}

		/// <summary>
		/// Retrieves or sets the element at the given index.
		/// </summary>
		/// <value>The <see cref="FieldTypeMatch"/> at the given index.</value>
		public FieldTypeMatch this[int index]
		{
			get { return (FieldTypeMatch)this.List[index]; }
			set { this.List[index] = value; }
		}

		/// <summary>
		/// Adds a <see cref="FieldTypeMatch"/> to the collection.
		/// </summary>
		public int Add(FieldTypeMatch value)
		{
			return this.List.Add(value);
		}

		/// <summary>
		/// Determines the index of the given <see cref="FieldTypeMatch"/> in the collection.
		/// </summary>
		/// <param name="value">The <see cref="FieldTypeMatch"/> to find.</param>
		/// <returns>The index of the value. If value is not in the collection, -1 is returned.</returns>
		public int IndexOf(FieldTypeMatch value)
		{
			return this.List.IndexOf(value);
		}

		/// <summary>
		/// Inserts a <see cref="FieldTypeMatch"/> into the collection.
		/// </summary>
		/// <param name="index">The index at which to insert the value.</param>
		/// <param name="value">The <see cref="FieldTypeMatch"/> to insert.</param>
		public void Insert(int index, FieldTypeMatch value)
		{
			this.List.Insert(index, value);
		}

		/// <summary>
		/// Removes the given <see cref="FieldTypeMatch"/> from the collection.
		/// </summary>
		/// <param name="value">The value to remove from the collection.</param>
		public void Remove(FieldTypeMatch value)
		{
			this.List.Remove(value);
		}

		/// <summary>Returns whether or not the collection contains the given <see cref="FieldTypeMatch"/>.</summary>
		/// <param name="value">The <see cref="FieldTypeMatch"/> to search for.</param>
		/// <returns><see langword="true"/> if value is in the collection; otherwise <see langword="false"/>.</returns>
		public bool Contains(FieldTypeMatch value)
		{
			return this.List.Contains(value);
		}

		/// <summary>
		/// Copies the collection to a <see langword="System.Array"/>.
		/// </summary>
		/// <param name="array">The standard .Net Framework <see langword="System.Array"/>.</param>
		/// <param name="index">The location in which to copy the collection.</param>
		public void CopyTo(FieldTypeMatch[] array, int index)
		{
			// Copying stops at whichever ends first, the collection or the array, so elements that
			// do not fit after index are left out instead of raising an exception.
			for (int i = 0; i < this.Count && index + i < array.Length; i++)
				array[i + index] = this[i];
		}

	}

	/// <summary>
	/// Result from a field type identification operation.
	/// </summary>
	/// <seealso cref="FieldTypeClassificationProcessor.Identify(FormImage)"/>
	public class FieldTypeResult
	{
		/// <summary>
		/// Gets the original field type (see <see cref="FieldType"/>).
		/// </summary>
		public FieldType FieldType { get; internal set; }

		/// <summary>
		/// Gets the matches (see <see cref="FieldTypeMatch"/>).
		/// </summary>
		public FieldTypeMatchCollection Matches { get; internal set; }
	}

	/// <summary>
	/// Identify the type of a field from the pixel content using
	/// neural network evaluation and post processing.
	/// </summary>
	public class FieldTypeClassificationProcessor : IDisposable
	{
		// Version of the serialized parameter format.
		internal static readonly int Version = 5;

		// Private data
		private readonly FormFix workspace;
		private SatelliteHandle fieldTypeProcessorImp;
		private Rectangle area;

		/// <summary>
		/// Leaves the native handle unset, so only Dispose can be called safely on an instance
		/// built this way.
		/// </summary>
		internal FieldTypeClassificationProcessor()
		{}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="workspace">The <see cref="FormFix"/>
		/// workspace this object belongs to.</param>
		public FieldTypeClassificationProcessor(FormFix workspace)
		{
			this.workspace = workspace;

			ErrorInfo errorInfo = new ErrorInfo();
			// The native processor must exist before LoadModel, which hands the model bytes to
			// this handle.
			if (0 != WorkerImports.WorkerFieldTypeProcessor_Constructor(workspace.Worker, out fieldTypeProcessorImp, errorInfo))
				FormFixException.ThrowErrorInfo(errorInfo);

			LoadModel();
		}

		/// <summary>
		///  Area of the image to process for identification.
		/// </summary>
		public Rectangle Area
		{
			get => area;
			// Rectangle.IsEmpty is true only when X, Y, Width and Height are all zero, so a
			// zero-width area at a nonzero position passes this check.
			set => area = ValidateArea(value);
		}

		/// <summary>
		/// Reads the parameters from a string.
		/// </summary>
		public void ReadFromStream(string stream)
		{
			using (StringReader sr = new StringReader(stream))
			{
				// Fragment conformance accepts the same declaration-free output that WriteToStream
				// produces.
				XmlReaderSettings cs = new XmlReaderSettings
				{
					ConformanceLevel = ConformanceLevel.Fragment,
					ValidationType = ValidationType.Schema,
				};
				// The schema is parsed once, when the type is initialised, and shared by every
				// instance. With no validation handler attached, a schema error throws from Read.
				cs.Schemas.Add(validator);

				XmlReader xml = XmlReader.Create(sr, cs);

				while (xml.Read())
				{
					if (xml.NodeType == XmlNodeType.Element)
					{
						// The AutoRecognition element carries no settings yet, so reading it
						// changes nothing.
						if (xml.Name.Equals("AutoRecognition"))
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes out the FieldTypeClassificationProcessor's internal parameters
		/// as a string.
		/// </summary>
		public string WriteToStream()
		{
			using (StringWriter sw = new StringWriter())
			{

				XmlWriterSettings cs = new XmlWriterSettings
				{
					ConformanceLevel = ConformanceLevel.Fragment,
					Encoding = new System.Text.UTF8Encoding(false),
					Indent = true,
					OmitXmlDeclaration = true,
					NewLineOnAttributes = false,
					NewLineChars = "\n"
				};

				// Using Fragment with OmitXmlDeclaration keeps the result free of an XML prolog,
				// so it can be embedded in a larger document.
				XmlWriter xw = XmlWriter.Create(sw, cs);

				xw.WriteStartElement("FieldTypeClassificationProcessor", "http://www.Drarivan.com/FormFix");
				// ReadFromStream does not check the Version attribute.
				xw.WriteAttributeString("Version", Version.ToString());

				xw.WriteStartElement("AutoRecognition");
				xw.WriteEndElement();

				xw.WriteEndElement();

				// XmlWriter buffers its output, and without this Flush the StringWriter could
				// still be missing the closing tags.
				xw.Flush();

				return sw.ToString();
			}
		}

		/// <summary>
		/// Identify the FieldType for the image provided. <seealso cref="Area"/>
		/// </summary>
		/// <param name="formImage">The form image containing the answer region to identify.</param>
		/// <returns>A <see cref="FieldTypeResult"/></returns>
		public FieldTypeResult Identify(FormImage formImage)
		{
			// Area may never have been set, so it is checked again here and an all-zero rectangle
			// throws.
			ValidateArea(Area);

			if (Area.X < 0 || Area.Y < 0 || Area.X + Area.Width > formImage.Width || Area.Y + Area.Height > formImage.Height)
				throw new InvalidOperationException(string.Format("Identification area exceeds input image size. X={0}, Y={1}, Width={2}, Height={3}", Area.X, Area.Y, Area.Width, Area.Height));

			// These sums collect one clamped 0 to 100 score per tile and are averaged after the
			// loop.
			int total_ocr = 0;
			int total_icr = 0;
			int total_none = 0;

			// The model takes fixed 132x96 tiles. At 24 bits per pixel a row is 132*3 = 396 bytes,
			// already a multiple of 4, so the locked rows have no padding.
			Size desired_input = new Size() { Width = 132, Height = 96 };

			using (Bitmap full = formImage.ToBitmap(false))
			using (Bitmap original = full.Clone(Area, full.PixelFormat))
			{
				original.SetResolution(full.HorizontalResolution, full.VerticalResolution);
				List<Bitmap> splits = Split(original, desired_input.Width, desired_input.Height);

				foreach (Bitmap split in splits)
				{
					// Only Scan0 is passed to native code, so the pixel format and size locked
					// here must match what the model expects.
					BitmapData lockedImageData = split.LockBits(new Rectangle(0, 0, desired_input.Width, desired_input.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
					try
					{
						float out_ocr;
						float out_icr;
						float out_none;

						// Pass a pointer to the scan-0 of the image.
						ErrorInfo error = new ErrorInfo();
						if (0 != WorkerImports.WorkerFieldTypeProcessor_Identify(fieldTypeProcessorImp,
							lockedImageData.Scan0,
							out out_ocr,
							out out_icr,
							out out_none,
							error))
							FormFixException.ThrowErrorInfo(error);

						// Each score is scaled to a percent and clamped, for example 0.874 -> 87
						// and 1.02 -> 100.
						total_ocr += Math.Max(0, Math.Min(100, (int)Math.Round((float)(out_ocr * 100f))));
						total_icr += Math.Max(0, Math.Min(100, (int)Math.Round((float)(out_icr * 100f))));
						total_none += Math.Max(0, Math.Min(100, (int)Math.Round((float)(out_none * 100f))));
					}
					finally
					{
						// The finally block unlocks and frees each tile even when the native call
						// throws.
						split.UnlockBits(lockedImageData);
						split.Dispose();
					}
				}

				// Split always returns at least one tile, so this never divides by zero. Integer
				// division truncates, for example (87 + 90) / 2 = 88.
				total_ocr /= splits.Count;
				total_icr /= splits.Count;
				total_none /= splits.Count;

				splits.Clear();
			}

			List<FieldTypeMatch> matches = new List<FieldTypeMatch>
			{
				new FieldTypeMatch { FieldType = FieldType.ICR, Confidence = total_icr },
				new FieldTypeMatch { FieldType = FieldType.OCR, Confidence = total_ocr },
				new FieldTypeMatch { FieldType = FieldType.None, Confidence = total_none }
			};

			// Sort so the top item is the highest valued item (results of identify)
			matches.Sort((x, y) => -1 * x.Confidence.CompareTo(y.Confidence));

			FieldTypeResult result = new FieldTypeResult
			{
				FieldType = matches[0].FieldType,
				Matches = new FieldTypeMatchCollection()
			};

			// Matches always come back in the fixed order OCR, ICR, None, whatever the ranking.
			result.Matches.Add(new FieldTypeMatch { FieldType = FieldType.OCR, Confidence = total_ocr });
			result.Matches.Add(new FieldTypeMatch { FieldType = FieldType.ICR, Confidence = total_icr });
			result.Matches.Add(new FieldTypeMatch { FieldType = FieldType.None, Confidence = total_none });

			return result;
		}

		// Split up the given image into virtual bitmaps
		private List<Bitmap> Split(Bitmap image, int desired_width, int desired_height)
		{
			int width = image.Width;
			int height = image.Height;

			// Determine adequate scale factor to get the original image down to the desired
			// Common Drarivan underlying images are 200 to 300dpi
			// We want to scale the image down to 72-100dpi
			float desired_resolution_x = 96.0f / image.HorizontalResolution;
			float desired_resolution_y = 96.0f / image.VerticalResolution;

			// Example: a 1650x1200 image at 300 dpi gives 528x384 at 96 dpi.
			float original_width = ((float)width * desired_resolution_x);
			float original_height = ((float)height * desired_resolution_y);

			float scale_width = original_width / desired_width;
			float scale_height = original_height / desired_height;

			// In that example the scale is 528/132 = 4 and 384/96 = 4, and the clamp below brings
			// it down to 1.25. That gives a 422x307 image and 3x3 tiles, and the pixels past
			// 396x288 are not used.
			float factor = Math.Min(scale_width, scale_height);

			if (factor < 0.75f)
				factor = 0.75f;

			if (factor > 1.25f)
				factor = 1.25f;

			// Calculate the width a height of the resized image
			int resize_width = (int)Math.Round((original_width / factor));
			if (resize_width < 1)
				resize_width = 1;

			int resize_height = (int)Math.Round((original_height / factor));
			if (resize_height < 1)
				resize_height = 1;

			// When the image is smaller than one tile, a single tile is still produced, with white
			// filling the part that is not covered.
			int divx = resize_width / desired_width;
			if (divx == 0)
			{
				divx = 1;
				factor = Math.Max(scale_width, scale_height);
			}

			int divy = resize_height / desired_height;
			if (divy == 0)
			{
				divy = 1;
				factor = Math.Max(scale_width, scale_height);
			}

			// Create down scaled image from input
			List<Bitmap> images = new List<Bitmap>();
			using (Bitmap resized = new Bitmap(resize_width, resize_height, PixelFormat.Format24bppRgb))
			{
				using (Graphics g = Graphics.FromImage(resized))
				{
					g.InterpolationMode = Interpolation.Bicubic;
					// Half pixel offset stops bicubic sampling from shifting the image by half a
					// pixel.
					g.PixelOffsetMode = Offset.Half;

					// Resize the original image with pre-filling with white
					using (SolidBrush bg = new SolidBrush(Color.White))
					{
						g.FillRectangle(bg, new Rectangle(0, 0, resize_width, resize_width));
						g.DrawImage(image, new Rectangle(0, 0, resize_width, resize_height), new Rectangle(0, 0, width, height), GraphicsUnit.Pixel);

						// For each set of NxN do the math and create a virtual image of the size we desire
						for (int i = 0; i < divy; i++)
						{
							for (int j = 0; j < divx; j++)
							{
								Bitmap subBitmap = new Bitmap(desired_width, desired_height, PixelFormat.Format24bppRgb);
								using (Graphics gg = Graphics.FromImage(subBitmap))
								{
									gg.FillRectangle(bg, new Rectangle(0, 0, desired_width, desired_height));
									// Each tile copies its own cell of the resized image, with row
									// i and column j.
									gg.DrawImage(resized, new Rectangle(0, 0, desired_width, desired_height), new Rectangle(j * desired_width, i * desired_height, desired_width, desired_height), GraphicsUnit.Pixel);
								}
								images.Add(subBitmap);
							}
						}
					}
				}
			}

			return images;
		}

		private void LoadModel()
		{
			// The bundled TensorFlow runtime is deployed only for 64-bit processes.
			if (IntPtr.Size != 8)
				throw new NotSupportedException("Auto field classification does not support 32-bit environment.");

			// The model is embedded in this assembly under this manifest name.
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Drarivan.FormFixSdk.AFTDModel.pb"))
			{
				byte[] data = new byte[stream.Length];
				stream.Read(data, 0, data.Length);
				stream.Close();

				ErrorInfo error = new ErrorInfo();
				if (0 != WorkerImports.WorkerFieldTypeProcessor_LoadModel(fieldTypeProcessorImp, data, data.Length, error))
					FormFixException.ThrowErrorInfo(error);
			}
		}

		private static int ValidateThreshold(int value)
		{
			if (value < 0 || value > 100)
				throw new ArgumentException(string.Format("Expected value between 0 and 100, inclusive, but was {0}.", value));
			return value;
		}

		private static Rectangle ValidateArea(Rectangle value)
		{
			if (value.IsEmpty)
				throw new ArgumentException("Area rectangle is empty.");
			return value;
		}

		private static System.Xml.Schema.XmlSchema XMLValidator
		{
			get
			{
				using (StreamReader schemaStreamReader = new StreamReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Drarivan.FormFixSdk.FieldTypeClassificationProcessor.xsd")))
				{
					using (StringReader schemaStringReader = new StringReader(schemaStreamReader.ReadToEnd()))
					{
						return System.Xml.Schema.XmlSchema.Read(schemaStringReader, null);
					}
				}
			}
		}
		private static readonly System.Xml.Schema.XmlSchema validator = XMLValidator;

		private bool disposedValue = false;

		/// <summary>
		/// This class has no finalizer, so the native handle is released only on an explicit
		/// Dispose. Any call after the first does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					fieldTypeProcessorImp.Dispose();
				}

				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
	}
}
