/*
 * Shows a paged leaderboard popup with ten ranks per page. Opening it requests the board; that
 * callback downloads the scores, and when they arrive the list is stored in a static field and the
 * player's page is drawn. Left and right input then steps through pages with a hold-to-repeat
 * delay, and B closes the popup. Closing unloads the leaderboard data.
 */
using Nez.BitmapFonts;
using Nez.UI;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Nez;
using GalnoLio;
using GalnoLio.Utils;
using QualeLia.UI;

namespace QualeLia
{
    public class RankPopup : InGamePopup
    {
        /// <summary>
        /// Parent of the row tables, so a page change only swaps its children.
        /// </summary>
        private Group group;
        private int currentPage = 0;
        /// <summary>
        /// The last whole-number horizontal input, used to tell a new press from a held one.
        /// </summary>
        private int lastValue = 0;
        /// <summary>
        /// Frames left before a held direction repeats.
        /// </summary>
        private int pressCounter = 0;

        private Image leftArrow;
        private Image rightArrow;

        private const int STEP = 30;


        /// <summary>
        /// Static, so the list outlives each popup instance. It is null until the first download
        /// completes, and Move ignores input until then.
        /// </summary>
        private static List<LeaderBoardData> leaderBoardDataList;
        private bool isUseFakeData = true;
        private List<Table> rankList = new List<Table>();

        public RankPopup(Container container) : base(container)
        {
        }

        public static RankPopup Create(Container container)
        {
            var result = new RankPopup(container);
            result.Init();
            return result;
        }

        protected override void OnInit()
        {
            // Full-screen black at alpha 128 behind the panel.
            backgroundImage = new Image(Graphics.CreateSingleColorTexture(BaseGameScene.Width, BaseGameScene.Height, new Color(0, 0, 0, 128)));
            var bg = root.AddElement(new Image(ContentUtils.LoadUITexture("rank_panel_bg")));
            bg.SetAlignment(Align.Center);
            // X = 160 is the middle of the 320-wide page used in CreateRank, so the panel is
            // centered horizontally.
            bg.SetPosition(160f - bg.GetWidth() / 2f, 0);

            rightArrow = root.AddElement(new Image(ContentUtils.LoadUITexture("ui_arrow_right")));
            rightArrow.SetAlignment(Align.Center);
            // The arrows sit at the panel's right edge and, shifted a further 16 pixels out, at
            // its left edge, both 60 pixels down plus half their height.
            rightArrow.SetPosition(160f + bg.GetWidth() / 2f, 60 + rightArrow.GetHeight() / 2f);

            var arrowTexture2D = ContentUtils.LoadUITexture("ui_arrow_left");
            var leftArrow = new Image(arrowTexture2D);
            this.leftArrow = root.AddElement(leftArrow);
            this.leftArrow.SetAlignment(Align.Center);
            this.leftArrow.SetPosition(160f - bg.GetWidth() / 2f + -16f, 60 + leftArrow.GetHeight() / 2f);
            
            group = new Group();
            root.AddElement(group);
        }

        protected override void OnOpen()
        {
            // The arrows stay hidden until CreateRank sets them from the downloaded page count.
            leftArrow.SetVisible(false);
            rightArrow.SetVisible(false);
            var sdkService = Core.GetGlobalManager<SDKService>();
            // Debug mode requests the board even when the SDK service is not initialized. Outside
            // debug mode nothing is requested without it, and the popup stays empty.
            if (sdkService.LeaderBoard.IsDebugMode)
            {
                sdkService.LeaderBoard.RequestLeaderBoard("SpeedRun", OnFoundRank);
                return;
            }

            if (!SDKService.Initialized)
                return;

            sdkService.LeaderBoard.RequestLeaderBoard("SpeedRun", OnFoundRank);
        }

        public override void Update()
        {
            base.Update();

            if (control.IsBtnBReleased())
            {
                Close();
            }

            // The cast truncates toward zero, so only full deflection counts; for example, 0.7
            // becomes 0.
            int xValue = (int)control.DirectionValue.X;

            // Holding right works like this: the first frame sees a new value, so it moves at once
            // and sets the counter to 30. The next 30 frames count down to 0, and the 32nd frame
            // moves again, so repeats come every 31 frames. Releasing resets lastValue, so the
            // next press moves immediately.
            if (xValue != 0)
            {
                if (xValue == lastValue)
                {
                    //先判斷計數器
                    if (pressCounter > 0)
                    {
                        pressCounter--;
                    }
                    else
                    {
                        Move(xValue);
                        pressCounter = STEP;
                    }
                }
                else
                {
                    lastValue = xValue;
                    pressCounter = STEP;
                    Move(xValue);
                }
            }
            else
            {
                lastValue = xValue;
            }
        }

        private void OnFoundRank()
        {
            var sdkService = Core.GetGlobalManager<SDKService>();
            // Scores are downloaded only after the board lookup reports back, and the download
            // chains into OnGetAllRankData.
            sdkService.LeaderBoard.DownloadScores(OnGetAllRankData);

        }

        private void OnGetAllRankData()
        {
            var sdkService = Core.GetGlobalManager<SDKService>();
            if (sdkService.LeaderBoard.IsDebugMode)
            {
                var leaderBoard = sdkService.LeaderBoard;
                leaderBoardDataList = leaderBoard.GetDataList(1, leaderBoard.LeaderBoardCount);
            }
            else
            {
                // Outside debug mode, the list is replaced only when the service is initialized;
                // otherwise the earlier static list stays.
                if (SDKService.Initialized)
                {
                    var leaderBoard = sdkService.LeaderBoard;
                    leaderBoardDataList = leaderBoard.GetDataList(1, leaderBoard.LeaderBoardCount);
                }
            }

            currentPage = GetPlayerPage();
            CreateRank(currentPage);
        }

        private int GetPlayerPage()
        {
            var sdkService = Core.GetGlobalManager<SDKService>();
            var rank = sdkService.LeaderBoard.GetUserRank();
            // Rank 101 goes to page 0 instead of page 10.
            if (rank == 101)
                return 0;
            // Ranks 1 to 10 are page 0, 11 to 20 page 1, and so on.
            return (rank - 1) / 10;
        }

        private void Move(int dir)
        {
            if (leaderBoardDataList == null)
                return;
            // This is the index of the last page. For example, 25 entries give (25 - 1) / 10 = 2,
            // so pages 0 to 2; with 0 entries, integer division gives 0.
            int totalPage = (leaderBoardDataList.Count - 1) / 10;
            if (totalPage < 0)
                totalPage = 0;
            // A move past the first or last page is ignored and nothing is redrawn.
            if (dir == -1 && currentPage <= 0)
                return;
            if (dir == 1 && currentPage >= totalPage)
                return;
            currentPage += dir;
            CreateRank(currentPage);
        }

        private void UpdateLeftArrow(int page) 
        {
            var maxPage = leaderBoardDataList.Count / 10;
            // The left arrow shows on every page except the first.
            if (page == 0)
            {
                leftArrow.SetVisible(false);
            }
            else
                leftArrow.SetVisible(true);
        }

        private void UpdateRightArrow(int page)
        {
            // Uses the same last-page formula as Move, so the right arrow hides exactly where Move
            // stops.
            var maxPage = (leaderBoardDataList.Count - 1) / 10;
            if (page >= maxPage)
            {
                rightArrow.SetVisible(false);
            }
            else
                rightArrow.SetVisible(true);
        }

        private void UpdateLeftRightArrow(int page) 
        {
            UpdateLeftArrow(page);
            UpdateRightArrow(page);
        }
        
        private void CreateRank(int page)
        {
            // Old rows are taken out of the group before the new page is built, so pages never
            // stack.
            if (rankList.Count > 0)
            {
                foreach (var table in rankList)
                {
                    group.RemoveElement(table);
                }
            }

            int listCount = leaderBoardDataList.Count;
            var pageWidth = 160 * 2;
            var initY = 12;
            var itemHeight = 13;

            //计算起始和结束下标
            var start = page * 10 + 1;
            // Ranks start at 1. For example, page 2 of 25 entries gives start 21 and end 25, read
            // from list indices 20 to 24.
            var end = page * 10 + 10;
            if (end > listCount)
                end = listCount;


            UpdateLeftRightArrow(page);
            rankList.Clear();
            if (SDKService.Initialized)
            {
                var sdkService = Core.GetGlobalManager<SDKService>();
                for (var i = start; i <= end; ++i)
                {
                    var nodeData = leaderBoardDataList[i - 1];
                    var isPlayer = sdkService.LeaderBoard.IsPlayer(nodeData);
                    // Row within the page, from 1 to 10: rank 21 gives 1, and rank 30 gives 10
                    // instead of 0. With y = 12 + row * 13, rows run from 25 to 142, and x centers
                    // each row on the 320-wide page.
                    var row = i % 10 == 0 ? 10 : i % 10;

                    var time = nodeData.Score;

                    var item = CreateRankItem(i, time, isPlayer);
                    item.SetPosition(pageWidth / 2 - item.GetWidth() / 2f, initY + row * itemHeight);
                    rankList.Add(item);
                }
            }
            else
            {
                for (var i = start; i <= end; ++i)
                {
                    var nodeData = leaderBoardDataList[i - 1];
                    // Without an initialized service, the fifth rank is highlighted as the player.
                    var isPlayer = i == 5;
                    var row = i % 10 == 0 ? 10 : i % 10;

                    var time = nodeData.Score;

                    var item = CreateRankItem(i, time, isPlayer);
                    item.SetPosition(pageWidth / 2 - item.GetWidth() / 2f, initY + row * itemHeight);
                    rankList.Add(item);
                }
            }

        }

        private Table CreateRankItem(int rankIndex, int scoreInMs, bool isPlayer = false)
        {
            int lineHeight = 12;
            var font = Core.Scene.Content.LoadBitmapFont("Content/Font/NezDefaultBMFont.fnt");

            // The row is added to the group here; CreateRank only positions it and records it in
            // rankList.
            var table = group.AddElement(new Table());

            var rankLb = new Label(rankIndex.ToString(), font);
            rankLb.SetAlignment(Align.Left);
            if (isPlayer)
                rankLb.SetFontColor(Color.Yellow);
            var rankCell = table.Add(new Container(rankLb));
            rankCell.Center();
            rankCell.Width(16);
            rankCell.Height(lineHeight);

            // The score is treated as milliseconds when formatted.
            var timeString = ExtraUtils.TimeToMMSSMsMsString(scoreInMs);
            var timeLb = new Label(timeString, font);
            timeLb.SetAlignment(Align.Center);
            if (isPlayer)
                timeLb.SetFontColor(Color.Yellow);
            var timeCell = table.Add(new Container(timeLb));
            timeCell.Center();
            timeCell.Width(64);
            timeCell.Height(lineHeight);

            table.SetWidth(96);
            table.Center();
            table.SetDebug(false);

            return table;
        }

        protected override void OnClose()
        {
            var sdkService = Core.GetGlobalManager<SDKService>();
            // The static list above is not cleared here.
            sdkService.LeaderBoard.Unload();
        }
    }
}
