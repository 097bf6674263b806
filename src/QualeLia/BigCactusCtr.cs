/*
 * Creates the big cactus boss from a Tiled object and stores the boss reference that callers set
 * through SetBoss. The entity is placed at the object's centre and gets a box collider derived
 * from the object's bounds, an Actor and a BossBigCactus with id 0. Unlike the bee and goblin, it
 * gets no tiled map mover.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using Nez.Tiled;
using GalnoLio;
using GalnoLio.Seq;
using GalnoLio.Utils;
using Sprite = Nez.Textures.Sprite;
using Time = Nez.Time;
using Transform = Nez.Transform;

namespace QualeLia
{
    /// <summary>
    /// 大仙人掌控制器
    /// </summary>
    public class BigCactusCtr
    {
        private BossBigCactus bigCactus;
        public BossBigCactus Boss => bigCactus;


        public void SetBoss(BossBigCactus bigCactus)
        {
            this.bigCactus = bigCactus;
        }


        public BossBigCactus CreateBigCactus(TmxObject tmxObject, bool isBand)
        {
            var bossEntity = Core.Scene.CreateEntity("BossBigCactus", tmxObject.GetCenter());
            var collidersRect = EntityUtils.GetBottomSmallRectFromWholeRect(tmxObject.GetBounds(), 64, (int)tmxObject.Height, 0);
            bossEntity.AddComponent(new BoxCollider(collidersRect));
            bossEntity.AddComponent(new Actor());
            return bossEntity.AddComponent(new BossBigCactus(0, isBand));
        }
    }
}
