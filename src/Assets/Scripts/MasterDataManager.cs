/*
 * Loads every master-data table from Resources under data/master/ once in Awake and serves them
 * through one shared instance. Callers either take a whole table from a plain getter or use a
 * lookup helper. The helpers search a table by id, pick a random entry, or join a table's path
 * prefix with an id to load an icon, image or prefab when it is asked for. Every getter and lookup
 * depends on Awake having already run.
 */
using System.Linq;
using UnityEngine;
using UniFramework.Generic;

public class MasterDataManager : SingletonMonoBehaviour<MasterDataManager>
{
    /// <summary>
    /// Each table below is set once in Awake. It stays null if its asset is not found, because
    /// Resources.Load returns null for a missing path.
    /// </summary>
    private BlockInfos blockInfos;
    private RecipeInfos recipeInfos;
    private IngredientInfos ingredientInfos;
    private ItemInfos itemInfos;
    private CountryInfos countryInfos;
    private ShopItemInfos shopItemInfos;
    private HunterInfos hunterInfos;
    private HowToPlayStageInfos howToPlayStageInfos;
    private DailyMissionInfos dailyMissionInfos;
    private DailyMissionStageInfos dailyMissionStageInfos;
    private ExplainImageInfos explainImageInfos;
    private RewardInfos rewardInfos;
    private MoreGameInfos moreGameInfos;
    private AdItemInfos adItemInfos;
    private ChefInfos chefInfos;

    /// <summary>
    /// Resources-relative folder that each asset name is appended to, e.g. path + "BlockInfos"
    /// gives data/master/BlockInfos.
    /// </summary>
    private readonly string path = "data/master/";

    /// <summary>
    /// Nothing reloads these tables later, so other scripts must call the getters and lookups only
    /// after this has run.
    /// </summary>
    private void Awake()
    {
        this.blockInfos = Resources.Load<BlockInfos>(path + "BlockInfos");
        this.recipeInfos = Resources.Load<RecipeInfos>(path + "RecipeInfos");
        this.ingredientInfos = Resources.Load<IngredientInfos>(path + "IngredientInfos");
        this.itemInfos = Resources.Load<ItemInfos>(path + "ItemInfos");
        this.countryInfos = Resources.Load<CountryInfos>(path + "CountryInfos");
        this.shopItemInfos = Resources.Load<ShopItemInfos>(path + "ShopItemInfos");
        this.hunterInfos = Resources.Load<HunterInfos>(path + "HunterInfos");
        this.howToPlayStageInfos = Resources.Load<HowToPlayStageInfos>(path + "HowToPlayStageInfos");
        this.dailyMissionInfos = Resources.Load<DailyMissionInfos>(path + "DailyMissionInfos");
        this.dailyMissionStageInfos = Resources.Load<DailyMissionStageInfos>(path + "DailyMissionStageInfos");
        this.explainImageInfos = Resources.Load<ExplainImageInfos>(path + "ExplainImageInfos");
        this.rewardInfos = Resources.Load<RewardInfos>(path + "RewardInfos");
        this.moreGameInfos = Resources.Load<MoreGameInfos>(path + "MoreGameInfos");
        this.adItemInfos = Resources.Load<AdItemInfos>(path + "AdItemInfos");
        this.chefInfos = Resources.Load<ChefInfos>(path + "ChefInfos");
    }

    /// <summary>
    /// The getters return the loaded asset objects themselves, so any change made through one is
    /// seen by every other caller.
    /// </summary>
    public BlockInfos GetBlockInfos()
    {
        return this.blockInfos;
    }

    public RecipeInfos GetRecipeInfos()
    {
        return this.recipeInfos;
    }

    public IngredientInfos GetIngredientInfos()
    {
        return this.ingredientInfos;
    }

    public ItemInfos GetItemInfos()
    {
        return this.itemInfos;
    }

    public CountryInfos GetCountryInfos()
    {
        return this.countryInfos;
    }

    public ShopItemInfos GetShopItemInfos()
    {
        return this.shopItemInfos;
    }

    public HunterInfos GetHunterInfos()
    {
        return this.hunterInfos;
    }

    public HowToPlayStageInfos GetHowToPlayStageInfos()
    {
        return this.howToPlayStageInfos;
    }

    public DailyMissionInfos GetDailyMissionInfos()
    {
        return this.dailyMissionInfos;
    }

    public DailyMissionStageInfos GetDailyMissionStageInfos()
    {
        return this.dailyMissionStageInfos;
    }

	public ExplainImageInfos GetExplainImageInfos()
    {
        return this.explainImageInfos;
    }
    
    public RewardInfos GetRewardInfos()
    {
        return this.rewardInfos;
    }

    public MoreGameInfos GetMoreGameInfos()
    {
        return this.moreGameInfos;
    }

    public AdItemInfos GetAdItemInfos()
    {
        return this.adItemInfos;
    }

    public ChefInfos GetChefInfos()
    {
        return this.chefInfos;
    }

    /// <summary>
    /// Appends the id to the table's prefix, so recipeId 5 loads icon/recipe/recipe_icon_5. Returns
    /// null when no sprite exists at that path.
    /// </summary>
    public Sprite GetRecipeIcon(int recipeId)
    {
        return Resources.Load<Sprite>(Instance.GetRecipeInfos().recipeIconPath + recipeId);
    }

    /// <summary>
    /// Loads one fixed sprite with no id appended, shared by every daily-mission recipe.
    /// </summary>
    public Sprite GetDailyMissionRecipeIcon()
    {
        return Resources.Load<Sprite>(Instance.GetRecipeInfos().dailyMissionRecipeIconPath);
    }

    public Sprite GetIngredientIcon(int ingredientId)
    {
        return Resources.Load<Sprite>(Instance.GetIngredientInfos().ingredientIconPath + ingredientId);
    }

    public Sprite GetItemIcon(int itemId)
    {
        return Resources.Load<Sprite>(Instance.GetItemInfos().itemIconPath + itemId);
    }

    /// <summary>
    /// First throws InvalidOperationException when no item has this id, so callers must pass an id
    /// that exists in ItemInfos.
    /// </summary>
    public bool IsTemporaryItem(int itemId)
    {
        return this.itemInfos.infos.First(o => o.itemId == itemId).isTemporaryItem;
    }

    /// <summary>
    /// Same lookup as IsTemporaryItem, but it reads the purchase flag instead.
    /// </summary>
    public bool IsPurchasedItem(int itemId)
    {
        return this.itemInfos.infos.First(o => o.itemId == itemId).isPurchasedItem;
    }

    public Sprite GetCountryFlagIcon(int countryId)
    {
        return Resources.Load<Sprite>(Instance.GetCountryInfos().countryFlagIconPath + countryId);
    }

    /// <summary>
    /// Picks an entry uniformly at random. Unity's integer Random.Range excludes its upper bound,
    /// so with 4 hunters the index is 0 to 3. The hunter table must not be empty.
    /// </summary>
    public int GetNewHunterId()
    {
        int index = Random.Range(0, this.hunterInfos.hunterInfos.Length);
        return this.hunterInfos.hunterInfos[index].hunterId;
    }

    public Sprite GetHunterImage(int hunterId)
    {
        return Resources.Load<Sprite>(Instance.GetHunterInfos().hunterImagePath + hunterId);
    }

    /// <summary>
    /// Unlike the other loaders, this one builds the path with string.Format, so hunterId is
    /// substituted into the format string rather than appended.
    /// </summary>
    public GameObject GetHunterAnimationPrefab(int hunterId)
    {
        return Resources.Load<GameObject>(string.Format(Instance.GetHunterInfos().hunterAnimationPath, hunterId));
    }

    /// <summary>
    /// A positive bonusItemId in the hunter's entry is returned unchanged. Zero or below means a
    /// random pick among items that are neither temporary nor purchased. With bonusItemId 0 and
    /// three such items, Random.Range(0, 3) picks index 0, 1 or 2. The hunter id must exist, and
    /// the random branch needs at least one eligible item.
    /// </summary>
    public int GetHunterBonusItemId(int hunterId)
    {
        int targetItemId = 0;
        HunterInfo info = this.hunterInfos.hunterInfos.First(o => o.hunterId == hunterId);
        if (info.bonusItemId > 0)
        {
            targetItemId = info.bonusItemId;
        }
        else
        {
            var items = this.itemInfos.infos.Where(o => o.isTemporaryItem == false && o.isPurchasedItem == false).ToList();
            int index = Random.Range(0, items.Count);
            targetItemId = items[index].itemId;
        }

        return targetItemId;
    }

    /// <summary>
    /// The amount is read straight from the entry, whether GetHunterBonusItemId chose a fixed item
    /// or a random one.
    /// </summary>
    public int GetHunterBonusItemAmount(int hunterId)
    {
        return this.hunterInfos.hunterInfos.First(o => o.hunterId == hunterId).bonusItemAmount;
    }

    /// <summary>
    /// The path comes from the CoinIconPath property, which appends a fixed file name to the shop
    /// icon folder.
    /// </summary>
    public Sprite GetCoinIcon()
    {
        return Resources.Load<Sprite>(this.shopItemInfos.CoinIconPath);
    }

    /// <summary>
    /// FirstOrDefault returns null for an unknown identifier instead of throwing, so callers must
    /// check the result.
    /// </summary>
    public HowToPlayStageInfo GetHowToPlayStageInfo(string identifier)
    {
        return this.howToPlayStageInfos.howToPlayStageInfos.FirstOrDefault(o => o.stageIdentifier == identifier);
    }

    /// <summary>
    /// This lookup and the daily-mission lookups that follow it use First, so each throws when
    /// stageId is absent and repeats the same linear search.
    /// </summary>
    public DailyMissionInfo GetDailyMissionInfo(int stageId)
    {
        return this.dailyMissionInfos.dailyMissionInfos.First(o => o.stageId == stageId);
    }

    public int GetDailyMissionBonusItem(int stageId)
    {
        return this.dailyMissionInfos.dailyMissionInfos.First(o => o.stageId == stageId).bonusItemId;
    }

    public int GetDailyMissionBonusAmount(int stageId)
    {
        return this.dailyMissionInfos.dailyMissionInfos.First(o => o.stageId == stageId).bonusItemAmount;
    }

    /// <summary>
    /// Reads the separate stage table and, unlike the daily-mission lookups, returns null for an
    /// unknown stage.
    /// </summary>
    public DailyMissionStageInfo GetDailyMissionStageInfo(int stageId)
    {
        return this.dailyMissionStageInfos.dailyMissionStageInfos.FirstOrDefault(o => o.stageId == stageId);
    }

    public int GetDailyMissionMoveCount(int stageId)
    {
        return this.dailyMissionInfos.dailyMissionInfos.First(o => o.stageId == stageId).countToMove;
    }

    /// <summary>
    /// Chooses the image list for the player's selected language, read from UserDataManager.
    /// Returns null when the identifier is unknown, when the language is not English, Japanese or
    /// Korean, or when that language's list is empty. No other language is tried instead.
    /// </summary>
    public ExplainImageDetailInfo[] GetExplainImages(string identifier)
    {
        ExplainImageInfo info = this.explainImageInfos.explainImageInfos.FirstOrDefault(o => o.stageIdentifier == identifier);
        if (info != null)
        {
            switch (UserDataManager.Instance.GetUserInfo().userOptionInfo.selectedLanguage)
            {
                case LanguageType.English:
                    if (info.explainImageDetailEngilshInfos.Length > 0)
                    {
                        return info.explainImageDetailEngilshInfos;
                    }
                    break;
                case LanguageType.Japanese:
                    if (info.explainImageDetailJapaneseInfos.Length > 0)
                    {
                        return info.explainImageDetailJapaneseInfos;
                    }
                    break;
                case LanguageType.Korean:
                    if (info.explainImageDetailKoreaInfos.Length > 0)
                    {
                        return info.explainImageDetailKoreaInfos;
                    }
                    break;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null for an unknown reward id.
    /// </summary>
    public RewardInfo GetRewardInfo(int id)
    {
        return this.rewardInfos.rewardInfos.FirstOrDefault(o => o.rewardId == id);
    }

    /// <summary>
    /// Throws if no ad item has this type. If several share it, the first in table order is
    /// returned.
    /// </summary>
    public AdItemInfo GetAdItemInfoByAdItemType(AdItemType type)
    {
        return this.adItemInfos.adItemInfos.First(o => o.adItemType == type);
    }

    public int GetChefCount()
    {
        return this.chefInfos.chefInfos.Length;
    }

    /// <summary>
    /// Only the first chef with this rarity is read, and later chefs of the same rarity are
    /// ignored. Throws if none matches.
    /// </summary>
    public int GetEggAmountToGetByRarity(int rarity)
    {
        return this.chefInfos.chefInfos.First(o => o.rarity == rarity).eggAmountToGet;
    }
}
