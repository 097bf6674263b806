/*
 * Builds the big bee boss entity in two variants and stores a boss reference that callers pass
 * back through SetBoss. Both factories create an entity named "BossBigBee" and add a box collider,
 * the level's tiled map mover, an Actor and a BossBigBee component with id 0. They return that
 * component without storing it, so the caller must hand it to SetBoss before Boss is read.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class BigBeeCtr
    {
        private BossBigBee bigBee;
        public BossBigBee Boss => bigBee;

        public void SetBoss(BossBigBee bigBee)
        {
            this.bigBee = bigBee;
        }
        
        public BossBigBee CreateNormalBigBee(TmxObject tmxObject, bool isBand)
        {
            // Centre of the Tiled object: one 64×96 at (100, 200) gives (132, 248).
            var bossCenter = new Vector2(tmxObject.X + tmxObject.Width / 2, tmxObject.Y + tmxObject.Height / 2);
            var bossEntity = Core.Scene.CreateEntity("BossBigBee", bossCenter);
            var collidersRect = EntityUtils.GetBottomSmallRectFromWholeRect(tmxObject.GetBounds(), 32, 32, 16);
            bossEntity.AddComponent(new BoxCollider(collidersRect));
            bossEntity.AddComponent(CatHeroLevel.GetTiledMapMover());
            bossEntity.AddComponent(new Actor());
            return bossEntity.AddComponent(new BossBigBee(0, isBand));
        }

        public  BossBigBee CreateMadBigBee(Vector2 position, bool isBand)
        {
            var bossEntity = Core.Scene.CreateEntity("BossBigBee", position);
            var width = 96;
            var height = 80;
            // Rectangle centred on the entity origin: 96×80 gives corners (-48, -40) and (48, 40);
            // it is cast to Rectangle before being trimmed into the collider.
            var tmpRect = new RectangleF(-width / 2, -height / 2, width, height);
            var collidersRect = EntityUtils.GetBottomSmallRectFromWholeRect((Rectangle)tmpRect, 48, 80, 4);
            
            bossEntity.AddComponent(new BoxCollider(collidersRect));
            bossEntity.AddComponent(CatHeroLevel.GetTiledMapMover());
            bossEntity.AddComponent(new Actor());
            return bossEntity.AddComponent(new BossBigBee(0, isBand));
        }
    }
}
