/*
 * Describes a raster figure tagged "Raster" whose size and margin are reported as zero. Its Load,
 * Save and Rotate methods throw NotSupportedException.
 */
using System;
using System.Xml.Linq;
using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.Graphics
{
	public class FigureRaster : IFigure
	{
		public static string Name
		{
			get { return "Raster"; }
		}
		public FigureType GetFigureType()
		{
			return FigureType.Raster;
		}
		public Size FigureSize
		{
			get { return new Size(0, 0); }
		}
		public Thickness FigureMargin
		{
			get { return new Thickness(0, 0, 0, 0); }
		}
		/// <summary>
		/// Private and not read by any member shown here.
		/// </summary>
		private Image Image { get; set; }
		public void Load(XElement storage)
		{
			throw new NotSupportedException();
		}
		public XElement Save()
		{
			throw new NotSupportedException();
		}
		public void Rotate(Point center, double angle)
		{
			throw new NotSupportedException();
		}
	}
}
