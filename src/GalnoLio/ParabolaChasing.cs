/*
 * Moves the enemy on a parabolic arc. OnEnter computes the flight time for a rise of Height under
 * the local gravity of -100 and sets the matching launch speed. Each Update keeps a constant
 * horizontal speed that covers Width along Dir in that time and adds gravity to SpeedY. It reports
 * Finished once the flight time has passed since entry.
 */
using Microsoft.Xna.Framework;
using Nez;
using System;

namespace GalnoLio
{
    /// <summary>
    /// 抛物线追击
    /// </summary>
    public class ParabolaChasing : Behavior
    {
        public ParabolaChasing(Enemy enemy) : base(enemy)
        {
            
        }
        public event Action OnMoveEndEvent;
        public override string Name { get { return "ParabolaChasing"; } }
        public int Dir = -1; // 朝着什么方向跑过去
        public int Height = 96;
        public int Width = 64;


        private float gravity = -100; // Vet2 的重力

        private Vector2 originPos;
        private float originTime;
        private float during;
        private int originDir;
        private bool needChangeDir = false;
        public override void OnEnter()
        {
            Reset();
            originDir = Dir; // 把原来方向保存下来，不改变原来的方向

            // The rise time is sqrt(2h / g) and the whole arc takes twice that. Example: Height 96
            // gives sqrt(1.92) ≈ 1.386, so during ≈ 2.77.
            during = 2f * Mathf.Sqrt(2 * Height / -gravity);
            originPos = enemy.Transform.Position;
            originTime = Time.TimeSinceSceneLoad;
            
            // Example: SpeedY starts at 100 × 1.386 ≈ 138.6 and loses 100 per second of frame
            // time, reaching zero at the top after about 1.386.
            enemy.SpeedY = -1f * gravity * during / 2f;
        }

        public override void Update()
        {
            // Elapsed time is measured against the scene clock saved at entry, not by counting
            // frames.
            float elapsedTime = Time.TimeSinceSceneLoad - originTime;

            // Example: Dir -1, Width 64 and during 2.77 give SpeedX ≈ -23.1, recomputed each frame
            // so a changed Dir takes effect at once.
            enemy.SpeedX = Dir * Width / during;
            enemy.SpeedY += gravity * Time.DeltaTime;

            // Finished once `during` has passed; OnMoveEndEvent fires when the behavior exits.
            if (elapsedTime >= during)
            {
                currentState = State.Finished;
                
            }
        }

        public override void OnExit()
        {
            if (OnMoveEndEvent != null)
                OnMoveEndEvent();
        }
    }
}
