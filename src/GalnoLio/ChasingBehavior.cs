/*
 * Steers the enemy toward a target entity each frame, using the sign of the X and Y gaps as the
 * move direction and the X sign as Facing. It sets no speed and no state itself, and Update does
 * nothing until Target is set.
 */
using System;

using Microsoft.Xna.Framework;
using Nez;

namespace GalnoLio
{
    public class ChasingBehavior : Behavior
    {
        
        private Entity target;
       
        public Entity Target { set { target = value; } }

        public ChasingBehavior(Enemy enemy) : base(enemy)
        {
        }

        
        public override string Name { get { return "ChasingBehavior"; } }

        public override void OnEnter()
        {
            Reset();
        }

        public override void Update()
        {
            if (target == null)
                return;

            float targetPosX = target.Position.X;
            float targetPosY = target.Position.Y;

            float posX = enemy.Transform.Position.X;
            float posY = enemy.Transform.Position.Y;

            // Math.Sign gives -1, 0 or 1, so distance does not matter. When the two are aligned on
            // an axis, that axis's direction becomes 0, and for X so does Facing.
            enemy.MoveDirX = Math.Sign(targetPosX - posX);
            enemy.MoveDirY = Math.Sign(targetPosY - posY);
            enemy.Facing = Math.Sign(targetPosX - posX);
        }

        

        public override void OnExit()
        {
        }
    }
}
