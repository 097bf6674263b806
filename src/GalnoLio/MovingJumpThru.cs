/*
 * One-way platform that travels back and forth between where it stood when added and moveTo,
 * carrying its riders through JumpThru.MoveTo.
 */
using Microsoft.Xna.Framework;
using Nez;

namespace GalnoLio
{
    /// <summary>
    /// 会移动的平台
    /// </summary>
    public class MovingJumpThru : JumpThru , IUpdatable
    {
        private Vector2 moveFrom; //移动的起始位置
        private Vector2 moveTo;   //移动的目标位置
        private float moveTime;    //移动往返一趟的时间
        private float movingLerp = 0; //移动的lerp值
        private bool movingPositive = true; //移动趋势

        public MovingJumpThru(Vector2 moveTo, float moveTime)
        {
            this.moveTo = moveTo;
            this.moveTime = moveTime;
        }

        public override void OnAddedToEntity()
        {
            // The base call fills the collider field that MoveExact needs before the platform can
            // carry riders.
            base.OnAddedToEntity();
            moveFrom = Transform.Position;
        }

        void IUpdatable.Update()
        {
            if (movingPositive)
            {
                // The factor goes from 0 to 1 in moveTime seconds, so one leg takes moveTime and a
                // full round trip twice that. For example, moveTime 2 with 0.5 s frames reaches
                // the far end after four frames.
                movingLerp += Time.DeltaTime / moveTime;
                if (movingLerp >= 1)
                {
                    movingLerp = 1;
                    movingPositive = false;
                }
            }
            else
            {
                movingLerp -= Time.DeltaTime / moveTime;
                if (movingLerp <= 0)
                {
                    movingLerp = 0;
                    movingPositive = true;
                }
            }
            Vector2 target = Vector2.Lerp(moveFrom, moveTo, movingLerp);
          
            MoveTo(target);
        }
    }
}
