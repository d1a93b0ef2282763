/*
 * A texture drawn at a position whose Y decreases on each update until its Life, counted in
 * milliseconds, runs out.
 */
using System;
using TDCore;
using TDMaths;

namespace wolfpuff
{   
    class ImageRise
    {
        private Texture texture_;
		private World world_;
		private Quad quad_;
		public int Life;

		public ImageRise(World world, Texture texture, Vector3 pos)
		{
			world_ = world;
			texture_ = texture;
			quad_ = new Quad(texture_);
			quad_.Position = pos;
		}

		public void Init()
		{
			
		}

		public void Update(TimeSpan timeelapsed)
		{
			if (Life > 0)
			{
				// Uses the Milliseconds component of the span. The Y step uses integer division,
				// so 16 ms moves the image 1 unit and anything under 15 ms does not move it.
				Life -= timeelapsed.Milliseconds;
				quad_.Position.Y -= timeelapsed.Milliseconds / 15;
			}
		}

		public void Draw()
		{
			world_.DrawQuad(quad_);
		}		

		public void Terminate()
		{
			
		}
    }
}
