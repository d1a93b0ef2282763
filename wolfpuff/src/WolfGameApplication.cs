/*
 * The single application instance that starts the game. It loads sounds and saved data, then opens
 * either the configuration screen or the main menu, depending on the stored configure option. Once
 * the game has started, activation resumes background music and, in Blow control mode, recording.
 * Deactivation stops both, and termination saves the game data.
 */
using System;
using TDWM6;
using TDCore;
using static TDCore.ToolKit;
using TDGUI;

namespace wolfpuff
{
    internal class WolfGameApplication : ApplicationBase
    {
        // Singleton
        private WolfGameApplication()
        {
        }
        /// <summary>
        /// The private constructor leaves this field as the only instance.
        /// </summary>
        public static readonly WolfGameApplication Instance = new WolfGameApplication();

        public bool gameStarted_ = false;

        public override void Init(int width, int height)
        {
            AudioManager.LoadSound();
            try
            {
                base.Init(width, height);
                GameData.Instance.Load("highscore", "highscore.mgf", true);
                GameData.Instance.Load("meat", "meat.mgf", true);
                GameData.Instance.Load("badge", "badge.mgf", true);

                // With the editor option on, deactivation no longer switches orientation.
                if(GameData.Option.GetBool("editor", false))
                {
                    FormBase.SwitchOrientationOnDeactivate = false;
                }
                if (!GameData.Option.GetBool("configure", false))
                {
                    AddScreen(ConfigureScreen.Instance);
                }
                else
                {
                    // Init sets the started flag only on this branch; until it is set, OnActivated
                    // resumes nothing.
                    gameStarted_ = true;
                    AddScreen(MainMenuScreen.Instance);
                }
            }
            catch (Exception ex)
            {
                // Any failure during start-up is reported with its stack trace instead of
                // propagating.
                Helper.ShowErrorDialog("An unexpected error has occurred.\n" + ex.StackTrace);
            }  
        }
        public override void OnActivated()
        {
            base.OnActivated();
            if (gameStarted_)
            {
                if (AudioManager.MusicOn)
                {
                    AudioManager.PlayBGMusic(AudioManager.lastPlayingBGmusic);
                }
                if (GameScreen.Instance.CtrlMode == GameScreen.ControlMode.Blow)
                {
                    GameScreen.Instance.StartRecording();
                }
            }
        }
        public override void OnDeactivate()
        {
           
            base.OnDeactivate();
            AudioManager.StopBGMusic();
            // Recording stops whenever Blow mode is active, without checking the started flag.
            if (GameScreen.Instance.CtrlMode == GameScreen.ControlMode.Blow)
            {
                GameScreen.Instance.StopRecording();
            }
        }
        public override void Terminate()
        {
            base.Terminate();
            AudioManager.StopBGMusic();
            GameData.Instance.SaveAll();
        }
    }
}
