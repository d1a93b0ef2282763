/*
 * A pickup placed in the world: when a puff touches it, the wolf gains a smelly bonus puff and the
 * onion removes itself.
 */
using TDCore;
using TDMaths;

namespace wolfpuff
{
    class Onion : WorldEntity
    {
        protected static Texture onionTexture;

        /// <summary>
        /// The static constructor loads and color-keys the texture once, before the first onion is
        /// built.
        /// </summary>
        static Onion()
        {
            onionTexture = ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, Config.IngameImageFolderName + "fires.png", false);
            onionTexture.ColorKey = Config.Drawing.ColorKey;
        }
                
        public Onion(float x, float y, World world)
            : base(world, world.PhysicsSimulator.CreateRectangleBody(x, y, onionTexture.Width, onionTexture.Height, 0, 1))
        {
            int width = onionTexture.Width;
            int height = onionTexture.Height;
            quad_ = new Quad(onionTexture, width, height);
            // The quad is placed only here, centered on the spawn point, and Draw does not move it
            // to follow the body.
            quad_.Position = new Vector3(x - width / 2, y - height / 2, 0);
        }

        public override void Draw()
        {
            base.Draw();
            world_.DrawQuad(quad_);
        }
        public override void BeginContact(WorldEntity we, Vector2 normal)
        {
            base.BeginContact(we, normal);
            // Contacts with anything other than a Puff have no effect beyond the base handling.
            if (we is Puff)
            {
                world_.Wolf.BonusPuffs.Add(PuffType.SMELLY);
                world_.RemoveEntity(this);
            }
        }
    }
}
