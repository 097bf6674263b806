/*
 * Shows the keyboard image as a splash screen, loads saved data on entry and optionally forces
 * fullscreen except on Mac. A countdown of 300 updates then fades into the title scene.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Nez;
using Nez.Sprites;
using Nez.UI;
using Nez.Tiled;
using GalnoLio;
using GalnoLio.Utils;
using GalnoLio.Seq;
using GalnoLio.Effect;
using QualeLia;

namespace QualeLia
{
public class SplashScene : MenuScene
{
	public override int DesignWidth=> 320;
	public override int DesignHeight=> 180;
	public override int SceneWidth => DesignWidth;
	public override int SceneHeight => DesignHeight;
	
	int counter = 0;
	int MaxCounter = 300;

	protected override void OnInit()
	{
		
	}

	protected override void OnEnter()
	{
		if (GameConfig.FullScreenAsStart && !GalnoLio.ExtraUtils.IsMac) {
			ForceFullScreen();
		}
		counter = MaxCounter;
		AddBackground();
		DataCenter.Instance.Load();
	}
	
	private void AddBackground()
	{
		var tex = ContentUtils.LoadUITexture("keyboard");
		var bg = CreateEntity("bg");
		var sr = bg.AddComponent( new SpriteRenderer(tex));
		sr.Origin = Vector2.Zero;
	}

	protected override void OnExit()
	{
		
	}
	
	public override void Update()
	{
		base.Update();

		if( counter >0 ){
			counter--;
			// The transition runs once, on the update where the counter reaches zero, because the
			// counter stays at 0 afterwards.
			if( counter == 0 ){
				TitleScene scene = new TitleScene(ContentUtils.UrlFromLevel("title_scene.tmx"));
				EnterSceneFade(scene);
			}
		}
	}

}}
