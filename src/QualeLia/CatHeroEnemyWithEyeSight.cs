/*
 * Gives a CatHeroEnemy a forward vision box that finds the player. Each call to UpdateEyeSight
 * resizes the box (clipped at walls when IsClipToWall is set) and places it in front of the enemy.
 * It calls OnEnterEyeSight once each time the player goes from unseen to seen ahead. InitComp
 * creates the EyeSight, and subclasses configure it in InitEyeSight.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public abstract class CatHeroEnemyWithEyeSight : CatHeroEnemy
    {
        protected EyeSight eyeSight;
        public bool IsClipToWall = true;

        protected CatHeroEnemyWithEyeSight(int id) : base(id)
        {
           
        }

        protected abstract void InitEyeSight();

        protected override void InitComp()
        {
            base.InitComp();
            eyeSight = new EyeSight(this, Physics.Collider.Bounds.Center);
            InitEyeSight();
        }

        protected bool CheckEyeSight()
        {
            Player player = GameScene.Player;
            // Without a player nothing is seen, which also resets Entered in UpdateEyeSight.
            if (player == null)
                return false;

            RectangleF targetBounds = player.Physics.Collider.Bounds;
            Vector2 target = targetBounds.Center;

            bool inSight = eyeSight.CheckIsInEyeSight(target);
            //背对着玩家就不算
            bool facingTarget = false;
            // "facingTarget" is true when the player is strictly ahead in the facing direction;
            // only then does a sighting count.
            if (this.Facing == 1 && Physics.Collider.Bounds.Right <= targetBounds.Left)
                facingTarget = true;
            if (this.Facing == -1 && Physics.Collider.Bounds.Left >= targetBounds.Right)
                facingTarget = true;

            // A sighting behind the enemy does not count; it is only logged.
            if(facingTarget)
            {
                if (inSight)
                    return true;
            }          

            if(inSight)
            {
                Nez.Debug.Log("InEyeSight");
            }            

            return false;
        }

        protected abstract void OnEnterEyeSight();

        protected int GetBottomFloorHeight()
        { 
            RectangleF bounds = physics.Collider.Bounds;
            Vector2 start = new Vector2(bounds.Center.X, bounds.Bottom);
            RaycastHit[] hits  = new RaycastHit[10];
            // Casts 128 pixels straight down from the bottom centre and returns the floored
            // distance to the first tile-map hit. For example, 37.8 returns 37. It returns 0 when
            // nothing is hit within range.
            int count = Nez.Physics.LinecastAll(start, start + new Vector2(0, 128), hits);
            if(count > 0)
            {
                // The loop walks all 10 slots; unfilled ones have a null Collider and are skipped.
                foreach (var hit in hits)
                {
                    if(hit.Collider != null)
                    {
                        if(hit.Collider.Entity.HasComponent<TiledMapRenderer>())
                        {
                            return Mathf.FloorToInt(hit.Distance);
                        }
                    }
                   
                }
            }

            return 0;
        }

        void UpdateEyeSightWidth()
        {
            RectangleF bounds = physics.Collider.Bounds;
            float startX =  Facing == -1 ?  bounds.Left : bounds.Right;
            float startY = bounds.Center.Y;
            // OriginWidth is the unclipped maximum; clipping only shortens the box toward the
            // nearest wall.
            int maxWidth = eyeSight.OriginWidth;  
            if(IsClipToWall)
            {
                int clipWall = EntityUtils.LineCastWall(new Vector2(startX, startY), Facing, maxWidth);
                eyeSight.Width = clipWall;
            }
            else
            {
                eyeSight.Width = maxWidth;
            }
          
        }

        void UpdateEyeSightOrigin()
        {
            RectangleF bounds = physics.Collider.Bounds;
            var x = Facing == -1 ? bounds.Left : bounds.Right;
            // Places the box's X half its width out from the front edge; for example, facing 1,
            // Right 100 and Width 64 give X 132, with Y at the top of the collider.
            eyeSight.Origin = new Vector2(x + Facing * eyeSight.Width / 2, bounds.Top);
        }

        protected void UpdateEyeSight()
        {
            // Dead enemies stop updating sight, and Entered keeps its last value.
            if (HP <= 0)
                return;

            UpdateEyeSightWidth();
            UpdateEyeSightOrigin();

            if (CheckEyeSight())
            {             
                //在视线范围内变化
                if (!eyeSight.Entered)
                {
                    eyeSight.Entered = true;
                    OnEnterEyeSight();
                }
            }
            else
            {
                // Clearing Entered lets the next sighting fire OnEnterEyeSight again.
                eyeSight.Entered = false;
            }
        }

        public override void DebugRender(Batcher batcher)
        {
            eyeSight.DebugRender(batcher);
        }
    }
}
