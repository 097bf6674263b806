/*
 * Runs a circular iris scene transition. Init builds a screen-sized render target and a
 * multiplying blend state. Start picks the circle's screen center and its largest scale, and Tick
 * eases the scale over time as a coroutine. Each frame, PreRender paints the scaled mask texture
 * on black into the render target, and Render multiplies that target over the screen. _renderScale
 * and _maskPosition carry state between these steps, so Init and Start must run before Tick and
 * rendering; Unload releases what Init created, along with the mask texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Tiled;
using Nez.Tweens;
using System.Collections;
using GalnoLio.Effect;
using GalnoLio.Utils;
using QualeLia;

namespace GalnoLio.SceneTransition
{
  public class CircleMaskAsset : ITransitionAsset
  {
    public EaseType ScaleEaseType = EaseType.ExpoOut;
    public float MinScale = 0.01f;
    /// <summary>
    /// Start overwrites this, so the default only matters if Tick or rendering run before Start.
    /// </summary>
    private float maxScale = 10f;
    public float StepScale = 10f;
    /// <summary>
    /// Scale passed to the mask draw each frame; only Tick writes it.
    /// </summary>
    private float _renderScale;
    public float Duration = 1f;
    public bool IsOut = true;

    private Texture2D _maskTexture;
    private Vector2 _maskPosition, _maskOrigin;
    private BlendState _blendState;
    private RenderTarget2D _maskRenderTarget;

    public CircleMaskAsset(Vector2 maskScreenPosition, Texture2D maskTexture)
    {
      _maskPosition = maskScreenPosition;
      _maskTexture = maskTexture;
    }

    public override void Init()
    {
      // A centered origin makes _maskPosition the circle's center, so scaling grows around that
      // point; integer division drops half a pixel for odd sizes.
      _maskOrigin = new Vector2(_maskTexture.Bounds.Width / 2, _maskTexture.Bounds.Height / 2);

      _maskRenderTarget = new RenderTarget2D(Core.GraphicsDevice, Screen.Width, Screen.Height, false, SurfaceFormat.Color, DepthFormat.None);

      // a BlendState that multiplies the destination color by the mask color
      _blendState = new BlendState()
      {
        ColorSourceBlend = Blend.DestinationColor,
        ColorDestinationBlend = Blend.Zero,
        ColorBlendFunction = BlendFunction.Add
      };
    }

    public override void Start()
    {
      BaseGameScene bgs = Core.Scene as BaseGameScene;
      // This is integer division. A 1080-pixel back buffer over a design height of 270 gives 4, so
      // maxScale is 40 with the default StepScale. A ratio below 1 truncates to 0, which makes
      // maxScale 0.
      int tScale = Screen.PreferredBackBufferHeight / bgs.DesignHeight;
      maxScale = tScale * StepScale;
      if (!IsOut)
      {
        // The inward direction centers on the level's Spawner object; level stays null unless the
        // scene is a GameScene or TitleScene.
        string name = "Spawner";
        CatHeroLevel level = null;
        if (Core.Scene is GameScene)
        {
          level = (Core.Scene as GameScene).Level as CatHeroLevel;
        }
        if (Core.Scene is TitleScene)
        {
          level = (Core.Scene as TitleScene).Level as CatHeroLevel;
        }

        TmxObject spawnerObject = level.FindTmxObject(name, null);
        Vector2 screenPoint = spawnerObject.GetCenter();
        LevelScene gameScene = Core.Scene as LevelScene;
        if (gameScene != null)
        {
          BossModeLogic mode = gameScene.LevelModeLogic as BossModeLogic;
          if (mode != null)
          {
            // In boss mode with at least one spawner, BossModeLogic's spawner position replaces
            // the Tmx object's center.
            if (BossModeLogic.SpawnerCount > 0)
              screenPoint = BossModeLogic.GetSpawnerPos();
          }
        }
        var _camera = Core.Scene.Camera;

        Vector2 cameraPosition = _camera.WorldToScreenPoint(screenPoint);

        var baseScene = Core.Scene as BaseGameScene;
        // The camera point is multiplied by back buffer size over design size to reach back buffer
        // pixels for the screen-sized mask target; for example, a 320x180 design on 1280x720
        // multiplies both axes by 4.
        float scaleHeight = (float)Screen.PreferredBackBufferHeight / baseScene.DesignHeight;
        float scaleWidth = (float)Screen.PreferredBackBufferWidth / baseScene.DesignWidth;
        screenPoint.Y = cameraPosition.Y * scaleHeight;
        screenPoint.X = cameraPosition.X * scaleWidth;
        _maskPosition = screenPoint;
      }
      else
      {
        // Outward transitions center on the first Door found; with no door, the constructor's
        // position is kept.
        var door = Core.Scene.FindComponentOfType<Door>();
        if (door != null)
        {
          Vector2 screenPoint = door.Transform.Position;
          var _camera = Core.Scene.Camera;

          Vector2 cameraPosition = _camera.WorldToScreenPoint(screenPoint);

          var baseScene = Core.Scene as BaseGameScene;
          float scaleHeight = (float)Screen.PreferredBackBufferHeight / baseScene.DesignHeight;
          float scaleWidth = (float)Screen.PreferredBackBufferWidth / baseScene.DesignWidth;
          screenPoint.Y = cameraPosition.Y * scaleHeight;
          screenPoint.X = cameraPosition.X * scaleWidth;
          _maskPosition = screenPoint;
        }
      }
    }
    public override IEnumerator Tick(bool isReverse)
    {
      if (isReverse)
      {
        // Reverse starts from a small 0.8 circle held for half a second, while forward starts from
        // the full maxScale held for a tenth of a second.
        _renderScale = 0.8f;
        yield return Coroutine.WaitForSeconds(0.5f);
      }
      else
      {
        _renderScale = maxScale;
        yield return Coroutine.WaitForSeconds(0.1f);
      }
      float elapsed = 0f;
      // Only the reverse branch eases from this captured value.
      var startScale = _renderScale;
      while (elapsed < Duration)
      {
        elapsed += Time.DeltaTime;
        if (isReverse)
        {
          // Reverse grows the circle from the small one it held out to maxScale to reveal the
          // scene; forward shrinks it from maxScale to MinScale.
          _renderScale = Lerps.Ease(ScaleEaseType, startScale, maxScale, elapsed, Duration);
        }
        else
          _renderScale = Lerps.Ease(ScaleEaseType, maxScale, MinScale, elapsed, Duration);
        yield return null;
      }

      // Snap to the exact end scale, because the last eased frame is computed with elapsed at or
      // past Duration.
      if (isReverse)
        _renderScale = maxScale;
      else
        _renderScale = MinScale;

      yield return null;
    }
    public override void End()
    {
    }
    public override void Unload()
    {
      // Releases the constructor's texture through the content manager by its asset name, then the
      // target and blend state from Init.
      Core.Content.UnloadAsset<Texture2D>(_maskTexture.Name);
      _maskRenderTarget.Dispose();
      _blendState.Dispose();
    }
    public override void PreRender(Nez.Batcher batcher)
    {
      // render the mask
      Core.GraphicsDevice.SetRenderTarget(_maskRenderTarget);
      // The black clear means every pixel outside the mask sprite zeroes the scene in Render.
      Core.GraphicsDevice.Clear(Color.Black);
      batcher.Begin(BlendState.AlphaBlend, Core.DefaultSamplerState, DepthStencilState.None, null);
      batcher.Draw(_maskTexture, _maskPosition, null, Color.White, 0f, _maskOrigin, _renderScale, SpriteEffects.None, 0f);
      batcher.End();

      Core.GraphicsDevice.SetRenderTarget(null);
    }

    public override void Render(Nez.Batcher batcher)
    {
      // first draw the previous render target so it is the full screen and fully opaque
      if (!sceneTransition.IsNewSceneLoaded)
      {
        // render scene 1 flat into the backbuffer
        batcher.Begin(BlendState.Opaque, Core.DefaultSamplerState, DepthStencilState.None, null);
        // The captured frame of the previous scene is drawn only before the new scene loads;
        // afterwards, the mask multiplies over whatever the back buffer already holds.
        batcher.Draw(sceneTransition.PreviousSceneRender, Vector2.Zero, Color.White);
        batcher.End();
      }

      // draw the mask over it using the multiplying blend state
      batcher.Begin(_blendState, Core.DefaultSamplerState, DepthStencilState.None, null);
      // With DestinationColor as the source factor and Zero as the destination factor, the result
      // is mask times screen: a mask value of 0.5 over a screen value of 0.8 gives 0.4, and black
      // mask pixels give black.
      batcher.Draw(_maskRenderTarget, Vector2.Zero, Color.White);
      batcher.End();
    }
  }
}
