// A small stand-in written for this project for the third-party NineRays.Instrumentation
// control library, which no registry serves: where a Slider or Level draws an element.

namespace NineRays.Instrumentation
{
	/// <summary>
	/// None: not drawn. Right: ticks and labels below the bar, the value past its right end.
	/// Double: ticks and labels above and below the bar.
	/// </summary>
	public enum SliderElementsPosition
	{
		None,
		Right,
		Double
	}
}
