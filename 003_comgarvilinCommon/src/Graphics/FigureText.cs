/*
 * Text figure whose font, size, color, Text, Ruby and NewLine flag are plain settable properties,
 * as are its size and margin; NewLine starts false. Load, Save and Rotate each throw
 * NotSupportedException.
 */
using System;
using System.Xml.Linq;

using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.Graphics {
	public class FigureText : IFigure {

		public Size FigureSize { get; set; }
		public Thickness FigureMargin { get; set; }

		public Font TextFont { get; set; }
		public double TextSize { get; set; }
		public Color TextColor { get; set; }
		public string Text { get; set; }
		public string Ruby { get; set; }
		public bool NewLine { get; set; }

		public FigureText() {
			NewLine = false;
		}

		public static string Name {
			get {
				return "Text";
			}
		}
		public FigureType GetFigureType() {
			return FigureType.Text;
		}

		/// <summary>
		/// Converts points to pixels at 96 pixels per 72-point inch, so 12 pt gives 16 px.
		/// </summary>
		public static double PtToPx(double pt) {
			return pt * (4.0 / 3.0);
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
