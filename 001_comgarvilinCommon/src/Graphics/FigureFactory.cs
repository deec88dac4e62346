/*
 * Creates a figure from an XML element by matching the element's name against each figure class's
 * static Name. The new figure then reads its own content from the element.
 */
using System.Xml.Linq;

namespace com.garvilin.Common.Graphics
{
	public class FigureFactory
	{
		public IFigure CreateFigure(XElement storage)
		{
			IFigure figure = null;
			// The string converts to a name with no namespace, so a namespaced element matches
			// none of the figure names.
			if (storage.Name == FigureStroke.Name)
			{
				figure = new FigureStroke();
			}
			else if (storage.Name == FigureText.Name)
			{
				figure = new FigureText();
			}
			else if (storage.Name == FigureRaster.Name)
			{
				figure = new FigureRaster();
			}
			else
			{
				// An unknown element name gives null, and no figure is loaded.
				return null;
			}
			figure.Load(storage);
			return figure;
		}
	}
}
