/*
 * Loads the localization tables once in Awake and answers text lookups by table type and key,
 * choosing the entry's English, Japanese or Korean string. The public GetText(LocalizedTextType,
 * string) is the entry point. Numeric-id tables (items, shop items, names, rewards) go through
 * int.Parse into typed lookups. String-key tables go through a FirstOrDefault on key into the
 * shared GetText(TextInfo) picker. Every branch ends in Regex.Unescape, so escape sequences stored
 * in the assets become real characters. The language is read from UserDataManager on each call, so
 * a language change takes effect on the next lookup without reloading.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UniFramework.Generic;

public class TextManager : SingletonMonoBehaviour<TextManager>
{
    /// <summary>
    /// One field per table asset, each assigned once in Awake and not reassigned anywhere in this
    /// class; until Awake has run they are null, and any lookup that touches them throws
    /// NullReferenceException.
    /// </summary>
    private ButtonTextInfos buttonTextInfos;
    private GameSceneTextInfos gameSceneTextInfos;
    private StageSelectSceneTextInfos stageSelectSceneTextInfos;
    private ShopSceneTextInfos shopSceneTextInfos;
    private OptionSceneTextInfos optionSceneTextInfos;
    private ErrorTextInfos errorTextInfos;
    private ItemTextInfos itemTextInfos;
    private RecipeNameInfos recipeNameInfos;
    private IngredientNameInfos ingredientNameInfos;
    private ShopItemTextInfos shopItemTextInfos;
    private HunterNameInfos hunterNameInfos;
    private UserResourceItemNameInfos userResourceItemNameInfos;
    private HowToPlayTextInfos howToPlayTextInfos;
    private RewardTextInfos rewardTextInfos;
    private ItemGetSceneTextInfos itemGetTextInfos;
    private PurchaseConfirmSceneTextInfos purchaseConfirmTextInfos;
    private AdSceneTextInfos adTextInfos;
    private VersionCheckTextInfos versionCheckTextInfos;
    private LocalNotificationTextInfos localNotificationTextInfos;
    private ChefNameInfos chefNameInfos;
    private CollectionSceneTextInfos collectionSceneTextInfos;
    private CollectionExchangeSceneTextInfos collectionExchangeSceneTextInfos;

    /// <summary>
    /// Path prefix inside a Resources folder; for example, the button table loads from
    /// "data/localizedText/Common_ButtonTextInfos". Asset names are grouped by the prefixes
    /// Common_, Scene_ and Master_.
    /// </summary>
    private readonly string localizedTextPath = "data/localizedText/";

    /// <summary>
    /// Loads all 22 tables synchronously. Resources.Load returns null when an asset is missing or
    /// has a different type, so a misnamed asset only surfaces later, as a NullReferenceException
    /// in the matching GetText branch.
    /// </summary>
    private void Awake()
    {
        buttonTextInfos = Resources.Load<ButtonTextInfos>(localizedTextPath + "Common_ButtonTextInfos");
        errorTextInfos = Resources.Load<ErrorTextInfos>(localizedTextPath + "Common_ErrorTextInfos");
        localNotificationTextInfos = Resources.Load<LocalNotificationTextInfos>(localizedTextPath + "Common_LocalNotificationTextInfos");
        versionCheckTextInfos = Resources.Load<VersionCheckTextInfos>(localizedTextPath + "Common_VersionCheckTextInfos");
        gameSceneTextInfos = Resources.Load<GameSceneTextInfos>(localizedTextPath + "Scene_GameTextInfos");
        stageSelectSceneTextInfos = Resources.Load<StageSelectSceneTextInfos>(localizedTextPath + "Scene_StageSelectTextInfos");
        shopSceneTextInfos = Resources.Load<ShopSceneTextInfos>(localizedTextPath + "Scene_ShopTextInfos");
        optionSceneTextInfos = Resources.Load<OptionSceneTextInfos>(localizedTextPath + "Scene_OptionTextInfos");
        itemGetTextInfos = Resources.Load<ItemGetSceneTextInfos>(localizedTextPath + "Scene_ItemGetTextInfos");
        purchaseConfirmTextInfos = Resources.Load<PurchaseConfirmSceneTextInfos>(localizedTextPath + "Scene_PurchaseConfirmTextInfos");
        adTextInfos = Resources.Load<AdSceneTextInfos>(localizedTextPath + "Scene_AdTextInfos");
        itemTextInfos = Resources.Load<ItemTextInfos>(localizedTextPath + "Master_ItemTextInfos");
        recipeNameInfos = Resources.Load<RecipeNameInfos>(localizedTextPath + "Master_RecipeNameInfos");
        ingredientNameInfos = Resources.Load<IngredientNameInfos>(localizedTextPath + "Master_IngredientNameInfos");
        shopItemTextInfos = Resources.Load<ShopItemTextInfos>(localizedTextPath + "Master_ShopItemTextInfos");
        hunterNameInfos = Resources.Load<HunterNameInfos>(localizedTextPath + "Master_HunterNameInfos");
        chefNameInfos = Resources.Load<ChefNameInfos>(localizedTextPath + "Master_ChefNameInfos");
        howToPlayTextInfos = Resources.Load<HowToPlayTextInfos>(localizedTextPath + "Master_HowToPlayTextInfos");
        rewardTextInfos = Resources.Load<RewardTextInfos>(localizedTextPath + "Master_RewardTextInfos");
        userResourceItemNameInfos = Resources.Load<UserResourceItemNameInfos>(localizedTextPath + "Master_UserResourceItemNameInfos");
        collectionSceneTextInfos = Resources.Load<CollectionSceneTextInfos>(localizedTextPath + "Scene_CollectionTextInfos");
        collectionExchangeSceneTextInfos = Resources.Load<CollectionExchangeSceneTextInfos>(localizedTextPath + "Scene_CollectionExchangeTextInfos");
    }

    /// <summary>
    /// For id-based types the key must parse as an int: "12" works, but "abc" or "" makes int.Parse
    /// throw FormatException. Example: GetText(RecipeName, "12") calls GetRecipeNameById(12), which
    /// takes the first entry with id 12, picks its current-language string and returns it
    /// unescaped. A missing entry gives an empty string, except for the two reward types, which
    /// throw.
    /// </summary>
    public string GetText(LocalizedTextType textType, string key)
    {
        // Each LocalizedTextType needs its own case here; a value with no case falls to default
        // and returns string.Empty.
        switch (textType)
        {
            case LocalizedTextType.ItemName:
                return Regex.Unescape(GetItemNameById(int.Parse(key)));
            case LocalizedTextType.ItemDescription:
                return Regex.Unescape(GetItemDescriptionById(int.Parse(key)));
            case LocalizedTextType.ShopItemName:
                return Regex.Unescape(GetShopItemNameById(int.Parse(key)));
            case LocalizedTextType.ShopItemDescription:
                return Regex.Unescape(GetShopItemDescriptionById(int.Parse(key)));
            case LocalizedTextType.RecipeName:
                return Regex.Unescape(GetRecipeNameById(int.Parse(key)));
            case LocalizedTextType.IngredientName:
                return Regex.Unescape(GetIngredientNameById(int.Parse(key)));
            case LocalizedTextType.HunterName:
                return Regex.Unescape(GetHunterNameById(int.Parse(key)));
            case LocalizedTextType.UserResourceItemName:
                return Regex.Unescape(GetUserResourceItemNameById(int.Parse(key)));
            // RewardTitleText and RewardDetailText read the same reward entry; the bool chooses
            // rewardTitle (true) or rewardDetail (false).
            case LocalizedTextType.RewardTitleText:
                return Regex.Unescape(GetRewardText(int.Parse(key), true));
            case LocalizedTextType.RewardDetailText:
                return Regex.Unescape(GetRewardText(int.Parse(key), false));
            // For string-key tables, FirstOrDefault returns the first entry whose key matches
            // exactly with == (ordinal, case-sensitive). Later duplicates are ignored. An unknown
            // key yields null, which GetText(TextInfo) turns into an empty string.
            case LocalizedTextType.ButtonText:
                return Regex.Unescape(GetText(buttonTextInfos.textInfos.FirstOrDefault(o => o.key == key)));
            case LocalizedTextType.GameSceneText:
                return Regex.Unescape(GetText(gameSceneTextInfos.textInfos.FirstOrDefault(o => o.key == key)));
            case LocalizedTextType.StageSelectSceneText:
                return Regex.Unescape(GetText(stageSelectSceneTextInfos.textInfos.FirstOrDefault(o => o.key == key)));
            case LocalizedTextType.ShopSceneText:
                return Regex.Unescape(GetText(shopSceneTextInfos.textInfos.FirstOrDefault(o => o.key == key)));
            case LocalizedTextType.OptionSceneText:
                return Regex.Unescape(GetText(optionSceneTextInfos.textInfos.FirstOrDefault(o => o.key == key)));
            case LocalizedTextType.ErrorText:
                return Regex.Unescape(GetText(errorTextInfos.textInfos.FirstOrDefault(o => o.key == key)));
            case LocalizedTextType.HowToPlayText:
                return Regex.Unescape(GetText(howToPlayTextInfos.textInfos.FirstOrDefault(o => o.key == key)));
            case LocalizedTextType.ItemGetSceneText:
                return Regex.Unescape(GetText(itemGetTextInfos.textInfos.FirstOrDefault(o => o.key == key)));
            case LocalizedTextType.PurchaseConfirmSceneText:
                return Regex.Unescape(GetText(purchaseConfirmTextInfos.textInfos.FirstOrDefault(o => o.key == key)));
            case LocalizedTextType.AdSceneText:
                return Regex.Unescape(GetText(adTextInfos.textInfos.FirstOrDefault(o => o.key == key)));
            case LocalizedTextType.VersionCheckText:
                return Regex.Unescape(GetText(versionCheckTextInfos.textInfos.FirstOrDefault(o => o.key == key)));
            // This is the only branch that passes true, so notification text follows the device's
            // system language rather than the language chosen in the game.
            case LocalizedTextType.LocalNotificationText:
                return Regex.Unescape(GetText(localNotificationTextInfos.textInfos.FirstOrDefault(o => o.key == key), true));
            case LocalizedTextType.ChefName:
                return Regex.Unescape(GetChefNameById(int.Parse(key)));
            case LocalizedTextType.CollectionSceneText:
                return Regex.Unescape(GetText(collectionSceneTextInfos.textInfos.FirstOrDefault(o => o.key == key)));
            case LocalizedTextType.CollectionExchangeSceneText:
                return Regex.Unescape(GetText(collectionExchangeSceneTextInfos.textInfos.FirstOrDefault(o => o.key == key)));
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Picks one column from a TextInfo row, and a null row yields an empty string. Japanese and
    /// Korean map to their own columns. Every other language, English included, falls back to
    /// english. GetName and the item lookups behave differently: they return empty for languages
    /// they do not list.
    /// </summary>
    private string GetText(TextInfo textInfo, bool localizeByDeviceLanguage = false)
    {
        string text = string.Empty;

        if (textInfo != null)
        {
            // Resolved on every call; no language value is cached in this class.
            LanguageType type = localizeByDeviceLanguage
                                    ? UserDataManager.Instance.GetLanguageTypeByDeviceSystemLanguage()
                                    : UserDataManager.Instance.GetCurrentLanguage();

            switch (type)
            {
                case LanguageType.Japanese:
                    text = textInfo.japanese;
                    break;
                case LanguageType.Korean:
                    text = textInfo.korean;
                    break;
                default:
                    text = textInfo.english;
                    break;
            }
        }
        return text;
    }

    /// <summary>
    /// Item names come from their own table, which has nameEN/nameJP/nameKR columns instead of the
    /// LocalizedNameInfo shape. The first entry with a matching id wins. An unknown id or an
    /// unlisted language returns string.Empty.
    /// </summary>
    private string GetItemNameById(int id)
    {
        string text = string.Empty;
        LocalizedItemTextInfo textInfo = itemTextInfos.itemTextInfos.FirstOrDefault(o => o.id == id);

        if (textInfo != null)
        {
            switch (UserDataManager.Instance.GetCurrentLanguage())
            {
                case LanguageType.English:
                    text = textInfo.nameEN;
                    break;
                case LanguageType.Japanese:
                    text = textInfo.nameJP;
                    break;
                case LanguageType.Korean:
                    text = textInfo.nameKR;
                    break;
                default:
                    break;
            }
        }
        return text;
    }

    /// <summary>
    /// Same id lookup on the same table as GetItemNameById, but reading the description columns;
    /// both scan the array linearly on every call.
    /// </summary>
    private string GetItemDescriptionById(int id)
    {
        string text = string.Empty;
        LocalizedItemTextInfo textInfo = itemTextInfos.itemTextInfos.FirstOrDefault(o => o.id == id);

        if (textInfo != null)
        {
            switch (UserDataManager.Instance.GetCurrentLanguage())
            {
                case LanguageType.English:
                    text = textInfo.descriptionEN;
                    break;
                case LanguageType.Japanese:
                    text = textInfo.descriptionJP;
                    break;
                case LanguageType.Korean:
                    text = textInfo.descriptionKR;
                    break;
                default:
                    break;
            }
        }
        return text;
    }

    /// <summary>
    /// Same id matching and empty-string fallbacks as the item lookups, but searches the shop item
    /// table.
    /// </summary>
    private string GetShopItemNameById(int id)
    {
        string text = string.Empty;
        LocalizedShopItemTextInfo textInfo = shopItemTextInfos.shopItemTextInfos.FirstOrDefault(o => o.id == id);

        if (textInfo != null)
        {
            switch (UserDataManager.Instance.GetCurrentLanguage())
            {
                case LanguageType.English:
                    text = textInfo.nameEN;
                    break;
                case LanguageType.Japanese:
                    text = textInfo.nameJP;
                    break;
                case LanguageType.Korean:
                    text = textInfo.nameKR;
                    break;
                default:
                    break;
            }
        }
        return text;
    }

    /// <summary>
    /// Mirrors GetShopItemNameById, reading the description columns of the same entry.
    /// </summary>
    private string GetShopItemDescriptionById(int id)
    {
        string text = string.Empty;
        LocalizedShopItemTextInfo textInfo = shopItemTextInfos.shopItemTextInfos.FirstOrDefault(o => o.id == id);

        if (textInfo != null)
        {
            switch (UserDataManager.Instance.GetCurrentLanguage())
            {
                case LanguageType.English:
                    text = textInfo.descriptionEN;
                    break;
                case LanguageType.Japanese:
                    text = textInfo.descriptionJP;
                    break;
                case LanguageType.Korean:
                    text = textInfo.descriptionKR;
                    break;
                default:
                    break;
            }
        }
        return text;
    }

    /// <summary>
    /// These five name lookups differ only in which LocalizedNameInfo array they search. Each takes
    /// the first entry with the id and passes it to GetName, which also handles the null result of
    /// an unknown id.
    /// </summary>
    private string GetRecipeNameById(int id)
    {
        LocalizedNameInfo nameInfo = recipeNameInfos.recipeNameInfos.FirstOrDefault(o => o.id == id);
        return GetName(nameInfo);
    }

    private string GetIngredientNameById(int id)
    {
        LocalizedNameInfo nameInfo = ingredientNameInfos.ingredientNameInfos.FirstOrDefault(o => o.id == id);
        return GetName(nameInfo);
    }

    private string GetHunterNameById(int id)
    {
        LocalizedNameInfo nameInfo = hunterNameInfos.hunterNameInfos.FirstOrDefault(o => o.id == id);
        return GetName(nameInfo);
    }

    private string GetChefNameById(int id)
    {
        LocalizedNameInfo nameInfo = chefNameInfos.chefNameInfos.FirstOrDefault(o => o.id == id);
        return GetName(nameInfo);
    }

    private string GetUserResourceItemNameById(int id)
    {
        LocalizedNameInfo nameInfo = userResourceItemNameInfos.userResourceItemNameInfos.FirstOrDefault(o => o.id == id);
        return GetName(nameInfo);
    }

    /// <summary>
    /// Language switch for LocalizedNameInfo rows. A null row, or a language other than English,
    /// Japanese and Korean, returns string.Empty rather than falling back to English.
    /// </summary>
    private string GetName(LocalizedNameInfo nameInfo)
    {
        string text = string.Empty;

        if (nameInfo != null)
        {
            switch (UserDataManager.Instance.GetCurrentLanguage())
            {
                case LanguageType.English:
                    text = nameInfo.english;
                    break;
                case LanguageType.Japanese:
                    text = nameInfo.japanese;
                    break;
                case LanguageType.Korean:
                    text = nameInfo.korean;
                    break;
                default:
                    break;
            }
        }
        return text;
    }

    /// <summary>
    /// Uses First rather than FirstOrDefault, so a reward id with no entry throws
    /// InvalidOperationException instead of returning empty text. Example: id 5 with getTitle false
    /// returns the current language's string from that entry's rewardDetail.
    /// </summary>
    private string GetRewardText(int id, bool getTitle)
    {
        RewardTextInfo textInfo = rewardTextInfos.rewardTextInfos.First(o => o.rewardId == id);

        RewardText text = null;
        if (getTitle)
        {
            text = textInfo.rewardTitle;
        }
        else
        {
            text = textInfo.rewardDetail;
        }

        // Languages other than the three listed return string.Empty.
        switch (UserDataManager.Instance.GetCurrentLanguage())
        {
            case LanguageType.English:
                return text.english;
            case LanguageType.Japanese:
                return text.japanese;
            case LanguageType.Korean:
                return text.korean;
            default:
                return string.Empty;
        }
    }
}

/// <summary>
/// One row of a string-keyed table. The key is compared exactly with the key passed to GetText, and
/// GetText(TextInfo) chooses among the three language strings.
/// </summary>
[Serializable]
public class TextInfo
{
    public string key;
    public string english;
    public string japanese;
    public string korean;
}

/// <summary>
/// One row of an id-keyed name table (recipes, ingredients, hunters, chefs, user resource items),
/// read through GetName.
/// </summary>
[Serializable]
public class LocalizedNameInfo
{
    public int id;
    public string english;
    public string japanese;
    public string korean;
}

/// <summary>
/// Keys for the string-keyed tables. The same value can appear in more than one group, for example
/// "Title" for both ItemGetSceneTextTitle and AdSceneTextTitle. This works because the
/// LocalizedTextType passed with the key decides which table is searched.
/// </summary>
public class TextKey
{
    public const string ButtonTextYes = "Yes";
    public const string ButtonTextNo = "No";
    public const string ButtonTextOK = "OK";
    public const string ButtonTextBuy = "Buy";
    public const string ButtonTextCancel = "Cancel";
    public const string ButtonTextBack = "Back";
    public const string ButtonTextLanguage = "Language";
    public const string ButtonTextHowToPlay = "HowToPlay";
    public const string ButtonTextGet = "Get";
    public const string ButtonTextAllGet = "AllGet";
    public const string ButtonTextWatchAd = "WatchAd";
    public const string ButtonTextUpdate = "Update";
    public const string ButtonTextPlay = "Play";
    public const string ButtonTextRestore = "Restore";
    public const string ButtonTextRetire = "Retire";
    public const string ButtonTextRetry = "Retry";

    public const string GameSceneTextStartNormal = "Start_Normal";
    public const string GameSceneTextStartTimeAttack = "Start_TimeAttack";
    public const string GameSceneTextStartDailyMission = "Start_DailyMission";
    public const string GameSceneTextHunterChallengeCount = "Hunter_Challenge_Count";
    public const string GameSceneTextRetireConfirmTitle = "Retire_Confirm_Title";
    public const string GameSceneTextRetireConfirmMessage = "Retire_Confirm_Message";
    public const string GameSceneTextRetryConfirmTitle = "Retry_Confirm_Title";
    public const string GameSceneTextRetryConfirmMessage = "Retry_Confirm_Message";
    public const string GameSceneTextMissionFailed = "Mission_Failed";
    public const string GameSceneTextMissionClear = "Mission_Clear";
    public const string GameSceneTextHunterConfirmMessage = "Hunter_Confirm_Message";
    public const string GameSceneTextDailyMissionConfirmMessage = "Daily_Mission_Confirm_Message";
    public const string GameSceneTextDailyMissionLeftMessage = "Daily_Mission_Left_Message";

    public const string StageSelectSceneTextGetRecipe = "Get_Recipe";
    public const string StageSelectSceneTextStarToOpen = "Star_To_Open";
    public const string StageSelectSceneTextHunterAppear = "Hunter_Appear";
    public const string StageSelectSceneTextHunterClear = "Hunter_Clear";
    public const string StageSelectSceneTextHunterFailed = "Hunter_Failed";
    public const string StageSelectSceneTextQuitGame = "Quit_Game";
    public const string StageSelectSceneTextDailyMissionRecipeName = "Daily_Mission_Recipe_Name";

    public const string ShopSceneTextTabItem = "Tab_Item";
    public const string ShopSceneTextTabPackage = "Tab_Package";
    public const string ShopSceneTextPackageTitleTop = "PackageTitle_Top";
    public const string ShopSceneTextPackageTitleBottom = "PackageTitle_Bottom";
    public const string ShopSceneTextPackageContent = "Package_Content";
    public const string ShopSceneTextRestoreSucceed = "Restore_Succeed";
    public const string ShopSceneTextRestoreFailed = "Restore_Failed";
    public const string ShopSceneTextPurchaseSucceed = "Purchase_Succeed";
    public const string ShopSceneTextPurchaseFailed = "Purchase_Failed";

    public const string CollectionSceneTextEggAmountToGet = "Egg_Amount_To_Get";

    public const string CollectionExchangeSceneTextMessage = "Message";

    public const string PurchaseConfrimSceneTextAmount = "Amount";

    public const string OptionSceneTextBackToTitleCaution = "Back_To_Title_Caution";
    public const string OptionSceneTextBackToTitleMessage = "Back_To_Title_Message";

    public const string ErrorTextTitleError = "Title_Common_Error";
    public const string ErrorTextTitleNetwork = "Title_Network_Error";
    public const string ErrorTextMessageLackOfAmount = "Message_Lack_Of_Amount";
    public const string ErrorTextMessageHunterModeFailed = "Message_Hunter_Mode_Failed";
    public const string ErrorTextMessageNetwork = "Message_Network";
    public const string ErrorTextMessageUnknown = "Message_Unknown";
    public const string ErrorTextMessageAdUpdateFailed = "Message_Ad_Update_Failed";
    public const string ErrorTextMessageAdWatchFailed = "Message_Ad_Watch_Failed";

    public const string VersionCheckTextExistNewVersion = "Exist_New_Version";
    public const string VersionCheckTextNeedToUpdate = "Need_To_Update";

    public const string ItemGetSceneTextDefaultTitle = "Default_Title";
    public const string ItemGetSceneTextTitle = "Title";

    public const string AdSceneTextTitle = "Title";
    public const string AdSceneTextMessage = "Message";
    public const string AdSceneTextRewardGetTitle = "Reward_Get_Title";
    public const string AdSceneTextRewardGetMessage = "Reward_Get_Message";

    /// <summary>
    /// When passed with LocalizedTextType.LocalNotificationText, these keys resolve by the device
    /// language rather than the in-game language.
    /// </summary>
    public const string LocalNotificationMessage1Day = "Notification_Message_1_Day";
    public const string LocalNotificationMessage1Week = "Notification_Message_1_Week";
    public const string LocalNotificationMessage1Month = "Notification_Message_1_Month";
}
