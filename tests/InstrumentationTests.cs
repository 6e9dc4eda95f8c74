using System.Windows.Forms;
using NineRays.Instrumentation;
using Xunit;

namespace Rendario.Tests
{
	public class InstrumentationTests
	{
		class UserSlider : Slider
		{
			public void Press(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
			public void ClickAt(int x) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, Height / 2, 0)); }
		}

		[Fact]
		public void SliderKeepsValueInRangeAndMovesInSteps()
		{
			using (UserSlider s = new UserSlider())
			{
				s.Size = new System.Drawing.Size(128 + 28, 40);
				s.Maximum = 20;
				s.Step = 5;
				int changes = 0;
				s.ValueChanged += delegate { changes++; };
				s.Value = 30;
				Assert.Equal(20m, s.Value);
				s.Value = 20;
				s.Press(Keys.Right);
				Assert.Equal(1, changes);
				s.Press(Keys.Left);
				Assert.Equal(15m, s.Value);
				s.ClickAt(s.Width / 2 + 13);
				Assert.Equal(10m, s.Value);
				s.ClickAt(0);
				Assert.Equal(0m, s.Value);
				s.Value = 8;
				s.Maximum = 6;
				Assert.Equal(6m, s.Value);
				Assert.Equal(6, changes);
			}
		}
	}
}
