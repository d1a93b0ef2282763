/*
 * Runs the level editor screen. While editing, input goes to two swappable tool panels plus one
 * panel that is always present, and clicks on the world select, place, drag and snap entities or
 * reshape the wind vector. While simulating, updates and input pass to the base game screen
 * instead. Most editing state flows through SelectedBody, whose setter handles tinting and decides
 * whether the next drag moves the body. Starting a simulation saves the level to a temp file and
 * stopping reloads it, so play never alters the edited layout. Init builds the context menu, while
 * OnEnter rebuilds every panel and OnExit empties them, so panels are not duplicated across
 * visits.
 */
namespace wolfpuff
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using System.Windows.Forms;

	using TDMaths;
	using TDCore;
	using TDGUI;

	using TDWM6;

	using MouseEventArgs = TDCore.MouseEventArgs;
	using MouseEventHandler = TDCore.MouseEventHandler;

	class LevelEditorScreen : GameScreen
	{
		/// <summary>
		/// Single shared instance. The constructor takes no arguments, so all setup happens in Init
		/// and OnEnter.
		/// </summary>
		public static readonly LevelEditorScreen Instance = new LevelEditorScreen();

		private WorldEntity SelectedBody
		{
			get
			{
				return selectedBody_;
			}
			// Assigning a different entity, or null, restores the old body's marker tint (focus
			// before random before plain), tints the new one red and cancels dragging. Assigning
			// the body that is already selected instead arms dragging, so a first click on a body
			// selects it and a second click starts a move. Assigning null when nothing is selected
			// changes nothing.
			set
			{
				if (selectedBody_ != value)
				{
					if (selectedBody_ != null)
					{
						if (selectedBody_.IsFocus)
						{
							selectedBody_.Quad.Tint = Color.Blue;
						}
						else if (selectedBody_.IsRandom)
						{
							selectedBody_.Quad.Tint = Color.Green;
						}
						else
						{
							selectedBody_.Quad.Tint = Color.White;
						}
					}

					if (value != null)
					{
						value.Quad.Tint = new Color(255, 0, 0);
					}

					selectedBody_ = value;
					moveSelectedBody_ = false;
				}
				else if(selectedBody_ != null)
				{
					moveSelectedBody_ = true;
				}
			}
		}

		/// <summary>
		/// Reserved file names. CurrentSaveFile and SaveScreenShotInDir compare against them by
		/// exact string, and tempFile holds the level while a simulation runs.
		/// </summary>
		string quickSaveFile = "quicksave.lvl";
		string tempFile = "temp.lvl";
		/// <summary>
		/// Target of File &gt; Save. It stays null until a non-reserved level name is loaded or
		/// saved; until then, Save opens the file form instead.
		/// </summary>
		string currentSaveFile_;
		
		/// <summary>
		/// Set on any press and cleared on release. With no selection, it turns a drag into
		/// horizontal scrolling in OnMouseMove.
		/// </summary>
		bool IsMouseDown;

		/// <summary>
		/// While true, Update, Draw and mouse input are routed to the base game screen.
		/// </summary>
		bool simulateLevel_ = false;
		/// <summary>
		/// Snap step in world units for dragged bodies. The grid button toggles it between 5 and
		/// 10.
		/// </summary>
		private int gridLevel_ = 5;

		/// <summary>
		/// Rotation in degrees, kept in [0, 360) by the rotate handlers. It is applied to new
		/// building parts and barrels and shown on the tool buttons in radians.
		/// </summary>
		float itemRotation = 0.0f;
		BuildingMaterial selectedBuildingType = null;
		int selectedBuildingIndex = 0;
		PigType selectedPigType = null;
		int selectedPigIndex = 0;
		/// <summary>
		/// Bonus puff given to each new building part. Pigs and barrels do not take it.
		/// </summary>
		PuffType bonusPuff = PuffType.NORMAL;

		UIManager uiMain_ = new UIManager();

		UIManager ui1_ = new UIManager();
		UIManager ui2_ = new UIManager();
		/// <summary>
		/// Points at ui1_ (placement tools) or ui2_ (scroll arrows and wolf bonus puff slots). Only
		/// the current one is updated, drawn and fed input, while uiMain_ always is.
		/// </summary>
		UIManager currentUI_ = null;

		/// <summary>
		/// Both collections hold the same six buttons. The array is indexed to load the wolf's
		/// puffs, and the list is walked in order to save them.
		/// </summary>
		List<BonusPuffButton> bonusPuffList = new List<BonusPuffButton>();
		BonusPuffButton[] bonusPuffButtons_ = null;

		LevelSelectForm levelSelectForm = new LevelSelectForm();

		WorldEntity selectedBody_ = null;
		/// <summary>
		/// When true, mouse moves drag SelectedBody. It is set by a second click on the selected
		/// body or by a place button, and cleared on every mouse up.
		/// </summary>
		bool moveSelectedBody_;
		/// <summary>
		/// Unsnapped drag position in world units. Deltas accumulate here, so moves smaller than
		/// one grid step are not lost to snapping.
		/// </summary>
		Vector2 selectedBodyPosition;
		
		/// <summary>
		/// Set when a press lands within 50 world units of the wolf. While it is held, mouse moves
		/// set the wind from the wolf toward the pointer.
		/// </summary>
		bool changingWindVelocity = false;

		private ContextMenu menu_ = new ContextMenu();

		/// <summary>
		/// Adds a submenu item under parent. The overload below adds a top-level item to menu_.
		/// </summary>
		private MenuItem CreateContextMenuItem(string name, MenuItem parent)
		{
			MenuItem item = new MenuItem();
			item.Text = name;
			parent.MenuItems.Add(item);

			return item;
		}

		private MenuItem CreateContextMenuItem(string name)
		{
			MenuItem item = new MenuItem();
			item.Text = name;
			menu_.MenuItems.Add(item);

			return item;
		}

		/// <summary>
		/// Builds the context menu that OpenMainMenu shows, wiring each item to an anonymous
		/// handler. Panels are not created here, because OnEnter recreates them on every visit.
		/// </summary>
		public override void Init(ApplicationBase game)
		{
			base.Init(game);

			ShowTextRiser = false;

			// ui1_ holds the placement tools, so editing starts with them showing.
			currentUI_ = ui1_;

			{
				CreateContextMenuItem("Run").Click
					+= delegate(object o, EventArgs e)
						{
							ToggleSimulation();
						};

				MenuItem quickMenu = CreateContextMenuItem("Quick");
				CreateContextMenuItem("Load", quickMenu).Click
					+= delegate(object o, EventArgs e)
						{
							LoadLevel(quickSaveFile);
						};
				CreateContextMenuItem("Save", quickMenu).Click
					+= delegate(object o, EventArgs e)
						{
							SaveLevel(quickSaveFile, true);
						};

				MenuItem fileMenu = CreateContextMenuItem("File");
				CreateContextMenuItem("New", fileMenu).Click
					+= delegate(object o, EventArgs e)
						{
							LoadLevel(null);
						};
				CreateContextMenuItem("Open", fileMenu).Click
					+= delegate(object o, EventArgs e)
						{
							levelSelectForm.IsOpenFile = true;
							levelSelectForm.Show();
						};
				// Saves straight to the current file when one is known; otherwise it falls back to
				// the same form as Save As.
				CreateContextMenuItem("Save", fileMenu).Click
					+= delegate(object o, EventArgs e)
						{
							if (currentSaveFile_ != null)
							{
								SaveLevel(currentSaveFile_, true);
							}
							else
							{
								levelSelectForm.IsOpenFile = false;
								levelSelectForm.Show();
							}
						};
				CreateContextMenuItem("Save As", fileMenu).Click
					+= delegate(object o, EventArgs e)
						{
							levelSelectForm.IsOpenFile = false;
							levelSelectForm.Show();
						};

				MenuItem selectedMenu = CreateContextMenuItem("Selected");
				// Flipping focus or random recomputes the tint from both flags, blue before green
				// before white. This replaces the red selection tint on the body.
				CreateContextMenuItem("Toggle Focus", selectedMenu).Click
					+= delegate(object o, EventArgs e)
						{
							if (selectedBody_ != null)
							{
								selectedBody_.IsFocus = !selectedBody_.IsFocus;

								if (selectedBody_.IsFocus)
								{
									selectedBody_.Quad.Tint = Color.Blue;
								}
								else if (selectedBody_.IsRandom)
								{
									selectedBody_.Quad.Tint = Color.Green;
								}
								else
								{
									selectedBody_.Quad.Tint = Color.White;
								}
							}
						};
				CreateContextMenuItem("Toggle Random", selectedMenu).Click
					+= delegate(object o, EventArgs e)
						{
							if (selectedBody_ != null)
							{
								selectedBody_.IsRandom = !selectedBody_.IsRandom;

								if (selectedBody_.IsFocus)
								{
									selectedBody_.Quad.Tint = Color.Blue;
								}
								else if (selectedBody_.IsRandom)
								{
									selectedBody_.Quad.Tint = Color.Green;
								}
								else
								{
									selectedBody_.Quad.Tint = Color.White;
								}
							}
						};
				MenuItem moveMenu = CreateContextMenuItem("Move", selectedMenu);
				// Nudges the selected body by one world unit, without grid snapping or the ground
				// and left-edge checks that OnMouseUp applies after a drag.
				CreateContextMenuItem("Left", moveMenu).Click
					+= delegate(object o, EventArgs e)
						{
							if (selectedBody_ != null)
							{
								selectedBody_.Position += new Vector2(-1.0f, 0.0f);
							}
						};
				CreateContextMenuItem("Right", moveMenu).Click
					+= delegate(object o, EventArgs e)
						{
							if (selectedBody_ != null)
							{
								selectedBody_.Position += new Vector2(1.0f, 0.0f);
							}
						};

				MenuItem moreMenu = CreateContextMenuItem("More");
				CreateContextMenuItem("Run Physics", moreMenu).Click
					+= delegate(object o, EventArgs e)
						{
							// Steps the world ten times at 300 ms each, about three seconds of
							// simulated time, without entering simulation mode. The settled
							// positions therefore stay in the edited level.
							for (int i = 0; i < 10; i++)
							{
								world_.Update(TimeSpan.FromMilliseconds(300.0));
							}
						};
				CreateContextMenuItem("Select Levels", moreMenu).Click
					+= delegate(object o, EventArgs e)
						{
							WolfGameApplication.Instance.SetScreen(LevelSelectScreen.Instance);
						};
				CreateContextMenuItem("Settings", moreMenu).Click
					+= delegate(object o, EventArgs e)
						{
							// Modal dialog, disposed as soon as it closes.
							LevelEditorSettingsForm form = new LevelEditorSettingsForm();
							form.ShowDialog();
							form.Dispose();
						};
				CreateContextMenuItem("Reset Options", moreMenu).Click
					+= delegate(object o, EventArgs e)
						{
							// Wipes all stored options, keeps the editor flag on and sets the base
							// screen's loadModeSelectionScreen.
							GameData.Option.Clear();
							GameData.Option.SetBool("editor", true);
							loadModeSelectionScreen = true;
						};
				CreateContextMenuItem("View Credits", moreMenu).Click
					+= delegate(object o, EventArgs e)
						{
							WolfGameApplication.Instance.SetScreen(CreditsScreen.Instance);
						};
				CreateContextMenuItem("Generate all level screenshots", moreMenu).Click
					+= delegate(object o, EventArgs e)
						{
							// Walks the Level folder under the application path and saves a
							// screenshot for every level found there.
							SaveScreenShotInDir(System.IO.Path.Combine(ApplicationBase.Path, "Level"));
						};

				CreateContextMenuItem("Exit").Click
					+= delegate(object o, EventArgs e)
						{
							// Button2 (No) is the default, so pressing Enter does not exit.
							DialogResult result = MessageBox.Show(
								"Do you want to exit Editor.",
								"Exit Program",
								MessageBoxButtons.YesNo,
								MessageBoxIcon.Warning,
								MessageBoxDefaultButton.Button2);

							if (result == DialogResult.Yes)
							{
								WolfGameApplication.Instance.Terminate();
							}
						};
			}
		}

		/// <summary>
		/// Recursively loads every .lvl file in dirName and its subfolders, except the two reserved
		/// names, and writes a PNG for each. Each load replaces the current world, so the editor is
		/// left on the last level found. The camera X is set 750 left of the rightmost object and
		/// restored afterwards. Example: rightmost object at 2000 puts the camera at 1250.
		/// </summary>
		public void SaveScreenShotInDir(string dirName)
		{
			foreach (string fileName in System.IO.Directory.GetFiles(dirName, "*.lvl"))
			{
				string shortFileName = System.IO.Path.GetFileName(fileName);
				if (shortFileName != tempFile && shortFileName != quickSaveFile)
				{
					LoadLevel(fileName);

					Vector3 oldCameraPos = world_.CameraPos;

					world_.CameraPos = new Vector3(world_.CalculateRightMostObjectPosition()-750.0f, oldCameraPos.Y, oldCameraPos.Z);

					SaveScreenShot(fileName);

					world_.CameraPos = oldCameraPos;
				}
			}

			foreach (string dir in System.IO.Directory.GetDirectories(dirName))
			{
				SaveScreenShotInDir(dir);
			}
		}

		/// <summary>
		/// base.Draw is called non-virtually, so this class's panels, text and lines are skipped.
		/// base.DrawGUIOverlay draws the overlay that this class hides while editing. The frame is
		/// presented and saved as a PNG at the level's path with its extension replaced.
		/// </summary>
		public void SaveScreenShot(string fileName)
		{
			string fullFileName = World.GetLevelFilePath(fileName);
			base.Draw(TimeSpan.FromMilliseconds(0));
			base.DrawGUIOverlay(TimeSpan.FromMilliseconds(0));
			ToolKit.Graphics.Present();
			ToolKit.Graphics.SaveScreenShot(System.IO.Path.ChangeExtension(fullFileName, "png"));
		}

		/// <summary>
		/// Creates all panels and textures afresh on each entry and lays out the groups: placement
		/// and right-column buttons on ui1_, arrows and six puff slots on ui2_, and the menu and
		/// swap buttons on uiMain_. The final calls depend on this order. Both Switch methods need
		/// every place button to hold a pic texture before UpdateUIRotation reads it, and
		/// UpdateBonusPuffButtons needs the slots created just before it.
		/// </summary>
		public override void OnEnter()
		{
			base.OnEnter();

			placeLongStickBtn = new UIPanel();
			placeShortStickBtn = new UIPanel();
			placeSquareBtn = new UIPanel();
			placeTriangleBtn = new UIPanel();
			placeCircleBtn = new UIPanel();
			placePigBtn = new UIPanel();
			placeBarrelBtn = new UIPanel();
			switchBonusBtn = new UIPanel();
			rotateBtnCW = new UIPanel();
			rotateBtnCCW = new UIPanel();
			wolfBreathBtn = new UIPanel();
			switchBuildingTypeBtn = new UIPanel();
			trashBtn = new UIPanel();
			
			pigTexture = new TextureElement(ResourceGroup, Config.IngameImageFolderName + "pig" + ".png", Config.Drawing.ColorKey);
			pigTexture.DrawRotated = true;
			barrelTexture = new TextureElement(ResourceGroup, Config.IngameImageFolderName + "barrel" + ".png", Config.Drawing.ColorKey);
			barrelTexture.DrawRotated = true;
			chillyTexture = new TextureElement(ResourceGroup, Config.IngameImageFolderName + "chilly" + ".png", Config.Drawing.ColorKey);
			chillyTexture.DrawRotated = true;
			icecreamTexture = new TextureElement(ResourceGroup, Config.IngameImageFolderName + "icecream" + ".png", Config.Drawing.ColorKey);
			icecreamTexture.DrawRotated = true;
			onionTexture = new TextureElement(ResourceGroup, Config.IngameImageFolderName + "onion" + ".png", Config.Drawing.ColorKey);
			onionTexture.DrawRotated = true;

			// Initial selections. The two Switch calls at the end advance both indices by one, so
			// the first tools offered are the entries after these.
			selectedBuildingType = BuildingMaterial.GetBuildingMaterial(selectedBuildingIndex);
			selectedPigType = PigType.GetPigType(selectedPigIndex);

			baseTexture = new TextureElement(ResourceGroup, Config.LevelEditorImageFolderName + "button-bg.png", true);
			baseClickTexture = new TextureElement(ResourceGroup, Config.LevelEditorImageFolderName + "button-bg-click.png", true);
			
			rotateTextureCW = new TextureElement(ResourceGroup, Config.LevelEditorImageFolderName + "rotate.png", true);
			rotateClickTextureCW = new TextureElement(ResourceGroup, Config.LevelEditorImageFolderName + "rotate_click.png", true);
			rotateTextureCCW = new TextureElement(ResourceGroup, Config.LevelEditorImageFolderName + "rotate.png", true);
			rotateClickTextureCCW = new TextureElement(ResourceGroup, Config.LevelEditorImageFolderName + "rotate_click.png", true);
			
			trashTexture = new TextureElement(ResourceGroup, Config.LevelEditorImageFolderName + "bin.png", true);
			trashClickTexture = new TextureElement(ResourceGroup, Config.LevelEditorImageFolderName + "bin-click.png", true);
			
			switchBuildingTypeTexture = new TextureElement(ResourceGroup, Config.LevelEditorImageFolderName + "switchmaterial.png", true);
			switchBuildingTypeClickTexture = new TextureElement(ResourceGroup, Config.LevelEditorImageFolderName + "switchmaterial-click.png", true);

			currTextureSet = BuildingTextureSet.STRAW_TEXTURE_SET;

			int btnWidth = ((int)baseTexture.Width);
			int btnHeight = ((int)baseTexture.Height);

			// Left column: button n sits at y = 5 + n * (btnHeight + 4). For a 60-pixel-high
			// texture, that gives 5, 69, 133 and so on.
			int paddingX = 0;
			int paddingY = 5;
			int btnPadding = 4;

			placeLongStickBtn.AddTexture("base", baseTexture);
			placeLongStickBtn.Width = btnWidth;
			placeLongStickBtn.Height = btnHeight;
			placeLongStickBtn.Position = new Vector2(paddingX, paddingY);
			placeLongStickBtn.MouseDown = new MouseEventHandler(this.PlaceLongStick);
			ui1_.AddElement(placeLongStickBtn);

			placeShortStickBtn.AddTexture("base", baseTexture);
			placeShortStickBtn.Width = btnWidth;
			placeShortStickBtn.Height = btnHeight;
			placeShortStickBtn.Position = new Vector2(paddingX, paddingY + btnPadding + btnHeight);
			placeShortStickBtn.MouseDown = new MouseEventHandler(this.PlaceShortStick);
			ui1_.AddElement(placeShortStickBtn);

			placeSquareBtn.AddTexture("base", baseTexture);
			placeSquareBtn.Width = btnWidth;
			placeSquareBtn.Height = btnHeight;
			placeSquareBtn.Position = new Vector2(paddingX, paddingY + (btnPadding + btnHeight) * 2);
			placeSquareBtn.MouseDown = new MouseEventHandler(this.PlaceSquare);
			ui1_.AddElement(placeSquareBtn);

			placeTriangleBtn.AddTexture("base", baseTexture);
			placeTriangleBtn.Width = btnWidth;
			placeTriangleBtn.Height = btnHeight;
			placeTriangleBtn.Position = new Vector2(paddingX, paddingY + (btnPadding + btnHeight) * 3);
			placeTriangleBtn.MouseDown = new MouseEventHandler(this.PlaceTriangle);
			ui1_.AddElement(placeTriangleBtn);

			placeCircleBtn.AddTexture("base", baseTexture);
			placeCircleBtn.Width = btnWidth;
			placeCircleBtn.Height = btnHeight;
			placeCircleBtn.Position = new Vector2(paddingX, paddingY + (btnPadding + btnHeight) * 4);
			placeCircleBtn.MouseDown = new MouseEventHandler(this.PlaceCircle);
			ui1_.AddElement(placeCircleBtn);

			placePigBtn.AddTexture("base", baseTexture);
			placePigBtn.AddTexture("pic", pigTexture);
			placePigBtn.Width = btnWidth;
			placePigBtn.Height = btnHeight;
			placePigBtn.Position = new Vector2(paddingX, paddingY + (btnPadding + btnHeight) * 5);
			placePigBtn.MouseDown = new MouseEventHandler(this.PlacePig);
			ui1_.AddElement(placePigBtn);

			placeBarrelBtn.AddTexture("base", baseTexture);
			placeBarrelBtn.AddTexture("pic", barrelTexture);
			placeBarrelBtn.Width = btnWidth;
			placeBarrelBtn.Height = btnHeight;
			placeBarrelBtn.Position = new Vector2(paddingX, paddingY + (btnPadding + btnHeight) * 6);
			placeBarrelBtn.MouseDown = new MouseEventHandler(this.PlaceBarrel);
			ui1_.AddElement(placeBarrelBtn);

			switchBonusBtn.AddTexture("base", baseTexture);
			switchBonusBtn.Width = btnWidth;
			switchBonusBtn.Height = btnHeight;
			// Sits 80 pixels right of the placement column and picks the bonus puff for new
			// building parts.
			switchBonusBtn.Position = new Vector2(paddingX + 80, paddingY);
			switchBonusBtn.Click = new MouseEventHandler(this.SwitchBonus);
			ui1_.AddElement(switchBonusBtn);

			// Right-column buttons all take the rotate texture's size and stack down from the
			// screen's right edge, at the same 4-pixel gap as the left column.
			int textureWidth = ((int)rotateTextureCW.Width);
			int textureHeight = ((int)rotateTextureCW.Height);

			rotateBtnCW.AddTexture("base", rotateTextureCW);
			rotateBtnCW.Width = textureWidth;
			rotateBtnCW.Height = textureHeight;
			rotateBtnCW.Position = new Vector2((float)ToolKit.Graphics.ScreenWidth - textureWidth - paddingX, paddingY);
			rotateBtnCW.Click = new MouseEventHandler(this.RotateBuildingPartCW);
			ui1_.AddElement(rotateBtnCW);

			rotateBtnCCW.AddTexture("base", rotateTextureCCW);
			rotateBtnCCW.Width = textureWidth;
			rotateBtnCCW.Height = textureHeight;
			rotateBtnCCW.Position = new Vector2((float)ToolKit.Graphics.ScreenWidth - textureWidth - paddingX, paddingY + (btnPadding + textureHeight));
			rotateBtnCCW.Click = new MouseEventHandler(this.RotateBuildingPartCCW);
			ui1_.AddElement(rotateBtnCCW);

			switchBuildingTypeBtn.AddTexture("base", switchBuildingTypeTexture);
			switchBuildingTypeBtn.Width = textureWidth;
			switchBuildingTypeBtn.Height = textureHeight;
			switchBuildingTypeBtn.Position = new Vector2((float)ToolKit.Graphics.ScreenWidth - textureWidth - paddingX, paddingY + 2 * (btnPadding + textureHeight));
			// One button cycles both the building material and the pig type.
			switchBuildingTypeBtn.Click = delegate(object o, MouseEventArgs e)
			{
				SwitchBuildingType();
				SwitchPigType();
			};
			ui1_.AddElement(switchBuildingTypeBtn);

			trashBtn.AddTexture("base", trashTexture);
			trashBtn.Width = textureWidth;
			trashBtn.Height = textureHeight;
			trashBtn.Position = new Vector2((float)ToolKit.Graphics.ScreenWidth - textureWidth - paddingX, paddingY + 3 * (btnPadding + textureHeight));
			trashBtn.MouseUp = delegate(object o, MouseEventArgs e)
				{
					// Removes the entity from the world, then clears the selection through the
					// setter, which restores its tint first.
					if (SelectedBody != null)
					{
						world_.RemoveEntity(SelectedBody);
						SelectedBody = null;
					}
				};
			ui1_.AddElement(trashBtn);

			{
				UIButton button = CreateButton(ui1_, baseTexture, textureWidth, textureHeight,
					(float)ToolKit.Graphics.ScreenWidth - textureWidth - paddingX, paddingY + 4 * (btnPadding + textureHeight));

				button.Text = gridLevel_.ToString();
				button.Click += delegate(object o, MouseEventArgs args)
				{
					// Toggles the snap step and shows it on the button. Any value other than 5
					// goes back to 5.
					if (gridLevel_ == 5)
					{
						gridLevel_ = 10;
					}
					else
					{
						gridLevel_ = 5;
					}

					button.Text = gridLevel_.ToString();
				};
			}

			UIButton leftButton = null;
			{
				UIButton button = CreateButton(ui2_, baseTexture, textureWidth, textureHeight,
					0, 0);

				button.Text = "<";
				button.Click += delegate(object o, MouseEventArgs args)
				{
					// Passes -10, 0 to MoveAllWorldEntity on each click; the right arrow passes
					// +10.
					world_.MoveAllWorldEntity(-10.0f, 0.0f);
				};
				leftButton = button;
			}

			{
				UIButton oldButton = leftButton;
				// Placed directly right of the left arrow, at the same height.
				UIButton button = CreateButton(ui2_, baseTexture, textureWidth, textureHeight,
					oldButton.Position.X + oldButton.Width, oldButton.Position.Y);

				button.Text = ">";
				button.Click += delegate(object o, MouseEventArgs args)
				{
					world_.MoveAllWorldEntity(10.0f, 0.0f);
				};
			}

			UIButton mainMenuButton = null;
			{
				TextureElement pressedTexture = new TextureElement(ResourceGroup, Config.IngameImageFolderName + "round-mainmenu-click.png", true);
				TextureElement texture = new TextureElement(ResourceGroup, Config.IngameImageFolderName + "round-mainmenu.png", true);

				UIButton button = new UIButton(texture, pressedTexture);
				// Anchored 7 pixels in from the bottom-right corner; a click opens the context
				// menu.
				button.Position = new Vector2(ToolKit.Graphics.ScreenWidth - texture.Width - 7, ToolKit.Graphics.ScreenHeight - texture.Height - 7);
				button.Click = new MouseEventHandler(this.OpenMainMenu);
				uiMain_.AddElement(button);
				mainMenuButton = button;
			}

			{
				UIButton oldButton = mainMenuButton;
				// Sits just left of the menu button and flips currentUI_ between ui1_ and ui2_.
				UIButton button = CreateButton(uiMain_, baseTexture, textureWidth, textureHeight,
					oldButton.Position.X - textureWidth, oldButton.Position.Y);

				button.Text = "M";
				button.Click
					+= delegate(object o, MouseEventArgs args)
					{
						currentUI_ = currentUI_ == ui1_ ? ui2_ : ui1_;
					};
			}

			// The base screen's pause button is not offered in the editor.
			ui.RemoveElement(PauseBtn);

			CreateWolfBonusPuffOptions();

			SwitchBuildingType();
			SwitchPigType();
			// Only a non-reserved name becomes the File > Save target.
			CurrentSaveFile = CurrentFileName;

			ShowTextRiser = false;

			UpdateBonusPuffButtons();
		}

		public override void OnExit()
		{
			// Emptying the three managers pairs with OnEnter, which adds freshly made elements
			// each time.
			base.OnExit();

			ui1_.RemoveAllElements();
			ui2_.RemoveAllElements();
			uiMain_.RemoveAllElements();
		}

		/// <summary>
		/// Uses one texture for both normal and pressed states and labels the button in white with
		/// the number font. The button is added to manager before it is returned, so callers only
		/// set text and handlers.
		/// </summary>
		private UIButton CreateButton(UIManager manager, TextureElement texture, float width, float height,
			float x, float y)
		{
			UIButton button = new UIButton(texture, texture);
			button.Width = width;
			button.Height = height;
			button.Position = new Vector2(x, y);
			button.Font = FontManager.Instance.NumberFont;
			button.TextColor = Color.White;
			manager.AddElement(button);

			return button;
		}

		private void OpenMainMenu(object sender, MouseEventArgs args)
		{
			// The menu appears at fixed form coordinates (800, 480), not at the click position.
			menu_.Show(FormBase.Instance, new System.Drawing.Point(800, 480));
		}

		private UIPanel placeLongStickBtn;
		private UIPanel placeShortStickBtn;
		private UIPanel placeSquareBtn;
		private UIPanel placeTriangleBtn;
		private UIPanel placeCircleBtn;
		private UIPanel placePigBtn;
		private UIPanel placeBarrelBtn;

		private UIPanel switchBonusBtn;

		TextureElement baseTexture;
		TextureElement baseClickTexture;

		TextureElement pigTexture;
		TextureElement barrelTexture;

		UIPanel rotateBtnCW;
		UIPanel rotateBtnCCW;
		TextureElement rotateTextureCW;
		TextureElement rotateClickTextureCW;
		TextureElement rotateTextureCCW;
		TextureElement rotateClickTextureCCW;

		TextureElement chillyTexture;
		TextureElement icecreamTexture;
		TextureElement onionTexture;

		UIPanel switchBuildingTypeBtn;
		TextureElement switchBuildingTypeTexture;
		TextureElement switchBuildingTypeClickTexture;

		UIPanel trashBtn;
		TextureElement trashTexture;
		TextureElement trashClickTexture;

		UIPanel wolfBreathBtn;

		Vector2 prevMousePos;

		BuildingTextureSet currTextureSet;

		/// <summary>
		/// Copies the wolf's bonus puffs into the slots by index, resetting each slot to NORMAL
		/// first so slots past the end of the list come out empty. Puffs beyond the sixth are not
		/// shown. Example: puffs [FIRE, ICE] give FIRE, ICE and four empty slots. Needs
		/// bonusPuffButtons_ already built.
		/// </summary>
		void UpdateBonusPuffButtons()
		{
			for (int i = 0; i < bonusPuffButtons_.Length; i++)
			{
				bonusPuffButtons_[i].BonusPuff = PuffType.NORMAL;
				if (i < world_.Wolf.BonusPuffs.Count)
				{
					bonusPuffButtons_[i].BonusPuff = world_.Wolf.BonusPuffs[i];
				}
				UpdateBonusPuffBtnPic(bonusPuffButtons_[i]);
			}
		}

		/// <summary>
		/// Builds six slot buttons on ui2_, 63 pixels apart at y = 400. Each handler captures its
		/// own loop-local button, so a click cycles only that slot.
		/// </summary>
		void CreateWolfBonusPuffOptions()
		{
			bonusPuffList.Clear();

			bonusPuffButtons_ = new BonusPuffButton[6];

			for (int i = 0; i < bonusPuffButtons_.Length; i++)
			{
				BonusPuffButton bonusPuffBtn = new BonusPuffButton();
				bonusPuffButtons_[i] = bonusPuffBtn;
				bonusPuffBtn.AddTexture("base", baseTexture);
				bonusPuffBtn.Width = baseTexture.Width;
				bonusPuffBtn.Height = baseTexture.Height;
				bonusPuffBtn.Position = new Vector2(63 * i, 400.0f);
				bonusPuffBtn.MouseUp = delegate(object o, MouseEventArgs e)
					{
						NextBonusPuffOption(bonusPuffBtn);
					};
				ui2_.AddElement(bonusPuffBtn);
				bonusPuffList.Add(bonusPuffBtn);
			}
		}

		private class BonusPuffButton : UIPanel
		{
			public PuffType BonusPuff;
		}

		/// <summary>
		/// Advances to the next pig type, wrapping to 0 after the last: with three types, index 2
		/// becomes 0. It then puts that type's normal texture on the pig button and reapplies the
		/// current rotation.
		/// </summary>
		void SwitchPigType()
		{
			selectedPigIndex++;
			selectedPigIndex %= PigType.Count();
			selectedPigType = PigType.GetPigType(selectedPigIndex);

			currTextureSet = selectedBuildingType.TextureSet;

			TextureElement pigPicture = new TextureElement(selectedPigType.NormalTexture);
			pigPicture.DrawRotated = true;

			placePigBtn.RemoveTexture("pic");
			placePigBtn.AddTexture("pic", pigPicture);

			UpdateUIRotation();
		}

		/// <summary>
		/// Advances the material index with wraparound, then swaps the pic on each of the five
		/// shape buttons for textures from the new material's set. Removing before adding keeps one
		/// pic per button, and UpdateUIRotation makes the new pictures show the current rotation.
		/// </summary>
		void SwitchBuildingType()
		{
			selectedBuildingIndex++;
			selectedBuildingIndex %= BuildingMaterial.Count();
			selectedBuildingType = BuildingMaterial.GetBuildingMaterial(selectedBuildingIndex);

			currTextureSet = selectedBuildingType.TextureSet;

			placeLongStickBtn.RemoveTexture("pic");
			placeShortStickBtn.RemoveTexture("pic");
			placeSquareBtn.RemoveTexture("pic");
			placeTriangleBtn.RemoveTexture("pic");
			placeCircleBtn.RemoveTexture("pic");

			TextureElement tempLongStick = new TextureElement(currTextureSet.LONG_STICK_TEXTURE);
			tempLongStick.DrawRotated = true;
			TextureElement tempShortStick = new TextureElement(currTextureSet.SHORT_STICK_TEXTURE);
			tempShortStick.DrawRotated = true;
			TextureElement tempSquare = new TextureElement(currTextureSet.SQUARE_TEXTURE);
			tempSquare.DrawRotated = true;
			TextureElement tempTriangle = new TextureElement(currTextureSet.TRIANGLE_TEXTURE);
			tempTriangle.DrawRotated = true;
			TextureElement tempCircle = new TextureElement(currTextureSet.CIRCLE_TEXTURE);
			tempCircle.DrawRotated = true;

			placeLongStickBtn.AddTexture("pic", tempLongStick);
			placeShortStickBtn.AddTexture("pic", tempShortStick);
			placeSquareBtn.AddTexture("pic", tempSquare);
			placeTriangleBtn.AddTexture("pic", tempTriangle);
			placeCircleBtn.AddTexture("pic", tempCircle);

			UpdateUIRotation();
		}

		/// <summary>
		/// Cycles the slot by integer value plus one, modulo 4, so value 3 wraps to 0. SaveLevel
		/// skips slots left on NORMAL.
		/// </summary>
		void NextBonusPuffOption(BonusPuffButton btn)
		{
			btn.BonusPuff = btn.BonusPuff + 1;
			btn.BonusPuff = (PuffType)((int)btn.BonusPuff % 4);

			UpdateBonusPuffBtnPic(btn);
		}

		/// <summary>
		/// NORMAL, and any value not listed, leaves the slot with no picture.
		/// </summary>
		void UpdateBonusPuffBtnPic(BonusPuffButton btn)
		{
			btn.RemoveTexture("pic");

			switch (btn.BonusPuff)
			{
				case PuffType.SMELLY:
				{
					btn.AddTexture("pic", onionTexture);
					break;
				}
				case PuffType.FIRE:
				{
					btn.AddTexture("pic", chillyTexture);
					break;
				}
				case PuffType.ICE:
				{
					btn.AddTexture("pic", icecreamTexture);
					break;
				}
				case PuffType.NORMAL:
				{
					break;
				}
			}
		}
		
		/// <summary>
		/// Same cycle as NextBonusPuffOption, applied to the puff for new building parts. The old
		/// pic is removed first and is not replaced for NORMAL.
		/// </summary>
		void SwitchBonus(object sender, MouseEventArgs args)
		{
			switchBonusBtn.RemoveTexture("pic");

			bonusPuff += 1;
			bonusPuff = (PuffType)((int)bonusPuff % 4);

			switch (bonusPuff)
			{
				case PuffType.SMELLY:
				{
					switchBonusBtn.AddTexture("pic", onionTexture);
					break;
				}
				case PuffType.FIRE:
				{
					switchBonusBtn.AddTexture("pic", chillyTexture);
					break;
				}
				case PuffType.ICE:
				{
					switchBonusBtn.AddTexture("pic", icecreamTexture);
					break;
				}
			}
		}

		/// <summary>
		/// The click X is shifted by the camera X into world space, while args.Y is used as given.
		/// Example: camera X 1200 and click X 150 place the part at 1350. The setter selects the
		/// part, and moveSelectedBody_ is then forced on so the same press can drag it straight
		/// away.
		/// </summary>
		void PlaceLongStick(object sender, MouseEventArgs args)
		{
			BuildingPart part = world_.CreateBuildingPart((int)world_.CameraPos.X + args.X, args.Y, itemRotation,
				selectedBuildingType, BuildingPartType.LONG_STICK);
			part.BonusPuff = bonusPuff;
			SelectedBody = part;

			moveSelectedBody_ = true;
		}

		void PlaceShortStick(object sender, MouseEventArgs args)
		{
			BuildingPart part = world_.CreateBuildingPart((int)world_.CameraPos.X + args.X, args.Y, itemRotation,
				selectedBuildingType, BuildingPartType.SHORT_STICK);
			part.BonusPuff = bonusPuff;
			SelectedBody = part;

			moveSelectedBody_ = true;
		}

		void PlaceSquare(object sender, MouseEventArgs args)
		{
			BuildingPart part = world_.CreateBuildingPart((int)world_.CameraPos.X + args.X, args.Y, itemRotation,
				selectedBuildingType, BuildingPartType.SQUARE);
			part.BonusPuff = bonusPuff;
			SelectedBody = part;

			moveSelectedBody_ = true;
		}

		void PlaceTriangle(object sender, MouseEventArgs args)
		{
			BuildingPart part = world_.CreateBuildingPart((int)world_.CameraPos.X + args.X, args.Y, itemRotation,
				selectedBuildingType, BuildingPartType.TRIANGLE);
			part.BonusPuff = bonusPuff;
			SelectedBody = part;

			moveSelectedBody_ = true;
		}

		void PlaceCircle(object sender, MouseEventArgs args)
		{
			BuildingPart part = world_.CreateBuildingPart((int)world_.CameraPos.X + args.X, args.Y, itemRotation,
				selectedBuildingType, BuildingPartType.CIRCLE);
			part.BonusPuff = bonusPuff;
			SelectedBody = part;

			moveSelectedBody_ = true;
		}

		/// <summary>
		/// Pigs take the selected pig type but neither itemRotation nor bonusPuff.
		/// </summary>
		void PlacePig(object sender, MouseEventArgs args)
		{
			Pig body = world_.CreatePig((int)world_.CameraPos.X + args.X, args.Y, selectedPigType);
			SelectedBody = body;

			moveSelectedBody_ = true;
		}

		void PlaceBarrel(object sender, MouseEventArgs args)
		{
			// Barrels take itemRotation but not bonusPuff.
			SelectedBody = world_.CreateExplosiveBarrel((int)world_.CameraPos.X + args.X, args.Y, itemRotation);
			
			moveSelectedBody_ = true;
		}

		void RotateBuildingPartCW(object sender, MouseEventArgs args)
		{
			// Adds 15 degrees and wraps at 360, so 345 becomes 0.
			itemRotation += 15.0f;
			itemRotation %= 360.0f;

			UpdateUIRotation();
		}

		void RotateBuildingPartCCW(object sender, MouseEventArgs args)
		{
			// Adds 345 rather than subtracting 15, keeping the value non-negative before the
			// modulo: 0 becomes 345, and 15 becomes 0.
			itemRotation += 360.0f - 15.0f;
			itemRotation %= 360.0f;

			UpdateUIRotation();
		}

		void UpdateUIRotation()
		{
			// Degrees to radians for the button pictures, so 90 gives π/2. Every one of these
			// seven buttons must already hold a pic texture.
			placeLongStickBtn.Texture("pic").Rotation = (float)(itemRotation / 180.0f * Math.PI);
			placeShortStickBtn.Texture("pic").Rotation = (float)(itemRotation / 180.0f * Math.PI);
			placeSquareBtn.Texture("pic").Rotation = (float)(itemRotation / 180.0f * Math.PI);
			placeTriangleBtn.Texture("pic").Rotation = (float)(itemRotation / 180.0f * Math.PI);
			placeCircleBtn.Texture("pic").Rotation = (float)(itemRotation / 180.0f * Math.PI);
			placePigBtn.Texture("pic").Rotation = (float)(itemRotation / 180.0f * Math.PI);
			placeBarrelBtn.Texture("pic").Rotation = (float)(itemRotation / 180.0f * Math.PI);
		}

		/// <summary>
		/// While the level runs and hasn't ended, the base screen updates the whole game. Otherwise
		/// the world isn't stepped; only the current panel, the main panel and ProcessFocus run. A
		/// finished simulation therefore stays frozen until it is toggled off.
		/// </summary>
		public override void Update(TimeSpan timeElapsed)
		{
			if (simulateLevel_ && !gameEnded)
			{
				base.Update(timeElapsed);
			}
			else
			{
				currentUI_.Update(timeElapsed);
				uiMain_.Update(timeElapsed);

				world_.ProcessFocus(timeElapsed);
			}
		}

		public override void Draw(TimeSpan timeElapsed)
		{
			base.Draw(timeElapsed);

			if (!simulateLevel_)
			{
				currentUI_.Draw(timeElapsed);
				uiMain_.Draw(timeElapsed);

				// Wind components are shown truncated to integers.
				ToolKit.Graphics.DrawText(string.Format("wind: ({0}, {1})", (int)world_.WindVelocity.X, (int)world_.WindVelocity.Y), Color.White, FontManager.Instance.NumberFont, 200, 0);
				ToolKit.Graphics.DrawText(string.Format("breath: {0}", world_.Wolf.InitialBreath), Color.White, FontManager.Instance.NumberFont, 200, 30);

				if (currentSaveFile_ != null)
				{
					System.IO.FileInfo info = new System.IO.FileInfo(currentSaveFile_);
					// Shows the save file as parent folder plus name, or only the name when
					// FileInfo reports no directory.
					string dirPrefix = info.Directory != null ? info.Directory.Name + "\\" : "";

					ToolKit.Graphics.DrawText(dirPrefix + info.Name, Color.White, FontManager.Instance.NumberFont, 500, 0);
				}

				// Scroll bar: a line across the bottom and a 10-pixel square centred at the
				// camera's fraction of the scrollable width. Example: camera X 600, world width
				// 2000 and screen width 800 give 600 / 1200 * 800 = 400, so the square is drawn
				// from 395.
				ToolKit.Graphics.DrawLine(Color.White, 0, 470, 800, 470, 3);
				
				float x = (world_.CameraPos.X / (world_.WorldWidth - ToolKit.Graphics.ScreenWidth)) * ToolKit.Graphics.ScreenWidth;
				x -= 5.0f;
				ToolKit.Graphics.FillRectangle(Color.Black, (int)x, 465, 10, 10);
			}

			// The crosshair marks the last mouse position whenever a body is selected, in both
			// modes.
			if (SelectedBody != null)
			{
				ToolKit.Graphics.DrawLine(Color.White, (int)prevMousePos.X, (int)prevMousePos.Y - 10, (int)prevMousePos.X, (int)prevMousePos.Y + 10);
				ToolKit.Graphics.DrawLine(Color.White, (int)prevMousePos.X - 10, (int)prevMousePos.Y, (int)prevMousePos.X + 10, (int)prevMousePos.Y);
			}
		}

		public string CurrentSaveFile
		{
			// Drops the two reserved names, so quick saves and simulation saves never become the
			// File > Save target. Only exact string matches are dropped.
			set
			{
				if (value != tempFile && value != quickSaveFile)
				{
					currentSaveFile_ = value;
				}
			}
		}

		/// <summary>
		/// Rebuilds the wolf's bonus puffs from the slots, in slot order with NORMAL slots dropped:
		/// slots FIRE, NORMAL, ICE give [FIRE, ICE]. Every save except the temp one also writes a
		/// PNG preview with the camera at the level's right end, then restores the camera.
		/// </summary>
		public void SaveLevel(string fileName, bool backupFile)
		{
			CurrentFileName = fileName;
			CurrentSaveFile = CurrentFileName;

			world_.Wolf.BonusPuffs.Clear();
			foreach (BonusPuffButton bonusPuffBtn in bonusPuffList)
			{
				if (bonusPuffBtn.BonusPuff != PuffType.NORMAL)
				{
					world_.Wolf.BonusPuffs.Add(bonusPuffBtn.BonusPuff);
				}
			}
			

			world_.SaveToFile(fileName, backupFile);

			if (fileName != tempFile)
			{
				Vector3 oldCameraPos = world_.CameraPos;

				world_.CameraPos = new Vector3(world_.CalculateRightMostObjectPosition() - 750.0f, oldCameraPos.Y, oldCameraPos.Z);

				SaveScreenShot(fileName);

				world_.CameraPos = oldCameraPos;
			}
		}

		/// <summary>
		/// File &gt; New passes null here.
		/// </summary>
		public void LoadLevel(string fileName)
		{
			CurrentFileName = fileName;

			LoadLevel();
		}

		/// <summary>
		/// Rebuilds the world and clears selectedBody_ directly rather than through the setter, so
		/// no tint is written to an entity from the discarded world. It then tints focus and random
		/// markers and reloads the puff slots from the new wolf.
		/// </summary>
		public void LoadLevel()
		{
			CurrentSaveFile = CurrentFileName;
			ShowTextRiser = false;

			CreateWorld(false);
			selectedBody_ = null;

			foreach (WorldEntity e in world_.Entities)
			{
				if (e.IsFocus)
				{
					e.Quad.Tint = Color.Blue;
				}
				else if (e.IsRandom)
				{
					e.Quad.Tint = Color.Green;
				}
			}

			UpdateBonusPuffButtons();
		}

		/// <summary>
		/// Starting saves the edited level to tempFile without a backup, then prepares the world
		/// width and story text for play. Stopping reloads tempFile, discarding everything the
		/// simulation moved or destroyed. Saving to tempFile also skips the screenshot and leaves
		/// currentSaveFile_ unchanged.
		/// </summary>
		public void ToggleSimulation()
		{
			simulateLevel_ = !simulateLevel_;

			if (simulateLevel_)
			{
				SaveLevel(tempFile, false);

				world_.UpdateWorldWidth();

				textRiserManager_.Clear();
				AddStory();
				ShowTextRiser = true;
			}
			else
			{
				LoadLevel(tempFile);
			}
		}

		/// <summary>
		/// While editing, panels see the press first. Entity picking is skipped if a drag is armed
		/// or a panel took the press. Otherwise GetEntityAt's result goes through the setter, so
		/// empty space deselects and the selected body arms a drag. The press point becomes the
		/// drag base, and a press within 50 world units of the wolf (squared distance under 2500)
		/// starts wind editing. The method always returns true.
		/// </summary>
		public override bool OnMouseDown(MouseEventArgs e)
		{
			if (!simulateLevel_)
			{
				bool handledByUI = currentUI_.OnMouseDown(e);
				handledByUI |= uiMain_.OnMouseDown(e);
				
				// Any press while editing stops automatic camera focus.
				world_.AutoFocus = false;

				mouseDownPosition_ = new Vector2(e.X, e.Y);
				lastMouseDownTime_ = Environment.TickCount;

				// Select's object.
				Vector3 pos = world_.ScreenToWorld(new Vector3(e.X, e.Y, 0));
				if (!moveSelectedBody_ && !handledByUI)
				{
					SelectedBody = world_.GetEntityAt(new Vector2(pos.X, pos.Y));
				}

				if (SelectedBody != null)
				{
					prevMousePos = new Vector2(e.X, e.Y);
					selectedBodyPosition = new Vector2(SelectedBody.Position.X, SelectedBody.Position.Y);
				}

				if ((pos - new Vector3(world_.Wolf.Position.X, world_.Wolf.Position.Y, 0)).LengthSq() < (50.0f * 50.0f))
				{
					changingWindVelocity = true;
				}
			}
			else
			{
				base.OnMouseDown(e);
			}

			IsMouseDown = true;
			return true;
		}

		/// <summary>
		/// After a drag, the body is kept at X 400 or more and lifted clear of the ground; any
		/// other release goes to camera handling. While simulating, a release in the bottom-right
		/// corner stops play, and one in the top-right corner restarts it. The base screen still
		/// receives the event. All drag and wind flags are cleared at the end.
		/// </summary>
		public override bool OnMouseUp(MouseEventArgs e)
		{
			if (!simulateLevel_)
			{
				currentUI_.OnMouseUp(e);
				uiMain_.OnMouseUp(e);

				if (moveSelectedBody_ && SelectedBody != null)
				{
					Vector2 screenPos = new Vector2(e.X, e.Y);

					Vector3 pos0 = world_.ScreenToWorld(new Vector3(prevMousePos.X, prevMousePos.Y, 0));
					Vector3 pos1 = world_.ScreenToWorld(new Vector3(e.X, e.Y, 0));

					prevMousePos = screenPos;
					
					// Bodies dropped left of X 400 are pushed back to 400.
					if (SelectedBody.Position.X < 400.0f)
					{
						SelectedBody.Position = new Vector2(400.0f, SelectedBody.Position.Y);
					}

					// This holds the largest vertex Y, which is the lowest point
					// when Y increases downward. If that point is below ground, the body is raised
					// by the overlap plus its DistanceToGround.
					float vertexMaxY = 0.0f;
					for (int i = 0; i < SelectedBody.PhysicsBody.GetVertexCount(); i++)
					{
						vertexMaxY = Math.Max(vertexMaxY, SelectedBody.PhysicsBody.GetVertex(i).Y);
					}

					// Example: a lowest vertex 12 past GroundLevel with a DistanceToGround of 3
					// lowers Y by 15.
					if (vertexMaxY > World.GroundLevel)
					{
						Vector2 p = SelectedBody.Position;
						p.Y -= (vertexMaxY - World.GroundLevel);
						p.Y -= SelectedBody.DistanceToGround;

						SelectedBody.Position = p;
					}
				}
				else
				{
					HandleCameraWhenMouseUp(e);
				}
			}
			else
			{
				// Quick test hack.
				if (e.X > 700 && e.Y > 380)
				{
					ToggleSimulation();
				}
				if (e.X > 700 && e.Y < 100)
				{
					// The first toggle reloads tempFile, and the second saves it again and starts,
					// so play restarts from the edited layout.
					ToggleSimulation();
					ToggleSimulation();
				}

				base.OnMouseUp(e);
			}

			IsMouseDown = false;
			// Clearing this means each drag needs a fresh press on the selected body.
			moveSelectedBody_ = false;
			changingWindVelocity = false;
			return true;
		}

		protected override void DrawGUIOverlay(TimeSpan timeElapsed)
		{
			// The game overlay is only drawn while simulating.
			if (simulateLevel_)
			{
				base.DrawGUIOverlay(timeElapsed);
			}
		}

		/// <summary>
		/// Order of precedence while editing: wind editing, then scrolling when a press has no
		/// selection, then hover or drag. Hover updates prevMousePos even without a drag, so the
		/// crosshair follows the pointer and the next drag delta starts from the current point.
		/// </summary>
		public override bool OnMouseMove(MouseEventArgs e)
		{
			if (!simulateLevel_)
			{
				currentUI_.OnMouseMove(e);
				uiMain_.OnMouseMove(e);

				if (changingWindVelocity)
				{
					Vector3 pos = world_.ScreenToWorld(new Vector3(e.X, e.Y, 0));
					// Wind is four times the wolf-to-pointer offset. A pointer 30 right of and 10
					// above the wolf in world units, with Y growing downward, gives (120, -40).
					world_.WindVelocity = (new Vector2(pos.X, pos.Y) - new Vector2(world_.Wolf.Position.X, world_.Wolf.Position.Y)) * 4.0f;
				}
				else if (IsMouseDown && SelectedBody == null)
				{
					// Passes the negated horizontal pointer delta to Scroll; vertical movement is
					// ignored.
					world_.Scroll(-e.DeltaX, 0);
				}
				else
				{
					Vector2 screenPos1 = new Vector2(e.X, e.Y);

					Vector3 pos0 = world_.ScreenToWorld(new Vector3(prevMousePos.X, prevMousePos.Y, 0));
					Vector3 pos1 = world_.ScreenToWorld(new Vector3(e.X, e.Y, 0));

					prevMousePos = screenPos1;

					if (moveSelectedBody_ && SelectedBody != null)
					{
						// Adds the world-space movement since the last event to the unsnapped
						// position.
						selectedBodyPosition += new Vector2(pos1.X - pos0.X, pos1.Y - pos0.Y);

						int x = (int)selectedBodyPosition.X;
						int y = (int)selectedBodyPosition.Y;

						// The int cast truncates and % keeps the dividend's sign, so snapping goes
						// toward zero. With grid 5, 123.7 becomes 123 and then 120, while -7
						// becomes -5.
						x -= x % gridLevel_;
						y -= y % gridLevel_;

						SelectedBody.Position = new Vector2(x, y);
					}
				}
			}
			else
			{
				base.OnMouseMove(e);
			}
			return true;
		}
	}
}
