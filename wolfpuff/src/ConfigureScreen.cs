/*
 * Measures rendering speed by drawing a fixed number of heavy frames, then moves to the main menu.
 * OnEnter records the start tick and the frame budget. Draw spends one frame of the budget and
 * burns CPU, Update leaves once the budget reaches zero, and OnExit turns the elapsed time into
 * settings.
 */
using System;
using TDCore;
using TDMaths;

namespace wolfpuff
{
    class ConfigureScreen : ScreenBase
    {
        public static readonly ConfigureScreen Instance = new ConfigureScreen();
        private int startTime_;
        private int timeToUpdate_;
        public static readonly int NumberOfFrameToTest = 40;

        public override void OnEnter()
        {
            base.OnEnter();
            startTime_ = Environment.TickCount;
            timeToUpdate_ = NumberOfFrameToTest;
        }

        public override void OnExit()
        {
            base.OnExit();
            GameData.Option.SetBool("configure", true);
            int ellapsed = Environment.TickCount - startTime_;
            // This is whole milliseconds per frame: 3200 ms over 40 frames gives 80, which is
            // above 70, so high quality graphics and music are switched off. The configure flag is
            // set either way.
            if (ellapsed / NumberOfFrameToTest > 70)
            {
                GameData.Option.SetBool("highqualitygraphics", false);
                GameData.Option.SetBool("music", false);
                AudioManager.MusicOn = false;
            }
        }
        public override void Update(TimeSpan timeElapsed)
        {
            base.Update(timeElapsed);
            if (timeToUpdate_ <= 0)
            {
                WolfGameApplication.Instance.SetScreen(MainMenuScreen.Instance);
            }
        }
        public override void Draw(TimeSpan timeElapsed)
        {
            base.Draw(timeElapsed);
            // The countdown runs in Draw, so it counts drawn frames rather than updates.
            timeToUpdate_--;

            //Burn some cpu
            int j = 0;
            // j is never reset, so only the first pass runs the empty loop, while all nine passes
            // fill the screen with black.
            for (int i = 1; i < 10; i++)
            {
                for (; j < 2000000; j++)
                { 
                }
                ToolKit.Graphics.FillRectangle(Color.Black);
            }

            ToolKit.Graphics.DrawText("Configuring the game for your phone...", Color.White, FontManager.Instance.TextFont,
                400,
                -(int)(FontManager.Instance.TextFont.Height * 1.1f) + 240, FontAlignment.Center);

            // Progress comes from the remaining budget: with 30 of 40 left, 100 - 30/40*100 gives
            // 25%.
            ToolKit.Graphics.DrawText("Completed: " + (int)(100f - (float)timeToUpdate_ / NumberOfFrameToTest * 100f) + "%"
                , Color.White, FontManager.Instance.TextFont,
                400,
                (int)(FontManager.Instance.TextFont.Height * 1.1f) + 240, FontAlignment.Center);
        }

    }
}
