/*
 * Holds a list of figures that can be loaded from and saved to XML and rotated together. Load
 * turns each child element into a figure through FigureFactory, and Save wraps the saved figures
 * in an element named "Collection". LoadOld and SaveOld do the same with a bare sequence of
 * elements and no wrapping element. Elements the factory does not recognise become null entries,
 * which Save, SaveOld and Rotate skip. The collection reports a zero size and a zero margin.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.Graphics
{
	public class FigureCollection : IFigure
	{
		public List<IFigure> Figures { get; set; }
		public static string Name
		{
			get { return "Collection"; }
		}
		public FigureType GetFigureType()
		{
			return FigureType.Collection;
		}
		public Size FigureSize
		{
			get { return new Size(0, 0); }
		}
		public Thickness FigureMargin
		{
			get { return new Thickness(0, 0, 0, 0); }
		}
		public FigureCollection()
		{
			Figures = new List<IFigure>();
		}
		public void Clear()
		{
			Figures.Clear();
		}
		public void Load(XElement storage)
		{
			// A new list is assigned rather than the old one cleared, so a list read from Figures
			// earlier keeps its old contents.
			Figures = new List<IFigure>();
			FigureFactory ff = new FigureFactory();
			// 設定ファイルから図形情報を読み込む
			Figures.AddRange(storage.Elements().Select(figure =>
			{
				// Returns null for an element name the factory does not handle; the null stays in
				// Figures.
				return ff.CreateFigure(figure);
			}));
		}
		public XElement Save()
		{
			// 図形情報を設定ファイルへ保存する
			return new XElement(Name, Figures.Where(x => x != null).Select(x => x.Save()));
		}
		/// <summary>
		/// Reads the elements directly, without a wrapping "Collection" element; this is the
		/// counterpart of SaveOld.
		/// </summary>
		public void LoadOld(IEnumerable<XElement> storage)
		{
			Figures = new List<IFigure>();
			FigureFactory ff = new FigureFactory();
			// 設定ファイルから図形情報を読み込む
			Figures.AddRange(storage.Select(figure =>
			{
				return ff.CreateFigure(figure);
			}));
		}
		public IEnumerable<XElement> SaveOld()
		{
			// 図形情報を設定ファイルへ保存する
			return Figures.Where(figure => figure != null).Select(figure => figure.Save());
		}
		/// <summary>
		/// Each non-null figure rotates about the same center by the same angle.
		/// </summary>
		public void Rotate(Point center, double angle)
		{
			foreach (IFigure figure in Figures)
			{
				if (figure != null)
					figure.Rotate(center, angle);
			}
		}
	}
}
