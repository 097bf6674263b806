/*
 * Runs story-mode progress for one level map. The world and level numbers come from the map path,
 * and level 0 marks a boss stage. Entering the door records completion, then loads the next level,
 * the next world's story scene, or the ending.
 */
using Nez;
using Nez.Tiled;
using GalnoLio;

namespace QualeLia
{
    public class StoryModeLogic : LevelModeLogic
    {

        public override int CurrentWorld => CatHeroLevel.GetWorldFromMapPath(mapPath);

        public override int CurrentLevel => CatHeroLevel.GetLevelFromMapPath(mapPath);

        public override bool IsBossStage => CurrentLevel == 0;

        public StoryModeLogic(string mapPath) : base(mapPath)
        {
        }

        public override void OnEnterDoor()
        {
            var level = (Nez.Core.Scene as LevelScene).Level;

            // Completion is recorded before any transition starts.
            level.CompleteLevel(CurrentWorld, CurrentLevel);

            

            var currentMap = mapPath;
            // Within a world, a boss map loads with a circle-out and fade-in transition; any other
            // map loads with a circle transition.
            if(!CatHeroLevel.IsFinalLevelInWorld(currentMap))
            {
                var newMap = CatHeroLevel.GetNextSceneMap(currentMap);
                if (CatHeroLevel.IsBossLevel(newMap))
                {
                    var newLevelScene = new LevelScene(newMap);
                    BaseGameScene.EnterSceneCircleOutAndFadeIn(newLevelScene);
                }
                else
                {
                    var newLevelScene = new LevelScene(newMap);
                    BaseGameScene.EnterSceneCircle(newLevelScene);
                }
            }
            else 
            {
                // After the last level of the final world, the ending story plays instead of a new
                // world.
                if (CatHeroLevel.IsFinalWorld(currentMap))
                {
                    var storyScene = new StoryScene(new StoryBoardEnding());
                    BaseGameScene.EnterSceneFade(storyScene);
                }
                else
                {
                    // The next world is unlocked and saved before its story scene is built; a
                    // replayed earlier world keeps the later worlds unlocked.
                    DataCenter.Instance.SaveGameData.MaxCompleteWorld = System.Math.Max(DataCenter.Instance.SaveGameData.MaxCompleteWorld, CurrentWorld + 1);
                    DataCenter.Instance.Save();
                    var storyScene = new StoryScene(GetStoryBoard(CurrentWorld + 1));
                    BaseGameScene.EnterSceneFade(storyScene);
                }
            }
        }

        /// <summary>
        /// Worlds 1 to 4 map to their story boards; any other number returns null.
        /// </summary>
        private static StoryBoard GetStoryBoard(int world)
        {
            switch (world)
            {
                case 1:
                    return new StoryBoardWorld01();
                case 2:
                    return new StoryBoardWorld02();
                case 3:
                    return new StoryBoardWorld03();
                case 4:
                    return new StoryBoardWorld04();
            }

            return null;
        }
    }
}
