/*
 * Checks how UIManager routes mouse and tab input to UIElements, with no window or graphics. A
 * click needs the press and release on the same element, and a second click within 500 ms also
 * raises a double click. Hidden elements take no hits, and the topmost child wins. Focus follows
 * both hover and the tab order. Each element logs its events as "name.event" into a shared list.
 */
using System.Collections.Generic;
using TDCore;
using TDGUI;
using TDMaths;
using Xunit;

namespace Wolfpuff.Tests
{
	public class GuiRoutingTests
	{
		static MouseEventArgs At(int x, int y)
		{
			return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0, 0, 0);
		}

		static UIElement Element(List<string> log, string name, float x, float y)
		{
			// Only the position is set; hits rely on the element's default size, which covers (20,
			// 20) from the origin but not (200, 200).
			var e = new UIElement { Position = new Vector2(x, y) };
			e.Click += (s, a) => log.Add(name + ".click");
			e.DoubleClick += (s, a) => log.Add(name + ".double");
			e.MouseEnter += (s, a) => log.Add(name + ".enter");
			e.MouseLeave += (s, a) => log.Add(name + ".leave");
			return e;
		}

		[Fact]
		public void PressAndReleaseOnOneElementClicksAndASecondWithin500msDoubleClicks()
		{
			var log = new List<string>();
			var ui = new UIManager();
			ui.AddElement(Element(log, "a", 0, 0));
			ui.OnMouseDown(At(10, 10));
			// The release at (20, 20) is still inside a, so it counts as a click.
			ui.OnMouseUp(At(20, 20));
			Assert.Equal(new[] { "a.click" }, log);
			ui.OnMouseDown(At(10, 10));
			// No time passes between the two clicks, so the second falls within the double-click
			// window.
			ui.OnMouseUp(At(10, 10));
			Assert.Equal(new[] { "a.click", "a.click", "a.double" }, log);
		}

		[Fact]
		public void PressOnEmptySpaceThenReleaseOnAnElementIsNoClick()
		{
			var log = new List<string>();
			var ui = new UIManager();
			ui.AddElement(Element(log, "a", 0, 0));
			Assert.False(ui.OnMouseDown(At(200, 200)));
			// The release is reported as handled, yet a press that hit nothing gives no click.
			Assert.True(ui.OnMouseUp(At(10, 10)));
			Assert.DoesNotContain("a.click", log);
		}

		[Fact]
		public void HiddenElementTakesNoHitAndTheTopmostChildWinsOverParentAndEarlierElements()
		{
			var log = new List<string>();
			var ui = new UIManager();
			var below = Element(log, "below", 0, 0);
			var parent = Element(log, "parent", 0, 0);
			var child = Element(log, "child", 10, 10);
			parent.AddChild(child);
			ui.AddElement(below);
			ui.AddElement(parent);
			ui.OnMouseDown(At(20, 20));
			ui.OnMouseUp(At(20, 20));
			ui.OnMouseDown(At(5, 5));
			ui.OnMouseUp(At(5, 5));
			// (20, 20) lies in the child at (10, 10); (5, 5) misses the child and hits the parent,
			// which was added after below.
			Assert.Equal(new[] { "child.click", "parent.click" }, log.FindAll(s => s.EndsWith(".click")));

			// Hiding the parent hides its child too, so the hit falls through to below.
			parent.IsVisible = false;
			log.Clear();
			ui.OnMouseDown(At(20, 20));
			ui.OnMouseUp(At(20, 20));
			Assert.Equal(new[] { "below.click" }, log.FindAll(s => s.EndsWith(".click")));
		}

		[Fact]
		public void FocusMovesWithHoverAndTab()
		{
			var log = new List<string>();
			var ui = new UIManager();
			var a = Element(log, "a", 0, 0);
			var b = Element(log, "b", 100, 0);
			ui.AddElement(a, true);
			ui.AddElement(b, true);
			ui.OnMouseMove(At(110, 10));
			ui.OnMouseMove(At(300, 300));
			ui.NextTab();
			ui.NextTab();
			// a starts with focus; hovering b moves it there and leaving drops it; the first
			// NextTab focuses b, the second wraps to a.
			Assert.Equal(new[] { "a.leave", "b.enter", "b.leave", "b.enter", "b.leave", "a.enter" }, log);

			// Back from the third tab element after the list has shrunk to one lands on that one.
			var c = Element(log, "c", 200, 0);
			ui.AddElement(c, true);
			ui.NextTab();
			ui.NextTab();
			ui.RemoveElement(b);
			ui.RemoveElement(c);
			log.Clear();
			ui.PreviousTab();
			Assert.Equal(new[] { "c.leave", "a.enter" }, log);
		}
	}
}
