/*
 * Builds and runs one playable level from a Tiled map path, choosing boss or story mode logic by
 * whether the path contains "boss_challenge". OnEnter assembles the scene in a fixed order: mode
 * logic, map, white flash sprite, tile map, player, level objects, camera, UI and post-processors.
 * During play, UpdateLogic drives the mode logic and UIs, while death, door, restart and timer
 * events are passed on to that mode logic. Restarting builds a fresh LevelScene for the same map
 * path and transitions to it. Hits on arrows and enemies update saved counters that unlock
 * achievements, and ShineWhite and FreezeAll give brief time-stop effects.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Nez;
using Nez.Tiled;
using Nez.UI;
using Nez.Sprites;
using GalnoLio;
using GalnoLio.Utils;
using GalnoLio.Tools;
using System.Collections.Generic;
using GalnoLio.Seq;
using GalnoLio.Effect;
using QualeLia.UI;
using QualeLia;
namespace QualeLia
{
public class LevelScene : GalnoLio.GameScene
{
	
	private string mapPath;
	public string MapPath => mapPath;
	public override int DesignWidth => 320;
	public override int DesignHeight => 180;

	public LevelModeLogic LevelModeLogic { get; set; }
	
	public int CurrentWorld => this.LevelModeLogic.CurrentWorld;
	public int CurrentLevel => this.LevelModeLogic.CurrentLevel;
	public bool IsBossStage => this.LevelModeLogic.IsBossStage;
	
	private TmxMap map;
	private Entity player;
	private CatHeroPlayer catHeroPlayer;
	private PauseUI pauseUi;
	private GameUI gameUi;
	
	public LevelScene(string mapPath)
	{
		this.mapPath = mapPath;
	}


	protected override void OnInit()
	{
		
	}

	protected override void OnEnter()
	{
		// Mode logic must exist first, because CurrentWorld, CurrentLevel, AddPlayer and
		// AddInGameUI all read it.
		if( mapPath.Contains("boss_challenge")){
			this.LevelModeLogic = new BossModeLogic( mapPath );
		}
		else{
			this.LevelModeLogic = new StoryModeLogic( mapPath );
		}
		this.LevelModeLogic.OnStart();
		// Pausing stays off during the level intro and is turned back on in OnLevelInEnd.
		CouldPause = false;
		
		map = Content.LoadTiledMap(mapPath);
		level = new CatHeroLevel( map, mapPath);
		
		// The map must be loaded before these calls, since each one sizes or collides against it;
		// AddPlayer also needs level for the spawner lookup.
		AddEffectSprite();
		AddTileMap();
		AddPlayer();
		
		// Rooms are cleared before CreateObjects so that rooms from a previous level do not mix
		// with this level's objects.
		RoomManager.Instance.Clear();
		level.CreateObjects();
		level.EnterLevel( CurrentWorld, CurrentLevel );
		
		// The camera comes after AddPlayer because it follows the player entity.
		AddCamera();
		AddInGameUI();
		AddPausingUI();
		AddProcessor();
	}
	
	private void AddProcessor()
	{
		this.AddPostProcessor( new ShockWavePostProcessor(0, null));
		this.AddPostProcessor(new CinematicLetterboxPostProcessor(0));
	}

	private void AddTileMap()
	{
		var tiledMapEntity = CreateEntity("tiled-map_entity");
		// "Collision" is given to the renderer as the collision layer. When debug is off and
		// hiding is configured, every layer except "Collision" is drawn.
		var tileRenderer=tiledMapEntity.AddComponent(new TiledMapRenderer(map, "Collision",true));
		tileRenderer.RenderLayer=-10;
		if (!GameConfig.IsDebug && GameConfig.HideCollisionLayerWhenNoDebug) {
			var layerList = tileRenderer.TiledMap.Layers;
			List<string> nameList = new List<string>();
			foreach (ITmxLayer layer in layerList) {
				if (!layer.Name.Equals("Collision")) {
					nameList.Add(layer.Name);
				}
			}
			tileRenderer.SetLayersToRender(nameList.ToArray());
		}
	}

	private void AddPlayer()
	{
		string spLayerName = "Spawner";
		var spawner= level.FindTmxObject(spLayerName);

		// The spawner object's center is the default spawn point; in boss mode, a stored spawner
		// position replaces it when one exists.
		var spawnPos = spawner.GetCenter();
		if(this.LevelModeLogic is BossModeLogic){
			if( BossModeLogic.SpawnerCount>0 ) spawnPos = BossModeLogic.GetSpawnerPos();
		}
		player = CreateEntity("role", spawnPos);
		int w= 12;
		int h= 14;

		// With w=12 and h=14 the box offset is (-6, 2), so relative to the entity it spans x -6..6
		// and y 2..16, placing it low on the sprite.
		player.AddComponent(new BoxCollider(-w/2, -h/2+9, w, h));
		player.AddComponent(new Actor());
		var mapMover = new TiledMapMover(map.GetLayer<TmxLayer>("Collision"));
		mapMover.ColliderVerticalInset = 1;
		mapMover.ColliderHorizontalInset = 0;
		
		player.AddComponent(mapMover);
		catHeroPlayer = player.AddComponent(new CatHeroPlayer());
		
		player.AddComponent(new ScreenShotCtr());
	}

	/// <summary>
	/// Plays the entrance effect; when that animation ends, it calls catHeroPlayer.StopIntroLevel.
	/// A LevelController is notified only if the scene has one.
	/// </summary>
	public override void OnLevelInStart()
	{
		PadVibrateUtils.VibrateNormal();
		var playerTex= ContentUtils.LoadRoleTexture( "player_into_level" );
		EntityUtils.CreateEffect(  (animName)=>{
			catHeroPlayer.StopIntroLevel();
		}, playerTex, 32, 32, player.Transform.Position );
		
		SoundUtils.PlaySfx( "cat_appear" );
		
		LevelController lc = Core.Scene.FindComponentOfType<LevelController>();
		if( lc == null) return;
		lc.OnLevelInStart();
	}
	
	/// <summary>
	/// This and the two methods below do nothing in story mode; only BossModeLogic keeps a timer.
	/// </summary>
	public void StartTimeCount()
	{
		if( this.LevelModeLogic is BossModeLogic bossMode ){
			bossMode.StartTimeCount();
		}
	}
	
	public void ContinueTimeCount()
	{
		if( this.LevelModeLogic is BossModeLogic bossMode ){
			bossMode.ContinueTimeCount();
		}
	}
	
	public void StopTimeCount()
	{
		if( this.LevelModeLogic is BossModeLogic bossMode ){
			bossMode.StopTimeCount();
		}
	}

	public override void OnLevelInEnd()
	{
		CouldPause = true;
		
		LevelController lc = Core.Scene.FindComponentOfType<LevelController>();
		if( lc == null) return;
		lc.OnLevelInEnd();
	}

	private void AddCamera()
	{
		// The camera moves only once the player leaves a 64x60 deadzone centered on screen
		// (-32..32, -30..30). MapLockEnabled with MapSize set to the map's pixel size keeps the
		// view inside the map.
		var follow = new CameraFollow(
			player, this.Camera,
			CameraFollow.Measurement.FixedPixel);

		follow.SetCameraBehavior(
			new WindowCameraBehavior(follow));

		follow.EnableLerp = false;
		follow.FollowLerp = 0.1f;

		int w = 64;
		int h = 60;

		follow.Deadzone =
			new RectangleF(
				-w/2,
				-h/2,
				w,
				h);

		follow.MapLockEnabled = true;

		follow.MapSize =
			new Vector2(
				map.Width * map.TileWidth,
				map.Height * map.TileHeight);

		Camera.Entity.AddComponent(follow);
		Camera.Entity.AddComponent(new CameraShake());
		// Snaps the camera onto the player at once so the first frame does not start away from
		// them.
		follow.FocusTarget();

		Camera.Entity.UpdateOrder = 100;
	}

	protected override void OnExit()
	{
		
	}

	public GameUI GameUi => gameUi;

	private void AddInGameUI()
	{
		gameUi = new GameUI(this, canvas);
		
		// Only boss mode shows the timer, which UpdateLogic fills from BossModeLogic.TimeCounter.
		if( this.LevelModeLogic is StoryModeLogic ) gameUi.IsShowTime = false;
		if( this.LevelModeLogic is BossModeLogic ) gameUi.IsShowTime = true;
		
		gameUi.CreateUi();
		gameUi.InitUi();
	}
	
	private void AddPausingUI(){
		var container = new Container();
		canvas.Stage.AddElement(container);
		pauseUi = PauseUI.Create(container, true, true, false);
		
	}
	
	public override void StartPausing()
	{
		pauseUi.Open();
	}
	

	/// <summary>
	/// Resets the level, runs the mode hook, then enters a new LevelScene with the same map path.
	/// The outgoing transition depends on the world; the incoming one is a 1-second linear circle
	/// mask. OnMenuRestart does the same with a different mode hook.
	/// </summary>
	public override void Restart()
	{
		level.Restart();
		this.LevelModeLogic.OnRestart();
		
		string mapPath = (Core.Scene as LevelScene)?.mapPath;
		LevelScene scene = new LevelScene( mapPath );
		SceneTransitionType sceneTransition = GlobalInfo.GetSceneTransitionTypeFromWorld(CurrentWorld);
		SceneTransitionInfo outTrans= GlobalInfo.GetSceneTransitionFromType( sceneTransition );
		SceneTransitionInfo inTrans=new SceneTransitionInfo("Effect/circle_mask",1f,Nez.Tweens.EaseType.Linear);
		inTrans.SceneTransitionType=SceneTransitionType.Circle;
		EnterScene(scene, outTrans, inTrans);
	}
	
	public override void OnMenuRestart()
	{
		level.Restart();
		this.LevelModeLogic.OnMenuRestart();
		
		string mapPath = (Core.Scene as LevelScene)?.mapPath;
		LevelScene scene = new LevelScene( mapPath );
		SceneTransitionType sceneTransition = GlobalInfo.GetSceneTransitionTypeFromWorld(CurrentWorld);
		SceneTransitionInfo outTrans= GlobalInfo.GetSceneTransitionFromType( sceneTransition );
		SceneTransitionInfo inTrans=new SceneTransitionInfo("Effect/circle_mask",1f,Nez.Tweens.EaseType.Linear);
		inTrans.SceneTransitionType=SceneTransitionType.Circle;
		EnterScene(scene, outTrans, inTrans);
	}

	public override void OnEnterDoor()
	{
		this.LevelModeLogic.OnEnterDoor();
	}

	private void OnRefresh()
	{
		level.RefreshEnemy();
	}

	private void CheckDebugInput()
	{
		// Debug key: releasing F5 respawns enemies through level.RefreshEnemy. It runs before the
		// base input handling.
		if (Input.IsKeyReleased(Keys.F5))
		{
			OnRefresh();
		}
	}

	protected override void CheckInput()
	{
		CheckDebugInput();
		base.CheckInput();
	}

	public override void UpdateLogic()
	{
		base.UpdateLogic();
		this.LevelModeLogic?.Update();
		gameUi?.Update();
		
		if( this.LevelModeLogic is BossModeLogic bossMode ){
			gameUi?.UpdateTimeUi( BossModeLogic.TimeCounter );
		}
		
		pauseUi?.Update();
	}

	public override void OnPlayerDead(Vector2 worldPos)
	{
		// The shock wave is centered on the death point converted to screen space, and the
		// TimeService is then paused briefly before the mode logic records the death.
		var pproc = this.GetPostProcessor<ShockWavePostProcessor>();
		Vector2 screenPoint = Camera.WorldToScreenPoint(worldPos);
		pproc.ApplyWave(screenPoint, 0.2f);
		
		var timeSer = Core.GetGlobalManager<TimeService>();
		timeSer.PauseTime( 0.2f, 0.5f);
		
		this.LevelModeLogic.OnPlayerDead();
	}
	
	public void OnPlayerOutOfLevel( Vector2 pos, int gravityDir )
	{
		CameraUtils.ShakeNormal();
		var tex = ContentUtils.LoadEffectTexture( "player_dead_effect" );
		// The effect is placed 16 pixels against gravity; for example, gravityDir 1 gives offset
		// (0, -16), above pos.
		Vector2 offset = new Vector2(0, -16 * gravityDir );
		
		EntityUtils.CreateEffect( tex, 32, 32, pos + offset );
		var cf = Core.Scene.Camera.GetComponent<CameraFollow>();
		// Camera follow is stopped so the view stays put while the player falls away. The sequence
		// then waits 1 second and restarts the level.
		cf.StopFollow();

		Sequence s= Sequence.Create();
		s.Add( new WaitAction(1f) );
		s.Add( new RestartLevelAction());
		s.Play();
		
		this.LevelModeLogic.OnPlayerDead();
	}

	public void OnHitArrow( Arrow arrow ){
		SaveGameData sgd = DataCenter.Instance.SaveGameData;
		// Each hit increments the saved counter and saves at once, so the count survives leaving
		// the level.
		sgd.ArrowsSlashed ++;
		DataCenter.Instance.Save();
		CheckArrowAchievement();
	}
	
	public void OnHitEnemy( Enemy enemy ){
		SaveGameData sgd = DataCenter.Instance.SaveGameData;
		sgd.EnemiesKilled ++;
		DataCenter.Instance.Save();
		CheckEnemyAchievement();
	}

	private void CheckArrowAchievement(){
		SaveGameData sgd = DataCenter.Instance.SaveGameData;
		int arrows = sgd.ArrowsSlashed ;
		// Both thresholds are checked on every hit. At 25 arrows, for example, the unlock call
		// runs for both achievements.
		if( arrows >= 20 ) CatHeroLevel.CheckAndUnlockAchievement( AchievementEnum.ArrowMaster );
		if( arrows >= 5 ) CatHeroLevel.CheckAndUnlockAchievement( AchievementEnum.ArrowHunter );
	}
	
	private void CheckEnemyAchievement(){
		SaveGameData sgd = DataCenter.Instance.SaveGameData;
		int enemies = sgd.EnemiesKilled;
		if( enemies >= 50 ) CatHeroLevel.CheckAndUnlockAchievement( AchievementEnum.MonsterMaster );
		if( enemies >= 10 ) CatHeroLevel.CheckAndUnlockAchievement( AchievementEnum.MonsterHunter );
	}

	/// <summary>
	/// Full-map white sprite shown by ShineWhite; it stays disabled otherwise.
	/// </summary>
	TiledSpriteRenderer whiteTiledSpriteRenderer;
	
	protected void AddEffectSprite()
	{
		var whiteEntity = CreateEntity("white",Vector2.Zero);
		var texture = Core.Content.LoadTexture( "Effect/white");
		var sr= whiteEntity.AddComponent(new TiledSpriteRenderer(texture));
		sr.Origin = Vector2.Zero;
		sr.Width = map.Width * map.TileWidth;
		sr.Height = map.Height * map.TileHeight;
		// Layer -11 sits in front of the tile map's -10, since lower Nez render layers draw in
		// front.
		sr.RenderLayer=-11;
		
		this.whiteTiledSpriteRenderer=sr;
		
		// The timer's callback, OnWhiteEntityShowEnd, hides the sprite and restores the time
		// scale.
		whiteEntity.AddComponent(new SuperUnscaleTimer( OnWhiteEntityShowEnd ) );
		whiteTiledSpriteRenderer.Enabled = false;
	}
	
	public void ShineWhite( float time )
	{
		var stu = whiteTiledSpriteRenderer.Entity.GetComponent<SuperUnscaleTimer>();
		stu.Value = time;
		whiteTiledSpriteRenderer.Enabled = true;
		
		// Nearly zero rather than zero, so scaled time barely moves until the timer callback
		// resets it to 1.
		Time.TimeScale = 0.00001f;
	}
	
	private void OnWhiteEntityShowEnd(){
		whiteTiledSpriteRenderer.Enabled = false;
		Time.TimeScale = 1f;
	}
	
	/// <summary>
	/// Only enemies, bullets and arrows present at the moment of the call get the freeze time; ones
	/// created later are unaffected.
	/// </summary>
	public void FreezeAll( float during )
	{
		var catList = Core.Scene.FindComponentsOfType<CatHeroEnemy>();
		if( catList!=null && catList.Count >0 ){
			foreach( var cat in catList ){
				cat.FreezeTime = during;
			}
		}
		
		var bullets =Core.Scene.FindComponentsOfType<Bullet>();
		if( bullets!=null && bullets.Count >0 ){
			foreach( var bullet in bullets ){
				bullet.FreezeTime = during;
			}
		}
		
		var arrows = Core.Scene.FindComponentsOfType<Arrow>();
		if( arrows !=null && arrows .Count >0 ){
			foreach( var arrow in arrows ){
				arrow.FreezeTime = during;
			}
		}
	}
}}
