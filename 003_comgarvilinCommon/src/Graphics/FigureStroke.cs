/*
 * Holds a list of points with a color, thickness and opacity. Save writes the color as "R,G,B" and
 * the thickness as attributes, and writes the points as space-separated "x,y" text; Load parses
 * the same layout back. StrokeOpacity is neither written nor read. Rotate turns the points about a
 * center in place.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.Graphics {
	public class FigureStroke : IFigure {

		public static string Name {
			get {
				return "Stroke";
			}
		}
		public FigureType GetFigureType() {
			return FigureType.Stroke;
		}

		public List<Point> Points { get; set; }

		public Size FigureSize {
			get {
				// The extents start at 0, so the origin always lies inside the measured box:
				// points (2,3) and (5,7) give 5 by 7.
				double xmin = 0.0f;
				double ymin = 0.0f;
				double xmax = 0.0f;
				double ymax = 0.0f;
				foreach (var pt in Points) {
					if (pt.X < xmin) {
						xmin = pt.X;
					}
					if (pt.X > xmax) {
						xmax = pt.X;
					}
					if (pt.Y < ymin) {
						ymin = pt.Y;
					}
					if (pt.Y > ymax) {
						ymax = pt.Y;
					}
				}
				return new Size(xmax - xmin, ymax - ymin);
			}
		}

		public Thickness FigureMargin {
			get {
				return new Thickness(0,0,0,0);
			}
		}

		public Color StrokeColor { get; set; }
		public double StrokeThickness { get; set; }
		public double StrokeOpacity { get; set; }

		/// <summary>
		/// Points is left null here, so FigureSize, Save and Rotate need Load or an assignment
		/// first.
		/// </summary>
		public FigureStroke() {

			StrokeColor = new Color(255, 255, 255);
			StrokeThickness = 5.0f;
			StrokeOpacity = 1.0f;
		}

		public XElement Save() {

			return new XElement(
				Name,
				new XAttribute(
					"Color",
					StrokeColor.R.ToString() + "," + StrokeColor.G.ToString() + "," + StrokeColor.B.ToString()),
				new XAttribute(
					"Thickness",
					StrokeThickness),
				String.Join(" ", Points.Select(
					pt => {
						// Three decimals, written in the invariant culture, which Load must match;
						// Load also parses with the invariant culture.
						return pt.X.ToString("F3", CultureInfo.InvariantCulture) + "," + pt.Y.ToString("F3", CultureInfo.InvariantCulture);
					})));
		}

		public void Load(XElement storage) {

			var rgb = ((string)storage.Attribute("Color")).Split(',');
			var thk = ((string)storage.Attribute("Thickness"));
			// Points are separated by spaces and x,y by commas; an empty stroke's text gives no
			// points.
			var xyarr = ((string)storage).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

			StrokeColor = new Color(byte.Parse(rgb[0]), byte.Parse(rgb[1]), byte.Parse(rgb[2]));
			StrokeThickness = double.Parse(thk, CultureInfo.InvariantCulture);

			// The text "1.000,2.500 3.000,4.000" gives points (1, 2.5) and (3, 4).
			Points = xyarr.Select(point => new { point, xy = point.Split(',') })
				.Select(a => new Point(double.Parse(a.xy[0], CultureInfo.InvariantCulture), double.Parse(a.xy[1], CultureInfo.InvariantCulture)))
				.ToList();
		}

		public void Rotate(Point center, double angle) {

			// The angle is in radians and negated, with y growing downward: center (0,0), point
			// (1,0) and angle π/2 give (0,1).
			double sin = Math.Sin(-angle);
			double cos = Math.Cos(-angle);

			foreach(var pt in Points) {

				// X and Y are copied first because pt.X is overwritten before pt.Y is computed.
				var x = pt.X;
				var y = pt.Y;
				pt.X = (x - center.X) * cos - (center.Y - y) * sin + center.X;
				pt.Y = center.Y - ((x - center.X) * sin + (center.Y - y) * cos);
			}
		}
	}

}
