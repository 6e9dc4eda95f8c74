// A small stand-in written for this project for the third-party NineRays.Instrumentation
// control library, which no registry serves: one colour of a Level's scale.

using System.Drawing;

namespace NineRays.Instrumentation
{
	/// <summary>
	/// The colour of a Level's divisions whose values reach up to Value
	/// </summary>
	public class ColorSection
	{
		internal Color Color;
		internal decimal Value;

		public ColorSection(Color color, decimal value)
		{
			Color = color;
			Value = value;
		}
	}
}
