/*
 * Handles player input while a puzzle stage is being played. Entering the state hooks touch
 * handlers and one of two board events, turns every Feature on and clears the selection; OnExit
 * undoes all of this. A touch start selects a block, and the touch end acts on it. If an item
 * button has armed an interactive item, the touch end applies that item; otherwise it triggers a
 * tapped interactive block or swipes the selected block one column. Item buttons found in Awake,
 * or added later and picked up in OnUpdate, share a subscription that either arms an interactive
 * item or runs a non-interactive one at once. OnDetermine checks for game over or clear.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using TouchScript;

using UniRx;
using DG.Tweening;
using System.Linq;

using System.Collections.Generic;

public class GamePlayState : GameBaseState
{
	Block selectedBlock;
	/// <summary>
	/// Assigning this property shrinks the old block back to unit scale and grows the new one to
	/// 1.1 over 0.2 seconds, so the selection is always shown by scale.
	/// </summary>
	Block SelectedBlock
	{
		get { return this.selectedBlock; }
		set
		{
			if(this.selectedBlock != null)
			{
				this.selectedBlock.transform.DOScale(Vector3.one, 0.2f);
			}

			if(value != null)
			{
				value.transform.DOScale(Vector3.one * 1.1f, 0.2f);
			}
			selectedBlock = value;
		}
	}

	InteractiveItem currentInteractive;
	/// <summary>
	/// The OnExit and OnEnter hooks run only when the value really changes, so setting the same
	/// item twice does not restart its effect.
	/// </summary>
	public InteractiveItem CurrentInteractive
	{
		get { return this.currentInteractive; }
		set
		{
			if(currentInteractive != value)
			{
				if(currentInteractive != null)
				{
					currentInteractive.OnExit();
				}
				if(value != null)
				{
					value.OnEnter();
				}
				currentInteractive = value;
			}
		}
	}
	ActionManager actionManager;

	StageHandle stageHandle;
	Feature[] features;

	/// <summary>
	/// The number of item buttons already wired up; OnUpdate compares against it to find buttons
	/// added later.
	/// </summary>
	int itemCount;

	/// <summary>
	/// Set by an item button press and cleared at the next touch end, so a second press made before
	/// a touch ends is ignored.
	/// </summary>
	bool clicked;
	/// <summary>
	/// Moves left in a daily mission stage, counted down by OnMoveBlockInDailyMission.
	/// </summary>
	int moveCountInDailyMission;

	public GamePlayState(PuzzleContainer container, ActionManager manager, StageHandle stageHandle) : base(container)
	{
		this.actionManager = manager;
		this.stageHandle = stageHandle;
	}

	public override void Awake()
	{
		base.Awake ();
		this.features = Owner.GetComponents<Feature>();

		var buttonItemComponents = container.ui.panelItemList.GetComponentsInChildren<ButtonItem>();
		this.itemCount = buttonItemComponents.Length;
		foreach(var buttonItem in buttonItemComponents)
		{
			SetButtonAction (buttonItem);
		}
	}

	public override void OnEnter (System.Collections.IDictionary paramDic)
	{
		base.OnEnter (paramDic);

		if(TouchManager.Instance != null)
		{
			TouchManager.Instance.TouchesBegan += TouchesBeganHandler;
			TouchManager.Instance.TouchesEnded += TouchesEndedHandler;
		}

		if (stageHandle.isDailyMissionStage)
		{
			// A daily mission stage ends on running out of moves rather than on having no valid
			// move, so only one of the two board events is hooked.
			container.board.OnMoveBlockInDailyMission += OnMoveBlockInDailyMission;
			moveCountInDailyMission = MasterDataManager.Instance.GetDailyMissionMoveCount (stageHandle.stageNumber);
			container.board.puzzleController.UpdateMoveCountInDailyMission(moveCountInDailyMission);

			if(UserDataManager.Instance.GetUserInfo ().userOptionInfo.selectedLanguage == LanguageType.Japanese)
			{
				// Moves the move counter text to y = 16 for Japanese only, keeping its x.
				container.ui.moveCountText.transform.localPosition = new Vector2(container.ui.moveCountText.transform.localPosition.x, 16);
			}
		}
		else
		{
			container.board.OnNoValidMoveBlock += OnNoValidMoveBlock;
		}

		foreach(var feature in features)
	    {
			feature.ActiveFeature = true;
		}

		SelectedBlock = null;
	}

	public void OnNoValidMoveBlock()
	{
		var itemBomb = container.playerData.itemList.FirstOrDefault (o => o.item.index == Common.ITEM_BOMB_ID);
		// The game ends only when the bomb, temporary bomb and mitten items are all either missing
		// or at zero count, since any of them can still change the board.
		if(itemBomb == null || itemBomb.count.Value < 1)
		{
			var itemTemporaryBomb = container.playerData.itemList.FirstOrDefault (o => o.item.index == Common.ITEM_TEMPORARY_BOMB_ID);
			if(itemTemporaryBomb == null || itemTemporaryBomb.count.Value < 1)
			{
				var itemMitten = container.playerData.itemList.FirstOrDefault (o => o.item.index == Common.ITEM_MITTEN_ID);
				if(itemMitten == null || itemMitten.count.Value < 1)
				{
					SendEvent (GameState.GAME_OVER.ToString());
				}
			}
		}
	}

	public void OnMoveBlockInDailyMission()
	{
		// With a starting count of 3, the third move brings the count to 0 and ends the game.
		moveCountInDailyMission--;
		container.board.puzzleController.UpdateMoveCountInDailyMission(moveCountInDailyMission);

		if(moveCountInDailyMission <= 0)
		{
			SendEvent (GameState.GAME_OVER.ToString());
		}
	}

	public override void OnDetermine ()
	{
		base.OnDetermine ();

			// A line whose offset y has dropped below -3 ends the game before the clear check
			// runs, so this outcome takes precedence over a clear found in the same pass.
			for(int i = 0; i < container.board.lines.Count; i++)
			{
				if(container.board.lines[i].Offset.y < -3)
				{
					SendEvent (GameState.GAME_OVER.ToString());
					return;
				}
			}

		if(stageHandle.IsClear())
		{
			SendEvent (GameState.GAME_CLEAR.ToString());
			return;
		}

		if(stageHandle.IsOver())
		{
			SendEvent (GameState.GAME_OVER.ToString());
			return;
		}
	}

	public override void OnUpdate()
	{
		base.OnUpdate ();
		this.actionManager.Update ();

		this.stageHandle.Update ();

		var buttonItemComponents = container.ui.panelItemList.GetComponentsInChildren<ButtonItem>();

		// A new button is assumed to be the last child found; if more than one appears in a single
		// frame, only the last one is wired, but the count still jumps to the full total.
		if(buttonItemComponents.Length > this.itemCount)
		{
			var buttonItem = buttonItemComponents [buttonItemComponents.Length - 1];
			SetButtonAction (buttonItem);
			this.itemCount = buttonItemComponents.Length;
		}
	}

	public override void OnExit ()
	{
		base.OnExit ();

		foreach(var feature in features)
		{
			feature.ActiveFeature = false;
		}

		if ((CurrentInteractive != null))
		{
			container.board.StopSelectedButtonItemEffectByItem(CurrentInteractive);

			CurrentInteractive = null;
		}
		if(TouchManager.Instance != null)
		{
			TouchManager.Instance.TouchesBegan -= TouchesBeganHandler;
			TouchManager.Instance.TouchesEnded -= TouchesEndedHandler;
		}
		// Both board events are unhooked whichever one was hooked; removing a handler that was
		// never added leaves a C# event as it was.
		container.board.OnNoValidMoveBlock -= OnNoValidMoveBlock;
		container.board.OnMoveBlockInDailyMission -= OnMoveBlockInDailyMission;

		SelectedBlock = null;
	}

	/// <summary>
	/// Pausing only drops touch input; board events and features stay active.
	/// </summary>
	public override void OnPause ()
	{
		if(TouchManager.Instance != null)
		{
			TouchManager.Instance.TouchesBegan -= TouchesBeganHandler;
			TouchManager.Instance.TouchesEnded -= TouchesEndedHandler;
		}
	}

	public override void OnResume ()
	{
		if(TouchManager.Instance != null)
		{
			TouchManager.Instance.TouchesBegan += TouchesBeganHandler;
			TouchManager.Instance.TouchesEnded += TouchesEndedHandler;
		}
	}

	/// <summary>
	/// The current mouse position is raycast against the UI; any hit at all counts as being over
	/// UI, and with no EventSystem the result is false.
	/// </summary>
	bool IsPointerOverUIObject() {
		PointerEventData eventDataCurrentPosition = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);

		eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		List<RaycastResult> results = new List<RaycastResult>();

		if (UnityEngine.EventSystems.EventSystem.current != null)
			UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
		return results.Count > 0;
    }

	void TouchesBeganHandler(object sender, TouchEventArgs e)
        {
		if(actionManager.IsIgnoreUserInput()) { return; }

		if (IsPointerOverUIObject())
		{
			return;
		}

		if (container.board.Interactable == false) { return; }

		// Only the first touch is used; the zero-direction raycast picks the block lying under
		// that world point on the Block layer.
		var touchPoint = e.Touches[0].Position;

		var convertedPos = (Vector2)Camera.main.ScreenToWorldPoint(touchPoint);
		var hit = Physics2D.Raycast(convertedPos, Vector2.zero, 10, LayerMask.GetMask( "Block" ));

		if (hit)
		{
			var block = hit.transform.GetComponent<Block>();

			if (block != null)
			{
				var row = container.board.GetRow(block);
				// Blocks at or above ValidGridRow cannot be selected.
				if(row < container.board.ValidGridRow)
				{
					SelectedBlock = block;
				}
			}
		}
	}

	void TouchesEndedHandler(object sender, TouchEventArgs e)
	{
		if(actionManager.IsIgnoreUserInput()) { return; }
		if (container.board.Interactable == false) { return; }

		// Clearing this flag on every touch end lets item buttons respond again.
		if (this.clicked)
		{
			this.clicked = false;
		}

		Block endBlock = null;
		// 스와이프 처리
		var touchPoint = e.Touches[0].Position;

		var convertedPos = Camera.main.ScreenToWorldPoint(touchPoint);
		var hit = Physics2D.Raycast(convertedPos, Vector2.zero, 10, LayerMask.GetMask( "Block" ));

		if (hit)
		{
			var block = hit.transform.GetComponent<Block>();

			if (block != null)
			{
				var row = container.board.GetRow(block);
				if(row < container.board.ValidGridRow)
				{
					endBlock = block;
				}
			}
		}

		if ((CurrentInteractive != null))
		{
			if(IsPointerOverUIObject())
			{
				return;
			}
			var itemData = container.playerData.itemList.Find(o => o.item == CurrentInteractive);
			// The mitten swaps two blocks only if both are single-block groups, they differ, and
			// their vertical gap is at most half a grid cell, so they share a row.
			if(CurrentInteractive.itemType == Item.ItemType.Mitten)
			{
				if(selectedBlock != null && endBlock != null)
				{
					if(selectedBlock.DFS().Count == 1 &&
						endBlock.DFS().Count == 1)
					{
						if(selectedBlock != endBlock)
						{
							Vector3 direction = endBlock.Position - selectedBlock.Position;

							if(Mathf.Abs(direction.y) <= container.board.GridSize / 2)
							{
								// A horizontal offset of zero or less counts as left.
								PuzzleDirection dir = direction.x <= 0 ? PuzzleDirection.LEFT : PuzzleDirection.RIGHT;

								// The item is spent only when the board allows the swap; otherwise
								// the mitten is disarmed without being used.
								if(container.board.CheckSwap(selectedBlock, dir))
								{
									actionManager.dir = direction;
									actionManager.RunAction(CurrentInteractive.action, selectedBlock, true);

									itemData.count.Value--;
									UserDataManager.Instance.UseItem(itemData.item.index, 1);
									UserDataManager.Instance.SaveUserData();

									if(!container.board.puzzleController.usedItemDic.ContainsKey(itemData.item.index))
									{
										container.board.puzzleController.usedItemDic.Add(itemData.item.index, 1);
									}
									else
									{
										container.board.puzzleController.usedItemDic[itemData.item.index]++;
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// Other interactive items are applied to the block under the release point and
				// spent once; a release off any valid block disarms the item without using it.
				if (endBlock != null)
				{
					actionManager.RunAction(CurrentInteractive.action, endBlock);

					itemData.count.Value--;
					UserDataManager.Instance.UseItem(itemData.item.index, 1);
					UserDataManager.Instance.SaveUserData();
					if(!container.board.puzzleController.usedItemDic.ContainsKey(itemData.item.index))
					{
						container.board.puzzleController.usedItemDic.Add(itemData.item.index, 1);
					}
					else
					{
						container.board.puzzleController.usedItemDic[itemData.item.index]++;
					}
				}
			}
			// This runs whether or not the item was spent, so one release always ends the armed
			// state.
			container.board.StopSelectedButtonItemEffectByItem(CurrentInteractive);

			CurrentInteractive = null;
		}
		else if (SelectedBlock != null)
		{
			// Releasing on the block where the touch began counts as a tap, and only an
			// InteractiveBlock reacts to it, by running its action and then being destroyed.
			if (this.SelectedBlock == endBlock)
			{
				var block = endBlock as InteractiveBlock;
				if(block != null)
				{
					actionManager.RunAction(block.action, block);
					container.board.DestroyBlock(block);
					container.board.WaitForStable ();
				}
			}
			else
			{
				Vector3 direction = convertedPos - SelectedBlock.transform.position;

				// A swipe moves the block only past half a cell horizontally; with GridSize 1, a
				// release 0.7 left of the block moves it LEFT, and 0.4 does nothing.
				if (Mathf.Abs(direction.x) > container.board.GridSize / 2)
				{
					if (direction.x < 0)
					{
						container.board.MoveBlock(SelectedBlock, PuzzleDirection.LEFT);
					}
					else
					{
						container.board.MoveBlock(SelectedBlock, PuzzleDirection.RIGHT);
					}
					container.board.WaitForStable ();
				}
			}
		}

		SelectedBlock = null;
	}

	void SetButtonAction(ButtonItem buttonItem)
	{
		// Presses count only while the state machine is playing and this state is current, since
		// the subscription outlives the state.
		buttonItem.image.onClick.AsObservable ().Where (e => Fsm.IsPlay && Fsm.CurrentState == this).Subscribe (_ => {
			if (this.clicked)
			{
				return;
			}
			// The flag is set before the usability checks, so even a rejected press blocks further
			// presses until a touch ends.
			this.clicked = true;
			if(!buttonItem.IsUsableItemButton())
			{
				return;
			}
			if(actionManager.IsIgnoreUserInput()) { return; }

			SoundManager.Instance.PlaySE (SEIndex.ButtonTap);

			if((CurrentInteractive != null))
			{
				container.board.StopSelectedButtonItemEffectByItem(CurrentInteractive);

				CurrentInteractive = null;
			}
			// 기존에 선택한 버튼 'action이 다른경우'에만 동작
			if(container.board.puzzleController.selectedButtonItems.Contains (buttonItem) == false)
			{
				// An interactive item is only armed here and is used at the next touch end, while
				// any other item runs at once with zero arguments, is spent once and is counted in
				// usedItemDic.
				if(buttonItem.itemData.item is InteractiveItem)
				{
					container.board.PlaySelectedButtonItemEffect(buttonItem);
					CurrentInteractive = buttonItem.itemData.item as InteractiveItem;
				}
				else
				{
					// A non-interactive item is not run again while a selected button of the same
					// item type is still listed.
					var selectedButtonItem = container.board.GetSelectedButtonItemList().FirstOrDefault(o => o.itemData.item.itemType == buttonItem.itemData.item.itemType);

					if(selectedButtonItem == null)
					{
						container.board.PlaySelectedButtonItemEffect(buttonItem);
						actionManager.RunAction(buttonItem.itemData.item.action, 0, 0, false);

						buttonItem.itemData.count.Value--;
						UserDataManager.Instance.UseItem(buttonItem.itemData.item.index, 1);
						UserDataManager.Instance.SaveUserData();
						CurrentInteractive = null;

						if(!container.board.puzzleController.usedItemDic.ContainsKey(buttonItem.itemData.item.index))
						{
							container.board.puzzleController.usedItemDic.Add(buttonItem.itemData.item.index, 1);
						}
						else
						{
							container.board.puzzleController.usedItemDic[buttonItem.itemData.item.index]++;
						}
					}
				}
			}
		});
	}
}
