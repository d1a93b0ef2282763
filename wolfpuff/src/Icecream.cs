/*
 * A pickup entity whose rectangle body is sized to its texture. When a Puff touches it, an ICE
 * puff is added to the wolf's bonus puffs and the pickup removes itself from the world.
 */
using wolfpuff.Physics;
using TDMaths;
using static TDCore.ToolKit;
using TDCore;

namespace wolfpuff {
    class Icecream:WorldEntity {
        protected static Texture icecreamTexture;

        /// <summary>
        /// Runs once, before the first instance is created, so the constructor can already size its
        /// body from the texture.
        /// </summary>
        static Icecream() {
            icecreamTexture = ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "fires.png", false);
            icecreamTexture.ColorKey = Config.Drawing.ColorKey;
        }

        public Icecream(float x, float y, World world):base(world,world.PhysicsSimulator.CreateRectangleBody(x,y,icecreamTexture.Width,icecreamTexture.Height,0f,1.0f)) {

            int w = icecreamTexture.Width;
            int h = icecreamTexture.Height;

            quad_ = new Quad(icecreamTexture, w,h);
            // Offset by half the size so the quad is centred on (x, y); a 40x30 texture at (100,
            // 100) puts the quad at (80, 85).
            quad_.Position = new Vector3(x - w/2, y - h/2, 0.0f);
        }

        public override void Draw() {
            base.Draw();
            world_.DrawQuad(quad_);       
        }

        public override void BeginContact(WorldEntity we, Vector2 normal) {
            base.BeginContact(we, normal);

            if (we is Puff) {
                world_.Wolf.BonusPuffs.Add(PuffType.ICE);
                world_.RemoveEntity(this);
            }
 
        }

      }
}
