/*
 * Hosts the game in a maximized 800x480 form and drives it with a fixed-step loop. GameLoop pumps
 * window messages and pauses timing while the form lacks focus. It also forces the preferred
 * screen orientation. Elapsed time then goes to App.Update in slices of TimePerFrame, at most
 * MaxUpdateIteration per pass, followed by one App.Draw and a present. The static MainForm points
 * to the live form and is cleared when the application terminates.
 */
#define OUTPUT_WOLFDATA

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using TDCore;
using TDGUI;
using TDMaths;

using System.Threading;

namespace wolfpuff
{
    public class PuffingWolf : TDWM6.FormBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// The constructor sets this to the newest instance, and GameLoop sets it back to null
        /// before closing the form on termination.
        /// </summary>
        public static Form MainForm = null;
        static PuffingWolf()
        {
        }
        /// <summary>
        /// The client size is fixed at 800x480, with no menu or control box. GameLoop's catch-up
        /// loop reads MaxUpdateIteration and TimePerFrame, so each pass runs at most 3 logic steps
        /// of 40 ms.
        /// </summary>
        public PuffingWolf() : base(null, false, 800, 480)
        {
            MainForm = this;
            this.WindowState = FormWindowState.Maximized;
            this.Menu = null;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 480);
            this.ControlBox = false;
            this.MinimizeBox = false;
            this.Name = "Huff&Puff";
            this.Text = "Huff & Puff";
            ResumeLayout(false);
            MaxUpdateIteration = 3;
            TimePerFrame = 40;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private MainMenu mainMenu1;

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.SuspendLayout();
            // 
            // PuffingWolf
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.MinimizeBox = false;
            this.Name = "PuffingWolf";
            this.Text = "Puffing Wolf";
            this.ResumeLayout(false);
        }
        #endregion

        #region input handling

        #endregion

        private long processApplicationEventElapsed;

        /// <summary>
        /// Messages are pumped here through Application.DoEvents, so the call blocks its caller
        /// until App.HasTerminated is seen.
        /// </summary>
        public void GameLoop()
        {
            bool gameLoop = true;

            int time = Environment.TickCount;
            previousTime_ = time;
            int elapsedTime, i;

            // The font is loaded once before the loop and is used only to draw the profiler
            // overlay.
            TDCore.Font font = TDCore.ToolKit.ResourceManager.Load<TDCore.Font>(ResourceGroup.General, "Images/UI/font.png");
            while (gameLoop)
            {
                if (App.HasTerminated)
                {
                    MainForm = null;
                    Close();
                    return;
                }
                Application.DoEvents();
                // While the form is unfocused, nothing is updated or drawn. previousTime_ is reset
                // on every such pass, so the unfocused time is not counted as elapsed when focus
                // returns.
                if (!Focused)
                {
                    System.Threading.Thread.Sleep(1);
                    // reset time
                    previousTime_ = Environment.TickCount;
                    continue;
                }
                // The preferred orientation is reasserted on every pass. Any exception from the
                // setter is swallowed so the loop keeps running.
                if (SystemSettings.ScreenOrientation != preferredScreenOrientation_)
                    try
                    {
                        SystemSettings.ScreenOrientation = preferredScreenOrientation_;
                    }
                    catch
                    {
                    }
                time = Environment.TickCount;
                elapsedTime = time - previousTime_;
                previousTime_ = time;

                logicTime_ += elapsedTime;
                // With TimePerFrame 40 and a backlog of 100, two 40 ms updates leave 20, and the
                // third iteration runs a 20 ms update and zeroes it. A backlog of 150 gets three
                // 40 ms updates and carries 30 to the next pass.
                for (i = 0; i < MaxUpdateIteration; i++)
                    if (logicTime_ >= TimePerFrame)
                    {
                        logicTime_ -= TimePerFrame;
                        App.Update(TimeSpan.FromMilliseconds(TimePerFrame));
                    }
                    else
                    {
                        App.Update(TimeSpan.FromMilliseconds(logicTime_));
                        logicTime_ = 0;
                        break;
                    }
                // A backlog above 2000 ms is dropped rather than worked off, so a long stall does
                // not cause a long run of catch-up updates.
                if (logicTime_ > 1000 * 2)
                {
                    logicTime_ = 0;
                }
                // Drawing gets the real elapsed time for this pass, not the logic time consumed
                // above.
                App.Draw(TimeSpan.FromMilliseconds(elapsedTime));

                // Stopping and then restarting the "loop" section brackets one whole pass between
                // successive calls.
                Profiler.Stop("loop");
                Profiler.Draw(font);
                Profiler.Start("loop");

                // update the screen contents
                TDCore.ToolKit.Graphics.Present();
                // Sleep(0) gives up the rest of the time slice to other ready threads without
                // adding a fixed delay.
                Thread.Sleep(0);
            }
        }

        /// <summary>
        /// Left empty so the form's painting happens only through GameLoop's Draw and Present.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Left empty because game updates are driven from GameLoop.
        /// </summary>
        protected override void Update(object sender, EventArgs e)
        {
        }
    }
}
