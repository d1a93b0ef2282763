/*
 * Chooses the number and text fonts once, when the shared instance is built. Half-size images are
 * used when the graphics X scale is 0.9 or below, and full-size ones otherwise.
 */
using System;
using TDCore;
using static TDCore.ToolKit;

namespace wolfpuff {
	class FontManager {
		public static FontManager Instance = new FontManager();

		public Font NumberFont;
		public Font TextFont;
        
		private FontManager() {
            if (ToolKit.Graphics.ScaleX <= 0.9f) { // Single resolution
                NumberFont = ToolKit.ResourceManager.Load<Font>(ResourceGroup.General, "images/UI/numbering-font-halfsize.png");
                // The trailing load argument differs between the two sets (2 here, 4 below) and is
                // passed to the loader as given.
                TextFont = ToolKit.ResourceManager.Load<Font>(ResourceGroup.General, "images/UI/font-halfsize.png", 2);
            } else { // Double resolution
                NumberFont = ToolKit.ResourceManager.Load<Font>(ResourceGroup.General, "images/UI/numbering font.png");
                TextFont = ToolKit.ResourceManager.Load<Font>(ResourceGroup.General, "images/UI/font.png", 4);
            }
		}
        
	}
}
