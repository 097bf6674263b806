/*
 * Moves a small ghost sprite in one of two modes that the constructor chooses. In one it travels
 * along an angle at a steady speed until it leaves the camera view; in the other it goes from an
 * origin to a target over MoveDuring seconds, then destroys its entity and raises OnMoveEndEvent.
 * Initialize adds the sprite, and OnAddedToEntity sets which way it faces.
 */
using System;
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;

namespace QualeLia{
    public class ChildGhost: Component, IUpdatable {
        public Action OnMoveEndEvent;
        
        private SpriteAnimator animator;
        private readonly Vector2 originPos;
        private readonly Vector2 targetPos;
        private readonly float angle;

        public float MoveDuring = 1;
        private float moveCounter = 0;
        private bool isAngleMoving = false;
        public int AngleMovingSpeed = 60;

        public ChildGhost(Vector2 originPos, Vector2 targetPos) {
            this.originPos = originPos;
            this.targetPos = targetPos;
        }

        /// <summary>
        /// The angle is in radians, as Math.Cos and Math.Sin expect, and targetPos keeps its
        /// default value in this mode.
        /// </summary>
        public ChildGhost(Vector2 originPos, float angle) {
            this.originPos = originPos;
            this.angle = angle;
            this.isAngleMoving = true;
        }

        public override void Initialize() {
            // Picks sprite sheet 1 or 2, written with two digits in the texture name.
            int ghostId = Nez.Random.Choose(1, 2);
            var ghostSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture($"small_ghost_{ghostId:D2}_idle"), 32, 32);
            animator = Entity.AddComponent(new SpriteAnimator(ghostSprites[0]));
            animator.RenderLayer = -40;
            animator.AddAnimation("Idle", ghostSprites.ToArray(), 10);
        }

        public override void OnAddedToEntity() {
            moveCounter = 0;
            if (isAngleMoving) {
                // Angles from π/2 to 1.5π point left, so an angle of π flips the sprite and an
                // angle of 0 does not.
                if (angle >= Math.PI / 2 && angle <= 1.5 * Math.PI) animator.FlipX = true;
                else animator.FlipX = false;
            }
            else {
                if (targetPos.X < originPos.X) animator.FlipX = true;
                else animator.FlipX = false;
            }
        }

        public void Update() {
            if (isAngleMoving) {
                // Here moveCounter is a distance: at speed 60, after 0.5 seconds the ghost sits 30
                // pixels from the origin along the angle.
                moveCounter += Time.DeltaTime * AngleMovingSpeed;
                float x = originPos.X + moveCounter * (float)Math.Cos(angle);
                float y = originPos.Y + moveCounter * (float)Math.Sin(angle);
                Transform.Position = new Vector2(x, y);

                if (!Core.Scene.Camera.Bounds.Contains(Transform.Position)) {
                    Entity.Destroy();
                }
            }
            else {
                if (moveCounter > MoveDuring) return;
                moveCounter += Time.DeltaTime;
                // Here moveCounter counts seconds: with MoveDuring at 1, 0.5 seconds gives the
                // midpoint, and clamping makes the last step land exactly on targetPos.
                float ratio = moveCounter / MoveDuring;
                ratio = Nez.Mathf.Clamp01(ratio);
            
                Vector2 pos = Vector2.Lerp(originPos, targetPos, ratio);
                Transform.Position = pos;

                if (moveCounter > MoveDuring) {
                    Entity.Destroy();
                    OnMoveEndEvent?.Invoke();
                }
            }
        }
    }
}
