/*
 * Solid platform that shuttles between its position when added and moveTo, stepping each frame to
 * an interpolated point through the inherited MoveTo.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Sprites;
using Nez.Textures;

namespace GalnoLio
{
    /// <summary>
    /// 会移动的平台
    /// </summary>
    public class MovingPlatform : Solid, IUpdatable
    {
        private Vector2 moveFrom; //移动的起始位置
        private Vector2 moveTo;   //移动的目标位置
        private float moveTime;    //移动往返一趟的时间
        private float movingLerp = 0; //移动的lerp值
        private bool movingPositive = true; //移动趋势

        public MovingPlatform(Vector2 moveTo, float moveTime)
        {
            this.moveTo = moveTo;
            this.moveTime = moveTime;
        }

        public override void OnAddedToEntity()
        {
            // The start point is captured here, so the entity must already be at its starting
            // position when the component is added.
            moveFrom = Transform.Position;
        }

        void IUpdatable.Update()
        {
            if (movingPositive)
            {
                movingLerp += Time.DeltaTime / moveTime;
                if (movingLerp >= 1)
                {
                    // Clamping lands the platform exactly on moveTo or on the start before it
                    // turns around. A moveTime of 0 makes the float step infinite, so the platform
                    // jumps between the two ends every frame.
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
