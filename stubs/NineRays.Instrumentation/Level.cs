// A small stand-in written for this project for the third-party NineRays.Instrumentation
// control library, which no registry serves: a level indicator made of Divisions bars.

using System.Drawing;

namespace NineRays.Instrumentation
{
	/// <summary>
	/// A Slider whose bar is Divisions bars, those up to Value coloured by ActiveColorSection,
	/// the rest by InactiveColorSection
	/// </summary>
	public class Level : Slider
	{
		private int divisions = 10;
		private ColorSection[] activeColorSection = null;
		private ColorSection[] inactiveColorSection = null;

		public int Divisions
		{
			get { return divisions; }
			set { divisions = value; Invalidate(); }
		}

		public ColorSection[] ActiveColorSection
		{
			get { return activeColorSection; }
			set { activeColorSection = value; Invalidate(); }
		}

		public ColorSection[] InactiveColorSection
		{
			get { return inactiveColorSection; }
			set { inactiveColorSection = value; Invalidate(); }
		}

		/// <summary>
		/// A division is active when its middle is not past Value, and takes the colour
		/// of the first section reaching its middle
		/// </summary>
		protected override void PaintBar(Graphics g, Rectangle bar)
		{
			for (int i = 0; i < divisions; i++)
			{
				int left = bar.Left + i * bar.Width / divisions;
				int right = bar.Left + (i + 1) * bar.Width / divisions;
				decimal middle = Minimum + (Maximum - Minimum) * (2 * i + 1) / (2 * divisions);
				bool active = middle <= Value;
				Color color = ColorOf(active ? activeColorSection : inactiveColorSection, middle,
					active ? ForeColor : SystemColors.ControlDark);
				using (Brush brush = new SolidBrush(color))
					g.FillRectangle(brush, left, bar.Top, right - left - 2, bar.Height);
			}
		}

		private static Color ColorOf(ColorSection[] sections, decimal value, Color otherwise)
		{
			if (sections == null) return otherwise;
			foreach (ColorSection section in sections)
				if (section != null && value <= section.Value) return section.Color;
			return otherwise;
		}
	}
}
