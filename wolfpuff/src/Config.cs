/*
 * Shared drawing and path constants: the color key given to keyed textures, and folder prefixes
 * joined to image file names.
 */
using TDCore;

namespace wolfpuff
{
    class Config
    {
        public static class Drawing
        {
            public static Color ColorKey = new Color(0, 42, 255, 255);
        }

        public static string IngameImageFolderName = "images/ingame/";
        public static string LevelEditorImageFolderName = "images/ingame/button_s/";
        public static string MenuImageFolderName = "images/Menu/";
    }
}
