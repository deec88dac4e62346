/*
 * Raster figure kind with element name "Raster" and a fixed zero size and margin. Load, Save and
 * Rotate each throw NotSupportedException, so FigureFactory throws on a Raster element instead of
 * returning null.
 */
using System;
using System.Xml.Linq;

using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.Graphics {
	public class FigureRaster : IFigure {

		public Size FigureSize {
			get {
				return new Size(0,0);
			}
		}

		public Thickness FigureMargin {
			get {
				return new Thickness(0, 0, 0, 0);
			}
		}

		private Image Image { get; set; }

		public FigureRaster() {

		}

		public static string Name {
			get {
				return "Raster";
			}
		}
		public FigureType GetFigureType() {
			return FigureType.Raster;
		}

		public void Load(XElement storage) {
			throw new NotSupportedException();
		}

		public XElement Save() {
			throw new NotSupportedException();
		}

		public void Rotate(Point center, double angle) {
			throw new NotSupportedException();
		}
	}
}
