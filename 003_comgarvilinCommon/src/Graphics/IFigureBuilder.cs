/*
 * Contract with one parameterless Build step that returns nothing.
 */
namespace com.garvilin.Common.Graphics {
	public interface IFigureBuilder {

		void Build();
	}
}
