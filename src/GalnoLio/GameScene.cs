/*
 * Base class for level scenes. Static members expose the current player, level size and camera
 * bounds by looking up Core.Scene on every access. The base input check is replaced by
 * window-scale input plus an optional pause check. Pause reaches the subclass's StartPausing only
 * when pausing is allowed, the Alt+Enter flag is clear, the debug console is closed and the top
 * controller matches the player's.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using GalnoLio.SceneTransition;
using Nez.Textures;
using Microsoft.Xna.Framework.Input;
using QualeLia;

using Debug = Nez.Debug;

namespace GalnoLio
{
    // 游戏Level类
    public abstract class GameScene : BaseGameScene
    {
        public static Player Player
        {
            get
            {
                // Searches the current scene on every read; the result is null when the scene has
                // no Player.
                return Core.Scene.FindComponentOfType<Player>();
            }
        }

        // 当前游戏关卡
        protected Level level;
        public Level Level => level;

        #region 左上角的提示
        /// <summary>
        /// Valid only while Core.Scene is a GameScene whose level is set.
        /// </summary>
        public static int LevelWidth => (Nez.Core.Scene as GameScene).level.Width;

        public static int LevelHeight => (Nez.Core.Scene as GameScene).level.Height;

        public override int SceneWidth => LevelWidth;

        public override int SceneHeight => LevelHeight;

        public static Rectangle LevelBound
        {
            get
            {
                // Reads the bounds of the CameraFollow on the scene camera, so a camera without
                // one cannot supply bounds.
                var cameraFollow = Core.Scene.Camera.GetComponent<CameraFollow>();
                return cameraFollow.Bounds;
            }
        }
        #endregion

        // 可以暂停的标记
        protected bool CouldPause = false;

        #region Inputs
        // 暂停页面
        protected override void CheckInput()
        {
            // Zoom input from the base CheckInput is not run here.
            CheckScaleInput();

            // Pause is skipped while the Enter of Alt+Enter still reads as a pause press.
            if (CouldPause && !IsToggleFullScreening)
            {

                CheckPausingInput();
            }


        }

        // 是否缓存暂停输入
        public void TogglePauseInput(bool flag)
        {
            CouldPause = flag;
        }

        protected void CheckPausingInput()
        {
            if (Nez.Console.DebugConsole.Instance.IsOpen) return;
            var cService = Core.GetGlobalManager<ControllerService>();
            if (cService.ControlCount > 0)
            {
                var control = cService.Peek();
                var player = GameScene.Player as QualeLia.CatHeroPlayer;
                // When the player is missing or is not a CatHeroPlayer, the null-conditional makes
                // the comparison false, so the check passes and any top controller can pause.
                if (player?.Control.Equals(control) == false) return;
                var pausePressed = control.IsBtnPausePressed();
                if (pausePressed)
                {
                    // 开启暂停菜单
                    StartPausing();
                }
            }

        }
        #endregion

        public abstract void Restart();
        public abstract void OnMenuRestart();
        public abstract void OnEnterDoor();
        public abstract void OnPlayerDead(Vector2 pos);
        public abstract void StartPausing();



        // 检查时间流速输入
        private void CheckTimeScaleInput()
        {
            if (Input.IsKeyPressed(Keys.OemMinus))
            {
                if (Time.TimeScale > 0)
                {
                    float speed = Time.TimeScale - 0.1f;
                    speed = Mathf.Clamp(speed, 0, float.MaxValue);
                    Time.TimeScale = speed;
                    Debug.Log("Current TimeScale: " + speed.ToString());
                }


            }
            if (Input.IsKeyPressed(Keys.OemPlus))
            {
                float speed = Time.TimeScale + 0.1f;
                Time.TimeScale = speed;
                Debug.Log("Current TimeScale: " + speed.ToString());
            }
            if (Input.IsKeyPressed(Keys.D0))
            {
                Time.TimeScale = 0;
                Debug.Log("Current TimeScale: " + Time.TimeScale.ToString());
            }
            if (Input.IsKeyPressed(Keys.D9))
            {
                Time.TimeScale = 1;
                Debug.Log("Current TimeScale: " + Time.TimeScale.ToString());
            }

        }
    }
}
