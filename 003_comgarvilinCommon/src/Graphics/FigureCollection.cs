/*
 * Groups figures into one figure. Save wraps every child's element in a Collection element, and
 * Load reads that element's children back through FigureFactory. SaveOld and LoadOld do the same
 * with a bare sequence and no wrapper. Both loads replace the Figures list rather than clear it.
 * Rotate hands the same center and angle to each child in order.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;

using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.Graphics {
	public class FigureCollection : IFigure {

		public List<IFigure> Figures { get; set; }

		/// <summary>
		/// Fixed at zero, not derived from the children.
		/// </summary>
		public Size FigureSize {
			get {
				return new Size(0, 0);
			}
		}

		public Thickness FigureMargin {
			get {
				return new Thickness(0,0,0,0);
			}
		}

		public FigureCollection() {
			Figures = new List<IFigure>();
		}

		public static string Name {
			get {
				return "Collection";
			}
		}
		public FigureType GetFigureType() {
			return FigureType.Collection;
		}

		public void Clear() {
			Figures.Clear();
		}

		public void Load(XElement storage) {

			// Elements whose names the factory does not know are skipped.
			Figures = new List<IFigure>();
			var ff = new FigureFactory();
			// A Text or Raster element throws from its own Load, which ends this Load too.
			Figures.AddRange(
				storage.Elements().Select(
					figure => ff.CreateFigure(figure)).Where(figure => figure != null));
		}
		public XElement Save() {

			return new XElement(Name,
					Figures.Select(x => x.Save()));
		}

		public void LoadOld(IEnumerable<XElement> storage) {

			// Elements whose names the factory does not know are skipped.
			Figures = new List<IFigure>();
			var ff = new FigureFactory();
			Figures.AddRange(
				storage.Select(
					figure => ff.CreateFigure(figure)).Where(figure => figure != null));

		}
		public IEnumerable<XElement> SaveOld() {

			return Figures.Select(
				figure => figure.Save());
		}

		public void Rotate(Point center, double angle) {

			foreach (var figure in Figures) {

				figure.Rotate(center, angle);
			}
		}

	}

}
