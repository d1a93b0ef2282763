/*
 * Shows a purchase screen with two buttons: buy opens the marketplace client for this app, and
 * quit ends the game.
 */
using System;
using System.Diagnostics;
using TDCore;
using TDGUI;
using TDMaths;
using TDWM6;

namespace wolfpuff {

    class BuyNowScreen : Screen {
        public static readonly BuyNowScreen Instance = new BuyNowScreen();
        
        private UIButton buyBtn;
        private UIButton quitBtn;

        public override string ResourceGroup {
            get { return "BuyNowScreen"; }
        }

        public override void OnEnter() {
            base.OnEnter();

            LoadBackground("images/Buy-now/buy-now-bg.png", false);

            // Each button takes a normal and a pressed texture from this screen's resource group.
            buyBtn = new UIButton(new TextureElement(ResourceGroup, "images/Buy-now/buy-now.png", true),
                                  new TextureElement(ResourceGroup, "images/Buy-now/buy-now-click.png", true));
            buyBtn.Position = new Vector2(24, 382);
            buyBtn.Click = (o, e) => BuyNow ();
            ui.AddElement(buyBtn);

            quitBtn = new UIButton(new TextureElement(ResourceGroup, "images/Buy-now/B-quit.png", true),
                                   new TextureElement(ResourceGroup, "images/Buy-now/B-quit-click.png", true));
            quitBtn.Position = new Vector2(609, 382);
            quitBtn.Click = (o, e) => WolfGameApplication.Instance.Terminate();
            ui.AddElement(quitBtn);
        }

        /// <summary>
        /// Static, so it can run without this screen: hides the main form, starts the marketplace
        /// client with an app id argument, then terminates the application.
        /// </summary>
        public static void BuyNow() {
            try {
                FormBase.Instance.Hide();
				const string wmMarketPlaceApp = @"\Windows\WMMarketplaceFullClient.exe";
				Process.Start(wmMarketPlaceApp, "/appid:APP_ID_PLACEHOLDER");
				// If hiding or launching throws, this line is skipped and the empty catch discards
				// the exception.
				WolfGameApplication.Instance.Terminate();
            } catch (Exception) {
            }
        }
    }
}
