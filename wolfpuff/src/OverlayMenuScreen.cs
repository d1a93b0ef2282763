/*
 * Base class for in-game overlay menus. On entry it loads the shared menu background and adds a
 * home button that switches the application to the main menu screen. Both button textures are
 * loaded under the "OverlayMenuScreen" resource group.
 */
using TDCore;
using TDGUI;
using TDMaths;

namespace wolfpuff
{
    abstract class OverlayMenuScreen: Screen
    {
        #region Members
        // --------------------------
        // Members
        // --------------------------

        public UIButton homeBtn;

        public TextureElement homeBtnUp;
        public TextureElement homeBtnDown;
        public bool homeBtnPressed;

        public override string ResourceGroup { get { return "OverlayMenuScreen"; } }

        #endregion
        #region Methods
        // --------------------------
        // Methods
        // --------------------------
        protected OverlayMenuScreen()
        {
        }
        public override void OnEnter()
        {
            // The base setup runs before the background and button are added.
            base.OnEnter();
            LoadBackground("images/menu/inmenu-bg.png", true);

            homeBtnUp = new TextureElement(ResourceGroup, "images/menu/home.png", true);
            homeBtnDown = new TextureElement(ResourceGroup, "images/menu/home-click.png", true);

            homeBtn = new UIButton(homeBtnUp, homeBtnDown);
            homeBtn.Position = new Vector2(241, 274);
            // The sender and arguments are ignored, so a click always goes to the main menu
            // singleton.
            homeBtn.Click = (o, e) =>
            {
                WolfGameApplication.Instance.SetScreen(MainMenuScreen.Instance);
            };

            ui.AddElement(homeBtn);

        }
        #endregion

    }
}
