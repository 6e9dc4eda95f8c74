// A small stand-in written for this project for the third-party NineRays.Instrumentation
// control library, which no registry serves: a horizontal slider from Minimum to Maximum.

using System;
using System.Drawing;
using System.Windows.Forms;

namespace NineRays.Instrumentation
{
	/// <summary>
	/// A horizontal bar with a thumb at Value, labels spread evenly from Minimum to Maximum
	/// and ticks; the mouse and the arrow keys move Value in Steps
	/// </summary>
	public class Slider : Control
	{
		// room left and right of the bar for the thumb and the end labels
		private const int EndRoom = 14;
		private const int TickLength = 4;

		private decimal minimum = 0;
		private decimal maximum = 100;
		private decimal val = 0;
		private decimal step = 1;
		private int barWidth = 8;
		private bool isIndicatorOnly = false;
		private string[] labels = null;
		private SliderElementsPosition ticksPosition = SliderElementsPosition.None;
		private SliderElementsPosition valuePosition = SliderElementsPosition.None;
		private SliderElementsPosition labelsPosition = SliderElementsPosition.None;

		public event EventHandler ValueChanged;

		public Slider()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
		}

		/// <summary>
		/// Kept within Minimum..Maximum; ValueChanged is raised only when it changes
		/// </summary>
		public decimal Value
		{
			get { return val; }
			set
			{
				if (value > maximum) value = maximum;
				if (value < minimum) value = minimum;
				if (value == val) return;
				val = value;
				Invalidate();
				if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
			}
		}

		public decimal Minimum
		{
			get { return minimum; }
			set { minimum = value; Value = val; Invalidate(); }
		}

		public decimal Maximum
		{
			get { return maximum; }
			set { maximum = value; Value = val; Invalidate(); }
		}

		public decimal Step
		{
			get { return step; }
			set { step = value; }
		}

		public int BarWidth
		{
			get { return barWidth; }
			set { barWidth = value; Invalidate(); }
		}

		/// <summary>
		/// Shows Value only: no thumb, the mouse and the keys leave it alone
		/// </summary>
		public bool IsIndicatorOnly
		{
			get { return isIndicatorOnly; }
			set { isIndicatorOnly = value; Invalidate(); }
		}

		public string[] Labels
		{
			get { return labels; }
			set { labels = value; Invalidate(); }
		}

		public SliderElementsPosition TicksPosition
		{
			get { return ticksPosition; }
			set { ticksPosition = value; Invalidate(); }
		}

		public SliderElementsPosition ValuePosition
		{
			get { return valuePosition; }
			set { valuePosition = value; Invalidate(); }
		}

		public SliderElementsPosition LabelsPosition
		{
			get { return labelsPosition; }
			set { labelsPosition = value; Invalidate(); }
		}

		/// <summary>
		/// The bar, centred in height; a shown value takes room past its right end
		/// </summary>
		protected Rectangle Bar
		{
			get
			{
				int right = Width - EndRoom;
				if (valuePosition != SliderElementsPosition.None)
					right -= TextRenderer.MeasureText(maximum.ToString(), Font).Width;
				return new Rectangle(EndRoom, (Height - barWidth) / 2, right - EndRoom, barWidth);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left || isIndicatorOnly) return;
			Focus();
			ValueFromMouse(e.X);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (e.Button == MouseButtons.Left && !isIndicatorOnly) ValueFromMouse(e.X);
		}

		private void ValueFromMouse(int x)
		{
			Rectangle bar = Bar;
			if (bar.Width <= 0) return;
			decimal v = minimum + (maximum - minimum) * (x - bar.Left) / bar.Width;
			if (step > 0) v = minimum + Math.Round((v - minimum) / step) * step;
			Value = v;
		}

		protected override bool IsInputKey(Keys keyData)
		{
			if (keyData == Keys.Left || keyData == Keys.Right || keyData == Keys.Up || keyData == Keys.Down) return true;
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (isIndicatorOnly) return;
			if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Down) Value -= step;
			else if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Up) Value += step;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			Rectangle bar = Bar;
			PaintBar(g, bar);
			int n = labels == null ? 0 : labels.Length;
			using (Pen pen = new Pen(Enabled ? ForeColor : SystemColors.GrayText))
			using (Brush brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
			{
				// a long tick at each label, three short ones between
				int parts = Math.Max(1, n - 1) * 4;
				for (int i = 0; i <= parts && ticksPosition != SliderElementsPosition.None; i++)
				{
					int x = bar.Left + i * bar.Width / parts;
					int length = i % 4 == 0 ? TickLength : TickLength / 2;
					g.DrawLine(pen, x, bar.Bottom, x, bar.Bottom + length - 1);
					if (ticksPosition == SliderElementsPosition.Double)
						g.DrawLine(pen, x, bar.Top - 1, x, bar.Top - length);
				}
				StringFormat centred = new StringFormat();
				centred.Alignment = StringAlignment.Center;
				for (int i = 0; i < n && labelsPosition != SliderElementsPosition.None; i++)
				{
					int x = n == 1 ? bar.Left : bar.Left + i * bar.Width / (n - 1);
					g.DrawString(labels[i], Font, brush, x, bar.Bottom + TickLength, centred);
					if (labelsPosition == SliderElementsPosition.Double)
						g.DrawString(labels[i], Font, brush, x, bar.Top - TickLength - Font.Height, centred);
				}
				if (valuePosition != SliderElementsPosition.None)
					g.DrawString(val.ToString(), Font, brush, bar.Right + EndRoom / 2, bar.Top + (bar.Height - Font.Height) / 2);
			}
			if (isIndicatorOnly) return;
			int at = bar.Left + (maximum == minimum ? 0 : (int) ((val - minimum) * bar.Width / (maximum - minimum)));
			ControlPaint.DrawButton(g, new Rectangle(at - 4, bar.Top - 3, 9, bar.Height + 6), Enabled ? ButtonState.Normal : ButtonState.Inactive);
		}

		/// <summary>
		/// A sunken bar
		/// </summary>
		protected virtual void PaintBar(Graphics g, Rectangle bar)
		{
			g.FillRectangle(SystemBrushes.Window, bar);
			ControlPaint.DrawBorder3D(g, bar, Border3DStyle.Sunken);
		}
	}
}
