/*
 * Shows four world cards side by side and lets the player move focus between them with a
 * directional controller, with auto-repeat while held. The first A press or card commit plays a
 * sound, removes the controller and destroys the other cards. After one second it fades into the
 * story scene for the chosen world. The controller is pushed onto the ControllerService in OnEnter
 * and popped on commit or exit, but only while it is still on top.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Nez;
using Nez.UI;
using GalnoLio;
using GalnoLio.Seq;
using GalnoLio.Effect;
using System.Collections.Generic;
using GalnoLio.Utils;

namespace QualeLia
{
public class SelectScene : MenuScene
{
	public override int DesignWidth => 320;
	public override int DesignHeight => 180;
	public override int SceneWidth => DesignWidth;
	public override int SceneHeight => DesignHeight;
	
	private List<SelectCard> selectCards;
	
	private GBAControl gbaControl;
	/// <summary>
	/// The focused card is found by scanning; if no card has focus, index 0 is used.
	/// </summary>
	int SelectIndex {
		get {
			for( int i=0; i<selectCards.Count; i++){
				SelectCard sc=selectCards[i];
				if( sc.IsFocus ) return i;
			}
			return 0;
		}
	}
	
	private SelectCard SelectedCard => selectCards [SelectIndex];
	
	public int Count => selectCards.Count;
	
	protected override void OnInit()
	{
		isCommitting = false;
		selectCards = new List<SelectCard>();
	}

	protected override void OnEnter()
	{
		int cardWidth = 64;
		int marginLeft = 16;
		int spacing = 8;
		// Card IDs run 1..4 and their list indices 0..3. The x center is 16 + (i-1)*72 + 32,
		// giving 48, 120, 192 and 264.
		for( int i=1; i<=4; i++){
			var sc=AddItem(i);
			sc.IsUnlock = true;
			sc.Update();
			sc.SetPosition( new Vector2( 
				marginLeft + (i-1) * spacing + (i-1) * cardWidth + cardWidth/2,
				BaseGameScene.Height /2
			));
			
			selectCards.Add( sc );
		}
		
		selectCards [0].Focus();
		SetUpInput();
	}
	
	private SelectCard AddItem(int index )
	{	
		var lockTexture = ContentUtils.LoadUITexture( string.Format("card_world_{0:D2}_lock", index ));
		var unlockTexture = ContentUtils.LoadUITexture( string.Format("card_world_{0:D2}_unlock", index ));
		return new SelectCard( index, lockTexture, unlockTexture, OnCommit );
	}
	
	bool isCommitting = false;
	/// <summary>
	/// isCommitting lets only the first commit through; later A presses and card callbacks are
	/// ignored.
	/// </summary>
	private void OnCommit( int index )
	{
		if (isCommitting) return;
		
		isCommitting = true;
		SoundUtils.PlaySfx( "ui_confirm" );
		
		DeregisterInput();
		
		foreach(var sc in selectCards){			
			// Cards are matched by ID (1..4), not by list index. Only the matching card survives,
			// and it starts the story.
			if( sc.ID == index){
				EnterStory(index);
			}
			else{
				sc.Destroy();
			}
		}
	}
	
	private void EnterStory(int world)
	{
		Sequence s= Sequence.Create();
		s.Add( new WaitAction(1.0f) );
		s.Add( new CallbackAction( ()=>{
			StoryBoard storyBoard = null;
			// Worlds outside 1..4 leave storyBoard null, so no scene is entered.
			switch( world){
				case 1:
					storyBoard = new StoryBoardWorld01();
					break;
				case 2:
					storyBoard = new StoryBoardWorld02();
					break;
				case 3:
					storyBoard = new StoryBoardWorld03();
					break;
				case 4:
					storyBoard = new StoryBoardWorld04();
					break;
			}
			
			if( storyBoard!=null){
				StoryScene scene = new StoryScene( storyBoard );
				EnterSceneFade(scene);		
			}
		}));
		s.Play();
	}
	
	int lastValue = 0;
	public override void Update()
	{
		base.Update();

		if( gbaControl == null) return;
		
		int gDir = (int)gbaControl.DirectionValue.X;
		
		// A new direction moves at once and arms the 30-count delay. Holding the same direction
		// counts that down, then moves again, so a hold repeats every 31 updates. Releasing resets
		// lastValue so the next press moves immediately.
		if( gDir !=0 ){
			if( gDir != lastValue){
				lastValue = gDir;
				pressCounter = pressMaxCounter;
				Move( gDir );
			}
			else {
				if( pressCounter > 0) {
					pressCounter--;	
				}
				else {
					Move( gDir );	
					pressCounter = pressMaxCounter;
				}
			}
		}
		else{
			lastValue = gDir;
		}

		if( gbaControl.IsBtnAPressed()){
			OnCommit(SelectedCard.ID);
		}
		
	}

	private void Move( int dir)
	{
		// Indices stay within 0..3: moving left stops at 0 and moving right stops at 3.
		int maxCount=3;
		
		int selectIndex = SelectIndex;
		selectIndex += dir;
		if (dir == -1) {
			if (SelectIndex == 0) return;
			Select(selectIndex);
		}
		else if( dir == 1) {
			if (SelectIndex >= maxCount) return;
			Select(selectIndex);
		}
	}

	private int pressCounter = 0;
	private int pressMaxCounter = 30;

	private void Select(int index, bool playSound = true)
	{
		foreach(SelectCard sc in selectCards){
			sc.UnFocus();
		}
		
		selectCards[ index ].Focus();
		if( playSound )SoundUtils.PlaySfx("ui_select");
	}

	private void SetUpInput()
	{
		gbaControl = new GBAControl();
		var controlSer = Core.GetGlobalManager<ControllerService>();
		controlSer.PushController( gbaControl );
		
	}
	
	private void DeregisterInput()
	{
		if( gbaControl == null ) return;
		
		var controlSer = Core.GetGlobalManager<ControllerService>();
		// The controller is popped only if it is on top, so it never removes a controller pushed
		// later by someone else.
		if( gbaControl == controlSer.Peek()){
			controlSer.PopController();
			gbaControl = null;
		}
	}
	
	protected override void OnExit()
	{
		DeregisterInput();
	}
	
	


}}
