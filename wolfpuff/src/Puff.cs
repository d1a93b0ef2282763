/*
 * A puff of air blown into the world as a physics circle that flies under custom gravity plus the
 * world's wind. It starts in SPINNING, drawing a repeating wind animation and, for special types,
 * coloured particles. It switches to DISPERSING when it slows down, sits on a surface too long or
 * hits something as a fire, ice or smelly puff. After the clamped disperse animation completes, or
 * once it leaves the world's sides or bottom, it is removed from the world. The most recently
 * created puff also lays a trail of evenly spaced points behind itself.
 */
using System;
using System.Collections.Generic;
using TDMaths;
using TDCore;

namespace wolfpuff
{
	class Puff : WorldEntity
	{
		private const float PUFF_RADIUS = 25; //base size
		
		enum State
		{
			SPINNING,
			DISPERSING
		}

		Physics.CircleBody circleBody_;
		Quad pointerQuad_;

		static TDCore.Color Red = new Color(255, 60, 10, 255);
		static TDCore.Color Green = new Color(30, 203, 30, 255);
		static TDCore.Color Blue = new Color(130, 176, 255, 255);
		
		static TDCore.Texture pointerTexture_ =
			TDCore.ToolKit.ResourceManager.Load <TDCore.Texture>
			(TDCore.ResourceGroup.Game, Config.IngameImageFolderName + "pointer-arrow.png", false);
		
		static TDCore.Texture windTexture_ =
			TDCore.ToolKit.ResourceManager.Load<TDCore.Texture>
			(TDCore.ResourceGroup.Game, Config.IngameImageFolderName + "wind halfsized/windblowing2.png", true);
		
		static TDCore.Texture chillyWindTexture_ =
			TDCore.ToolKit.ResourceManager.Load<TDCore.Texture>
			(TDCore.ResourceGroup.Game, Config.IngameImageFolderName + "wind halfsized/windblowing-chilly2.png", true);

		static TDCore.Texture icecreamWindTexture_ =
			TDCore.ToolKit.ResourceManager.Load<TDCore.Texture>
			(TDCore.ResourceGroup.Game, Config.IngameImageFolderName + "wind halfsized/windblowing-ice2.png", true);

		
		static TDCore.Texture onionWindTexture_ =
			TDCore.ToolKit.ResourceManager.Load<TDCore.Texture>
			(TDCore.ResourceGroup.Game, Config.IngameImageFolderName + "wind halfsized/windblowing-onion2.png", true);
		
		static TDCore.Texture disperseWindTexture_ =
			TDCore.ToolKit.ResourceManager.Load<TDCore.Texture>
			(TDCore.ResourceGroup.Game, Config.IngameImageFolderName + "wind halfsized/winddisperse2.png", true);

		static TDCore.Texture chillyDisperseWindTexture_ =
			TDCore.ToolKit.ResourceManager.Load<TDCore.Texture>
			(TDCore.ResourceGroup.Game, Config.IngameImageFolderName + "wind halfsized/winddisperse-chilly2.png", true);

		static TDCore.Texture icecreamDisperseWindTexture_ =
			TDCore.ToolKit.ResourceManager.Load<TDCore.Texture>
			(TDCore.ResourceGroup.Game, Config.IngameImageFolderName + "wind halfsized/winddisperse-ice2.png", true);
		
		static TDCore.Texture onionDisperseWindTexture_ =
			TDCore.ToolKit.ResourceManager.Load<TDCore.Texture>
			(TDCore.ResourceGroup.Game, Config.IngameImageFolderName + "wind halfsized/winddisperse-onion2.png", true);
		
		AnimatedQuad spinningAirQuad_, disperseAirQuad_;
		static int WIND_HORIZONTAL_SPRITE_COUNT = 4;
		static int WIND_VERTICAL_SPRITE_COUNT = 1;		
		float disperseAnimationDuration = 0.3f;

		State         state_;
		PuffType      type_;
		public PuffType PuffType
		{
			get{return type_;}
		}

		/// <summary>
		/// Normal puffs are heavy (2.0), so they can push and damage things; every special type
		/// gets a near-weightless 0.001.
		/// </summary>
		static float GetPuffDensity (PuffType type)
		{
			switch (type)
			{
			case PuffType.NORMAL:
				return 2.0f;
			default:
				return 0.001f;
			}
		}

		
		/// <summary>
		/// Runs once before any puff exists, so the shared pointer texture gets its colour key a
		/// single time.
		/// </summary>
		static Puff (){
			pointerTexture_.ColorKey = Config.Drawing.ColorKey;
		}

		public Puff (float x, float y, Vector2 velocity, World world, PuffType type)
			: base(world, world.PhysicsSimulator.CreateCircleBody (x, y,
				PUFF_RADIUS, GetPuffDensity(type)))
		{
			world_ = world;
			type_   = type;
			
			circleBody_ = (Physics.CircleBody)(physicsBody_);
			// Bullet mode asks the physics engine for continuous collision so a fast puff does not
			// pass through thin bodies.
			circleBody_.IsBullet       = true;
			circleBody_.LinearVelocity = velocity;
			// Downward gravity of 320 with the wind velocity added at spawn time; later wind
			// changes do not reach puffs already in flight.
			circleBody_.CustomGravity  = new Vector2(0, 320) + world_.WindVelocity;
			circleBody_.UseCustomGravity = true;

			circleBody_.SetLinearDamping (0.1f);
			circleBody_.SetAngularDamping(0.1f);

			initialVelocity_ = velocity;
			// Squared launch speed, kept so Disperse can set the camera's return speed from it.
			initialStrength_ = velocity.LengthSq ();
			
			pointerQuad_ = new Quad (pointerTexture_);
			state_       = State.SPINNING;

			// Trail spacing is measured from the spawn point.
			prevTrailPos_ = circleBody_.Position;
			
			CreateParticles();
			// Each type picks its wind sprite sheets and grid layout; the spinning sheet is always
			// 4 by 1, while the disperse sheets differ (4x2, 3x3, 5x2). Normal puffs keep the
			// white default particle colour.
			switch (type_)
			{
				case PuffType.FIRE:
				particleColor = Red;
				spinningAirQuad_      = new AnimatedQuad(chillyWindTexture_, WIND_HORIZONTAL_SPRITE_COUNT, WIND_VERTICAL_SPRITE_COUNT);
				disperseAirQuad_      = new AnimatedQuad(chillyDisperseWindTexture_, 4, 2);
				break;
				
				case PuffType.ICE:
				particleColor = Blue;
				disperseAnimationDuration = 1.0f;
				spinningAirQuad_      = new AnimatedQuad(icecreamWindTexture_, WIND_HORIZONTAL_SPRITE_COUNT, WIND_VERTICAL_SPRITE_COUNT);
				disperseAirQuad_      = new AnimatedQuad(icecreamDisperseWindTexture_, 3, 3);
				break;
				
				case PuffType.SMELLY:
				particleColor = Green;
				disperseAnimationDuration = 1.0f;
				spinningAirQuad_      = new AnimatedQuad(onionWindTexture_, WIND_HORIZONTAL_SPRITE_COUNT, WIND_VERTICAL_SPRITE_COUNT);
				disperseAirQuad_      = new AnimatedQuad(onionDisperseWindTexture_, 4, 2);
				break;
				
				default:
				spinningAirQuad_      = new AnimatedQuad(windTexture_, WIND_HORIZONTAL_SPRITE_COUNT, WIND_VERTICAL_SPRITE_COUNT);
				disperseAirQuad_      = new AnimatedQuad(disperseWindTexture_, 5, 2);
				break;
			}
			// The spin animation repeats for as long as the puff flies; the disperse one clamps at
			// its last frame, and both are drawn at double the frame size.
			spinningAirQuad_.Wrap = AnimatedQuad.WrapStyle.REPEAT;
			spinningAirQuad_.Width *= 2;
			spinningAirQuad_.Height *= 2;
			disperseAirQuad_.Wrap = AnimatedQuad.WrapStyle.CLAMP;
			disperseAirQuad_.Width *= 2;
			disperseAirQuad_.Height *= 2;
			
			world_.TrailColor = particleColor;
		}
		
		Vector2 prevTrailPos_ = new Vector2 (0, 0);
		
		List<Vector2> particlePositions   = new List<Vector2>();
		List<float>   particleSizes       = new List<float>();
		Color         particleColor       = Color.White; //default
		const int     particleCount       = 15;
		private void  CreateParticles()
		{
			for (int i = 0; i < particleCount; i++)
			{
				particleSizes.Add(MathHelper.Random (5));
				// Particles start within 100 units to the left of the puff and within 35 above or
				// below it.
				particlePositions.Add(new Vector2 (Position.X - MathHelper.Random(100), Position.Y + MathHelper.Random(70) - 35));
			}
		}
		
		/// <summary>
		/// Particles drift with 80% of the puff's velocity and shrink by 5 units per second; one
		/// that shrinks to 1 or less is respawned near the puff with a fresh random size.
		/// </summary>
		private void UpdateParticles(TimeSpan timeElapsed)
		{
			Vector2 position = Position;
			Vector2 dir      = LinearVelocity;
			dir *= 0.8f * (float)timeElapsed.TotalSeconds;
			for (int i = 0; i < particleCount; i++)
			{
				particleSizes[i] -= 5 * (float)timeElapsed.TotalSeconds;
				if (particleSizes[i] <= 1.0f)
				{
					particleSizes[i] = MathHelper.Random(particleCount);
					particlePositions[i] = new Vector2 (position.X - MathHelper.Random(40), position.Y + MathHelper.Random(70) - 35);
				}
				else
				{
					particlePositions[i] += dir;
				}
			}
		}
		
		public override void Update (TimeSpan timeElapsed)
		{
			
			bool destroy = false;
			
			switch (state_){
			case State.SPINNING:
				// Advances the looping spin animation at 5 units per second.
				spinningAirQuad_.AnimationState += (float)timeElapsed.TotalSeconds * 5;
				
				int trailWidth = 65;
				// Only the latest puff lays the trail. Points are dropped every 65 units along the
				// path, and the leftover distance carries over: moving 150 units from the last
				// point adds points at 65 and 130 and keeps 20 toward the next one.
				if (world_.LastCreatedPuff == this)
				{
					Vector2 trailDiff = Position - prevTrailPos_;
					while (trailDiff.LengthSq() > trailWidth * trailWidth)
					{
						trailDiff.Normalize();
						trailDiff *= trailWidth;
						world_.AddTrail(new Vector3(prevTrailPos_.X + trailDiff.X,prevTrailPos_.Y + trailDiff.Y, 0));
						prevTrailPos_   = new Vector2(prevTrailPos_.X + trailDiff.X,prevTrailPos_.Y + trailDiff.Y);
						trailDiff = Position - prevTrailPos_;
					}
				}
				
				// A squared speed below 1000 means under about 31.6 units per second, and such a
				// puff is treated as spent.
				if (LinearVelocity.LengthSq() < 1000)
				{
					Disperse ();
				}
				
				// touchGround is set only by a normal puff's contact, so only normal puffs linger:
				// once more than 600 ms of ground time has built up, the puff disperses.
				if (touchGround)
				{
					touchGroundElapsed += (int)timeElapsed.TotalMilliseconds;
					if (touchGroundElapsed > 600)
					{
						Disperse ();
					}
				}
				
				break;
			case State.DISPERSING:
				
				// The body is deactivated while the puff is dispersing, so the fading puff no
				// longer moves.
				physicsBody_.Active = false;
				
				// Animation runs for disperseAnimationDuration seconds, e.g. 0.3 s for fire and
				// normal puffs, 1 s for ice and smelly.
				disperseAirQuad_.AnimationState += (float)timeElapsed.TotalSeconds / disperseAnimationDuration;
				if (disperseAirQuad_.AnimationState >= 1.0f)
				{
					destroy = true;
				}
				break;
			}
			
			// Only the left, right and bottom edges are checked, so a puff may rise above the top
			// and come back.
			if (Position.X - circleBody_.Radius < 0 || Position.X + circleBody_.Radius> world_.WorldWidth ||
			    Position.Y + circleBody_.Radius> world_.WorldHeight)
			{
				destroy = true;
			}
			
			if (destroy)
			{
				// Focus is cleared before removal so the world is not left following a removed
				// entity.
				if (world_.Focus == this)
				{
					world_.Focus = null;
				}
				world_.RemoveEntity (this);
			}
			
			UpdateParticles (timeElapsed);
		}

		public override void Draw ()
		{
			switch (state_)
			{
				case State.SPINNING:
				spinningAirQuad_.Position.X = circleBody_.Position.X - spinningAirQuad_.Width/2;
				spinningAirQuad_.Position.Y = circleBody_.Position.Y - spinningAirQuad_.Height/2;
				world_.DrawQuad (spinningAirQuad_);
				
				// Normal puffs draw only the wind sprite; special types also draw their coloured
				// particle squares.
				if (type_ != PuffType.NORMAL)
				{
					for (int i = 0; i < particleCount; i++)
					{
						world_.DrawRect(particlePositions[i].X, particlePositions[i].Y, particleSizes[i], particleSizes[i], particleColor);
					}
				}
				break;
			case State.DISPERSING:
				
				disperseAirQuad_.Position.X = circleBody_.Position.X - disperseAirQuad_.Width/2;
				disperseAirQuad_.Position.Y = circleBody_.Position.Y - disperseAirQuad_.Height/2;
				world_.DrawQuad (disperseAirQuad_);
				break;
			}
		}

		/// <summary>
		/// If the camera was following this puff, it switches to auto-focus on the stage at half
		/// the launch speed: a launch velocity of (300, 400) has speed 500, so it pans at 250.
		/// </summary>
		void Disperse ()
		{
			state_ = State.DISPERSING;
			
			if (world_.Focus == this)
			{
				world_.Focus = null;
				world_.autoFocusTarget = World.AutoFocusTarget.Stage;
				world_.AutoFocusSpeed = (float)Math.Sqrt (initialStrength_)/ 2.0f;
			}
		}
		
		float initialStrength_;
		Vector2 initialVelocity_;
		#region SPECIAL PUFFS
		int touchGroundElapsed = 0; //for the "stick on the ground special powers"
		bool touchGround       = false; 
		const float burnRadius   = 60f;
		const float freezeRadius = 100f;
		const float onionRadius  = 150f;
		#endregion
		/// <summary>
		/// Fire, ice and smelly puffs affect every body within their radius (60, 100 and 150), plus
		/// the touched body if it lies outside that radius, and then disperse at once. Normal puffs
		/// start the ground timer instead and damage a pig they touch.
		/// </summary>
		public override void BeginContact(WorldEntity we, Vector2 normal)
		{
			switch (type_){
			
			case PuffType.FIRE:
				List<Physics.PhysicsBody> burnbodies = PhysicsBody.GetWithinRadiusPhysicsBodies(Position, burnRadius);
				if (!burnbodies.Contains(we.PhysicsBody))
				{
					burnbodies.Add (we.PhysicsBody);
				}
				foreach (Physics.PhysicsBody body in burnbodies)
				{
					// Only bodies whose UserData is a WorldEntity can be set on fire; the value
					// 5000 is passed through to SetFire unchanged.
					if (body.UserData is WorldEntity)
					{
						((WorldEntity)(body.UserData)).SetFire(5000);
					}
				}
				Disperse();
				break;
			case PuffType.ICE:
				List<Physics.PhysicsBody> freezebodies = PhysicsBody.GetWithinRadiusPhysicsBodies(Position, freezeRadius);
				if (!freezebodies.Contains(we.PhysicsBody))
				{
					freezebodies.Add (we.PhysicsBody);
				}
				foreach (Physics.PhysicsBody body in freezebodies)
				{
					if (body.UserData is WorldEntity)
					{
						((WorldEntity)(body.UserData)).Frozen = true;
					}
				}
				Disperse();
				break;
			case PuffType.SMELLY:
				List<Physics.PhysicsBody> onionbodies = PhysicsBody.GetWithinRadiusPhysicsBodies(Position, onionRadius);
				if (!onionbodies.Contains(we.PhysicsBody))
				{
					onionbodies.Add (we.PhysicsBody);
				}
				foreach (Physics.PhysicsBody body in onionbodies)
				{
					// The smelly effect reaches pigs only, and it kills them outright.
					if ((body.UserData is Pig))
					{
						Pig otherPig = (Pig)(body.UserData);
						otherPig.Hitpoints = 0;  //kills it right away
					}
				}
				Disperse();
				break;
			case PuffType.NORMAL:
				touchGroundElapsed = 0;
				touchGround        = true;
				if (we is Pig)
				{
					Pig pig = (Pig)(we);
					// The damage scales with the wolf's last stored breath relative to its
					// maximum, times 1.2 of the pig's maximum hitpoints, so a full store deals 1.2
					// times the maximum. Hitpoints may go below zero.
					float damage = world_.Wolf.LastBreathStored / world_.Wolf.MAX_BREATH_STORAGE * 1.2f * pig.MAX_HIT_POINTS;
					pig.Hitpoints -= damage; //don't cap it to 0 anymore
				}
				break;
			}
		}
	}
}
