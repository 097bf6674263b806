/*
 * Pause popup with a vertical menu. Items are added in the order Continue, Restart, Levels, Leave
 * Game; each depends on its flag except Leave Game, which is always present. Opening pauses the
 * global TimeService and selects the first item, and closing resumes it. Update reads the popup's
 * own controller: pause closes it, vertical input moves the selection with a hold-to-repeat delay,
 * B commits the selected item, and A closes the popup when CouldCancel is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.UI;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia.UI
{
    public class PauseUI : InGamePopup
    {
        private Menu menu;
        private int lastValue;
        private int pressCounter;
        private bool needContinue = false;
        private bool needRestart = false;
        private bool needMap = false;

        public bool CouldCancel = true;

        private bool needGuide = false;


        private PauseUI(Container container, bool needContinue, bool needRestart, bool needMap) : base(container)
        {
            this.needContinue = needContinue;
            this.needRestart = needRestart;
            this.needMap = needMap;
        }

        /// <summary>
        /// This overload always includes Continue; the other overload lets the caller leave it out.
        /// </summary>
        public static PauseUI Create(Container container, bool needRestart, bool needMap, bool needGuide)
        {
            PauseUI ui = new PauseUI(container, true, needRestart, needMap);
            ui.needGuide = needGuide;
            ui.Init();
            return ui;
        }

        public static PauseUI Create(Container container, bool needContinue, bool needRestart, bool needMap, bool needGuide)
        {
            PauseUI ui = new PauseUI(container, needContinue, needRestart, needMap);
            ui.needGuide = needGuide;
            ui.Init();
            return ui;
        }

        protected override void OnInit()
        {
            if (needGuide)
            {
                Texture2D bg = ContentUtils.LoadUITexture("pause_bg");
                backgroundImage = new Image(bg);
            }
            else
            {
                // Without the guide background, a screen-sized black texture with alpha 128 of 255
                // dims the game at about half opacity.
                backgroundImage = new Image(Graphics.CreateSingleColorTexture(BaseGameScene.Width, BaseGameScene.Height, new Color(0, 0, 0, 128)));
            }

            menu = new Menu(root);

            var objContinue = new MenuImage("UI/continue_focus", "UI/continue_unfocus", () =>
            {
                Close();
            });

            var objRestart = new MenuImage("UI/restart_focus", "UI/restart_unfocus", () =>
            {
                Close();

                GameScene gameScene = Core.Scene as GameScene;
                if (gameScene != null)
                {
                    gameScene.TogglePauseInput(false);
                    gameScene.OnMenuRestart();
                }
            });

            // Returns to the title hub only from a LevelScene, stopping the song first. In other
            // scenes this item just closes the popup.
            var objLevels = new MenuImage("UI/level_focus", "UI/level_unfocus", () =>
            {
                Close();

                LevelScene gameScene = Core.Scene as LevelScene;
                if (gameScene != null)
                {
                    gameScene.TogglePauseInput(false);

                    SoundUtils.StopSong();

                    var mapPath = ContentUtils.UrlFromLevel("title_scene.tmx");
                    var scene = new TitleScene(mapPath);
                    BaseGameScene.EnterSceneFade(scene);
                }
            });

            var objLeaveGame = new MenuImage("UI/leave_game_focus", "UI/leave_game_unfocus", () =>
            {
                Core.Exit();
            });

            if (needContinue) menu.AddItem(objContinue);
            if (needRestart) menu.AddItem(objRestart);
            if (needMap) menu.AddItem(objLevels);
            menu.AddItem(objLeaveGame);
        }

        protected override void OnOpen()
        {
            TimeService timeService = Core.GetGlobalManager<TimeService>();
            timeService.Pause();

            // Selection restarts at the top item on every open.
            menu.Select(0);
        }

        protected override void OnClose()
        {
            TimeService timeService = Core.GetGlobalManager<TimeService>();
            timeService.Resume();
        }

        public override void Update()
        {
            base.Update();

            if (!isOpening) return;

            //点击后退出
            // The press that opened the menu closes nothing until it is released.
            if (control.IsBtnPausePressed() && !isPausingPressInOpen)
            {
                Close();
                return;
            }

            //执行菜单控制
            int value = (int)control.DirectionValue.Y;
            // This is key repeat. A new direction moves at once and sets a 30-update delay;
            // holding that direction counts the delay down and then moves again, so a held stick
            // moves on updates 0, 31, 62. Releasing sets lastValue to 0, so the next press moves
            // immediately.
            if (value != 0)
            {
                if (value != lastValue)
                {
                    lastValue = value;
                    pressCounter = 30;
                    menu.Move(value);
                }
                else
                {
                    if (pressCounter > 0)
                    {
                        pressCounter--;
                    }
                    else
                    {
                        menu.Move(value);
                        pressCounter = 30;
                    }
                }
            }
            else
            {
                lastValue = value;
            }

            var btnSelect = control.IsBtnBPressed();
            if (btnSelect)
            {
                menu.Commit();
            }

            // Committing Continue closes the popup, so the isOpening check stops A from closing it
            // a second time in the same update.
            if (CouldCancel)
            {
                var btnBack = control.IsBtnAPressed();
                if (btnBack && isOpening) Close();
            }

            control.Update();
        }
    }
}
