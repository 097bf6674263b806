/*
 * Sets up the goblin boss room. During init the boss is created at its TMX spawner and its events
 * are wired, and mechanical trigger 1 starts its intro. Each room entry adds a thin solid wall
 * along the left edge. The boss song starts when the boss finishes appearing; when its death ends,
 * the exit sign appears and disappear area 1 is removed.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;
using GalnoLio;
using GalnoLio.Utils;
namespace QualeLia
{
    public class RoomBigGoblin : BossRoomController
    {
        private BigGoblinCtr bigGoblinCtr;

        protected override void OnInit()
        {
            bigGoblinCtr = new BigGoblinCtr();

            // CreateBoss must come first, because the trigger handler reads the boss stored by
            // SetBoss.
            CreateBoss();
            
            InitTriggers();
        }

        private void InitTriggers()
        {
            var appearTrigger = Trigger.FindInCurrentRoom<MechanicalTrigger>(1, Transform.Position);
            appearTrigger.OnTriggerEvent += () =>
            {
                bigGoblinCtr.Boss.StartIntro();
            };
        }
        
        
        public override void OnEnter()
        {
            CheckRecordSpawner();
            
           //调整左边边界
           var offset = 4;
           var bound = RoomManager.Instance.CurrentBound;
           // The wall is 4 wide and centered 2 units left of the bound, so its collider spans
           // Left-4 to Left over the full room height.
           Vector2 position = new Vector2(bound.Left - offset / 2, bound.Center.Y);
           var entity =  Core.Scene.CreateEntity("Wall", position);
           
           var collider = new BoxCollider(offset, bound.Height);
           entity.AddComponent<BoxCollider>(collider);
           entity.AddComponent<Solid>(new Solid());
        }
        
        public override void OnExit()
        {
        }

        protected override void OnStage(int stage)
        {
            
        }

        protected override void CreateBoss()
        {
            var levelScene = (GameScene)Nez.Core.Scene;
            var level = levelScene.Level;
            var bossSpawner = level.FindTmxObject("BossSpawner", "BigGoblin");
            
            // The boss is placed at the spawner's center and is also given the spawner object
            // itself.
            BossBigGoblin boss = bigGoblinCtr.CreateBigGoblin(bossSpawner.GetCenter(), bossSpawner);
            bigGoblinCtr.SetBoss(boss);

            InitBoss(boss);

            OnStage(1);
        }


        private void InitBoss(BossBigGoblin boss)
        {
            boss.OnAppearEndEvent += OnBossAppearEnd;
            boss.OnHitEvent += OnBossBeHited;

            boss.OnDeadIntroStartEvent += OnDeadIntroStart;
            boss.OnDeadStartEvent += OnDeadStart;
            boss.OnDeadEndEvent += OnDeadEnd;
        }

        private void OnBossAppearEnd()
        {
            SoundUtils.PlaySong("boss04");
        }

        private void OnBossBeHited(int restHp)
        {
        }

        private void OnDeadIntroStart()
        {
            CommonDeadStartLogic();
        }
        
        private void OnDeadStart()
        {
            
        }
        

        private void OnDeadEnd()
        {
            ShowRightSign();

            var blockDisappearArea = BlockDisappearArea.FindInCurrentRoom(1);
            if (blockDisappearArea != null)
            {
                blockDisappearArea.Disappear();
            }
        }

        
       
    }
   
}
