/*
 * Tests three utilities. LocaleManager is read from a temp CSV whose header names the languages
 * and whose rows give a key followed by one text per language. DottedString must shorten over-wide
 * text to a prefix plus "...". VirtualFormManager keeps one form's controls in a host Form and
 * returns to the parent form when a child closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Rendario.Utility;
using Xunit;

namespace Rendario.Tests
{
	public class UtilityTests
	{
		/// <summary>
		/// Supplies one custom menu item so the ProvideCustomMenu handler can check its text.
		/// </summary>
		class MenuForm : VirtualForm
		{
			public MenuForm(VirtualFormManager manager) : base(manager) {}
			protected override MenuItem[] GetCustomMenuItems() { return new MenuItem[] { new MenuItem("Item") }; }
		}

		static LocaleManager Locale()
		{
			string file = Path.GetTempFileName();
			// The ONLY row has no Russian text.
			File.WriteAllLines(file, new string[] { "English,Russian", "HELLO,Hello,Privet", "ONLY,Only" });
			return new LocaleManager(file);
		}

		[Fact]
		public void LocaleManagerTranslatesAndSwitchesLanguage()
		{
			LocaleManager lm = Locale();
			Assert.Equal(new string[] { "English", "Russian" }, lm.Languages);
			Assert.Equal("English", lm.ActiveLanguage);
			Assert.Equal("Hello", lm["HELLO"]);
			// An unknown key is returned unchanged.
			Assert.Equal("MISSING", lm["MISSING"]);
			int changes = 0;
			lm.LanguageChanged += delegate { changes++; };
			lm.ActiveLanguage = "Russian";
			// An unknown language is ignored and raises no event, so the count stays at 1.
			lm.ActiveLanguage = "German";
			Assert.Equal("Russian", lm.ActiveLanguage);
			Assert.Equal(1, changes);
			Assert.Equal("Privet", lm["HELLO"]);
			// A missing translation falls back to the key, not to the English text.
			Assert.Equal("ONLY", lm["ONLY"]);
			Assert.Equal("X", new LocaleManager(null)["X"]);
		}

		[Fact]
		public void DottedStringCutsAStringWiderThanTheLimit()
		{
			using (Bitmap bmp = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bmp))
			using (Font font = new Font("Tahoma", 8))
			{
				Assert.Equal("short", Utils.DottedString("short", g, font, 1000));
				// Adding narrow characters varies the width in small steps. A limit one pixel
				// under the measured width forces a cut each time.
				for (int k = 0; k < 40; k++)
				{
					string str = "WW" + new string('i', k);
					int width = (int)g.MeasureString(str, font).Width;
					string dotted = Utils.DottedString(str, g, font, width - 1);
					Assert.EndsWith("...", dotted);
					Assert.StartsWith(dotted.Substring(0, dotted.Length - 3), str);
				}
			}
		}

		[Fact]
		public void VirtualFormManagerShowsOneFormAndClosesToParent()
		{
			using (Form host = new Form())
			{
				LocaleManager lm = Locale();
				VirtualFormManager vfm = new VirtualFormManager(host, lm);
				MenuForm parent = new MenuForm(vfm), child = new MenuForm(vfm);
				Button pb = new Button(), cb = new Button();
				parent.AddControl(pb);
				child.AddControl(cb);
				child.Parent = parent;
				child.Caption = "Child";
				object closed = null;
				int menus = 0;
				vfm.FormClose += delegate(object sender, EventArgs e) { closed = sender; };
				vfm.ProvideCustomMenu += delegate(object sender, ProvideCustomMenuEventArgs e) { menus++; Assert.Equal("Item", e.Items[0].Text); };

				parent.Show();
				child.Show();
				Assert.Same(child, vfm.ActiveForm);
				// Showing the child hides the parent and moves only the child's controls into the
				// host.
				Assert.False(parent.Visible);
				Assert.True(host.Controls.Contains(cb));
				Assert.False(host.Controls.Contains(pb));
				Assert.Equal("Child", host.Text);

				// Reset here so only the menu rebuild from the language change is counted.
				menus = 0;
				lm.ActiveLanguage = "Russian";
				Assert.Equal(1, menus);

				// Closing the child raises FormClose with the child as sender and puts the
				// parent's controls back in the host.
				child.Close();
				Assert.Same(child, closed);
				Assert.Same(parent, vfm.ActiveForm);
				Assert.True(host.Controls.Contains(pb));
				Assert.False(host.Controls.Contains(cb));
			}
		}
	}
}
