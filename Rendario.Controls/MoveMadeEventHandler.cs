/*
 * Declares the delegate type for handlers of an event that reports a move, with its details in
 * MoveMadeEventArgs.
 */
namespace Rendario.Controls
{
	public delegate void MoveMadeEventHandler(object sender, MoveMadeEventArgs e);
}
