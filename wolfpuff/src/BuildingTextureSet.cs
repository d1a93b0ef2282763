/*
 * Loads four shared texture sets, one per building material, each holding five textures for the
 * long stick, short stick, square, triangle and circle shapes. All loading happens in the static
 * constructor, which runs the first time the type is touched, for example when BuildingMaterial's
 * static constructor reads these fields. Straw images come straight from the in-game image folder,
 * while metal, wood and stone come from subfolders with their own file names. After loading, shape
 * textures of each set receive the drawing color key from Config; the stick textures never do.
 */
using TDCore;

namespace wolfpuff
{
    public class BuildingTextureSet
    {
        static BuildingTextureSet()
        {
            // Each set is built completely before the next one starts. If a load throws here, the
            // exception leaves the static constructor, and the runtime then reports
            // TypeInitializationException on every later use of the type.
            STRAW_TEXTURE_SET = new BuildingTextureSet();
            STRAW_TEXTURE_SET.LONG_STICK_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "long-stick.png", false);
            STRAW_TEXTURE_SET.SHORT_STICK_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "short-stick.png", false);
            STRAW_TEXTURE_SET.SQUARE_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "square.png", false);
            STRAW_TEXTURE_SET.TRIANGLE_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "triangle.png", false);
            STRAW_TEXTURE_SET.CIRCLE_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "round.png", false);
            // ColorKey is set on the texture object itself, so every material and shape that holds
            // this texture sees the change.
            STRAW_TEXTURE_SET.SQUARE_TEXTURE.ColorKey = Config.Drawing.ColorKey;
            STRAW_TEXTURE_SET.TRIANGLE_TEXTURE.ColorKey = Config.Drawing.ColorKey;
            STRAW_TEXTURE_SET.CIRCLE_TEXTURE.ColorKey = Config.Drawing.ColorKey;

            METAL_TEXTURE_SET = new BuildingTextureSet();
            METAL_TEXTURE_SET.LONG_STICK_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "metal/long-stick-metal.png", false);
            METAL_TEXTURE_SET.SHORT_STICK_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "metal/short-stick-metal.png", false);
            METAL_TEXTURE_SET.SQUARE_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "metal/square-metal.png", false);
            METAL_TEXTURE_SET.TRIANGLE_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "metal/triangle-metal.png", false);
            METAL_TEXTURE_SET.CIRCLE_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "metal/round-metal.png", false);
            METAL_TEXTURE_SET.SQUARE_TEXTURE.ColorKey = Config.Drawing.ColorKey;
            METAL_TEXTURE_SET.TRIANGLE_TEXTURE.ColorKey = Config.Drawing.ColorKey;
            METAL_TEXTURE_SET.CIRCLE_TEXTURE.ColorKey = Config.Drawing.ColorKey;

            WOOD_TEXTURE_SET = new BuildingTextureSet();
            WOOD_TEXTURE_SET.LONG_STICK_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "wood/wood-long-stick.png", false);
            WOOD_TEXTURE_SET.SHORT_STICK_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "wood/wood-short-stick.png", false);
            WOOD_TEXTURE_SET.SQUARE_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "wood/wood-square.png", false);
            WOOD_TEXTURE_SET.TRIANGLE_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "wood/wood-triangle.png", false);
            WOOD_TEXTURE_SET.CIRCLE_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "wood/wood-round.png", false);
            // In the wood set only the triangle and circle textures get the color key here.
            WOOD_TEXTURE_SET.TRIANGLE_TEXTURE.ColorKey = Config.Drawing.ColorKey;
            WOOD_TEXTURE_SET.CIRCLE_TEXTURE.ColorKey = Config.Drawing.ColorKey;

            STONE_TEXTURE_SET = new BuildingTextureSet();
            STONE_TEXTURE_SET.LONG_STICK_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "stone/stone-long-stick.png", false);
            STONE_TEXTURE_SET.SHORT_STICK_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "stone/stone-short-stick.png", false);
            STONE_TEXTURE_SET.SQUARE_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "stone/stone-square.png", false);
            STONE_TEXTURE_SET.TRIANGLE_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "stone/stone-triangle.png", false);
            STONE_TEXTURE_SET.CIRCLE_TEXTURE = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "stone/stone-round.png", false);
            STONE_TEXTURE_SET.SQUARE_TEXTURE.ColorKey = Config.Drawing.ColorKey;
            STONE_TEXTURE_SET.TRIANGLE_TEXTURE.ColorKey = Config.Drawing.ColorKey;
            STONE_TEXTURE_SET.CIRCLE_TEXTURE.ColorKey = Config.Drawing.ColorKey;
        }

        /// <summary>
        /// These fields are declared after the constructor, but that order does not matter: they
        /// start null and the static constructor assigns all four before outside code can read
        /// them.
        /// </summary>
        public static BuildingTextureSet STRAW_TEXTURE_SET;
        public static BuildingTextureSet WOOD_TEXTURE_SET;
        public static BuildingTextureSet METAL_TEXTURE_SET;
        public static BuildingTextureSet STONE_TEXTURE_SET;
        /// <summary>
        /// A set is held by reference from BuildingMaterial, so replacing one of these textures
        /// changes what every user of that set draws.
        /// </summary>
        public Texture LONG_STICK_TEXTURE;
        public Texture SHORT_STICK_TEXTURE;
        public Texture SQUARE_TEXTURE;
        public Texture TRIANGLE_TEXTURE;
        public Texture CIRCLE_TEXTURE;
    }
}
