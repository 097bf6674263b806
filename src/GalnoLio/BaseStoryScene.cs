/*
 * Base class for story scenes. OnInit adds a letterbox post processor, a GBAControl and a
 * Timeline, and OnEnter has subclasses build the scene first and then the timeline. Each frame the
 * timeline advances by the frame's delta time until a skip starts. Skipping is allowed only once
 * the level-in transition has ended.
 */
using Nez;
using QualeLia;
using Nez.Tweens;
using GalnoLio.Timeline;

namespace GalnoLio
{
    // 剧情场景的基类
    public abstract class BaseStoryScene : BaseGameScene
    {
        // 剧情控制器
        protected GalnoLio.Timeline.Timeline timeline;
        public GalnoLio.Timeline.Timeline Timeline => timeline;
        // 抽象方法
        protected abstract void SetupScene();
        protected abstract void OnSkip();
        protected abstract void SetupTimeline();

        protected override void OnInit()
        {
            // 把电影条绘制在背景层
            var cartoonPostEffect = new Nez.CinematicLetterboxPostProcessor(0);
            this.AddPostProcessor(cartoonPostEffect);

            gbaControl = new GBAControl();
            gbaControl.OnActive();

            timeline = new GalnoLio.Timeline.Timeline(30);
            timeline.OnInit();
        }

        /// <summary>
        /// Needs the letterbox post processor added in OnInit; it animates in to letterSize over 2
        /// seconds with an expo-out ease.
        /// </summary>
        public void BlockIn(int letterSize)
        {
            var cartoon = GetPostProcessor<CinematicLetterboxPostProcessor>();
            Core.StartCoroutine(cartoon.AnimateIn(letterSize, 2, Nez.Tweens.EaseType.ExpoOut));
        }

        public void BlockOut()
        {
            var cartoon = GetPostProcessor<CinematicLetterboxPostProcessor>();
            Core.StartCoroutine(cartoon.AnimateOut(2, Nez.Tweens.EaseType.ExpoIn));
        }

        protected override void OnEnter()
        {
            SetupScene();
            SetupTimeline();
        }


        /// <summary>
        /// Skip is unlocked only here, so A or B presses during the level-in transition are
        /// ignored.
        /// </summary>
        public override void OnLevelInEnd()
        {
            base.OnLevelInEnd();
            this.CouldSkip = true;



        }

        public bool CouldSkip { get; set; } = false;


        public void StartSkip()
        {
            isSkipping = true;
            OnSkip();
        }

        private bool isSkipping = false;

        GBAControl gbaControl;

        protected override void OnExit()
        {
        }


        public override void Update()
        {
            base.Update();
            // 更新剧情
            if (CouldSkip && !isSkipping)
            {
                // A or B skips once; isSkipping then stops the timeline for good and blocks another
                // skip.
                if (gbaControl.IsBtnAJustPressed() || gbaControl.IsBtnBJustPressed())
                {
                    StartSkip();
                    // Returning here skips this frame's timeline step and the gbaControl.Update
                    // call.
                    return;
                }
            }

            if (!isSkipping)
            {
                float dt = Time.DeltaTime;
                timeline.Update(dt);
            }
            // Runs after the skip check, and still runs while skipping.
            gbaControl.Update();

        }
    }
}
