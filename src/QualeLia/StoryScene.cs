/*
 * Wraps a StoryBoard as a scene: the constructor links the board back to this scene, and scene
 * setup, timeline setup, level-in end and skip are all passed to the board.
 */
using Nez;
using GalnoLio.Seq;
using GalnoLio;
using QualeLia;

namespace QualeLia
{
public class StoryScene : BaseStoryScene
{
	private StoryBoard storyBoard;
	public override int DesignWidth=> 320;
	public override int DesignHeight=> 180;
	public override int SceneWidth => DesignWidth;
	public override int SceneHeight => DesignHeight;
	
	public StoryBoard StoryBoard => storyBoard;
	
	public StoryScene(StoryBoard storyBoard) : base()
	{
		this.storyBoard = storyBoard;
		storyBoard.StoryScene = this;

	}
	
	protected override void SetupScene()
	{
		AddCamera();
		storyBoard.SetupScene();
	}
	
	public override void OnLevelInEnd() {
		storyBoard.OnLevelInEnd();
	}
	
	private void AddCamera()
	{
		Camera.Entity.AddComponent(new CameraShake());
	}
	
	protected override void OnSkip()
	{
		OnStorySkip();
	}

	protected override void SetupTimeline()
	{
		storyBoard.SetupTimeline();
	}
	
	private void OnStoryEnd()
	{
		storyBoard.OnStoryEnd();
	}
	
	private void OnStorySkip()
	{
		storyBoard.OnSkip();
	}
}}
