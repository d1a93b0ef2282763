/*
 * Callback signature for mouse events, taking the sending object and its event arguments.
 */
namespace TDCore
{
	public delegate void MouseEventHandler(object sender, MouseEventArgs args);
}
