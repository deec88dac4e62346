/*
 * Contract that every figure kind implements: a size and margin, a FigureType tag, loading from
 * and saving to an XML element, and rotation about a point.
 */
using System.Xml.Linq;

using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.Graphics {
	public interface IFigure {

		Size FigureSize { get; }
		Thickness FigureMargin { get; }

		FigureType GetFigureType();

		void Load(XElement storage);
		XElement Save();

		void Rotate(Point center, double angle);

	}

	public enum FigureType {

		Collection,
		Stroke,
		Paragraph,
		Text,
		Raster,
	}
}
