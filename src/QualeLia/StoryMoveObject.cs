/*
 * Moves its entity at a constant Speed, in units per second, once StartMove is called. Adding it
 * to an entity clears the flag, and nothing else stops it.
 */
using Microsoft.Xna.Framework;
using Nez;

namespace QualeLia
{
    public class StoryMoveObject : Component, IUpdatable
    {
        public Vector2 Speed { get; set; }
        
        private bool isMoving = false;
        
        public override void Initialize()
        {
        }

        public override void OnAddedToEntity()
        {
            isMoving = false;
        }
        
        public void StartMove()
        {
            isMoving = true;
        }

        public void Update()
        {
            if (!isMoving) return;
            
            Transform.Position += Speed * Time.DeltaTime;
        }
    }
}
