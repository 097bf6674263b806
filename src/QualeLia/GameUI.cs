/*
 * Builds and drives the in-game HUD on a shared UI canvas. CreateUi adds the time label only if
 * IsShowTime was set beforehand. Each created element goes into gameUIList, so ToggleGameUi can
 * show or hide them together. UpdateTimeUi rewrites the label from a counter in seconds.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;
using Nez.UI;
using System.Collections.Generic;
using Nez.BitmapFonts;
using GalnoLio.Seq;
using Nez.Systems;
using GalnoLio;

namespace QualeLia
{
    public class GameUI
    {
        protected LevelScene levelScene;
        protected UICanvas canvas;

        protected NezContentManager Content => levelScene.Content;

        protected List<FlyingUIEffect> flyingUIList;
        /// <summary>
        /// Elements that ToggleGameUi shows or hides as one group.
        /// </summary>
        protected List<Element> gameUIList = new List<Element>();

        protected Label timeLb;
        private Table timeTab;

        public bool IsShowTime { get; set; }

        public bool Enable { get; set; } = true;

        public GameUI(LevelScene levelScene, UICanvas canvas)
        {
            this.Enable = true;
            this.canvas = canvas;
            this.levelScene = levelScene;
            this.gameUIList.Clear();
            flyingUIList = new List<FlyingUIEffect>();
        }

        public virtual void CreateUi()
        {
            // create time ui
            if (IsShowTime)
                CreateTimeUi();
        }

        private void CreateTimeUi()
        {
            var container = canvas.Stage.AddElement(new Container());
            container.SetDebug(true);
            var timeFont = Content.LoadBitmapFont("Content/Font/time.fnt");
            var table = canvas.Stage.AddElement(new Table());
            timeLb = new Label("00:00:00", timeFont);
            table.Add(timeLb);
            table.SetWidth(64);
            table.SetHeight(16);
            table.Center();

            table.SetPosition(0, 0);
            timeTab = table;
            gameUIList.Add(table);

        }

        public void InitUi()
        {
        }

        public void ToggleGameUi(bool flag)
        {
            foreach (var ui in gameUIList) 
            {
                ui.SetVisible(flag);
            }
        }

        public void UpdateTimeUi(float timeCounter) 
        {
            int m = Mathf.FloorToInt(timeCounter / 60);
            int s = Mathf.FloorToInt(timeCounter % 60);
            // The third field is hundredths of a second, taken from the fractional part. For
            // example, 75.456 gives m 1, s 15 and ms 45, shown as "01:15:45". D2 sets only a
            // minimum width, so 100 or more minutes shows three digits.
            int ms = Mathf.FloorToInt((timeCounter - (int)timeCounter) * 100);
            // Needs CreateUi to have run with IsShowTime true; otherwise timeLb is null.
            timeLb.SetText($"{m:D2}:{s:D2}:{ms:D2}");
        }

        public void Update()
        {
        }
    }
}
