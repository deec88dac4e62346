/*
 * Two horizontal orders: left to right and right to left.
 */
namespace com.garvilin.Common.Primitive {
	public enum Direction {

		LeftToRight,
		RightToLeft,
	}
}
