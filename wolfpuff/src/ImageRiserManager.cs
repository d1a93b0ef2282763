/*
 * Owns a list of ImageRise items. AddImage creates one with a 1000 ms life, Update advances all of
 * them and drops those whose life is spent, and Draw renders whatever remains.
 */
using System;
using System.Collections.Generic;

using TDMaths;
using TDCore;

namespace wolfpuff
{
	class ImageRiserManager
	{
		World world_;
		public List<ImageRise> ImageRiseList = new List<ImageRise>();

		public ImageRiserManager(World world)
        {
            world_ = world;
        }

		public ImageRise AddImage(Vector3 position, Texture texture)
		{
			ImageRise im = new ImageRise(world_, texture, position);
			im.Life = 1000;
			im.Init();
			ImageRiseList.Add(im);
			return im;
		}

        public void Init()
        {

        }

        public void Update(TimeSpan timeelapsed)
        {
			// Expired items are collected first and removed after the loop, because removing from
			// a List while foreach walks it throws InvalidOperationException.
			List<ImageRise> deleteList = new List<ImageRise>();

			foreach (ImageRise im in ImageRiseList)
            {
				im.Update(timeelapsed);
				if (im.Life <= 0)
				{
					deleteList.Add(im);
				}
            }
			foreach (ImageRise im in deleteList)
			{
				ImageRiseList.Remove(im);
				im.Terminate();
			}
        }

		public void Draw()
        {
            foreach (ImageRise im in ImageRiseList)
            {
				im.Draw();
            }
        }

        public void Terminate()
        {
			foreach (ImageRise im in ImageRiseList)
			{
				im.Terminate();
			}
			ImageRiseList.Clear();
        }
    }
}
