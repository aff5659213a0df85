/*
 * Settings and helpers for writing a PDF page as XPS-style XML markup. The public properties hold
 * resolution, scaling, media size and crop insets, and the setters reject zero or negative values
 * where a size or resolution is expected. AddFragment turns a rendered bitmap tile into an image
 * resource through Resources, then writes a rectangular Path filled by an ImageBrush at the tile's
 * position. Resources must therefore be set before AddFragment runs. OnPostEncode is an empty hook
 * that subclasses can override.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using vc.cppcli;

namespace PDF
{
	public partial class XpfPageEncoder
	{
		private IXpsResources m_pResources;
		private int m_nHorizontalDpi;
		private int m_nVerticalDpi;
		private double m_nScalingFactor;
		private double? mMediaWidth;
		private double? mMediaHeight;
		private double mCropBoxInsetTop;
		private double mCropBoxInsetBottom;
		private double mCropBoxInsetLeft;
		private double mCropBoxInsetRight;
		public XpsPageScalingMode ScalingMode;
		public XpsPageOrientation Orientation;

		public XpfPageEncoder()
		{
			// Defaults are 150 dpi on both axes, a scaling factor of 1, no crop insets, Custom
			// scaling and Auto orientation.
			m_nHorizontalDpi = 150;
			m_nVerticalDpi = 150;
			m_nScalingFactor = 1;
			mCropBoxInsetTop = 0;
			mCropBoxInsetBottom = 0;
			mCropBoxInsetLeft = 0;
			mCropBoxInsetRight = 0;
			ScalingMode = XpsPageScalingMode.Custom;
			Orientation = XpsPageOrientation.Auto;
		}
		public IXpsResources Resources
		{
			get
			{
				return m_pResources;
			}
			set
			{
				m_pResources = value;
			}
		}
		public int HorizontalDpi
		{
			get
			{
				return m_nHorizontalDpi;
			}
			set
			{
				// Zero is rejected as well as negative values, because AddFragment divides by both
				// resolutions.
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException();
				}
				m_nHorizontalDpi = value;
			}
		}
		public int VerticalDpi
		{
			get
			{
				return m_nVerticalDpi;
			}
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException();
				}
				m_nVerticalDpi = value;
			}
		}
		public double ScalingFactor
		{
			get
			{
				return m_nScalingFactor;
			}
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException();
				}
				m_nScalingFactor = value;
			}
		}
		public double? MediaWidth
		{
			get
			{
				return mMediaWidth;
			}
			set
			{
				// null means no media size is set, while any set value must be positive.
				if (value.HasValue && value.Value <= 0)
				{
					throw new ArgumentOutOfRangeException();
				}
				mMediaWidth = value;
			}
		}
		public double? MediaHeight
		{
			get
			{
				return mMediaHeight;
			}
			set
			{
				if (value.HasValue && value.Value <= 0)
				{
					throw new ArgumentOutOfRangeException();
				}
				mMediaHeight = value;
			}
		}
		/// <summary>
		/// The crop insets accept any value, including negative ones.
		/// </summary>
		public double CropBoxInsetTop
		{
			get
			{
				return mCropBoxInsetTop;
			}
			set
			{
				mCropBoxInsetTop = value;
			}
		}
		public double CropBoxInsetBottom
		{
			get
			{
				return mCropBoxInsetBottom;
			}
			set
			{
				mCropBoxInsetBottom = value;
			}
		}
		public double CropBoxInsetLeft
		{
			get
			{
				return mCropBoxInsetLeft;
			}
			set
			{
				mCropBoxInsetLeft = value;
			}
		}
		public double CropBoxInsetRight
		{
			get
			{
				return mCropBoxInsetRight;
			}
			set
			{
				mCropBoxInsetRight = value;
			}
		}
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
		public void Encode(Page page, ISet<ObjectId> hiddenGroups, XmlWriter xmlWriter, CancellationToken cancelationToken)
		{
			// Forwards with false as the last argument.
			Encode(page, hiddenGroups, xmlWriter, cancelationToken, false);
		}
		protected int AddFragment(int hoffset, int voffset, Bitmap bitmap, XmlWriter xmlWriter)
		{
			ObjectId noObject;
			noObject.mObject = 0;
			noObject.mGeneration = 0;
			Uri imageUri = m_pResources.AddImage(noObject, bitmap, m_nHorizontalDpi, m_nVerticalDpi, XpsPixelFormat.RGB);
			// Converts pixels to 1/96-inch units as pixels / dpi * 96. For example, an offset of
			// 300 at 150 dpi gives 192, and a bitmap 150 pixels wide gives a width of 96.
			double left = (double)hoffset / m_nHorizontalDpi * 96;
			double top = (double)voffset / m_nVerticalDpi * 96;
			double width = (double)bitmap.Width / m_nHorizontalDpi * 96;
			double height = (double)bitmap.Height / m_nVerticalDpi * 96;
			double right = left + width;
			double bottom = top + height;
			// The invariant culture keeps '.' as the decimal separator, whatever the machine
			// locale. F with no precision writes two decimals, for example 192.00.
			IFormatProvider culture = CultureInfo.InvariantCulture;
			xmlWriter.WriteStartElement("Path");
			// Closed rectangle running from the top-left corner through the top-right,
			// bottom-right and bottom-left corners.
			xmlWriter.WriteAttributeString("Data",
				string.Format(culture, " M {0:F},{1:F}", left, top) +
				string.Format(culture, " L {0:F},{1:F}", right, top) +
				string.Format(culture, " L {0:F},{1:F}", right, bottom) +
				string.Format(culture, " L {0:F},{1:F} Z", left, bottom));
			xmlWriter.WriteStartElement("Path.Fill");
			xmlWriter.WriteStartElement("ImageBrush");
			xmlWriter.WriteAttributeString("ImageSource", imageUri.ToString());
			// Viewbox and Viewport both use absolute units of the same size, and TileMode is None,
			// so the image fills the rectangle exactly once.
			xmlWriter.WriteAttributeString("Viewbox", string.Format(culture, "0,0,{0:F},{1:F}", width, height));
			xmlWriter.WriteAttributeString("ViewboxUnits", "Absolute");
			xmlWriter.WriteAttributeString("Viewport", string.Format(culture, "{0:F},{1:F},{2:F},{3:F}", left, top, width, height));
			xmlWriter.WriteAttributeString("ViewportUnits", "Absolute");
			xmlWriter.WriteAttributeString("TileMode", "None");
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
			GC.KeepAlive(this);
			// Always returns 0.
			return 0;
		}
		protected virtual void OnPostEncode(double mediaWidth, double mediaHeight, XmlWriter xmlWriter)
		{
		}
		[return: MarshalAs(UnmanagedType.U1)]
		protected unsafe static bool IsOptionalContentHidden(CPdfDocument* document, HandleDj * hiddenOCGroups,
			CPdfObject* oc)
		{
			// Forwards to itl, with the document cast to its base type.
			return Module1.itl((CPdfDocumentBase*)document, hiddenOCGroups, oc);
		}
	}
}
