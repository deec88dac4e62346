/*
 * Contract with one parameterless Render step that returns nothing.
 */
namespace com.garvilin.Common.Graphics {
	public interface IFigureRenderer {

		void Render();
	}
}
