/*
 * Runs one puzzle stage as a scene controller. OnOpen reads the stage handle, the brought items
 * and the tutorial indices from its argument dictionary, and lowers the hunter or daily-mission
 * challenge count. It then builds the board, the UI and a state machine, in that order. The state
 * machine is ticked from Update and moved on by GoReadyState and GoToHowToPlayMode1_2. The states
 * and the board call back into the public methods here for score, pause locking, time-attack
 * stopping, pooled effects and the lock and stop-watch animations. The argument dictionary is
 * kept, changed in place, and reused both for retry and to track tutorial progress.
 */
using DG.Tweening;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UniFramework;
using UniFramework.Fsm;
using UniFramework.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;

public class PuzzleController : BaseSceneController {
	/// <summary>
	/// Keys read from, or added to, the argument dictionary passed to OnOpen and kept for retry.
	/// </summary>
	public const string PARAM_STAGE = "stage";
	public const string PARAM_STAGE_TYPE = "stageType";
	public const string PARAM_USE_ITEM_INFOS = "useItemInfos";
	public const string PARAM_BROUGHT_ITEM = "broughtItem";
	public const string PARAM_USED_ITEM = "usedItem";
	/// <summary>
	/// The values of these two keys are boxed ints that select a tutorial sub-step; they are read
	/// back with an (int) cast.
	/// </summary>
	public const string PARAM_HOW_TO_PLAY1_INDEX = "howToPlay1_index";
	public const string PARAM_HOW_TO_PLAY2_INDEX = "howToPlay2_index";
	public const string PARAM_SKIP_START_SE = "skipStartSE";

	[SerializeField]
	StageHandle stageHandler;

	[SerializeField]
	PuzzleContainer container;

	public SpawnPool effectPoolManager;
	public Transform effectParent_MainCanvas;
	public Transform effectParent_World;

	public GameCharaAnimation character;

	/// <summary>
	/// While true, both the pause button and the Android back key do nothing; it is set for as long
	/// as an explain panel is open.
	/// </summary>
	bool disabledPauseBtn = false;
	FSMSystem fsm;
	ActionManager actionManager;

	InteractiveItem item;

	List<ItemInfo> useItemInfos = new List<ItemInfo>();

	public List<ButtonItem> selectedButtonItems = new List<ButtonItem>();

	/// <summary>
	/// Maps each brought item id to the amount the user owned when the stage opened; it is handed
	/// to the clear and game-over states. Because Dictionary.Add is used, a repeated item id in
	/// useItemInfos throws.
	/// </summary>
	public Dictionary<int, int> broughtItemDic = new Dictionary<int, int>();
	public Dictionary<int, int> usedItemDic = new Dictionary<int, int>();

	/// <summary>
	/// This is the same dictionary instance as the OnOpen arguments and argumentsForRetry, so a
	/// change made by UpdateHowToPlayStageIndex carries over to a retry. It is only assigned when
	/// the arguments contain PARAM_STAGE.
	/// </summary>
	private Dictionary<string, object> howToPlayModeArgs;

	private Dictionary<string, object> argumentsForRetry;

	/// <summary>
	/// Vertical offset, in anchored-position units, that moves the header and the stop watch down
	/// on iPhone X-sized screens.
	/// </summary>
	private readonly float HEADER_UI_DIFF_FOR_IPHONEX = 60;

	public float getItemEffectDuration = 0.3f;
	public float popIngredientEffectDuration = 0.3f;

	/// <summary>
	/// The state machine is only ticked once InitFsm has created it.
	/// </summary>
	protected void Update() {
		if (fsm != null) {
			fsm.Update();
		}
	}

	public override void OnOpen(Dictionary<string, object> arguments) {
		base.OnOpen(arguments);

		// Kept so that a RETRY from the pause popup can reopen "GamePlay" with the same
		// dictionary.
		argumentsForRetry = arguments;

		// This must exist before InitBoard, whose spawn hook gives it to every block, and before
		// InitFsm, which passes it to the play state.
		actionManager = new ActionManager(container);

		// Without PARAM_STAGE the serialized stageHandler is used and howToPlayModeArgs stays
		// unset.
		if (arguments != null && arguments.ContainsKey(PARAM_STAGE)) {
			stageHandler = arguments[PARAM_STAGE] as StageHandle;
			PrepareHowToPlayMode(arguments);
		}

		var BGMId = BGMIndex.None;

		// Hunter stages (gurumeFeature) lower the hunter challenge count. Other stages use the
		// normal BGM, and daily mission stages also lower their own count and mirror the
		// character.
		if (stageHandler.gurumeFeature) {
			SingletonMonoBehaviour<UserDataManager>.Instance.DecreaseHunterChallengeCount();
			BGMId = BGMIndex.HunterStage;
		} else {
			BGMId = BGMIndex.NormalStage;

			if (stageHandler.isDailyMissionStage) {
				SingletonMonoBehaviour<UserDataManager>.Instance.ReduceDailyMissionLeftChallengeCount();
				// 反転描画
				var characterParent = character.transform.parent;
				// Negating both the x scale and the x position of the parent mirrors the character
				// across the parent's origin; for example, an x position of 200 becomes -200.
				characterParent.localScale = new Vector3(-characterParent.localScale.x, characterParent.localScale.y, characterParent.localScale.z);
				characterParent.localPosition = new Vector3(-characterParent.localPosition.x, characterParent.localPosition.y, characterParent.localPosition.z);
				container.ui.leftText.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.GameSceneText, "Daily_Mission_Left_Message");
			}

		}

		character.gameObject.SetActive(!stageHandler.gurumeFeature);
		character.PlayAnimation(GameCharaAnimation.AnimationState.Idle);

		// Despite its name, true means the start sound plays. It defaults to true; a retry adds
		// false, so the retried run starts silently. Step 2 of tutorial stage 1 never plays it.
		var skipStartSE = true;
		if (arguments != null && arguments.ContainsKey(PARAM_SKIP_START_SE)) {
			skipStartSE = (bool)arguments[PARAM_SKIP_START_SE];
		}
		if (!IsHowToPlayMode1_2() && skipStartSE) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.GameStart, false);
		}

		if (arguments != null && arguments.ContainsKey(PARAM_USE_ITEM_INFOS)) {
			useItemInfos = arguments[PARAM_USE_ITEM_INFOS] as List<ItemInfo>;
		}

		// Clearing first means only this run's brought items become item buttons.
		container.resource.items.Clear();

		if (useItemInfos.Count > 0) {
			foreach (var item in useItemInfos) {
				// First throws if either the master data or the user inventory lacks the id. The
				// item's index is set to the id, and that index is then used for icons, counts and
				// button matching.
				Item it = SingletonMonoBehaviour<MasterDataManager>.Instance.GetItemInfos().infos.First(o => o.itemId == item.itemId).item;
				it.index = item.itemId;
				container.resource.items.Add(it);
				broughtItemDic.Add(item.itemId, SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userItems.First(o => o.itemId == item.itemId).amount);
			}
		}

		// InitUI builds its item buttons from the resource items filled above. InitFsm needs
		// broughtItemDic, useItemInfos and howToPlayModeArgs to be ready.
		InitBoard();
		InitUI();
		InitFsm();

		// Saving here persists the challenge count that was lowered above.
		SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();

		// playCount is incremented before it is sent, together with the stage number, to the
		// play-count log.
		playCount++;
		SingletonMonoBehaviour<LogManager>.Instance.SendGALogPlayCount(stageHandler.stageNumber, playCount);

		// Time attack replaces the BGM chosen above, except on hunter stages, which keep the
		// hunter BGM.
		if (stageHandler.isTimeAttackMode && !stageHandler.gurumeFeature) {
			BGMId = BGMIndex.TimeAttackStage;
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(BGMId);

	}

	public override void OnClose() {
		// The state machine is stopped before the base close runs.
		fsm.Stop();
		base.OnClose();
	}

	void InitBoard() {
		container.manager.blockFactory.onSpawn += (o) => {
			o.SetActionManager(actionManager);
		};

		// Destroyed blocks are reported to the stage handler one at a time, in list order.
		container.board.OnDestroyedBlock += (List<Block> blocks) => {
			for (var i = 0; i < blocks.Count; i++) {
				stageHandler.OnPopBlock(blocks[i]);
			}
		};

		// This back-reference lets the board call into this controller.
		container.board.puzzleController = this;

		stageHandler.Install(container);
	}

	void InitUI() {

		// Daily mission stages hide the stage-number group, blank the number and use the daily
		// recipe icon.
		container.ui.stageNoLabelGroup.SetActive(!stageHandler.isDailyMissionStage);
		if (stageHandler.isDailyMissionStage) {
			container.ui.stageNo.text = string.Empty;
			container.ui.recipeIcon.sprite = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDailyMissionRecipeIcon();
		} else {
			container.ui.stageNo.text = stageHandler.stageNumber.ToString();
			container.ui.recipeIcon.sprite = SingletonMonoBehaviour<MasterDataManager>.Instance.GetRecipeIcon(stageHandler.stageNumber);
		}

		container.ui.panelGameMissonClear.SetActive(false);

		ButtonCreator.CreateButton(container.ui.btnPause, OnClickPause);

		// Mass is shown as a whole percentage that is truncated, not rounded: 0.756 becomes
		// (int)75.6, which is 75.
		container.board.rightMass.Subscribe(value => {
			container.ui.labelRightMass.text = ((int)(value * 100)).ToString();
		});

		container.board.leftMass.Subscribe(value => {
			container.ui.labelLeftMass.text = ((int)(value * 100)).ToString();
		});

		container.playerData = new PuzzlePlayData();
		// The score starts at 0 on every open; AddScore accumulates into it.
		container.playerData.score = new ReactiveProperty<int>(0);
		container.playerData.itemList = new List<ItemData>();

		foreach (var item in container.resource.items) {
			var itemData = new ItemData();
			itemData.item = item;
			// The count is created as 1 and then overwritten with the user's stored amount, so the
			// button shows what the user owns.
			itemData.count = new ReactiveProperty<int>(1);
			itemData.count.Value = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserItemAmountByItemId(item.index);
			AddOrCreateItemButton(itemData);
		}

		// The mini map is redrawn from the whole board on every change.
		container.board.OnChangedBlock += () => {
			container.ui.miniMap.ApplyBlock(container.board.ToArray());
		};

		FixUIPartsForiPhoneX();

	}

	private void OnClickPause() {

		if (disabledPauseBtn) {
			return;
		}

		// Time is frozen while the pause popup is open. The close callback restores it after
		// handling the result, whatever the result type is.
		Time.timeScale = 0;
		Popup("Pause", null,
			(BaseSceneController controller) => {
				var puzzlePauseController = controller as PuzzlePauseController;
				puzzlePauseController.isHunterMode = stageHandler.gurumeFeature;
				puzzlePauseController.isDailyMission = stageHandler.isDailyMissionStage;

				// Retry is hidden when no challenges remain, because opening the stage again
				// lowers the hunter or daily count once more.
				if ((stageHandler.gurumeFeature && SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userHunterModeInfo.leftChallengeCount <= 0)
				   || (stageHandler.isDailyMissionStage && SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userDailyMissionInfo.leftChallengeCount <= 0)) {
					puzzlePauseController.HideRetryButton();
				}

			},
			(BaseSceneController controller) => {
				PuzzlePauseController c = controller as PuzzlePauseController;
				switch (c.resultType) {
				case PuzzlePauseController.PuzzlePauseResultType.RETIRE:
					// パズルシーンを廃棄して、ステージセレクト画面へ遷移
					Switch("StageSelect");
					break;
				case PuzzlePauseController.PuzzlePauseResultType.RETRY:
					// パズルシーンを廃棄して、ゲームプレイ開始前からやり直し
					if (argumentsForRetry != null && !argumentsForRetry.ContainsKey(PARAM_SKIP_START_SE)) {
						argumentsForRetry.Add(PARAM_SKIP_START_SE, false);
					}
					Switch("GamePlay", argumentsForRetry);
					break;
				}
				Time.timeScale = 1;
				// Option data is sent to the server only if the BGM or SE setting now differs from
				// the value the popup saw on awake.
				if (c.BGMValueOnAwake != SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userOptionInfo.playBGM || 
				    c.SEValueOnAwake != SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userOptionInfo.playSE) {
					SingletonMonoBehaviour<SaveDataManager>.Instance.SendOptionDataToServer();
				}
			});
	}


	/// <summary>
	/// If the item index is already in itemList, the counts are added together and the existing
	/// button is found by position: the nth ButtonItem under panelItemList is taken to match the
	/// nth list entry. For example, with list [A, B], adding B returns buttonItems[1]. Otherwise
	/// the data is appended and a new button is created as the last child, which keeps both orders
	/// in step.
	/// </summary>
	ButtonItem AddOrCreateItemButton(ItemData itemData, bool hideTemporary = false) {
		ButtonItem btnItem = null;

		if (container.playerData.itemList.Any(o => o.item.index == itemData.item.index)) {
			var data = container.playerData.itemList.First(o => o.item.index == itemData.item.index);
			data.count.Value += itemData.count.Value;

			ButtonItem[] buttonItems = container.ui.panelItemList.GetComponentsInChildren<ButtonItem>();
			btnItem = buttonItems[container.playerData.itemList.IndexOf(data)];
		} else {
			container.playerData.itemList.Add(itemData);
			var itemGO = Instantiate(container.resource.buttonItemPrefab, container.ui.panelItemList.transform);
			btnItem = itemGO.GetComponent<ButtonItem>();
			btnItem.itemData = itemData;
			btnItem.image.image.sprite = SingletonMonoBehaviour<MasterDataManager>.Instance.GetItemIcon(itemData.item.index);
			btnItem.InitImages(itemData.item.index, stageHandler);
			// A UniRx ReactiveProperty emits its current value on subscribe, so the label is
			// filled at once. The icon is hidden whenever the count is 0.
			itemData.count.Subscribe(x => {
				var label = btnItem.count;
				label.text = x.ToString();

				if (x == 0) {
					btnItem.image.enabled = false;
				} else {
					btnItem.image.enabled = true;
				}
			});


			// hideTemporary only affects a newly created button; a merged button keeps its current
			// visibility. PlayGetItemEffect reveals the button when its fly-in ends.
			btnItem.SetChildrenVisibility (!hideTemporary);
		}

		return btnItem;
	}

	/// <summary>
	/// The list holds each button at most once, so the selected effect is started only once per
	/// button.
	/// </summary>
	public void PlaySelectedButtonItemEffect(ButtonItem selectedOne) {
		if (!selectedButtonItems.Contains(selectedOne)) {
			selectedButtonItems.Add (selectedOne);
			selectedOne.PlaySelectedEffect ();
		}
	}

	public void StopSelectedButtonItemEffectByItem(Item item) {
		// Only the first match is stopped. When nothing matches, FirstOrDefault gives null, which
		// StopButtonItemEffect ignores.
		var selectedOne = selectedButtonItems.FirstOrDefault (o => o.itemData.item.index == item.index);
		StopButtonItemEffect (selectedOne);
	}

	public void StopSelectedButtonItemEffectByAction(BaseAction action) {
		var selectedOne = selectedButtonItems.FirstOrDefault (o => o.itemData.item.action == action);
		StopButtonItemEffect (selectedOne);
	}

	private void StopButtonItemEffect(ButtonItem selectedOne) {
		if (selectedOne != null) {
			selectedOne.StopSelectedEffect ();
			selectedButtonItems.Remove (selectedOne);
		}
	}

	private void InitFsm() {

		// The five states are registered under their GameState names before Build and Play; events
		// sent later use those same names.
		fsm = new FSMSystem(this);

		var missionState = new GameMissionState(container, stageHandler);
		var readyState = new GameReadyState(container);
		var gameOverState = new GameOverState(container, stageHandler, useItemInfos, broughtItemDic, howToPlayModeArgs);
		var playState = new GamePlayState(container, actionManager, stageHandler);
		var clearState = new GameClearState(container, stageHandler, broughtItemDic, howToPlayModeArgs);

		fsm.AddState(missionState, GameState.GAME_MISSION.ToString());
		fsm.AddState(readyState, GameState.GAME_READY.ToString());
		fsm.AddState(playState, GameState.GAME_PLAY.ToString());
		fsm.AddState(clearState, GameState.GAME_CLEAR.ToString());
		fsm.AddState(gameOverState, GameState.GAME_OVER.ToString());
		fsm.Build();
		fsm.Play();

		fsm.OnChangedState += (pre, cur) => {
		};


	}

	public void MakePauseButtonDisabled() {
		disabledPauseBtn = true;
	}

	public void MakePauseButtonEnabled() {
		disabledPauseBtn = false;
	}

	public void StopTimeOnTimeAttack() {
		stageHandler.StopTime = true;
	}

	public void RestartTimeOnTimeAttack() {
		stageHandler.StopTime = false;
	}

	public bool IsGameOverOnNoMove() {
		return stageHandler != null && stageHandler.GameOverOnNoMove;
	}

	public void AddScore(int addValue) {
		container.playerData.score.Value += addValue;
	}

	/// <summary>
	/// Picks the explain key by precedence. Hunter or time attack gives "hunter", daily mission
	/// gives "dailyMissionRule", and tutorial stages give the stage number, with the sub-step
	/// appended for stages 1 and 2 (stage 1 at index 2 gives "1_2"). Any other stage gives null.
	/// </summary>
	public string GetExplainIdentifier() {
		string identifier = null;
		if (stageHandler.gurumeFeature || stageHandler.isTimeAttackMode) {
			identifier = "hunter";
		} else if (stageHandler.isDailyMissionStage) {
			identifier = "dailyMissionRule";
		} else if (IsHowToPlayMode()) {
			var number = stageHandler.stageNumber;
			identifier = number.ToString();
			switch (number) {
			case 1:
				if (howToPlayModeArgs.ContainsKey(PARAM_HOW_TO_PLAY1_INDEX)) {
					identifier = identifier + "_" + howToPlayModeArgs[PARAM_HOW_TO_PLAY1_INDEX].ToString();
				}
				break;
			case 2:
				if (howToPlayModeArgs.ContainsKey(PARAM_HOW_TO_PLAY2_INDEX)) {
					identifier = identifier + "_" + howToPlayModeArgs[PARAM_HOW_TO_PLAY2_INDEX].ToString();
				}
				break;
			default:
				break;
			}
		}

		return identifier;
	}

	public bool ShouldShowExplain() {
		var identifier = GetExplainIdentifier();
		if (string.IsNullOrEmpty(identifier)) {
			return false;
		}

		// The explanation is shown only if the user data has no record of this identifier.
		return !SingletonMonoBehaviour<UserDataManager>.Instance.DidShowExplain(identifier);
	}

	/// <summary>
	/// Pause stays locked while the panel is open. The default callback, GoReadyState, unlocks it
	/// and moves to the ready state. The key comes from the board, and it is recorded and saved
	/// only when the panel reports that it was shown.
	/// </summary>
	public void ShowExplain(System.Action callback = null) {
		MakePauseButtonDisabled();
		var showed = container.ui.panelExplain.ShowExplainPanel(container.board.GetExplainIdentifier(), callback == null ? GoReadyState : callback);
		if (showed) {
			SingletonMonoBehaviour<UserDataManager>.Instance.AddShownExplain(container.board.GetExplainIdentifier());
			SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
		}
	}

	public void GoReadyState() {
		MakePauseButtonEnabled();
		fsm.SendEvent(GameState.GAME_READY.ToString());
	}

	/// <summary>
	/// Used as the explain callback in the middle of play; it only unlocks pause and leaves the
	/// state unchanged.
	/// </summary>
	private void RestartPlay() {
		MakePauseButtonEnabled();
	}

	/// <summary>
	/// Tutorial stages 1 and 2 default their sub-step to 1 in the caller's dictionary. A value that
	/// is already there, for example one carried by a retry, is kept.
	/// </summary>
	private void PrepareHowToPlayMode(Dictionary<string, object> arguments) {
		if (stageHandler.stageNumber == 1) {
			if (!arguments.ContainsKey(PARAM_HOW_TO_PLAY1_INDEX)) {
				arguments.Add(PARAM_HOW_TO_PLAY1_INDEX, 1);
			}
		} else if (stageHandler.stageNumber == 2) {
			if (!arguments.ContainsKey(PARAM_HOW_TO_PLAY2_INDEX)) {
				arguments.Add(PARAM_HOW_TO_PLAY2_INDEX, 1);
			}
		}

		howToPlayModeArgs = arguments;
	}

	public void UpdateHowToPlayStageIndex(string param, int value) {
		howToPlayModeArgs[param] = value;
	}

	/// <summary>
	/// Only stage 1 gets a suffix here, such as "1_2"; any other stage returns just its number,
	/// such as "3".
	/// </summary>
	public string GetHowToPlayStageIdentifier() {
		var identifier = stageHandler.stageNumber.ToString();

		if (IsHowToPlayMode() && stageHandler.stageNumber == 1) {
			if (howToPlayModeArgs != null && howToPlayModeArgs.ContainsKey(PARAM_HOW_TO_PLAY1_INDEX)) {
				identifier = identifier + "_" + howToPlayModeArgs[PARAM_HOW_TO_PLAY1_INDEX].ToString();
			}
		}

		return identifier;
	}

	public bool ShouldSpawnRandomBlockForHowToPlay() {
		// True from stage 5 upward.
		return 5 <= stageHandler.stageNumber;
	}

	public bool IsHowToPlayMode() {
		// Any stage numbered at or below Common.TUTORIAL_LAST_STAGE_NO counts as a tutorial,
		// whatever its stage type.
		return Common.TUTORIAL_LAST_STAGE_NO >= stageHandler.stageNumber;
	}

	public bool IsHowToPlayMode1_1() {
		if (IsHowToPlayMode() && stageHandler.stageNumber == 1 && howToPlayModeArgs.ContainsKey(PARAM_HOW_TO_PLAY1_INDEX) && (int)howToPlayModeArgs[PARAM_HOW_TO_PLAY1_INDEX] == 1) {
			return true;
		}
		return false;
	}

	public bool IsHowToPlayMode1_2() {
		if (IsHowToPlayMode() && stageHandler.stageNumber == 1 && howToPlayModeArgs != null && howToPlayModeArgs.ContainsKey(PARAM_HOW_TO_PLAY1_INDEX) && (int)howToPlayModeArgs[PARAM_HOW_TO_PLAY1_INDEX] == 2) {
			return true;
		}
		return false;
	}

	public void GoToHowToPlayMode1_2() {
		// Sends the GAME_CLEAR event, which ends sub-step 1 of tutorial stage 1.
		fsm.SendEvent(GameState.GAME_CLEAR.ToString());
	}

	public bool IsHowToPlayMode2_1() {
		if (IsHowToPlayMode() && stageHandler.stageNumber == 2 && howToPlayModeArgs.ContainsKey(PARAM_HOW_TO_PLAY2_INDEX) && (int)howToPlayModeArgs[PARAM_HOW_TO_PLAY2_INDEX] == 1) {
			return true;
		}
		return false;
	}

	public int GetDailyMissionStageId() {
		return stageHandler.stageNumber;
	}

	public void UpdateMoveCountInDailyMission(int value) {
		// The counter is visible only for values above 0, but its text is updated even while it is
		// hidden.
		container.ui.moveCountObject.SetActive(value > 0 ? true : false);
		container.ui.moveCountText.text = value.ToString();
	}

	public void PlayGameCharacterAnimation(GameCharaAnimation.AnimationState state) {
		character.PlayAnimation(state);
	}

	private void FixUIPartsForiPhoneX() {
		if (Common.IsiPhoneXScreenSize()) {
			container.ui.iPhoneXBar.SetActive(true);

			// Both elements move down by HEADER_UI_DIFF_FOR_IPHONEX, and their x is set to 0, so
			// any earlier horizontal anchor offset is dropped.
			container.ui.headerPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, container.ui.headerPanel.GetComponent<RectTransform>().anchoredPosition.y - HEADER_UI_DIFF_FOR_IPHONEX);
			container.ui.stopWatchAnimationController.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, container.ui.stopWatchAnimationController.GetComponent<RectTransform>().anchoredPosition.y -  HEADER_UI_DIFF_FOR_IPHONEX);

			if (stageHandler.isDailyMissionStage) {
				// On these screens the daily mission move counter is scaled to 80% and placed at a
				// fixed local position.
				container.ui.moveCountObject.transform.localScale = Vector2.one * 0.8f;
				container.ui.moveCountObject.transform.localPosition = new Vector2(312, -416);
			}
		}

	}

	/// <summary>
	/// Must run as a coroutine. A particle is spawned at from, and a temporary item button is added
	/// or merged while hidden. The coroutine waits for the end of the frame so layout can place a
	/// new button before its position is read. The particle then tweens there with InCubic easing
	/// over getItemEffectDuration; on arrival the button is revealed and animated, the particle is
	/// despawned and the SE plays.
	/// </summary>
	public IEnumerator PlayGetItemEffect(Vector2 from) {

		var getItemEffect = effectPoolManager.Spawn("itemGetEffect", effectParent_MainCanvas).GetComponent<ParticleSystem>();
		getItemEffect.transform.localPosition = from;
		getItemEffect.transform.localScale = Vector3.one;

		var itemData = GetItemData();
		var targetButton = AddOrCreateItemButton(itemData, true);
		yield return new WaitForEndOfFrame();
		var to = (Vector2)targetButton.transform.position;

		getItemEffect.GetComponent<RectTransform>().DOMove(to, getItemEffectDuration).SetEase(Ease.InCubic).OnComplete(
			() => {
				targetButton.SetChildrenVisibility (true);
				targetButton.PlayGetItemEffectAnimation(CompleteGetItemEffect);
				effectPoolManager.Despawn(getItemEffect.transform);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.CreateItem);
			}
		);
	}

	/// <summary>
	/// Chooses among the master items flagged isTemporaryItem. Outside tutorials and daily missions
	/// the choice is random: Random.Range on ints excludes its upper bound, so 3 items give 0 to 2.
	/// Otherwise the first item is always used. The count ends at 1.
	/// </summary>
	private ItemData GetItemData() {
		var items = SingletonMonoBehaviour<MasterDataManager>.Instance.GetItemInfos().infos
		                                                     .Where(o => o.isTemporaryItem).ToArray();

		var index = 0;

		if (!IsHowToPlayMode() && !stageHandler.isDailyMissionStage) {
			index = Random.Range(0, items.Length);
		}

		var itemData = new ItemData();
		itemData.item = items[index].item;
		itemData.item.index = items[index].itemId;
		itemData.count = new ReactiveProperty<int>(0);
		itemData.count.Value += 1;

		return itemData;
	}

	private void CompleteGetItemEffect() {
		// In sub-step 1 of tutorial stage 2, receiving an item moves the index to 2. The next
		// explanation is then shown if it has not been seen, and on close it only unlocks pause.
		if (IsHowToPlayMode2_1()) {
			UpdateHowToPlayStageIndex(PARAM_HOW_TO_PLAY2_INDEX, 2);

			if (ShouldShowExplain()) {
				ShowExplain(RestartPlay);
			}
		}
	}

	public void PlayPopIngredientEffect(Vector2 from) {
		var popIngredientEffect = effectPoolManager.Spawn("popIngredientEffect", effectParent_MainCanvas).gameObject;

		popIngredientEffect.transform.localPosition = from;
		// The ingredient effect is scaled by 100, flies to the condition list and returns to the
		// pool when it arrives.
		popIngredientEffect.transform.localScale = Vector3.one * 100;
		var to = (Vector2)container.ui.panelConditionList.transform.position;

		popIngredientEffect.GetComponent<RectTransform>().DOMove(to, popIngredientEffectDuration).SetEase(Ease.InCubic).OnComplete(
			() => {
				effectPoolManager.Despawn(popIngredientEffect.transform);			
			});

	}

	public void PlayBombEffect(Vector2 pos) {
		var bombEffect = effectPoolManager.Spawn("bombEffect", effectParent_World);
		bombEffect.localPosition = pos;
		bombEffect.localScale = Vector3.one;
		// PoolManager's timed Despawn returns the effect to the pool after 1 second.
		effectPoolManager.Despawn(bombEffect, 1);
	}

	public void PlayMittenEffect(Vector2 pos1, Vector2 pos2) {
		// One mitten effect is spawned at each position, and both are returned to the pool after 1
		// second.
		var mittenEffect1 = effectPoolManager.Spawn("mittenEffect", effectParent_World);
		mittenEffect1.transform.localPosition = pos1;
		mittenEffect1.transform.localScale = Vector3.one;

		var mittenEffect2 = effectPoolManager.Spawn("mittenEffect", effectParent_World);
		mittenEffect2.localPosition = pos2;
		mittenEffect2.localScale = Vector3.one;

		effectPoolManager.Despawn(mittenEffect1, 1);
		effectPoolManager.Despawn(mittenEffect2, 1);

	}

	public void StartLockAnimation() {
		container.ui.lockAnimationController.StartAnimation();
	}

	public void StartFastFlashLockAnimation() {
		container.ui.lockAnimationController.StartFastFlashAnimation();
	}

	public void StartEndLockAnimation() {
		container.ui.lockAnimationController.StartEndAnimation();
	}

	public void StopLockAnimation() {
		// The lock animation is stopped by resetting its controller through Init; the stop watch
		// below is handled the same way.
		container.ui.lockAnimationController.Init();
	}

	public void StartStopWatchAnimation() {
		container.ui.stopWatchAnimationController.StartAnimation();
	}

	public void StartFastFlashStopWatchAnimation() {
		container.ui.stopWatchAnimationController.StartFastFlashAnimation();
	}

	public void StartEndStopWatchAnimation() {
		container.ui.stopWatchAnimationController.StartEndAnimation();
	}

	public void StopStopWatchAnimation() {
		container.ui.stopWatchAnimationController.Init();
	}

	public void ForceActionExit() {
		// Forces the action manager out of whatever action is currently running.
		actionManager.ForceExit();
	}

	public override void OnAndroidBackKey() {

		// An open explain panel is closed first. Otherwise, unless pause is locked, time is frozen
		// and a retire confirmation opens; its confirm action restores time and goes to
		// StageSelect.
		if (container.ui.panelExplain.gameObject.activeInHierarchy) {
			container.ui.panelExplain.OnClose();
		} else {

			if (disabledPauseBtn) {
				return;
			}

			Time.timeScale = 0;
			var dictionary = Common.GetRetirePopupDictionary(
				null,
				() => {
					Time.timeScale = 1;
					// パズルシーンを廃棄して、ステージセレクト画面へ遷移
					Switch("StageSelect");
				},
				stageHandler.gurumeFeature, stageHandler.isDailyMissionStage);
			Popup("CommonPopup", dictionary, null, OnCloseRetireConfirm);
		}
	}

	/// <summary>
	/// Restores time when the confirmation closes, including when the user does not retire.
	/// </summary>
	private void OnCloseRetireConfirm(BaseSceneController baseSceneController) {
		Time.timeScale =1;
	}

	void OnGUI() {
	}
}
