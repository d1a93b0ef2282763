using System;
using System.Collections.Generic;

namespace TDCore
{
	/// <summary>
	/// A stack of screens. The top one takes the input and the updates; all of them draw, from the
	/// bottom up, so overlays show over the screens under them.
	/// </summary>
	public abstract class ApplicationBase
	{
		protected List<ScreenBase> screens_ = new List<ScreenBase>();
		private List<ScreenBase> initialized_ = new List<ScreenBase>();
		private bool hasTerminated_;
		private ScreenBase pressedScreen_;

		/// <summary>
		/// The folder of the program, where its content and save files are.
		/// </summary>
		public static string Path
		{
			get { return AppDomain.CurrentDomain.BaseDirectory; }
		}

		public bool HasTerminated
		{
			get { return hasTerminated_; }
		}

		public virtual void Init(int width, int height)
		{
		}

		/// <summary>
		/// Every screen that was shown gets Terminate.
		/// </summary>
		public virtual void Terminate()
		{
			foreach (ScreenBase screen in initialized_)
			{
				screen.Terminate();
			}
			hasTerminated_ = true;
		}

		public virtual void OnActivated()
		{
		}

		public virtual void OnDeactivate()
		{
		}

		/// <summary>
		/// Every screen on the stack leaves it (OnExit, top first), then this one is shown alone.
		/// </summary>
		public void SetScreen(ScreenBase screen)
		{
			while (screens_.Count > 0)
			{
				RemoveScreen(screens_[screens_.Count - 1], true);
			}
			AddScreen(screen);
		}

		/// <summary>
		/// Puts the screen on top: Init the first time, then OnEnter.
		/// </summary>
		public void AddScreen(ScreenBase screen)
		{
			if (!initialized_.Contains(screen))
			{
				initialized_.Add(screen);
				screen.Init(this);
			}
			screens_.Add(screen);
			screen.OnEnter();
		}

		/// <summary>
		/// Takes the screen off the stack; exit says whether it gets OnExit (which lets a screen
		/// clear its elements and unload its group). Without it the screen keeps what it holds.
		/// </summary>
		public void RemoveScreen(ScreenBase screen, bool exit)
		{
			screens_.Remove(screen);
			if (exit)
			{
				screen.OnExit();
			}
		}

		public void RemoveScreen(ScreenBase screen)
		{
			RemoveScreen(screen, false);
		}

		private ScreenBase TopScreen
		{
			get { return screens_.Count > 0 ? screens_[screens_.Count - 1] : null; }
		}

		public virtual void Update(TimeSpan timeElapsed)
		{
			ScreenBase top = TopScreen;
			if (top != null)
			{
				top.Update(timeElapsed);
			}
		}

		public virtual void Draw(TimeSpan timeElapsed)
		{
			for (int i = 0; i < screens_.Count; i++)
			{
				screens_[i].Draw(timeElapsed);
			}
		}

		public virtual void PostDraw(TimeSpan timeElapsed)
		{
			for (int i = 0; i < screens_.Count; i++)
			{
				screens_[i].PostDraw(timeElapsed);
			}
		}

		public virtual bool OnMouseDown(MouseEventArgs e)
		{
			ScreenBase top = pressedScreen_ = TopScreen;
			return top != null && top.OnMouseDown(e);
		}

		public virtual bool OnMouseUp(MouseEventArgs e)
		{
			ScreenBase top = TopScreen;
			return top != null && top.OnMouseUp(e);
		}

		public virtual bool OnMouseMove(MouseEventArgs e)
		{
			ScreenBase top = TopScreen;
			return top != null && top.OnMouseMove(e);
		}

		/// <summary>
		/// A click goes to the top screen only if it also took the press: a screen that the press
		/// or release opened does not take the click of the tap that opened it.
		/// </summary>
		public virtual bool OnMouseClick(MouseEventArgs e)
		{
			ScreenBase top = TopScreen;
			return top != null && top == pressedScreen_ && top.OnMouseClick(e);
		}

		public virtual bool OnMouseDoubleClick(MouseEventArgs e)
		{
			ScreenBase top = TopScreen;
			return top != null && top.OnMouseDoubleClick(e);
		}

		public virtual bool OnKeyPress(KeyPressEventArgs e)
		{
			ScreenBase top = TopScreen;
			return top != null && top.OnKeyPress(e);
		}
	}
}
