/*
 * Keeps the enemy in place while turning it toward the player. Each Update looks up a Player in
 * the scene, sets Facing to the sign of the X gap and flips the sprite to match. With no player,
 * the current Facing is kept. It sets no state itself.
 */
using System;

using Nez;
using Nez.Sprites;

namespace GalnoLio
{
    public class IdleBehavior : Behavior
    {
        private SpriteAnimator animator;

        public IdleBehavior(Enemy enemy) : base(enemy)
        {
        }
        public override string Name { get { return "IdleBehavior"; } }

        public override void OnEnter()
        {
            // The animator is fetched only here, so Update needs OnEnter to have run first.
            animator = enemy.Entity.GetComponent<SpriteAnimator>();
        }

        public override void Update()
        {
            int offSetX = enemy.Facing;

            // 看向玩家
            if(Core.Scene.FindComponentOfType<Player>() != null)
            {
                // When the player and enemy share an X, Sign gives 0. Facing then becomes 0 and
                // the sprite flip below is left as it was.
                var player = Core.Scene.FindComponentOfType<Player>();
                var posX = player.Transform.Position.X - enemy.Transform.Position.X;

                offSetX = Math.Sign(posX);
                enemy.Facing = offSetX;
            }

            if (offSetX == 1)
                animator.FlipX = false;
            if (offSetX == -1)
                animator.FlipX = true;

            enemy.MoveDirX = 0;
        }

        public override void OnExit()
        {
        }
    }
}
