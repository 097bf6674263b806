/*
 * A scene transition that closes a circular mask over the old scene, loads the new scene, and then
 * opens the mask again. Each frame, PreRender draws the mask texture in white onto a black,
 * screen-sized render target, scaled by _renderScale and centred on _maskPosition. Render then
 * multiplies the frame by that target, so only pixels under the circle stay visible.
 * OnBeginTransition is the coroutine that changes _renderScale and sets the order: shrink, load,
 * free the old snapshot, wait, recentre on the player in a LevelScene, grow. TransitionComplete
 * then releases the mask texture, the render target and the blend state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Textures;
using Nez.Tweens;
using System.Collections;
using System;
using QualeLia;

namespace GalnoLio
{
	public class CircleMaskTransition : Nez.SceneTransition
	{
		#region Variables
		float _renderScale;
		Texture2D _maskTexture;
		Vector2 _maskPosition;
		Vector2 _maskOrigin;
		BlendState _blendState;

		public float Duration = 1f;
		public float DelayBeforeMaskOut = 0.2f;

		public float MinScale = 0.01f;
		public float MaxScale = 10f;
		public EaseType ScaleEaseType = EaseType.ExpoOut;
		#endregion

		#region Constructors
		public CircleMaskTransition(Func<Scene> sceneLoadAction, Vector2 maskScreenPosition, Texture2D maskTexture) : base(sceneLoadAction, true)
		{
			_maskPosition = maskScreenPosition;
			// Mask target matches the screen size so it can be drawn at Vector2.Zero over the
			// whole frame in Render.
			_maskRenderTarget = new RenderTarget2D(Core.GraphicsDevice, Screen.Width, Screen.Height, false, SurfaceFormat.Color, DepthFormat.None); // 屏幕大小的Mask
			_maskTexture = maskTexture;
			_maskOrigin = new(_maskTexture.Bounds.Width / 2, _maskTexture.Bounds.Height / 2);
			// Output is source times destination plus zero, a multiply: white mask pixels keep the
			// scene and black pixels blank it.
			_blendState = new BlendState
			{
				ColorSourceBlend = Blend.DestinationColor,
				ColorDestinationBlend = Blend.Zero,
				ColorBlendFunction = BlendFunction.Add
			};
		}
		#endregion

		#region Override Methods
		public override IEnumerator OnBeginTransition()
		{
			yield return null;

			var elapsed = 0f;
			while (elapsed < Duration)
			{
				elapsed += Time.DeltaTime;
				// Eases from MaxScale down to MinScale over Duration; with the defaults, from 10
				// to 0.01 in one second.
				_renderScale = Lerps.Ease(ScaleEaseType, MaxScale, MinScale, elapsed, Duration); // 值插值
				yield return null;
			}
			// Pins the exact end value, since the last step's elapsed can run past Duration.
			_renderScale = MinScale;
			yield return null;

			yield return Core.StartCoroutine(LoadNextScene()); // 协程开始
			// The snapshot is only freed after LoadNextScene has finished, because Render draws it
			// until IsNewSceneLoaded is set.
			PreviousSceneRender.Dispose();
			PreviousSceneRender = null;

			yield return Coroutine.WaitForSeconds(DelayBeforeMaskOut);

			if (Core.Scene is LevelScene levelScene)
			{
				Vector2 pos = new(Screen.Width / 2, Screen.Height / 2);
				var camera = Core.Scene.Camera;
				// The mask centre moves to the player's world position converted to screen space
				// and multiplied by the window scale, matching the screen-sized mask target.
				pos = camera.WorldToScreenPoint(GameScene.Player.Transform.Position) * BaseGameScene.CurrentWindowScale;
				_maskPosition = pos;
				// Jumps to scale 3 and starts the level's intro through CircleStart, then holds
				// for half a second before the circle opens.
				_renderScale = 3f;
				CircleStart();
				yield return Coroutine.WaitForSeconds(0.5f);

			}

			elapsed = 0f;
			// Opens from the scale it holds now: 3 in a level, MinScale elsewhere.
			var startScale = _renderScale;
			while (elapsed < Duration)
			{
				elapsed += Time.DeltaTime;
				// The opposite ease type grows the circle from startScale back to MaxScale,
				// mirroring the closing curve.
				_renderScale = Lerps.Ease(EaseHelper.OppositeEaseType(ScaleEaseType), startScale, MaxScale, elapsed, Duration); // 反过来
				yield return null;
			}
			TransitionComplete();
		}

		protected void CircleStart()
		{
			if (Core.Scene is LevelScene levelScene)
			{
				levelScene.OnLevelInStart();
			}
		}

		RenderTarget2D _maskRenderTarget;
		public override void PreRender(Batcher batcher)
		{
			Core.GraphicsDevice.SetRenderTarget(_maskRenderTarget);
			// Cleared to black so that, once multiplied in Render, everything outside the circle
			// comes out black.
			Core.GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);

			batcher.Begin(BlendState.AlphaBlend, Core.DefaultSamplerState, DepthStencilState.None, null);
			batcher.Draw(_maskTexture, _maskPosition, null, Microsoft.Xna.Framework.Color.White, 0, _maskOrigin, _renderScale, SpriteEffects.None, 0);
			batcher.End();

			Core.GraphicsDevice.SetRenderTarget(null);
		}

		protected override void TransitionComplete()
		{
			base.TransitionComplete();
			// The mask is unloaded from Core.Content by its asset name, so the texture passed in
			// is expected to come from that content manager.
			Core.Content.UnloadAsset<Texture2D>(_maskTexture.Name);
			_maskRenderTarget.Dispose();
			_blendState.Dispose();
		}

		// 图层绘制
		public override void Render(Batcher batcher)
		{
			Core.GraphicsDevice.SetRenderTarget(null);

			// The old scene's snapshot is drawn opaque only until the new scene loads; after that,
			// the new scene's own render lies underneath the mask.
			if (!IsNewSceneLoaded)
			{
				batcher.Begin(BlendState.Opaque, Core.DefaultSamplerState, DepthStencilState.None, null);
				batcher.Draw(PreviousSceneRender, Vector2.Zero, Microsoft.Xna.Framework.Color.White);
				batcher.End();
			}

			batcher.Begin(_blendState, Core.DefaultSamplerState, DepthStencilState.None, null);
			batcher.Draw(_maskRenderTarget, Vector2.Zero, Microsoft.Xna.Framework.Color.White);
			batcher.End();
		}
		#endregion
	}
}
