/*
 * Creates the big goblin boss at a given position and stores the reference callers set through
 * SetBoss. The entity gets a box collider derived from the Tiled object's bounds, the level's
 * tiled map mover, an Actor and a BossBigGoblin with id 0. The position argument, not the object,
 * places the entity.
 */
using Nez;
using Nez.Tiled;
using Microsoft.Xna.Framework;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class BigGoblinCtr
    {
        private BossBigGoblin bigGoblin;
        public BossBigGoblin Boss => bigGoblin;


        public void SetBoss(BossBigGoblin goblin)
        {
            this.bigGoblin = goblin;
        }
        
        public BossBigGoblin CreateBigGoblin(Vector2 position, TmxObject tmxObject)
        {
            var goblinEntity = Core.Scene.CreateEntity("BossBigGoblin", position);
            
            var collidersRect = EntityUtils.GetBottomSmallRectFromWholeRect(tmxObject.GetBounds(), 42, 48, 0);
            goblinEntity.AddComponent(new BoxCollider(collidersRect));
            goblinEntity.AddComponent(CatHeroLevel.GetTiledMapMover());
            goblinEntity.AddComponent(new Actor());
            return goblinEntity.AddComponent(new BossBigGoblin(0));
        }
    }
}
