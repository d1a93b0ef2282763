/*
 * Turns a destroyed building part into a short burst of sprite fragments drawn in the world. The
 * constructor sizes the burst from the part's physics body and seeds each fragment at a body
 * vertex, an edge point or the explosion centre. It also gives each fragment an outward velocity,
 * a spin and a start angle. Update moves the fragments under a constant pull along positive y and
 * removes the entity from the world after two seconds. Draw reuses one quad for every fragment and
 * shrinks it as the lifetime runs out.
 */
using System;
using System.Collections.Generic;
using TDMaths;
using TDCore;
using wolfpuff.Physics;

namespace wolfpuff
{
    /// <summary>
    /// An exploding building 
    /// </summary>
    class ExplodingBuilding: WorldEntity
    {
        /// <summary>
        /// Gravity and textures of the fragments
        /// </summary>
        float fragmentGravity_ = 60;
        /// <summary>
        /// Loaded once when the type is first used and shared by every explosion; both textures
        /// belong to the Game resource group.
        /// </summary>
        static Texture woodFragmentTexture_ =
            ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game, 
                Config.IngameImageFolderName + @"wood-piece.png", false);
        static Texture iceFragmentTexture_ =
            ToolKit.ResourceManager.Load<Texture>(ResourceGroup.Game,
                Config.IngameImageFolderName + @"ice-piece.png", false);

        /// <summary>
        /// Life time
        /// </summary>
        private float MAX_ELAPSED = 2.0f;

        /// <summary>
        /// Number of fragments
        /// </summary>
        private int fragmentCount_;

        /// <summary>
        /// Total time elapsed
        /// </summary>
        private float totalElapsedTime = 0;

        /// <summary>
        /// Fragments attributes
        /// </summary>
        private List<Vector3> fragPosition = new List<Vector3>();
        /// <summary>
        /// The four fragment lists run in parallel: index i in each list describes the same
        /// fragment, and each list holds fragmentCount_ entries after construction.
        /// </summary>
        private List<float> fragRotation = new List<float>();
        private List<Vector3> fragLinearVelocity = new List<Vector3>();
        private List<float> fragAngularVelocity = new List<float>();

        /// <summary>
        /// Quad for one fragment
        /// </summary>
        private Quad fragmentQuad_;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="originalBuildingPart">Building part that explodes</param>
        /// <param name="x">Centre of explosion x</param>
        /// <param name="y">Centre of explosion y</param>
        /// <param name="world">World</param>
        public ExplodingBuilding(BuildingPart originalBuildingPart, float x,
                                 float y, World world) : base(world, null)
        {
            // Create a list of fragments
            fragmentCount_ = (int)(originalBuildingPart.PhysicsBody.GetMass() /
                originalBuildingPart.PhysicsBody.GetDensity() / PhysicsSimulator.Scale / 2) + 1;

            // fragmentCount_ above is mass over density, divided by the physics scale and by 2,
            // truncated, plus one. A ratio of 9 gives 4 + 1 = 5 fragments, and any non-negative
            // ratio gives at least one.
            woodFragmentTexture_.ColorKey = Config.Drawing.ColorKey;
            iceFragmentTexture_.ColorKey = Config.Drawing.ColorKey;
            Texture fragmentTexture;
            if (originalBuildingPart.Frozen)
            {
                fragmentTexture = iceFragmentTexture_;
                // Ice fragments fall four times faster.
                fragmentGravity_ = 240;
            }
            else
            {
                fragmentTexture = woodFragmentTexture_;
                fragmentGravity_ = 60;
            }

            fragmentQuad_ = new Quad(fragmentTexture);
            fragmentQuad_.DrawRotated = true;
            fragmentQuad_.Center = new Vector3(fragmentTexture.Width / 2, fragmentTexture.Height / 2, 0);
            // Velocity directions are spread evenly around a full circle, so with 5 fragments each
            // points 72 degrees from the next; a random factor times 50 sets each speed.
            float angleStep = (float)(Math.PI * 2.0 / fragmentCount_);
            int originalPhysicsBodyVertexCount = originalBuildingPart.PhysicsBody.GetVertexCount();
            for (int i = 0; i < fragmentCount_; ++i)
            {
                // Fragments fill up to three groups in order: one per body vertex, then one 30% of
                // the way along each edge from vertex i toward vertex i+1 (wrapping to vertex 0),
                // then all the rest at the explosion centre. A square body with 10 fragments gets
                // 4 corners, 4 edge points and 2 at (x, y).
                if (i < (originalPhysicsBodyVertexCount))
                {
                    Vector2 vertex = originalBuildingPart.PhysicsBody.GetVertex(i);
                    fragPosition.Add(new Vector3(vertex.X, vertex.Y, 0));
                }
                else if (i < (originalPhysicsBodyVertexCount * 2))
                {
                    Vector2 vertex = originalBuildingPart.PhysicsBody.GetVertex(i % originalPhysicsBodyVertexCount);
                    Vector2 nextVertex = originalBuildingPart.PhysicsBody.GetVertex((i + 1) % originalPhysicsBodyVertexCount);
                    Vector2 edgePoint = (nextVertex - vertex) * 0.3f + vertex;
                    fragPosition.Add(new Vector3(edgePoint.X, edgePoint.Y, 0));
                }
                else
                {
                    fragPosition.Add(new Vector3(x, y, 0));
                }
                fragLinearVelocity.Add(
                    new Vector3((float)(Math.Sin(angleStep * i) * MathHelper.RandomFloat() * 50),
                        (float)(Math.Cos(angleStep * i) * MathHelper.RandomFloat() * 50), 0)
                    );
                fragRotation.Add((float)(MathHelper.RandomFloat() * Math.PI * 2));
                // Spin is a random offset times pi/5 and is added once per Update without scaling
                // by elapsed time.
                fragAngularVelocity.Add((float)((MathHelper.RandomFloat() - 0.5) * Math.PI / 5));
            }
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="timeElapsed">Time between two frames</param>
        public override void Update(TimeSpan timeElapsed)
        {
            base.Update(timeElapsed);
            
            // Destroy the explosion if it's too old
            totalElapsedTime += (float)timeElapsed.TotalSeconds;
            if (totalElapsedTime > MAX_ELAPSED)
            {
                world_.RemoveEntity(this);
            }

            // Each fragment moves with its velocity from before this frame's gravity is added,
            // then gravity speeds it along positive y by fragmentGravity_ units per second
            // squared.
            for (int i = 0; i < fragmentCount_; ++i)
            {
                // Apply linear velocity
                fragPosition[i] += fragLinearVelocity[i] * (float)timeElapsed.TotalSeconds;

                // Apply gravity
                fragLinearVelocity[i] += new Vector3(0, fragmentGravity_, 0) * (float)timeElapsed.TotalSeconds;

                // Apply rotation
                fragRotation[i] += fragAngularVelocity[i];
            }
        }

        /// <summary>
        /// Draw
        /// </summary>
        public override void Draw()
        {
            base.Draw();
            // The size scale falls linearly from 1 at creation to 0 at MAX_ELAPSED: at 1.5 seconds
            // it is (2 - 1.5) / 2 = 0.25.
            fragmentQuad_.RotationScale = (MAX_ELAPSED - totalElapsedTime) / MAX_ELAPSED;
            for (int i = 0; i < fragmentCount_; ++i)
            {
                // The single shared quad is moved and rotated for each fragment before its
                // DrawQuad call.
                fragmentQuad_.Position = fragPosition[i];
                fragmentQuad_.Rotation = fragRotation[i];
                world_.DrawQuad(fragmentQuad_);
            }
        }
    }
}
