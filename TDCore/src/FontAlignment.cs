/*
 * Names three font alignment choices: centered-left, centered and centered-right.
 */
namespace TDCore
{
	public enum FontAlignment
	{
		CenterLeft,
		Center,
		CenterRight
	}
}
