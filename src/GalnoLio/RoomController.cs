/*
 * Abstract component for rooms. OnInit runs when the component is added to an entity. FindInBound
 * returns the first controller whose entity position lies inside a rectangle. The spawn helpers
 * store a point under the player only when the scene is a LevelScene using a BossModeLogic.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;
using QualeLia;
using GalnoLio;
using GalnoLio.Utils;

namespace GalnoLio
{
    // 房间控制器
    public  abstract class RoomController : Component
    {
        protected abstract void OnInit();
        public  abstract void OnEnter();
        public  abstract void OnExit();

        public override void OnAddedToEntity()
        {
            OnInit();
        }



        // 通过包围盒检测摄像机是否在
        public static RoomController FindInBound(Rectangle bound)
        {
            // Returns the first match in the order FindComponentsOfType gives, so rooms inside the
            // same rectangle are decided by that order.
            var controllers = Core.Scene.FindComponentsOfType<RoomController>();
            if (controllers == null) return null;
            if (controllers.Count <= 0) return null;

            foreach (var controller in controllers)
            {
                if (bound.Contains(controller.Transform.Position))
                {
                    return controller;
                }
            }
            return null;
        }

        // 记录出生点
        protected void RecordSpawnPosition()
        {

            var player = GameScene.Player;
            int floorHeight = EntityUtils.LineCastFloorHeight(player.Physics.Collider);
            // The Y adds the line-cast floor height below the player's collider, minus one, to the
            // player's Y, and rounds the result to a whole pixel.
            int posY = Mathf.RoundToInt(player.Transform.Position.Y + floorHeight - 1);
            QualeLia.BossModeLogic.RecordSpawnPos(new Vector2(player.Transform.Position.X + 8, posY));
        }

        protected void CheckRecordSpawner()
        {
            var gscene = Core.Scene as LevelScene;
            var bLogic = gscene?.LevelModeLogic as BossModeLogic;
            if (bLogic != null)
            {
                RecordSpawnPosition();
            }
        }
    }
}
