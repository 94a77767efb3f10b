/*
 * Drives the stage-select scene. On open it adds completed recipes, queues balloon messages based
 * on hunter-mode state, refreshes daily mission info, saves user data, starts the list view, and
 * walks the user through any explain panels not yet shown. Tapping a stage or the daily mission
 * button loads stage data and slides the detail panel in. Play buttons then add the selected items
 * to stageDataArgs and switch to GamePlay with it. The handlers share stageDataArgs, stagePath and
 * hunterMode, which are cleared only when the hide tween completes, so the panel must finish
 * closing before another stage is opened.
 */
using System.Collections.Generic;
using System.Linq;
using UniFramework;
using UniFramework.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Gets its scene lifecycle (OnOpen, OnClose, Popup, Switch, OnAndroidBackKey) from
/// BaseSceneController.
/// </summary>
public class StageSelectController : BaseSceneController{
	public StageListViewController listViewController;
	public Button optionButton;
	public GameObject normalPlayButton;
	public GameObject timeAttackPlayButton;
	public GameObject hunterPlayButton;
	public GameObject dailyMissionPlayButton;
	public Button closeDetailButton;
	public Transform detailPanel;
	public Image recipeIcon;
	public Text recipeName;
	public Text stageLevel;
	public GameObject starBase;
	public GameObject[] starArray;
	public UsableItemController[] usableItems;
	public WorldMapController worldMapController;
	public HunterModeController hunterModeController;
	public MessageBalloonController messageBalloon;
	public ItemDescriptionAreaController itemDescriptionArea;
	public GameObject loading;
	public GameObject shieldForExplain;
	public ExplainPanelController panelExplain;
	public UserResourceController userResourceController;
	public MenuController menuController;
	public DailyMissionMoveController dailyMissionMoveController;
	public Button dailyMissionButton;

	/// <summary>
	/// Holds the recipe id of the selected stage. It is used as the master recipe index, as the
	/// user star record key, and as the {0} of STAGE_PATH.
	/// </summary>
	[SerializeField]
	private int stageNumber;
	public int StageId {
		set{ stageNumber = value; }
		get{ return stageNumber; }
	}
	/// <summary>
	/// Keys read from the OnOpen arguments; the value under PARAM_HUNTER_APPEAR is cast directly to
	/// bool.
	/// </summary>
	public const string PARAM_HUNTER_APPEAR = "hunterAppear";
	public const string PARAM_HUNTER_BONUS_ITEM_NAME = "hunterBonusItemName";

	/// <summary>
	/// {0} is a recipe or daily mission id and {1} one of the stage type names below, so STAGE_PATH
	/// with 5 and NormalStage gives "data/stage/5/NormalStage", which is loaded through
	/// Resources.Load.
	/// </summary>
	private readonly string STAGE_PATH = "data/stage/{0}/{1}";
	private readonly string HUNTER_STAGE_PATH = "data/hunterStage/{0}/{1}";
	private readonly string DAILY_MISSION_STAGE_PATH = "data/dailyMissionStage/{0}/{1}";
	private readonly string NORMAL_STAGE = "NormalStage";
	private readonly string TIME_ATTACK_STAGE = "TimeAttackStage";
	private readonly string TIME_ATTACK_HUNTER_STAGE = "TimeAttackHunterStage";

	public bool showDebug = true;
	/// <summary>
	/// Arguments handed to GamePlay, holding "stage" and "useItemInfos". Dictionary.Add throws on a
	/// repeated key, so this is emptied in the hide tween's OnComplete before the next detail
	/// session adds to it.
	/// </summary>
	private Dictionary<string, object> stageDataArgs = new Dictionary<string, object>();

	private Tweener stageDetailTween;
	public float stageDetailAnimDuration = 0.3f;
	/// <summary>
	/// Local Y targets for the detail panel: appearEndValue is its shown position, and
	/// disappearEndValue moves it off screen.
	/// </summary>
	private float appearEndValue = -214f;
	private float disappearEndValue = -1120f;
	private string stagePath;
	private bool hunterMode;
	[HideInInspector]
	public bool showDetail;

	/// <summary>
	/// Items the user toggled on in the detail panel, passed to GamePlay as "useItemInfos" and
	/// emptied when the detail is closed.
	/// </summary>
	private List<ItemInfo> useItemList=new List<ItemInfo>();
	/// <summary>
	/// Queue of balloon texts handed to messageBalloon; inserts at index 0 put a message first.
	/// </summary>
	private List<string> balloonMessageList = new List<string>();


	protected override void Awake () {
		base.Awake();

		ButtonCreator.CreateButton(optionButton, OnTapOption, false);
		ButtonCreator.CreateButton(dailyMissionButton, OnClickDailyMission, false);
		ButtonCreator.CreateButton(closeDetailButton, OnTapCloseDetail, true);

		ButtonCreator.CreateButton(normalPlayButton.GetComponent<Button>(), OnTapNormalPlay, false);
		ButtonCreator.CreateButton(timeAttackPlayButton.GetComponent<Button>(), OnTapTimeAttackPlay, false);
		ButtonCreator.CreateButton(hunterPlayButton.GetComponent<Button>(), OnTapHunterPlay, false);
		ButtonCreator.CreateButton(dailyMissionPlayButton.GetComponent<Button>(), OnTapDailyMissionPlay, false);
	}

	void Update(){
		// Polled every frame, but it waits until neither loading nor the explain shield is active.
		// The flag is cleared before the popup so it shows only once, and its OK button refreshes
		// coins and reruns the explain check.
		if (Common.showIAPSuccessPopup && !loading.activeInHierarchy && !shieldForExplain.activeInHierarchy) {
			Common.showIAPSuccessPopup = false;
			string messageId = "Purchase_Succeed";
			string textMessage = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ShopSceneText, messageId);

			Dictionary<string, object> argParamForPopup = new Dictionary<string, object>();		
			argParamForPopup.Add("message", textMessage);
			argParamForPopup.Add("buttonText", new string[]{SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "OK")});
			argParamForPopup.Add("buttonAction", new System.Action[]{EndPurchaseConfirmPopup});
			Popup("CommonPopup", argParamForPopup);
		}
	}

    /// <summary>
    /// シーンを開いたときの処理
    /// </summary>
    /// <param name="arguments">外部から渡された引数</param>
	public override void OnOpen(Dictionary<string, object> arguments){
		base.OnOpen(arguments);

		// 完成したレシピを追加
		SingletonMonoBehaviour<UserDataManager>.Instance.AddRecipes();

		// EndAdCheck refreshes the resource UI once the ad condition check returns.
		SingletonMonoBehaviour<AdsManager>.Instance.CheckAdCondition(EndAdCheck);		

		// If hunter mode can be challenged, it shows either the appear popup, whose close callback
		// then sets the hunter balloon, or the hunter balloon directly. If a hunter appeared
		// earlier but can no longer be challenged, it reports clear or failure and resets hunter
		// info. Otherwise only the usual messages are queued.
		if(SingletonMonoBehaviour<UserDataManager>.Instance.CanChallengeHunterMode()){
			bool existHunterAppear = false;
			if (arguments != null && arguments.ContainsKey(PARAM_HUNTER_APPEAR)) {
				existHunterAppear = (bool)arguments[PARAM_HUNTER_APPEAR];
			}
			// ハンターが出現したらポップアップを表示
			if (existHunterAppear) {
				Dictionary<string, object> param = new Dictionary<string, object>();
				param.Add("hunterId", SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userHunterModeInfo.currentHunterId);
				Popup("HunterAppearPopup", param, null, OnCloseHunterAppearPopup);
			} else {
				SetHunterRecipeBalloonMessage();
			}
		} else if(SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userHunterModeInfo.hunterAppear) {
			string hunterMessage = null;
			if (SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userHunterModeInfo.clear) {
				// A cleared hunt gets a message only when a bonus item name was passed; that name
				// is formatted into the Hunter_Clear text.
				if (arguments != null && arguments.ContainsKey(PARAM_HUNTER_BONUS_ITEM_NAME)) {
					hunterMessage = string.Format(SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.StageSelectSceneText, "Hunter_Clear"), arguments[PARAM_HUNTER_BONUS_ITEM_NAME]);
				}
			} else {
				hunterMessage = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.StageSelectSceneText, "Hunter_Failed");
			}
			if (hunterMessage != null) {
				// Inserted at index 0 so the hunt result leads the queue.
				SetBalloonMessage(hunterMessage, 0);
			}
			// ハンターモードの情報を初期化
			SingletonMonoBehaviour<UserDataManager>.Instance.InitUserHunterModeInfo();
			SetUsualBalloonMessage();
		} else {
			SetUsualBalloonMessage();
		}
		// Daily mission state is handled only after the tutorial; the mover is shown only while
		// the mission stage is not expired.
		if (SingletonMonoBehaviour<UserDataManager>.Instance.IsTutorialOver()) {
			SingletonMonoBehaviour<UserDataManager>.Instance.UpdateDailyMissionInfo();
			dailyMissionMoveController.gameObject.SetActive(!SingletonMonoBehaviour<UserDataManager>.Instance.IsExpiredDailyMissionStage());
			dailyMissionMoveController.StartMoving();
		}

		// Persists the recipe, hunter and daily mission changes made above in one save.
		SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();

		listViewController.OnStart();

		SingletonMonoBehaviour<MoreGameManager>.Instance.GetMoreGameListFromServer();

		SingletonMonoBehaviour<MoreGameManager>.Instance.SendInstallConfirm();

		SingletonMonoBehaviour<SaveDataManager>.Instance.SendSaveDataToServer();

		SingletonMonoBehaviour<LogManager>.Instance.SendAFLogStageSelect();

		// Runs last; it shows the explain shield while panels are pending.
		CheckExplainStatus();
	}

	public override void OnClose(){
		base.OnClose();

		// 追加されたレシピを初期化
		SingletonMonoBehaviour<UserDataManager>.Instance.newAddedRecipes.Clear();
	}

	/// <summary>
	/// ステージ詳細画面を表示
	/// </summary>
	private void ShowStageDetail(){
		// Taps during a running slide are ignored; HideStageDetail and ShowDailyMissionStageDetail
		// use the same guard.
		if (stageDetailTween != null && stageDetailTween.IsPlaying()) {
			return;
		}
		showDetail = true;

		messageBalloon.ForceHide();
		dailyMissionMoveController.StopMoving();

		StageHandle stageHandle = null;
		// For hunter mode, stagePath was built in OnClickStageObject. The loaded asset's
		// stageNumber is set to the hunter recipe id, and "stage" is added now because the hunter
		// play button goes straight to SetUseItemListAndSwitchScene.
		if (hunterMode) {
			ScriptableObject obj = Resources.Load<ScriptableObject>(stagePath);
			stageHandle = obj as StageHandle;
			hunterPlayButton.SetActive(true);
			stageHandle.stageNumber = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userHunterModeInfo.hunterModeRecipeId;
			stageDataArgs.Add("stage", stageHandle);
		} else {
			// Time attack appears only past the tutorial stages. When it is shown, the normal
			// button mirrors its x (time attack at x 150 puts normal at -150); otherwise the
			// normal button is centred at 0.
			timeAttackPlayButton.SetActive(stageNumber > Common.TUTORIAL_LAST_STAGE_NO);
			normalPlayButton.SetActive(true);
			normalPlayButton.transform.localPosition = new Vector2(timeAttackPlayButton.activeInHierarchy ? -timeAttackPlayButton.transform.localPosition.x : 0, normalPlayButton.transform.localPosition.y);
		}

		SetRecipeInfo();
		SetUserInfo();
		// stageHandle is null outside hunter mode, so SetUsableItem fills slots from the full
		// master item list.
		SetUsableItem(stageHandle);

		// Keeping the tween lets the IsPlaying guards block input until the slide ends.
		stageDetailTween = detailPanel.DOLocalMoveY(appearEndValue, stageDetailAnimDuration).SetEase(Ease.Linear);
	}

	/// <summary>
	/// ステージ詳細画面を非表示
	/// </summary>
	private void HideStageDetail(){
		if (stageDetailTween != null && stageDetailTween.IsPlaying()) {
			return;
		}
		showDetail = false;

		// Undoes the visibility switch made in OnClickStageObject for hunter mode, or resets the
		// world map position otherwise.
		if (hunterMode) {
			hunterModeController.SwitchHunterModeVisibility();
		} else {
			worldMapController.SetCountryPosition(true, -1);
		}

		// Cleanup waits for OnComplete, so play buttons and stage data stay in place while the
		// panel slides out.
		stageDetailTween = detailPanel.DOLocalMoveY(disappearEndValue, stageDetailAnimDuration).SetEase(Ease.Linear).OnComplete(() => {
			// The balloon animation restarts only when the daily mission stage is expired.
			if (SingletonMonoBehaviour<UserDataManager>.Instance.IsExpiredDailyMissionStage()) {
				messageBalloon.RestartBalloonAnimation();
			}
			stageDataArgs.Clear();
			normalPlayButton.SetActive(false);
			timeAttackPlayButton.SetActive(false);
			hunterPlayButton.SetActive(false);
			dailyMissionPlayButton.SetActive(false);
			stagePath = null;
			hunterMode = false;
			dailyMissionMoveController.StartMoving();
		});
	}

	/// <summary>
	/// 選択されたレシピ情報をセット
	/// </summary>
	private void SetRecipeInfo(){
		RecipeInfos recipeInfos = SingletonMonoBehaviour<MasterDataManager>.Instance.GetRecipeInfos();
		recipeIcon.sprite = SingletonMonoBehaviour<MasterDataManager>.Instance.GetRecipeIcon(stageNumber);

		// First throws if no master recipe has this index. Hunter mode shows "？" instead of the
		// difficulty.
		RecipeInfo recipeInfo = recipeInfos.recipeInfos.First(o=>o.recipeIndex == stageNumber);
		stageLevel.text = hunterMode ? "？" : recipeInfo.difficulty.ToString();
		recipeName.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.RecipeName, recipeInfo.recipeIndex.ToString());
	}

	/// <summary>
	/// ユーザー情報をセット
	/// </summary>
	private void SetUserInfo(){
		// Stars are hidden in hunter mode. The activeInHierarchy check also depends on starBase's
		// parents being active.
		starBase.SetActive(!hunterMode);
		if (starBase.activeInHierarchy) {
			UserInfo userInfo = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo();

			// 現在の☆の数をセット
			int score = userInfo.userRecipeInfos.First(o=>o.recipeId == stageNumber).starAmount;
			for (int i = 0; i < starArray.Length; i++) {
				starArray[i].SetActive(i < score);
			}
		}
	}

	/// <summary>
	/// 使用できるアイテムをセット
	/// </summary>
	/// <param name="stageHandle">Stage handle.</param>
	private void SetUsableItem(StageHandle stageHandle){
		// Every slot is reset first so items from a previously shown stage do not linger.
		foreach(UsableItemController u in usableItems){
			u.Init();
		}
		// Hunter and daily mission stages list their own item ids; other stages offer every master
		// item except on tutorial stages.
		if (stageHandle != null) {
			if (stageHandle.usableItemIds.Count == 0) {
				return;
			}

			// index advances only for shown items, so skipped temporary items leave no gaps: ids
			// [3, 7 (temporary), 9] fill slots 0 and 1.
			int index = 0;
			foreach (int id in stageHandle.usableItemIds) {
				if (SingletonMonoBehaviour<MasterDataManager>.Instance.IsTemporaryItem(id)) {
					continue;
				}
				usableItems[index].SetUsableItemInfo(id, SingletonMonoBehaviour<UserDataManager>.Instance.GetUserItemInfoByItemId(id), this);
				index++;
			}
		} else {
			// Tutorial stages get no usable items.
			if (stageNumber <= Common.TUTORIAL_LAST_STAGE_NO) {
				return;
			}

			int index = 0;
			foreach (ItemInfo info in SingletonMonoBehaviour<MasterDataManager>.Instance.GetItemInfos().infos) {
				if (info.isTemporaryItem) {
					continue;
				}
				usableItems [index].SetUsableItemInfo (info.itemId, SingletonMonoBehaviour<UserDataManager>.Instance.GetUserItemInfoByItemId (info.itemId), this);
				index++;
			}
		}
	}

	/// <summary>
	/// ふきだしメッセージを設定
	/// </summary>
    /// <param name="text">メッセージテキスト</param>
    /// <param text="index">表示位置(-1:末尾、0～：指定位置) </param>
	private void SetBalloonMessage (string text,int index = -1){
		// Any index from 0 up inserts at that position; a negative index (the default -1) appends.
		if(index>=0){
			balloonMessageList.Insert(index, text);
		}else{
			balloonMessageList.Add(text);
		}
	}

    /// <summary>
    /// 通常ステージ画面でのふきだしメッセージをセット
    /// </summary>
    void SetUsualBalloonMessage () {
		// 新しいレシピ取得の確認
		if (SingletonMonoBehaviour<UserDataManager>.Instance.newAddedRecipes.Count > 0) {
			SetBalloonMessage(SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.StageSelectSceneText, "Get_Recipe"));
		}

		// 星の数が１つ以上足りなくてレシピがアンロックされてないか確認
		string messageWithValue = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.StageSelectSceneText, "Star_To_Open");
		// Only a positive shortfall is shown; 0 or less means the next recipe already has enough
		// stars, and -1 means none are locked.
		if (GetMinValueOfStarToOpen() > 0) {
			SetBalloonMessage(string.Format(messageWithValue, GetMinValueOfStarToOpen()));
		}

		// ふきだしメッセージをセットする
		messageBalloon.SetBalloonMessage(balloonMessageList, SingletonMonoBehaviour<UserDataManager>.Instance.IsExpiredDailyMissionStage());
	}

	/// <summary>
	/// ☆の必要数の最小値を取得
	/// </summary>
    /// <returns>最小値</returns>
	private int GetMinValueOfStarToOpen(){
		// Recipes with no user entry count as locked. When any exist, it returns the smallest
		// starAmountToOpen among them minus the user's total stars. For example, locked recipes
		// needing 30 and 45 with 22 stars give 8. It returns -1 when every recipe has an entry.
		List<UserRecipeInfo> userInfos = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userRecipeInfos;
		RecipeInfo[] recipeInfos = SingletonMonoBehaviour<MasterDataManager>.Instance.GetRecipeInfos().recipeInfos;

		if(userInfos.Count<recipeInfos.Length){	
			List<RecipeInfo> infoList=new List<RecipeInfo> ();
			foreach (RecipeInfo recipe in recipeInfos) {
				var data = userInfos.FirstOrDefault (o => o.recipeId == recipe.recipeIndex);
				if (data == null) {
					infoList.Add (recipe);
				}
			}
			if(infoList.Count>0){
				return infoList.Min(o => o.starAmountToOpen) - SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().totalStarAmount;
			}
		}
		return -1;
	}

    /// <summary>
    /// ハンターが挑戦を促すレシピ名を取得
    /// </summary>
    /// <returns>レシピ名称</returns>
	private string GetHunterRecipeName(){
		// The recipe name text is keyed by the hunter recipe id as a string.
		return SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.RecipeName, SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userHunterModeInfo.hunterModeRecipeId.ToString());
	}

    /// <summary>
    /// ハンター画面でのふきだしメッセージをセット
    /// </summary>
    private void SetHunterRecipeBalloonMessage () {
		// Puts Hunter_Appear at the front; SetUsualBalloonMessage then appends its messages and
		// passes the whole queue to the balloon.
		SetBalloonMessage(string.Format(SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.StageSelectSceneText, "Hunter_Appear"), GetHunterRecipeName()), 0);
		SetUsualBalloonMessage();
	}

	#region ユーザー操作イベント

    /// <summary>
    /// ステージのボタンがクリックされたときの操作
    /// </summary>
    /// <param name="recipeId">クリックされたステージのID</param>
	public void OnClickStageObject (int recipeId, bool isHunterMode) {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.ButtonTap, false);

		// hunterMode is set before the check. If the hunter can no longer be challenged, an error
		// popup appears whose OK reloads the scene, and no stage is selected.
		hunterMode = isHunterMode;
		if (hunterMode && !SingletonMonoBehaviour<UserDataManager>.Instance.CanChallengeHunterMode()) {

			Dictionary<string, object> argParam = new Dictionary<string, object>();
			argParam.Add("message",SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ErrorText, "Message_Hunter_Mode_Failed"));
			argParam.Add("buttonText", new string[]{SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "OK")});
			argParam.Add("buttonAction", new System.Action[]{ReloadScene});
			Popup("CommonPopup", argParam);
			return;
		}

		stageNumber = recipeId;
		// Normal stages move the map to the recipe's country. Hunter stages build their path from
		// the hunter recipe id and TimeAttackHunterStage, then switch the hunter view.
		if(!hunterMode){
			RecipeInfo recipeInfo = SingletonMonoBehaviour<MasterDataManager>.Instance.GetRecipeInfos().recipeInfos.First(o=>o.recipeIndex == recipeId);
			worldMapController.SetCountryPosition(false, recipeInfo.countryId);
		}else{
			stagePath = string.Format(HUNTER_STAGE_PATH, SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo ().userHunterModeInfo.hunterModeRecipeId, TIME_ATTACK_HUNTER_STAGE);
			hunterModeController.SwitchHunterModeVisibility();
		}

		ShowStageDetail();
	}

	private void OnClickDailyMission () {
		// Ignored while a detail panel is shown. The path uses the challenging daily mission id
		// with NormalStage, and daily info is updated and saved before the panel opens.
		if (showDetail) {
			return;
		}
		stagePath = string.Format(DAILY_MISSION_STAGE_PATH, SingletonMonoBehaviour<UserDataManager>.Instance.GetChallengingDailyMissionStageId(), NORMAL_STAGE);
		dailyMissionMoveController.PauseMoving();
		SingletonMonoBehaviour<UserDataManager>.Instance.UpdateDailyMissionInfo();
		SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
		ShowDailyMissionStageDetail();
	}

	/// <summary>
	/// Mirrors ShowStageDetail, but uses a fixed daily mission icon and name, a "？" level, no
	/// stars, and the stage's own item list.
	/// </summary>
	private void ShowDailyMissionStageDetail(){
		if (stageDetailTween != null && stageDetailTween.IsPlaying()) {
			return;
		}
		showDetail = true;

		messageBalloon.ForceHide();
		ScriptableObject obj = Resources.Load<ScriptableObject> (stagePath);
		StageHandle stageHandle = obj as StageHandle;

		stageDataArgs.Add("stage", stageHandle);

		recipeIcon.sprite = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDailyMissionRecipeIcon ();
		stageLevel.text = "？";
		recipeName.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.StageSelectSceneText, "Daily_Mission_Recipe_Name");
		starBase.SetActive (false);
		SetUsableItem(stageHandle);

		dailyMissionPlayButton.SetActive(true);

		stageDetailTween = detailPanel.DOLocalMoveY(appearEndValue, stageDetailAnimDuration).SetEase(Ease.Linear);
	}

	/// <summary>
	/// Close callback of HunterAppearPopup, so the hunter balloon is set only after that popup is
	/// dismissed.
	/// </summary>
	private void OnCloseHunterAppearPopup (BaseSceneController baseSceneController) {
		SetHunterRecipeBalloonMessage();
	}


	/// <summary>
	/// Resets hunter info and saves before switching to StageSelect again, which reruns OnOpen with
	/// the cleared state.
	/// </summary>
	public void ReloadScene(){
		SingletonMonoBehaviour<UserDataManager>.Instance.InitUserHunterModeInfo();
		// ユーザーデータのセーブ
		SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();

		Switch("StageSelect");
	}

    /// <summary>
    /// アイテムがクリックされたときの挙動
    /// </summary>
    /// <param name="itemInfo">クリックされたアイテム</param>
    public void OnClickItem (UserItemInfo itemInfo) {
		// Maps the user item to its master ItemInfo (First throws if none matches). Toggling then
		// compares the same master entry, so a second tap removes it.
		ItemInfo itemInfoData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetItemInfos().infos.First(o=>o.itemId == itemInfo.itemId);
		if (useItemList.Contains(itemInfoData)) {
			// 選択されていたらリストから削除して非選択に
			useItemList.Remove(itemInfoData);
		} else {
			// 選択されていなかったらリストに追加して選択済みに
			useItemList.Add(itemInfoData);
		}
	}

    /// <summary>
    /// アイテムが長押しされたとき
    /// </summary>
    /// <param name="itemInfo">長押しされたアイテムの情報</param>
    /// <param name="itemPos">長押しされたアイテムの位置</param>
    public void OnLongTapItem(UserItemInfo itemInfo, Transform itemPos)
    {
        // アイテムの情報をセットし表示する
        itemDescriptionArea.SetItemInfoAndShow(itemInfo, itemPos);
    }

    /// <summary>
    /// アイテムから指が離れたとき
    /// </summary>
    public void OnLongTapRelease()
    {
        // アイテムの説明欄を非表示
        itemDescriptionArea.Hide();
    }

	private void CheckExplainStatus()
	{
		// ShowExplain passes this method as the panel's callback. Each closed panel therefore
		// re-checks and shows the next unseen one, until none remain and the shield is hidden.
		// While a purchase popup is pending, the shield is dropped and EndPurchaseConfirmPopup
		// runs the check afterwards.
		var isFinishCheckExplain = true;

		if (!Common.showIAPSuccessPopup) {
			// collectionEgg needs only the stage 1 tutorial; the other explain panels wait for the
			// full tutorial.
			if (SingletonMonoBehaviour<UserDataManager>.Instance.IsStage1TutorialOver() && !string.IsNullOrEmpty(GetExplainIdentifier())) {
				isFinishCheckExplain = false;
				ShowExplain(GetExplainIdentifier());
			} else if (SingletonMonoBehaviour<UserDataManager>.Instance.IsTutorialOver() && !string.IsNullOrEmpty(GetExplainIdentifierAfterTutorial())) {
				isFinishCheckExplain = false;
				ShowExplain(GetExplainIdentifierAfterTutorial());
			}
		}

		if (isFinishCheckExplain) {
			OnEndCheckExplainStatus();
		}
	}

	private string GetExplainIdentifier()
	{
		var id = default(string);

		if (!SingletonMonoBehaviour<UserDataManager>.Instance.DidShowExplain("collectionEgg")) {
			id = "collectionEgg";
		}
		
		return id;
	}

	private string GetExplainIdentifierAfterTutorial()
	{
		var id = default(string);

		// Picks the first unseen id in the order gameMode, itemselect_longtap, dailyMissionUI, and
		// returns null when all have been seen.
		if (!SingletonMonoBehaviour<UserDataManager>.Instance.DidShowExplain("gameMode")) {
			id= "gameMode";
		} else if (!SingletonMonoBehaviour<UserDataManager>.Instance.DidShowExplain("itemselect_longtap")) {
			id= "itemselect_longtap";
		} else if (!SingletonMonoBehaviour<UserDataManager>.Instance.DidShowExplain("dailyMissionUI")) {
			id= "dailyMissionUI";
		}

		return id;
	}

	private void ShowExplain(string identifier)
	{
		// The shield also holds back Update's purchase popup. The id is recorded and saved only
		// when ShowExplainPanel reports that it showed the panel.
		shieldForExplain.SetActive(true);

		var didShow = panelExplain.ShowExplainPanel(identifier, CheckExplainStatus, false);
		if (didShow) {
			SingletonMonoBehaviour<UserDataManager>.Instance.AddShownExplain(identifier);
			SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
		}
	}

	void OnEndCheckExplainStatus()
	{
		shieldForExplain.SetActive(false);
	}



	/// <summary>
	/// オプションの表示
	/// </summary>
	private void OnTapOption () {
		// On close, a language change switches to Title, and a BGM or SE setting that differs from
		// its value when the popup opened sends the option data.
		Popup("Option", null, null, (controller) => {
			var optionController = controller as OptionController;
			if (optionController.changedLanguage) {
				Switch("Title");
			}
			if (optionController.BGMValueOnAwake != SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userOptionInfo.playBGM || optionController.SEValueOnAwake != SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userOptionInfo.playSE) {
				SingletonMonoBehaviour<SaveDataManager>.Instance.SendOptionDataToServer();
			}
		});
	}

	/// <summary>
	/// 選択中のレシピで通常モードのゲームを開始
	/// </summary>
	private void OnTapNormalPlay () {
		// true loads NormalStage and false loads TimeAttackStage for the same stageNumber.
		SetStageAndSwitchScene(true);
	}
		
	/// <summary>
	/// 選択中のレシピでタイムアタックモードのゲームを開始
	/// </summary>
	private void OnTapTimeAttackPlay () {
		SetStageAndSwitchScene(false);
	}

	/// <summary>
	/// 選択中のハンターモードのゲームを開始
	/// </summary>
	private void OnTapHunterPlay () {
		// "stage" was already added when the hunter or daily mission detail was shown.
		SetUseItemListAndSwitchScene();
	}

	/// <summary>
	/// 選択中デイリーミッションの開始
	/// </summary>
	private void OnTapDailyMissionPlay () {
		SetUseItemListAndSwitchScene();
	}

	/// <summary>
	/// ステージ詳細を閉じる
	/// </summary>
	private void OnTapCloseDetail () {
		// The item selection is dropped before hiding so the next stage starts with none.
		useItemList.Clear();
		HideStageDetail();
	}

	private void SetStageAndSwitchScene (bool isNormalMode){
		// Builds the path from stageNumber and the chosen mode, then loads the asset and adds it
		// as "stage".
		stagePath = string.Format(STAGE_PATH, stageNumber, isNormalMode ? NORMAL_STAGE : TIME_ATTACK_STAGE);
		ScriptableObject obj = Resources.Load<ScriptableObject> (stagePath);
		stageDataArgs.Add("stage", obj as StageHandle);

		SetUseItemListAndSwitchScene();
	}

	private void SetUseItemListAndSwitchScene(){
		// The list instance itself is passed, not a snapshot.
		stageDataArgs.Add("useItemInfos", useItemList);	
		SwitchScene();
	}

	private void SwitchScene(){
		Switch("GamePlay",stageDataArgs);
	}

	public void OnClickAddCoin(){
		Dictionary<string,object> param = new Dictionary<string, object>();
		// AdPopup gets the coin ad info, the requesting scene name and a close callback.
		param.Add("AdInfo", SingletonMonoBehaviour<MasterDataManager>.Instance.GetAdItemInfoByAdItemType(AdItemType.Coin));
		param.Add("sceneNameRequests","StageSelect");

		System.Action act = OnCloseAdPopupCallBack;
		param.Add("OnCloseCallback", act);
			
		Popup("AdPopup", param);
	}

	void OnCloseAdPopupCallBack(){
		// Loading is shown while the ad condition is rechecked; EndAdCheck hides it and refreshes
		// the resource UI.
		if (loading != null) {
			loading.SetActive (true);
		}
		SingletonMonoBehaviour<AdsManager>.Instance.CheckAdCondition(EndAdCheck);
	}

	void EndAdCheck(){
		// Loading is hidden only when a resource controller is assigned.
		if (userResourceController != null) {
			if (loading != null) {
				loading.SetActive (false);
			}
			userResourceController.UpdateUserResourceUI ();
		}
	}

	void EndPurchaseConfirmPopup(){
		userResourceController.UpdateCoinAmount();

		CheckExplainStatus();
	}

	#endregion

	#region 戻るボタンが押されたときの挙動
	/// <summary>
	/// The back key closes the menu first, then the detail panel, and only otherwise falls back to
	/// the base behaviour.
	/// </summary>
	public override void OnAndroidBackKey(){
		if (menuController.appear) {
			menuController.SetMenuVisibility();
		} else if (showDetail) {
			// ステージの詳細画面を閉じる
			OnTapCloseDetail();
		} else {
			// アプリケーションを閉じる
			base.OnAndroidBackKey();
		}
	}
	#endregion

	#region デバッグ用

	/// <summary>
	/// Returns early when showDebug is off and draws nothing otherwise.
	/// </summary>
	void OnGUI(){
		if (!showDebug) {
			return;
		}
	}

	#endregion

}
