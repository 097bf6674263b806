/*
 * Produces random small explosions on a 3 by 3 grid of cells around Center, one every ExplodeSpeed
 * seconds, with a sound each time. It destroys its own entity after During seconds in total.
 */
using System;
using Microsoft.Xna.Framework;
using Nez;
using Nez.Console;
using GalnoLio.Utils;

namespace QualeLia
{
    public class SmallExplosionGenerator : Component, IUpdatable
    {
        public Vector2 Center;

        public int Width = 16;
        public int Height = 16;
        public int ZOrder = (int)RenderLayer.Effect;
        
        public float ExplodeSpeed = 2;
        private float totalTimeCounter;
        private float timeCounter = 0;
        public float During = 5;
        
        public int Left = 0; 
        public int Right = 9;
        
        public SmallExplosionGenerator(Vector2 center, float explodeSpeed)
        {
            this.Center = center;
            this.ExplodeSpeed = explodeSpeed;
        }
        
        public override void OnAddedToEntity()
        {
            timeCounter = 0;
            totalTimeCounter = 0;
        }

        private void RandomExplode()
        {
            // Left and Right bound the cell index drawn from Nez.Random.
            var index = Nez.Random.Range(Left, Right);
            CreateExplode(index);
        }
        
        private void CreateExplode(int index)
        {
            int row = 3;
            int col = 3;
            // row / 2 is integer division and gives 1, so x and y fall in -1..1 for indices 0 to
            // 8. Index 5 gives x = 5 % 3 - 1 = 1 and y = 5 / 3 - 1 = 0, which is one Width to the
            // right of Center.
            var x = index % row - Mathf.CeilToInt(row / 2);
            var y = index / row - Mathf.CeilToInt(col / 2);
            var position = Center + new Vector2(x * Width, y * Height);

            EntityUtils.CreateSmallExplosion(position, ZOrder);
            SoundUtils.PlaySfx("block_explode", true);
        }

        public void Update()
        {
            timeCounter += Time.DeltaTime;
            totalTimeCounter += Time.DeltaTime;
            
            if (timeCounter >= ExplodeSpeed)
            {
                // The counter is reset to zero rather than reduced by ExplodeSpeed, so any time
                // past ExplodeSpeed is dropped.
                timeCounter = 0;
                RandomExplode();
            }
            
            // This is checked in the same frame, after any explosion, so the last explosion can
            // fire in the frame the entity is destroyed.
            if (totalTimeCounter >= During)
            {
                Entity.Destroy();
            }
        }
    }
}
