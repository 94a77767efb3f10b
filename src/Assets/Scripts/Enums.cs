// Game-wide enums. Values of the serialized ones (master data, prefabs, save data) are their positions here.

// States of the game flow (PuzzleController's FSM), used by name
public enum GameState { GAME_MISSION, GAME_READY, GAME_PLAY, GAME_CLEAR, GAME_OVER }

// States of the board (PuzzleBoard's FSM), used by name
public enum PuzzleBoardState { Normal, WaitForStable, Destroy }

public enum BlockColor { Red, Blue, Yellow }

public enum PuzzleDirection { LEFT, RIGHT }

// Saved as a number; 0 is Japanese
public enum LanguageType { Japanese = 0, English, Korean }

// The text tables of TextManager
public enum LocalizedTextType
{
	ItemName, ItemDescription, ShopItemName, ShopItemDescription, RecipeName, IngredientName, HunterName,
	UserResourceItemName, RewardTitleText, RewardDetailText, ButtonText, GameSceneText, StageSelectSceneText,
	ShopSceneText, OptionSceneText, ErrorText, HowToPlayText, ItemGetSceneText, PurchaseConfirmSceneText,
	AdSceneText, VersionCheckText, LocalNotificationText, ChefName, CollectionSceneText, CollectionExchangeSceneText,
}

// Sound effects (SoundController maps each to its group and clip)
public enum SEIndex
{
	GameOver, GameClear, ResultSuccess, ResultFailed, PuzzleTowerCollapse, HunterAppear, HunterAttack, HunterSuccess, GameStart,
	ButtonTap, CloseButtonTap, Scroll, ItemGet,
	PuzzleBlockMove, PuzzleBlockDestroy,
	PuzzleIngredientBlockDestroy,
	CreateItem,
	Bomb, LockStart, LockEnd, Mitten,
	StopWatch,
}

// Indexes into the BGM clips; None (-1) is no BGM
public enum BGMIndex { None = -1, NormalStage = 0, HunterStage, TimeAttackStage }

public enum OSType { AOS, IOS }

public enum AdItemType { Coin, ItemInRewardScene, Item2, Item3 }

public enum AdsUnit { NONE, COIN, ITEM_IN_REWARD_SCENE, ITEM2, ITEM3 }

public enum RewardConditionType { StarCount, Score, RecipeCount, ComboCount, SameTimeDestroyCount, TrashDestroyCount, PlayTime, ChefCount }

public enum RewardItemType { Coin, Item, Mitten }

// Item ids
public enum ItemNo
{
	NormalBomb = Common.ITEM_BOMB_ID,
	Lock = Common.ITEM_LOCK_ID,
	StopWatch = Common.ITEM_STOPWATCH_ID,
	Mitten = Common.ITEM_MITTEN_ID,
	NormalBombPremium = Common.ITEM_PACKAGE_BOMB_ID,
	LockPremium = Common.ITEM_PACKAGE_LOCK_ID,
	StopWatchPremium = Common.ITEM_PACKAGE_STOPWATCH_ID,
}

// User resource ids
public enum UserResourceItem { Coin = 1 }

// What a more-games slot was tapped for (analytics)
public enum enMoreGameTarget { MOVIE, DOWNLOAD, EVSAVO_STORE }
