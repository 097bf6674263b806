/*
 * Runs a standalone ghost boss stage without summoned enemies. The controller is made at init and
 * the boss at add, starting in stage 1. Each time the boss finishes disappearing, the stage
 * advances. Every stage after 1 schedules the boss to reappear after two seconds and places a 48
 * by 48 box collider where the boss stands. The first appearance starts the boss song, and death
 * runs the shared start and end logic.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;
using GalnoLio;
using GalnoLio.Seq;
using GalnoLio.Utils;

namespace QualeLia
{
    /// <summary>
    /// 这个用于一段boss战斗的关卡
    /// </summary>
    public class SimpleLevel : BossStageController
    {
        private BigGhostCtr bigGhostCtr;
        private BossBigGhost boss;
        protected override void OnInit()
        {
            bigGhostCtr = new BigGhostCtr();
        }

        protected override void OnAdd()
        {
            // Boss creation relies on bigGhostCtr, which OnInit creates.
            CreateBoss();
        }

        protected override void OnBigCoinHited()
        {
        }

        /// <summary>
        /// Starts true, so the first appearance end plays the boss song and later ones do not.
        /// </summary>
        private bool isFirstAppear = true;
        protected override void CreateBoss()
        {
            boss = bigGhostCtr.CreateBigGhost(false);
            
            InitBoss(boss);
            bigGhostCtr.SetBoss(boss);
            OnStage(1);
        }

        private void InitBoss(BossBigGhost boss)
        {
            boss.OnAppearEndEvent += OnAppearEnd;
            boss.OnDisappearStartEvent += OnDisappearedStart;
            boss.OnDisappearEndEvent += OnDisappearedEnd;
            
            boss.OnDeadIntroStartEvent += OnDeadStart;
            boss.OnDeadEndEvent += OnDeadEnd;
        }
        
        protected override void OnStage(int stage)
        {
            //当关卡发生变化的时候首先要执行的初始化动作
            CurrentStage = stage;
            
            if(stage > 1)   //说明关卡进入到后面的阶段
                OnOneEnemyDead();
        }
        
        private void StartAppearBoss()
        {
            bigGhostCtr.BattleAppearBoss();
        }

        private void OnAppearEnd()
        {
            if (isFirstAppear)
                SoundUtils.PlaySong("boss01");
            isFirstAppear = false;
        }

        private void OnDisappearedStart()
        {
            
        }

        private void OnDisappearedEnd()
        {
            OnStage(CurrentStage + 1);
        }
        
        private void OnDeadStart()
        {
            CommonDeadStartLogic();
        }


        private void OnDeadEnd()
        {
            CommonDeadEndLogic();
        }
        
        private void OnOneEnemyDead()
        {
            // The sequence waits 2 seconds, then calls BattleAppearBoss.
            var seq  = Sequence.Create();
            seq.Add(new WaitAction(2f));
            seq.Add(new CallbackAction(StartAppearBoss));
            seq.Play();
            
            //在boss中心位置，创建一个collider
            var entity = Core.Scene.CreateEntity("temp", boss.Transform.Position);
            int w = 48;
            int h = 48;
            // Offsetting by half the size centers the box on the entity, giving (-24, -24, 48,
            // 48).
            var collider = new BoxCollider(-w / 2, -h / 2, w, h);
            entity.AddComponent<BoxCollider>(collider);
        }
    }
}
