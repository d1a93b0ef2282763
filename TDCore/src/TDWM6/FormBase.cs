using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using TDCore;
using ScreenOrientation = Microsoft.WindowsCE.Forms.ScreenOrientation;

namespace TDWM6
{
	/// <summary>
	/// The window of an application. It sets up the graphics and the loaders, and with a loop it
	/// runs the application from a timer: the logic in steps of TimePerFrame ms (at most
	/// MaxUpdateIteration a tick), then one frame drawn. Mouse and keys go to the application.
	/// </summary>
	public class FormBase : Form
	{
		public static FormBase Instance;
		/// <summary>
		/// Whether the screen goes back to the orientation it had when the window loses focus.
		/// </summary>
		public static bool SwitchOrientationOnDeactivate = true;

		public int MaxUpdateIteration = 3;
		public int TimePerFrame = 40;
		protected int logicTime_;
		protected int previousTime_;
		protected ScreenOrientation preferredScreenOrientation_ = ScreenOrientation.Angle90;

		private ApplicationBase app_;
		private GdiGraphicsSystem graphics_;
		private ScreenOrientation startOrientation_;
		private Timer timer_;
		private bool pressed_;
		private int mouseX_;
		private int mouseY_;

		/// <summary>
		/// With loop false nothing is started: the subclass runs the application itself.
		/// </summary>
		public FormBase(ApplicationBase app, bool loop, int width, int height)
		{
			Instance = this;
			app_ = app;
			startOrientation_ = SystemSettings.ScreenOrientation;
			ClientSize = new Size(width, height);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			graphics_ = new GdiGraphicsSystem(this, width, height);
			ToolKit.Graphics = graphics_;
			ToolKit.ResourceManager.RegisterLoader(typeof(Texture), new TextureLoader());
			ToolKit.ResourceManager.RegisterLoader(typeof(TDCore.Font), new FontLoader());
			if (loop)
			{
				app_.Init(width, height);
				timer_ = new Timer();
				timer_.Interval = TimePerFrame;
				timer_.Tick += Update;
				previousTime_ = Environment.TickCount;
				timer_.Start();
			}
		}

		public ApplicationBase App
		{
			get { return app_; }
		}

		/// <summary>
		/// One pass of the loop: 100 ms since the last runs 40, 40 and 20; 150 ms runs 40, 40, 40
		/// and carries 30; a backlog over 2 s is dropped.
		/// </summary>
		protected virtual void Update(object sender, EventArgs e)
		{
			if (app_.HasTerminated)
			{
				Close();
				return;
			}
			int time = Environment.TickCount;
			int elapsedTime = time - previousTime_;
			previousTime_ = time;
			logicTime_ += elapsedTime;
			for (int i = 0; i < MaxUpdateIteration; i++)
			{
				if (logicTime_ >= TimePerFrame)
				{
					logicTime_ -= TimePerFrame;
					app_.Update(TimeSpan.FromMilliseconds(TimePerFrame));
				}
				else
				{
					app_.Update(TimeSpan.FromMilliseconds(logicTime_));
					logicTime_ = 0;
					break;
				}
			}
			if (logicTime_ > 1000 * 2)
			{
				logicTime_ = 0;
			}
			app_.Draw(TimeSpan.FromMilliseconds(elapsedTime));
			app_.PostDraw(TimeSpan.FromMilliseconds(elapsedTime));
			ToolKit.Graphics.Present();
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawImageUnscaled(graphics_.BackBuffer, 0, 0);
		}

		private TDCore.MouseEventArgs ToArgs(System.Windows.Forms.MouseEventArgs e)
		{
			TDCore.MouseEventArgs args = new TDCore.MouseEventArgs((TDCore.MouseButtons)e.Button, e.Clicks, e.X, e.Y, e.Delta, e.X - mouseX_, e.Y - mouseY_);
			mouseX_ = e.X;
			mouseY_ = e.Y;
			return args;
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown(e);
			pressed_ = true;
			app_.OnMouseDown(ToArgs(e));
		}

		/// <summary>
		/// The up of a press made in the window is a click, given to the application after the up.
		/// </summary>
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseUp(e);
			TDCore.MouseEventArgs args = ToArgs(e);
			app_.OnMouseUp(args);
			if (pressed_)
			{
				pressed_ = false;
				app_.OnMouseClick(args);
			}
		}

		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseMove(e);
			app_.OnMouseMove(ToArgs(e));
		}

		protected override void OnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			app_.OnMouseDoubleClick(ToArgs(e));
		}

		protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			app_.OnKeyPress(new TDCore.KeyPressEventArgs(e.KeyChar));
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			SystemSettings.ScreenOrientation = preferredScreenOrientation_;
			app_.OnActivated();
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			if (SwitchOrientationOnDeactivate)
			{
				SystemSettings.ScreenOrientation = startOrientation_;
			}
			app_.OnDeactivate();
		}

		/// <summary>
		/// Closing the window ends the application, unless it has already ended.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (timer_ != null)
			{
				timer_.Stop();
			}
			if (!app_.HasTerminated)
			{
				app_.Terminate();
			}
		}
	}
}
