/*
 * Spawns small ghosts at the spawner's position and gives each the spawner's facing, with
 * spawnAtStart set in OnInit. The static factory builds the ghost entity with a 16×16 collider, an
 * Actor and a SmallGhost whose speed is raised from 20 to 30.
 */
using Microsoft.Xna.Framework;
using Nez;
using GalnoLio;

namespace QualeLia
{
    public class SmallGhostSpawner : Spawner
    {
        protected override void OnInit()
        {
            spawnAtStart = true;
        }

        protected override void OnAdd()
        {
        }

        public override Entity SpawnEntity()
        {
            var ghost = CreateSmallGhost(Transform.Position);
            ghost.Facing = Facing;
            return ghost.Entity;
        }

        public static SmallGhost CreateSmallGhost(Vector2 position)
        {
            var entity = Core.Scene.CreateEntity("SmallGhost", position);
            int hitboxW = 16;
            int hitboxH = 16;
            var collider = entity.AddComponent(new BoxCollider(hitboxW, hitboxH));
            var actor = entity.AddComponent(new Actor());
            // The collider and Actor are added to the entity before the SmallGhost component.
            var ghostEnemy = entity.AddComponent(new SmallGhost(id: 0));
            ghostEnemy.MoveSpeedX = 30f;

            return ghostEnemy;
        }
    }
}
