using System;

namespace TDCore
{
	/// <summary>
	/// One screen of the application. Init runs once, the first time the screen is shown;
	/// OnEnter each time it is put on the screen stack and OnExit when it leaves it; Terminate
	/// when the application ends. The mouse hooks return whether the screen used the event.
	/// </summary>
	public abstract class ScreenBase
	{
		protected ApplicationBase game_;

		public virtual void Init(ApplicationBase game)
		{
			game_ = game;
		}

		public virtual void Terminate()
		{
		}

		public virtual void OnEnter()
		{
		}

		public virtual void OnExit()
		{
		}

		public virtual void Update(TimeSpan timeElapsed)
		{
		}

		public virtual void Draw(TimeSpan timeElapsed)
		{
		}

		/// <summary>
		/// Runs after every screen has drawn, for what goes over them all.
		/// </summary>
		public virtual void PostDraw(TimeSpan timeElapsed)
		{
		}

		public virtual bool OnMouseDown(MouseEventArgs e)
		{
			return false;
		}

		public virtual bool OnMouseUp(MouseEventArgs e)
		{
			return false;
		}

		public virtual bool OnMouseMove(MouseEventArgs e)
		{
			return false;
		}

		/// <summary>
		/// A press and release, raised after the up.
		/// </summary>
		public virtual bool OnMouseClick(MouseEventArgs e)
		{
			return false;
		}

		public virtual bool OnMouseDoubleClick(MouseEventArgs e)
		{
			return false;
		}

		public virtual bool OnKeyPress(KeyPressEventArgs e)
		{
			return false;
		}
	}
}
