/*
 * Defines the fixed set of building materials (straw, metal, wood and stone), each pairing a
 * shared texture set with density, durability, flame resistance and two flags. The static
 * constructor creates all four once, stores each in a public static field and registers it in a
 * dictionary under its integer id. Code can then reach a material either by field or by id through
 * GetBuildingMaterial. The constructor is private, so no other instances can exist.
 */
using System.Collections.Generic;

namespace wolfpuff
{
    public class BuildingMaterial
    {
        private static int STRAW_TYPE_ID = 0;
        private static int METAL_TYPE_ID = 1;
        private static int WOOD_TYPE_ID = 2;
        private static int STONE_TYPE_ID = 3;

        /// <summary>
        /// Field initializers run before the static constructor body, so this dictionary already
        /// exists when the constructor adds to it.
        /// </summary>
        private static Dictionary<int, BuildingMaterial> BuilingMaterialList = new Dictionary<int, BuildingMaterial>();

        public static BuildingMaterial STRAW;
        public static BuildingMaterial METAL;
        public static BuildingMaterial WOOD;
        public static BuildingMaterial STONE;

        static BuildingMaterial()
        {
            // Reading the BuildingTextureSet fields here runs that class's static constructor
            // first, so every texture is loaded before any material exists. Add throws on a
            // repeated key, so each id constant must stay distinct.
            BuilingMaterialList.Add(STRAW_TYPE_ID, STRAW = new BuildingMaterial(STRAW_TYPE_ID, BuildingTextureSet.STRAW_TEXTURE_SET , 1f, 1000, 0, true, false));
            BuilingMaterialList.Add(METAL_TYPE_ID, METAL = new BuildingMaterial(METAL_TYPE_ID, BuildingTextureSet.METAL_TEXTURE_SET, 20f, 999000, 10000, false, false));
            BuilingMaterialList.Add(WOOD_TYPE_ID, WOOD = new BuildingMaterial(WOOD_TYPE_ID, BuildingTextureSet.WOOD_TEXTURE_SET, 5f, 3000, 2000, true, false));
            BuilingMaterialList.Add(STONE_TYPE_ID, STONE = new BuildingMaterial(STONE_TYPE_ID, BuildingTextureSet.STONE_TEXTURE_SET, 20f, 999000, 10000, true, true));
        }

        public static BuildingMaterial GetBuildingMaterial(int id)
        {
            // Only ids 0 to 3 are registered; any other id throws KeyNotFoundException instead of
            // returning null.
            return BuilingMaterialList[id];
        }

        public static int Count()
        {
            return BuilingMaterialList.Count;
        }


        public int FlameResistance { get { return flameResistance_; } }
        public float Density { get { return density_; } }
        public float Durability { get { return durability_; } }
        public int ID { get { return id_; } }
        public bool CanBeDestroyNormally = true;
        public bool IsStatic = false;
        public BuildingTextureSet TextureSet;

        private int id_;
        private float density_;
        private float durability_;
        private int flameResistance_;

        private BuildingMaterial(int id, BuildingTextureSet textureSet, float density, float durability, int flameResistance, bool canBeDestroyNormally, bool isStatic)
        {
            id_ = id;
            TextureSet = textureSet;
            density_ = density;
            durability_ = durability;
            flameResistance_ = flameResistance;
            CanBeDestroyNormally = canBeDestroyNormally;
            IsStatic = isStatic;
        }
    }
}
