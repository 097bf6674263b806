/*
 * Spawns bomb entities into the current scene with a chosen position, facing and per-axis move
 * speed. Each factory builds the same base entity (an 8×8 BoxCollider, an Actor and the level's
 * tiled map mover) and then attaches either a NormalBomb or a WalkingBomb component. It copies the
 * speeds onto that component and returns it. The Throw methods take their arguments from the
 * public fields, so a caller sets Position, Facing and the speeds before each throw.
 */
using Microsoft.Xna.Framework;
using Nez;
using GalnoLio;

namespace QualeLia
{
    /// <summary>
    /// 扔炸弹
    /// </summary>
    public class BombThrower
    {
        public int Facing;
        public Vector2 Position;

        public int MoveSpeedX;
        public int MoveSpeedY;

        /// <summary>
        /// Shared by every factory; the bomb component is attached only after this returns the base
        /// entity.
        /// </summary>
        static Entity CreateBombEntity(Vector2 position)
        {
            var entity = Core.Scene.CreateEntity("Bomb", position);
            entity.AddComponent(new BoxCollider(8, 8));
            entity.AddComponent(new Actor());
            entity.AddComponent(CatHeroLevel.GetTiledMapMover());

            return entity;
        }

        public Bomb CreateNormalBomb(Vector2 position, int facing, int moveSpeedX, int moveSpeedY)
        {
            var entity = CreateBombEntity(position);
            var normalBomb = entity.AddComponent(new NormalBomb(facing, true));
            normalBomb.MoveSpeedX = moveSpeedX;
            normalBomb.MoveSpeedY = moveSpeedY;
            return normalBomb;
        }

        public Bomb CreateNormalExplodeBomb(Vector2 position, int facing, int moveSpeedX, int moveSpeedY)
        {
            var entity = CreateBombEntity(position);
            var normalBomb = entity.AddComponent(new NormalBomb(facing, true));
            normalBomb.MoveSpeedX = moveSpeedX;
            normalBomb.MoveSpeedY = moveSpeedY;
            return normalBomb;
        }

        public Bomb CreateWalkingBomb(Vector2 position, int facing, int moveSpeedX, int moveSpeedY)
        {
            var entity = CreateBombEntity(position);
            var walkingBomb = entity.AddComponent(new WalkingBomb(facing));
            walkingBomb.MoveSpeedX = moveSpeedX;
            walkingBomb.MoveSpeedY = moveSpeedY;
            return walkingBomb;
        }

        /// <summary>
        /// Takes the NormalBomb path using the current field values.
        /// </summary>
        public Bomb ThrowNormalBomb()
        {
            return CreateNormalExplodeBomb(Position, Facing, MoveSpeedX,MoveSpeedY);
        }

        public Bomb ThrowWalkingBomb()
        {
            return CreateWalkingBomb(Position, Facing, MoveSpeedX,MoveSpeedY);
        }
    }
}
