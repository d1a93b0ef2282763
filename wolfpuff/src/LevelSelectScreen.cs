/*
 * A singleton level-select screen. On first use it scans the Level folder and builds one Page per
 * numbered directory, each holding that directory's level files. Each OnEnter loads textures,
 * builds a fixed 2×5 grid of LevelButtons and calls UpdateUI to show, hide and centre them for the
 * current page. Update counts each level's displayed meat up toward its earned meat, then unlocks
 * the next page or pushes the comic screen. Pressing a level button stores its index in
 * CurrentLevelNumber and opens the game or the editor on that file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TDMaths;
using TDCore;
using TDGUI;
using System.Text.RegularExpressions;
using static TDCore.ToolKit;

namespace wolfpuff
{
    internal class LevelSelectScreen : Screen
    {
        /// <summary>
        /// A static readonly initializer, so the folder scan in the constructor runs once, when the
        /// class is first used.
        /// </summary>
        public readonly static LevelSelectScreen Instance = new LevelSelectScreen();

        public override string ResourceGroup
        {
            get { return "LevelSelectScreen"; }
        }

        #region Fields

        public bool UseEditor;

        /// <summary>
        /// One Page per level directory, in sorted order; CurrentPageNumber indexes into this list.
        /// </summary>
        List<Page> pages_ = new List<Page>();
        /// <summary>
        /// Filled by CreateButtons on each OnEnter and cleared in OnExit.
        /// </summary>
        List<LevelButton> levelButtons_ = new List<LevelButton>();

        /// <summary>
        /// Once it is set, the comic screen is not added again on later updates.
        /// </summary>
        private bool showWinScreen_;

        Texture lockTexture_;
        Texture meatTexture_;
        Texture unlockTexture_;
        Texture collectMeatTexture_;

        /// <summary>
        /// While this is true, the unlock banner fades in and the next mouse-down only dismisses
        /// it.
        /// </summary>
        bool showUnlockTexture_;

        UIButton returnToMainMenuBtn;
        UIButton backBtn;
        UIButton nextBtn;

        /// <summary>
        /// Seconds since the last meat step; the counting block runs only while this is below 5.
        /// </summary>
        float timerToIncrementMeat_;
        public bool HadJustWinLevel;

        /// <summary>
        /// Banner opacity, clamped to the range 0 to 1.
        /// </summary>
        float unlockLevelAlpha_;

        /// <summary>
        /// Counts Update calls, not seconds.
        /// </summary>
        public int testingTimer_ = 30;
        #endregion

        public int CurrentPageNumber;
        public int CurrentLevelNumber;

        public Page CurrentPage
        {
            get { return pages_[CurrentPageNumber]; }
        }

        /// <summary>
        /// True only when the next button is shown but disabled, that is, off the last page and
        /// with the current page's unlock condition unmet.
        /// </summary>
        public bool IsNextPageLock
        {
            get { return nextBtn.IsVisible && !nextBtn.IsEnable; }
        }

        public Level CurrentLevel
        {
            get { return CurrentPage[CurrentLevelNumber]; }
        }

        #region Constructor
        public LevelSelectScreen()        
        {
            string levelFolder = Path.Combine(ApplicationBase.Path, "Level");

            List<string> directories = new List<string>();
            foreach (string directory in Directory.GetDirectories(levelFolder))
            {
                // Only names that start with digits followed by an underscore, such as 1_forest,
                // become pages.
                Match testtitle = Regex.Match(Path.GetFileName(directory), @"^\d+_.*");
                if (testtitle.Success)
                {
                    directories.Add(directory);
                }
            }
            // Plain string order is used, so 1_a comes before 2_b, but 10_c also sorts before 2_b.
            directories.Sort();

            foreach (string directory in directories)
            {
                // The title starts as the directory path and stays that way when the folder has no
                // .desc file.
                string title = directory;
                string[] files = Directory.GetFiles(directory, "*.desc");
                if (files.Length > 0)
                {
                    string descFile = files[0];

                    DataSet ds = new DataSet(descFile, false);
                    title = ds.GetString("title", directory);
                }

                Page page = new Page(title);

                pages_.Add(page);

                foreach (string filename in Directory.GetFiles(directory, "*.lvl"))
                {
                    // The match is against the full path, so any path containing "backup" is
                    // skipped.
                    if (!Regex.Match(filename, @".*backup.*").Success)
                        page.AddLevel(filename);
                }
                page.Sort();
            }
        }
        #endregion

        #region Screen
        public override void OnEnter()
        {
            base.OnEnter();
            // Resetting this timer restarts the meat count-up on every visit.
            timerToIncrementMeat_ = 0;
            bgTexture_ = ResourceManager.Load<Texture>(ResourceGroup, @"images/LevelSelect/stages-pg-bg.png", false);
            meatTexture_ = ResourceManager.Load<Texture>(ResourceGroup, @"images/LevelSelect/meat-score.png", false);
            meatTexture_.ColorKey = Config.Drawing.ColorKey;
            lockTexture_ = ResourceManager.Load<Texture>(ResourceGroup, @"images/LevelSelect/lock.png", false);
            lockTexture_.ColorKey = Config.Drawing.ColorKey;
            unlockTexture_ = ResourceManager.Load<Texture>(ResourceGroup, @"images/LevelSelect/next-region-unlocked.png", true);
            collectMeatTexture_ = ResourceManager.Load<Texture>(ResourceGroup, @"images/LevelSelect/collect-meat-to-unlock.png", true);

            // This must come before UpdateUI, which reads backBtn, nextBtn and levelButtons_.
            CreateButtons();
            UpdateUI();

            if (!AudioManager.IsPlayingBGmusic)
                AudioManager.PlayBGMusic(0);
        }

        public override void OnExit()
        {
            base.OnExit();
            ui.RemoveAllElements();
            // Clearing the list keeps the next OnEnter from adding a second set of buttons.
            levelButtons_.Clear();
            HadJustWinLevel = false;
        }

        public override bool OnMouseDown(MouseEventArgs e)
        {
            if (showUnlockTexture_)
            {
                showUnlockTexture_ = false;
                // The dismissing click is consumed, so it does not also reach a button underneath.
                return true;
            }

            return base.OnMouseDown(e);
        }

        public override void Update(TimeSpan timeElapsed)
        {
            base.Update(timeElapsed);

            if (showUnlockTexture_)
            {
                // Opacity rises by 2 per second, so the fade takes half a second; for example,
                // 0.25 s gives 0.5.
                unlockLevelAlpha_ += (float)(timeElapsed.TotalSeconds * 2);
                if (unlockLevelAlpha_ > 1)
                    unlockLevelAlpha_ = 1;
            }

            if (timerToIncrementMeat_ < 5.0f)
            {
                timerToIncrementMeat_ += (float)timeElapsed.TotalSeconds;
                // Every half second, the first level on the page whose displayed meat lags gains
                // one point, and the timer restarts. Levels with 2 and 1 new meat therefore take
                // about 1.5 s to catch up.
                if (timerToIncrementMeat_ > 0.5f)
                {
                    bool isAnyMeatBeingIncrement = false;

                    for (int i = 0; i < CurrentPage.NumOfLevels; ++i)
                    {
                        if (CurrentPage[i].DisplayedMeatEarned < CurrentPage[i].MeatEarned)
                        {
                            ++CurrentPage[i].DisplayedMeatEarned;
                            timerToIncrementMeat_ = 0;
                            isAnyMeatBeingIncrement = true;
                            break;
                        }
                    }

                    // With nothing left to count, the timer is no longer reset, so it passes 5 and
                    // this block stops until the next OnEnter.
                    if (!isAnyMeatBeingIncrement)
                    {
                        if (IsNextPageLock && CurrentPage.IsNextPageUnlock)
                        {
                            // The unlock fires only after counting finishes, so the lock display
                            // climbs before the banner appears.
                            UnlockNextLevel();
                        }
                        // This runs only after a won level, on the last page, and only once.
                        if (HadJustWinLevel && !showWinScreen_ && CurrentPageNumber == (pages_.Count - 1))
                        {
                            bool AllStagesPerfect = true;
                            for (int i = 0; i < CurrentPage.NumOfLevels; ++i)
                            {
                                // The test passes when every level on the page has nonzero
                                // MeatEarned, not full meat.
                                if (CurrentPage[i].MeatEarned == 0)
                                {
                                    AllStagesPerfect = false;
                                    break;
                                }
                            }
                            if (AllStagesPerfect)
                            {
                                showWinScreen_ = true;
                                PuffComicScreen.Instance.BonusPuffType = PuffType.NORMAL;

                                WolfGameApplication.Instance.AddScreen(PuffComicScreen.Instance);
                            }
                        }
                    }
                }
            }
            if (GameData.IsTestingMenu)
            {
                // In testing mode, the current level launches every 30 Update calls, so the wait
                // depends on the frame rate.
                testingTimer_--;
                if (testingTimer_ <= 0)
                {
                    GameScreen.Instance.CurrentFileName = CurrentLevel.FileName;

                    WolfGameApplication.Instance.SetScreen(GameScreen.Instance);
                    testingTimer_ = 30;
                }
            }
        }
        #endregion

        public void AdvanceNextLevel()
        {
            // Steps to the next level, then to the first level of the next page, then wraps to
            // page 0, level 0. On a 5-level page, level 4 moves to the next page's level 0. The
            // lock state is not checked and UpdateUI is not called here.
            if (CurrentLevelNumber + 1 < CurrentPage.NumOfLevels)
                CurrentLevelNumber++;
            else if (CurrentPageNumber + 1 < pages_.Count)
            {
                CurrentPageNumber++;
                CurrentLevelNumber = 0;
            }
            else
            {
                CurrentPageNumber = 0;
                CurrentLevelNumber = 0;
            }
        }

        void UnlockNextLevel()
        {
            // Enabling the button makes IsNextPageLock false, so Update does not call this again.
            nextBtn.IsEnable = true;
            showUnlockTexture_ = true;
            unlockLevelAlpha_ = 0;
        }

        public override void Draw(TimeSpan timeElapsed)
        {
            base.Draw(timeElapsed);
            if (IsNextPageLock)
            {
                Graphics.DrawTexture(lockTexture_, new Vector2(637, 367));
                // The page's displayed meat is shown here, so the numerator climbs along with the
                // count-up.
                Graphics.DrawText(CurrentPage.DisplayedMeatEarned + "/" + CurrentPage.MeatRequired + " =", yellow,
                    FontManager.Instance.NumberFont, 400, 385);
                Graphics.DrawTexture(meatTexture_, new Vector2(338, 386));
                Graphics.DrawTexture(collectMeatTexture_, new Vector2(400 - collectMeatTexture_.Width / 2, 450));
            }
            if (showUnlockTexture_)
            {
                // The banner is centred on (400, 240), with its alpha byte scaled from
                // unlockLevelAlpha_.
                Graphics.DrawTexture(unlockTexture_, new Vector2(400 - unlockTexture_.Width / 2, 240 - unlockTexture_.Height / 2),
                    new Color(255, 255, 255, (byte)(255 * unlockLevelAlpha_)));
            }

            Graphics.DrawText(CurrentPage.Title, yellow,
                    FontManager.Instance.NumberFont, 400, 5, FontAlignment.Center);
        }

        void UpdateUI()
        {
            FadeTimer = MaxFadeTimer / 2;

            if (CurrentPageNumber == 0)
                backBtn.IsVisible = false;
            else
                backBtn.IsVisible = true;

            // On the last page the next button is hidden, so IsNextPageLock is false there.
            if (CurrentPageNumber == (pages_.Count - 1))
                nextBtn.IsVisible = false;
            else
            {
                nextBtn.IsVisible = true;
                if (CurrentPage.IsNextPageUnlock)
                {
                    nextBtn.IsEnable = true;
                }
                else
                {
                    nextBtn.IsEnable = false;
                }
            }

            for (int i = 0; i < levelButtons_.Count; ++i)
            {
                // Buttons past the page's level count are hidden; the visible ones take their
                // badge flag from the matching level.
                if (i < CurrentPage.NumOfLevels)
                {
                    levelButtons_[i].IsVisible = true;
                    levelButtons_[i].HasBlowBadge = CurrentPage[i].HasBlowBadge;
                }
                else
                {
                    levelButtons_[i].IsVisible = false;
                }
            }
            
            // More than 5 levels gives two rows, and the first row takes the rounded-up half. With
            // 7 levels, numInRow is 4 and the second row gets 3.
            int numOfRows = (pages_[CurrentPageNumber].NumOfLevels > 5) ? 2 : 1;

            int numInRow = (int)Math.Ceiling((double)pages_[CurrentPageNumber].NumOfLevels / numOfRows);
            int width = 96;
            int height = 93;

            int gapX = 40;
            int gapY = 40;

            // Centres the row: with 4 buttons the row is 96·4 + 40·3 = 504 wide, so x starts at
            // (ScreenWidth − 504) / 2.
            int startPosX = (Graphics.ScreenWidth - (width * numInRow + gapX * (numInRow - 1))) / 2;
            int startPosY = 87;
            if (numOfRows == 1)
                startPosY += (height + gapX) / 2;

            for (int i = 0; i < numInRow; ++i)
            {
                int posX = startPosX + i * (width + gapX);
                levelButtons_[i].Position = new Vector2(posX, startPosY);
            }
            if (numOfRows > 1)
            {
                // The second row is centred on its own and uses button indices from numInRow on,
                // so 7 levels place buttons 4 to 6 here.
                int numInSecondRow = (pages_[CurrentPageNumber].NumOfLevels - numInRow);
                startPosX = (Graphics.ScreenWidth - (width * numInSecondRow + gapX * (numInSecondRow - 1))) / 2;
                startPosY = startPosY + height + gapY;
                for (int i = 0; i < numInSecondRow; ++i)
                {
                    int posX = startPosX + i * (width + gapX);
                    levelButtons_[i + numInRow].Position = new Vector2(posX, startPosY);
                }
            }
        }

        #region Buttons
        /// <summary>
        /// Builds the menu, level, back and next buttons. UpdateUI later repositions the level
        /// buttons and sets which are visible.
        /// </summary>
        void CreateButtons()
        {
            returnToMainMenuBtn = new UIButton(new TextureElement(ResourceGroup, @"images/LevelSelect/level-menu-click.png", true),
                new TextureElement(ResourceGroup, @"images/LevelSelect/level-menu.png", true));
            returnToMainMenuBtn.Position = new Vector2(20, 392);
            returnToMainMenuBtn.Click = delegate(object o, MouseEventArgs e)
            {
                // This screen is removed before the main menu is set.
                WolfGameApplication.Instance.RemoveScreen(Instance, true);
                WolfGameApplication.Instance.SetScreen(MainMenuScreen.Instance);
            };
            ui.AddElement(returnToMainMenuBtn);

            int numOfRows = 2;
            int numInRow = 5;
            int width = 96;
            int height = 93;

            int gapX = 40;
            int gapY = 40;

            int startPosX = (Graphics.ScreenWidth - (width * numInRow + gapX * (numInRow - 1))) / 2;
            int startPosY = 87;

            for (int row = 0; row < numOfRows; ++row)
            {
                for (int col = 0; col < numInRow; ++col)
                {
                    // IDs run from 1 to 10 row by row; for example, row 1, column 2 gives 8. The
                    // ID picks the image N.png and level index N − 1.
                    LevelButton button = new LevelButton(row * numInRow + (col + 1));
                    button.Position = new Vector2(startPosX + col * (width + gapX), startPosY + row * (height + gapY));
                    ui.AddElement(button);
                    levelButtons_.Add(button);
                }
            }

            backBtn = new UIButton(new TextureElement(ResourceGroup, @"images/LevelSelect/back.png", true),
                new TextureElement(ResourceGroup, @"images/LevelSelect/back-click.png", true));
            backBtn.Position = new Vector2(120, 386);
            backBtn.Click = delegate(object o, MouseEventArgs e)
            {
                // No bounds check is made because UpdateUI hides back on page 0; next is likewise
                // hidden on the last page.
                CurrentPageNumber--;
                UpdateUI();
            };
            ui.AddElement(backBtn);

            TextureElement nextUpTexture = new TextureElement(ResourceGroup, @"images/LevelSelect/level-next.png", true);
            TextureElement nextDownTexture = new TextureElement(ResourceGroup, @"images/LevelSelect/level-next-click.png", true);
            nextBtn = new UIButton(nextUpTexture, nextDownTexture);
            ui.AddElement(nextBtn);
            nextBtn.Position = new Vector2(529, 386);
            nextBtn.Click = delegate(object o, MouseEventArgs e)
            {
                CurrentPageNumber++;
                UpdateUI();
            };
        }

        /// <summary>
        /// A panel showing a numbered level image, a pressed overlay, three meat slots below it and
        /// an optional badge.
        /// </summary>
        class LevelButton : UIPanel
        {
            bool btnPressed = false;
            public int ID = 0;

            Texture meatIconTexture;
            Texture meatIconEmptyTexture;

            Texture badgeTexture;
            public bool HasBlowBadge = false;

            TextureElement btnUpTexture;
            TextureElement btnDownTexture;

            public LevelButton(int id)
            {
                ID = id;

                badgeTexture = ResourceManager.Load<Texture>(Instance.ResourceGroup, @"images/LevelSelect/batch.png", false);
                badgeTexture.ColorKey = Config.Drawing.ColorKey;
                // Starts true; UpdateUI overwrites it from the page's level.
                HasBlowBadge = true;

                btnUpTexture = new TextureElement(Instance.ResourceGroup, @"images/LevelSelect/" + ID + ".png", true);
                btnDownTexture = new TextureElement(Instance.ResourceGroup, @"images/LevelSelect/level-click.png", true);

                meatIconTexture = ResourceManager.Load<Texture>(Instance.ResourceGroup, @"images/LevelSelect/meat-icon.png", false);
                meatIconEmptyTexture = ResourceManager.Load<Texture>(Instance.ResourceGroup, @"images/LevelSelect/meat-icon-empty.png", false);
                meatIconTexture.ColorKey = Config.Drawing.ColorKey;
                meatIconEmptyTexture.ColorKey = Config.Drawing.ColorKey;

                Width = btnUpTexture.Width;
                // The height includes the row of meat icons below the image.
                Height = btnUpTexture.Height + (meatIconTexture.Height);

                AddTexture("btnUp", btnUpTexture);

                MouseDown = delegate(object o, MouseEventArgs e)
                {
                    // The press state is recorded so that a release only acts if the press began
                    // on this button.
                    btnPressed = true;
                    AddTexture("btnDn", btnDownTexture);
                };

                MouseUp = delegate(object o, MouseEventArgs e)
                {
                    if (btnPressed)
                    {
                        // The ID is 1-based, so ID − 1 is the level index on the current page;
                        // UseEditor then picks the editor or the game.
                        Instance.CurrentLevelNumber = ID - 1;
                        AudioManager.PlayButtonPress();
                        string filename = Instance.CurrentLevel.FileName;

                        if(Instance.UseEditor)
                        {                                
                            LevelEditorScreen.Instance.CurrentFileName = filename;
                            WolfGameApplication.Instance.SetScreen(LevelEditorScreen.Instance); 
                        }
                        else
                        {
                            GameScreen.Instance.CurrentFileName = filename;
                            WolfGameApplication.Instance.SetScreen(GameScreen.Instance);
                        }
                    }
                    // Each release also runs the leave handler, which clears the pressed state and
                    // the overlay.
                    MouseLeave(o, e);
                };

                MouseLeave = delegate(object o, MouseEventArgs e)
                {
                    btnPressed = false;
                    RemoveTexture("btnDn");
                };
            }

            public override void Draw(TimeSpan timeElapsed)
            {
                base.Draw(timeElapsed);

                // Reads the displayed count, so the icons fill in as Update counts up; a count of
                // 2 draws two full slots and one empty.
                int meat = Instance.CurrentPage[ID - 1].DisplayedMeatEarned;

                for (int i = 0; i < 3; ++i)
                {
                    if (i < meat) 
                        Graphics.DrawTexture(meatIconTexture, Position + new Vector2(i * meatIconTexture.Width + 15, 90));
                    else
                        Graphics.DrawTexture(meatIconEmptyTexture, Position + new Vector2(i * meatIconTexture.Width + 15, 90));
                }

                if (HasBlowBadge)
                {
                    // The badge sits in the button's top-right corner.
                    Graphics.DrawTexture(badgeTexture, Position + new Vector2(Width - badgeTexture.Width, 0));
                }
            }
        }
        #endregion
    }
}
