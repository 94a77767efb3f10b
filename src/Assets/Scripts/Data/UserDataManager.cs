/*
 * Keeps the player's saved progress (coins, items, unlocked recipes and stars, options, hunter
 * mode, achievements, daily missions and chefs) in one UserInfo record, stored as JSON in
 * PlayerPrefs under a single key. Awake loads that record or builds defaults, then adds any
 * missing base achievements; the other methods change the in-memory record, and those changes are
 * stored only when SaveUserData serializes it. Star changes cascade: a new best star count adjusts
 * the total, the total unlocks recipes, and achievement checks read these totals to decide what
 * can be claimed and which next tier to add. Static definitions come from MasterDataManager, and
 * server data replaces the local record only when its save counter is higher.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UserDataManager : UniFramework.Generic.SingletonMonoBehaviour<UserDataManager>
{
    public const string USER_DATA_KEY = "User";
    /// <summary>
    /// PlayerPrefs key for a daily mission record kept apart from the main record;
    /// UpdateUserDataWithServerUserData copies it in and then deletes it.
    /// </summary>
    private readonly string USER_DAILY_MISSION_DATA_KEY = "UserDailyMission";
    private readonly string userInfoDebugPath = "data/user/UserInfoDebug";
    /// <summary>
    /// The single in-memory record that every method reads and changes; edits reach PlayerPrefs
    /// only when SaveUserData runs.
    /// </summary>
    UserInfo userInfo;

    /// <summary>
    /// Collects recipes unlocked through AddRecipe during this run. It lives on the manager rather
    /// than in UserInfo, so it is not part of the saved JSON, and nothing here clears it.
    /// </summary>
    [HideInInspector]
    public List<UserRecipeInfo> newAddedRecipes = new List<UserRecipeInfo>();

    /// <summary>
    /// The order matters: the record must exist before items, options, hunter state and rewards are
    /// written into it, and the first-run branch saves once more after all defaults are filled.
    /// </summary>
    void Awake()
    {
        // userInfo 데이터 불러오기
        userInfo = GetUserData();

        // Reached when GetUserData yields no object. The four starting items are added with
        // amounts of zero, because new int[4] holds zeros.
        if (userInfo == null)
        {
            // userInfo 유저 데이터가 없을 경우
            InitUserData();

            // 재료 아이템 추가
            AddUserItemInfos(new int[] { Common.ITEM_BOMB_ID, Common.ITEM_LOCK_ID, Common.ITEM_STOPWATCH_ID, Common.ITEM_MITTEN_ID }, new int[4]);

            // 옵션 정보 생성
            InitUserOption();

            // 헌터 레시피 정보 생성
            InitUserHunterModeInfo();

            // A new record starts its daily mission at the lowest stage number.
            userInfo.userDailyMissionInfo.challengingStageId = Common.MIN_DAILY_MISSION_STAGE_NO;
            SaveUserData();
        }
        else if (userInfo.userDailyMissionInfo == null)
        {
            // Records loaded without a daily mission block get an empty one, so later code can
            // read its fields.
            userInfo.userDailyMissionInfo = new UserDailyMissionInfo();
            SaveUserData();
        }

        // 유저 업적 정보 생성
        InitUserReward();

        // 유저 데이터 정보 출력용 텍스트 설정
        SetUserInfoDebug();
    }

    public UserInfo GetUserInfo()
    {
        return userInfo;
    }
    /// <summary>
    /// UserData 초기 생성
    /// </summary>
    void InitUserData()
    {
        userInfo = new UserInfo();
        SaveUserData();
    }
    /// <summary>
    /// 유저 데이터 가져오기
    /// </summary>
    public UserInfo GetUserData()
    {
        // Nothing is stored under the key on first run, so the result may be null; Awake checks
        // for that.
        string userInfoJsonData = PlayerPrefs.GetString(USER_DATA_KEY);
        return JsonUtility.FromJson<UserInfo>(userInfoJsonData);
    }
    /// <summary>
    /// 유저 데이터 저장
    /// </summary>
    public void SaveUserData()
    {
        // 강제 우회 - 별 아이템과 토끼 아이템 개수 2개 이상인 버그 수정
        var starItem = userInfo.userItems.FirstOrDefault(o => o.itemId == 1000);
        // Before every save, entries with item id 1000, 1001 or 1002 are capped at an amount of
        // one. Missing entries are left alone.
        if (starItem != null && starItem.amount > 1) starItem.amount = 1;
        var heartItem = userInfo.userItems.FirstOrDefault(o => o.itemId == 1001);
        if (heartItem != null && heartItem.amount > 1) heartItem.amount = 1;
        var rabbitItem = userInfo.userItems.FirstOrDefault(o => o.itemId == 1002);
        if (rabbitItem != null && rabbitItem.amount > 1) rabbitItem.amount = 1;

        // The whole record is written again as one JSON string under USER_DATA_KEY.
        PlayerPrefs.SetString(USER_DATA_KEY, GetUserInfoJson());
        SetUserInfoDebug();
    }

    public string GetUserInfoJson()
    {
        return JsonUtility.ToJson(userInfo);
    }
    public string GetUserOptionInfoJson()
    {
        return JsonUtility.ToJson(userInfo.userOptionInfo);
    }
    public void UpdateUserDataWithServerUserData(UserInfo tempInfo)
    {
        // The server record is adopted only if its saveCount is strictly higher, so equal counts
        // keep the local record. For example, local 5 and server 5 keeps local, while server 6
        // replaces it.
        if (userInfo.saveCount < tempInfo.saveCount)
        {
            userInfo = tempInfo;

            // A null skipAppVersion from the server is replaced with an empty string, so later
            // string use does not hit null.
            if (userInfo.skipAppVersion == null)
                userInfo.skipAppVersion = string.Empty;
        }

        // A separately stored daily mission record wins over whichever record was kept above,
        // whether local or server.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString(USER_DAILY_MISSION_DATA_KEY)))
        {
            string userDailyMissionInfoJsonData = PlayerPrefs.GetString(USER_DAILY_MISSION_DATA_KEY);
            UserDailyMissionInfo tempDailyMissionInfo = JsonUtility.FromJson<UserDailyMissionInfo>(userDailyMissionInfoJsonData);

            if (tempDailyMissionInfo != null)
            {
                userInfo.userDailyMissionInfo = tempDailyMissionInfo;
            }
            // The key is deleted even when parsing produced nothing, so the override applies at
            // most once.
            PlayerPrefs.DeleteKey(USER_DAILY_MISSION_DATA_KEY);
        }

        // Saves the merged result, including when the local record was kept.
        SaveUserData();
    }

    public string GetCoinAmountString()
    {
        string amount = userInfo.coinAmount.ToString();

        // Caps the shown text: 999999 prints as is, and 1000000 prints "999999+". The stored value
        // is unchanged.
        if (userInfo.coinAmount > 999999) amount = "999999+";

        return amount;
    }

    public string GetEggAmountString()
    {
        string amount = userInfo.eggAmount.ToString();

        // Same display cap for eggs at 9999: 10000 shows "9999+".
        if (userInfo.eggAmount > 9999) amount = "9999+";

        return amount;
    }

    public UserItemInfo CreateUserItemInfo(int itemId, int amount)
    {
        var userItemInfo = new UserItemInfo()
        {
            itemId = itemId,
            amount = amount
        };

        return userItemInfo;
    }

    public void CreateAndAddUserItemInfo(int itemId, int amount)
    {
        AddUserItemInfo(CreateUserItemInfo(itemId, amount));
    }

    public void AddUserItemInfo(UserItemInfo userItemInfo)
    {
        userInfo.userItems.Add(userItemInfo);
    }

    public void AddUserItemInfo(int id, int amount)
    {
        AddUserItemInfos(new int[] { id }, new int[] { amount });
    }

    public void AddUserItemInfos(int[] ids, int[] amount)
    {
        // Arrays of different lengths cause the whole call to be ignored, not partly applied.
        if (ids.Length != amount.Length) return;

        for (int i = 0; i < ids.Length; i++)
        {
            // Items that MasterDataManager reports as temporary are never stored.
            if (MasterDataManager.Instance.IsTemporaryItem(ids[i])) continue;

            // The check runs against the live list, so a repeated id in one call is created once
            // and then increased. For example, ids {5,5} with amounts {1,2} leaves one entry with
            // amount 3.
            if (!userInfo.userItems.Any(o => o.itemId == ids[i]))
            {
                CreateAndAddUserItemInfo(ids[i], amount[i]);
            }
            else
            {
                IncreaseItemAmount(ids[i], amount[i]);
            }
        }
    }

    void IncreaseItemAmount(int itemId, int value = 1)
    {
        // First throws if the item is absent; the only caller checks for the entry beforehand.
        userInfo.userItems.First(o => o.itemId == itemId).amount += value;
    }

    public void UseItem(int itemId, int value = 1)
    {
        // Items that MasterDataManager reports as purchased are not consumed.
        if (MasterDataManager.Instance.IsPurchasedItem(itemId)) return;

        UserItemInfo userItem = userInfo.userItems.FirstOrDefault(o => o.itemId == itemId);

        if (userItem != null)
        {
            // Nothing is subtracted when the stock is too small, so amount 1 with value 2 stays at
            // 1 and the amount never goes below zero.
            if (userItem.amount >= value)
                userItem.amount -= value;
        }
    }
    /// <summary>
    /// 유저 보유 아이템 정보 가져오기(Id로 검색)
    /// </summary>
    public UserItemInfo GetUserItemInfoByItemId(int itemId)
    {
        UserItemInfo userItemInfo = userInfo.userItems.FirstOrDefault(o => o.itemId == itemId);

        return userItemInfo;
    }
    /// <summary>
    /// 유저 보유 아이템 개수 가져오기(Id로 검색)
    /// </summary>
    public int GetUserItemAmountByItemId(int itemId)
    {
        UserItemInfo userItemInfo = userInfo.userItems.FirstOrDefault(o => o.itemId == itemId);
        // An item the player never held reads as zero rather than null.
        if (userItemInfo != null)
        {
            return userItemInfo.amount;
        }
        else
        {
            return 0;
        }
    }

    public int GetStarAmountByRecipeId(int recipeId)
    {
        // The recipe must already be unlocked, because First throws when no entry matches;
        // IsClearedRecipe inherits this precondition.
        return userInfo.userRecipeInfos.First(o => o.recipeId == recipeId).starAmount;
    }

    public void UpdateBestStarCount(int recipeId, int best)
    {
        // The total is adjusted by the difference before the stored value is overwritten. A recipe
        // at 1 star updated to 3 adds 2 to the total, and a lower value would subtract the
        // difference.
        UpdateTotalStarAmount(best - userInfo.userRecipeInfos.Find(o => o.recipeId == recipeId).starAmount);
        userInfo.userRecipeInfos.Find(o => o.recipeId == recipeId).starAmount = best;
    }

    public void UpdateTotalStarAmount(int diff)
    {
        userInfo.totalStarAmount += diff;
        // Any change to the total immediately re-runs recipe unlocking.
        AddRecipes();
    }

    public void AddRecipes()
    {
        // Unlocks every recipe whose star threshold the total has reached. With a total of 12, a
        // recipe needing 10 opens and one needing 15 stays closed.
        foreach (RecipeInfo recipeInfo in MasterDataManager.Instance.GetRecipeInfos().recipeInfos.Where(o => o.starAmountToOpen <= userInfo.totalStarAmount).ToList())
        {
            bool isOpen = userInfo.userRecipeInfos.Any(o => o.recipeId == recipeInfo.recipeIndex);
            // Recipes already unlocked are skipped, so calling this again adds nothing twice. New
            // entries start at zero stars with the master difficulty as their level.
            if (!isOpen)
            {
                UserRecipeInfo newRecipeInfo = new UserRecipeInfo();
                newRecipeInfo.recipeId = recipeInfo.recipeIndex;
                newRecipeInfo.starAmount = 0;
                newRecipeInfo.recipeLevel = recipeInfo.difficulty;
                AddRecipe(newRecipeInfo);
            }
        }
    }

    public void AddRecipe(UserRecipeInfo userRecipeInfo)
    {
        // userRecipeInfos is not checked for duplicates here; AddRecipes checks before calling.
        userInfo.userRecipeInfos.Add(userRecipeInfo);

        // The check compares object references, so the same entry is listed only once.
        if (!UserDataManager.Instance.newAddedRecipes.Contains(userRecipeInfo))
        {
            UserDataManager.Instance.newAddedRecipes.Add(userRecipeInfo);
        }
    }

    public List<UserRecipeInfo> GetClearedUserRecipeInfos()
    {
        // A recipe counts as cleared once it has at least one star; unlocked recipes sit at zero.
        return userInfo.userRecipeInfos.Where(o => o.starAmount > 0).ToList();
    }
    /// <summary>
    /// 해당 레시피 클리어 여부 - true: 클리어, false: 미클리어
    /// </summary>
    public bool IsClearedRecipe(int recipeId)
    {
        return GetStarAmountByRecipeId(recipeId) > 0;
    }

    public bool IsStage1TutorialOver()
    {
        if (GetClearedUserRecipeInfos().Count == 0) return false;
        // True once any cleared recipe has an id of 1 or more. The highest cleared id is what
        // counts, not how many recipes are cleared.
        if (GetClearedUserRecipeInfos().Max(o => o.recipeId) < 1) return false;

        return true;
    }
    public bool IsTutorialOver()
    {
        if (GetClearedUserRecipeInfos().Count == 0) return false;
        // Same rule against the last tutorial stage number: the highest cleared recipe id must
        // reach it.
        if (GetClearedUserRecipeInfos().Max(o => o.recipeId) < Common.TUTORIAL_LAST_STAGE_NO) return false;

        return true;
    }
    /// <summary>
    /// 유저 옵션 초기화
    /// </summary>
    public void InitUserOption()
    {
        userInfo.userOptionInfo.playBGM = true;
        userInfo.userOptionInfo.playSE = true;
        userInfo.userOptionInfo.selectedLanguage = GetLanguageTypeByDeviceSystemLanguage();
    }

    public LanguageType GetCurrentLanguage()
    {
        return userInfo.userOptionInfo.selectedLanguage;
    }

    public LanguageType GetLanguageTypeByDeviceSystemLanguage()
    {
        // Compares the enum name of the device language. Anything other than Japanese or Korean
        // falls back to English.
        string language = Application.systemLanguage.ToString();
        if (language.Equals("Japanese")) return LanguageType.Japanese;
        else if (language.Equals("Korean")) return LanguageType.Korean;
        else return LanguageType.English;
    }

    /// <summary>
    /// 유저 배경음 재생 여부 설정
    /// </summary>
    public void SetBGMOption(bool play)
    {
        userInfo.userOptionInfo.playBGM = play;
        // Applies the volume at once, full or muted. Storing it is left to SaveUserData.
        SoundManager.Instance.SetBGMVolume(play ? 1 : 0);

    }
    /// <summary>
    /// 유저 효과음 재생 여부 설정
    /// </summary>
    public void SetSEOption(bool play)
    {
        userInfo.userOptionInfo.playSE = play;
        SoundManager.Instance.SetSEVolume(play ? 1 : 0);
    }

    /// <summary>
    /// 유저 언어 여부 설정
    /// </summary>
    public void SetLanguageOption(LanguageType language)
    {
        // Only stores the choice; no text is refreshed and nothing is saved here.
        userInfo.userOptionInfo.selectedLanguage = language;
    }
    /// <summary>
    /// 유저 헌터 모드 정보 초기화
    /// </summary>
    public void InitUserHunterModeInfo()
    {
        // Clears every hunter field, including the appear chance and the time stamp;
        // SetAppearedHunterInfo also uses this when no recipe is cleared.
        userInfo.userHunterModeInfo.hunterAppear = false;
        userInfo.userHunterModeInfo.currentHunterId = 0;
        userInfo.userHunterModeInfo.hunterModeRecipeId = 0;
        userInfo.userHunterModeInfo.leftChallengeCount = 0;
        userInfo.userHunterModeInfo.hunterAppearPercentage = 0;
        userInfo.userHunterModeInfo.hunterAppearTime = string.Empty;
        userInfo.userHunterModeInfo.clear = false;
    }

    public void SetAppearedHunterInfo(int hunterId)
    {
        List<UserRecipeInfo> clearedList = GetClearedUserRecipeInfos();

        // 클리어한 곳이 없는 경우에는 헌터는 나오지 않음.
        if (clearedList.Count == 0)
        {
            InitUserHunterModeInfo();
            return;
        }

        userInfo.userHunterModeInfo.hunterAppear = true;

        // First throws if hunterId is not in the master hunter table.
        HunterInfo hunterInfo = MasterDataManager.Instance.GetHunterInfos().hunterInfos.First(o => o.hunterId == hunterId);
        userInfo.userHunterModeInfo.currentHunterId = hunterId;
        userInfo.userHunterModeInfo.leftChallengeCount = hunterInfo.challengeCount;

        // The hunter's recipe is picked from cleared recipes around the player's highest cleared
        // level.
        int difficulty = clearedList.Max(o => o.recipeLevel);

        List<UserRecipeInfo> filteredList = null;

        // At level 2 or lower, only recipes of exactly that level qualify; for example, cleared
        // levels {1,2,2} allow only the level 2 ones.
        if (difficulty <= 2)
        {
            filteredList = clearedList.Where(o => o.recipeLevel == difficulty).ToList();
        }
        else
        {
            // Above level 2, the top two levels qualify; for example, cleared levels {2,3,4} allow
            // levels 3 and 4. The list is never empty, since the top level itself is included.
            filteredList = clearedList.Where(o => o.recipeLevel >= difficulty - 1).ToList();
        }
        // The integer overload of Random.Range excludes its upper bound, so every index from 0 to
        // Count-1 can be picked.
        userInfo.userHunterModeInfo.hunterModeRecipeId = filteredList[UnityEngine.Random.Range(0, filteredList.Count)].recipeId;
        // Written in the invariant culture so that ParseSavedTime reads it back the same way on
        // any device.
        userInfo.userHunterModeInfo.hunterAppearTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
    }

    public void UpdateHunterAppearPercentage()
    {
        // Outside debug mode, the chance grows only after the star total reaches the hunter
        // minimum.
        if (!Common.isHunterDebug && userInfo.totalStarAmount < Common.MIN_STAR_COUNT_FOR_HUNTER_MODE) return;
        // Max throws on an empty list, so at least one recipe must be unlocked, which matters most
        // in debug mode, where the star gate is skipped.
        if (userInfo.userRecipeInfos.Max(o => o.recipeLevel) < Common.MIN_RECIPE_LEVEL_FOR_HUNTER_MODE) return;

        if (Common.isHunterDebug)
        {
            userInfo.userHunterModeInfo.hunterAppearPercentage = 100;
        }
        else
        {
            // The first step raises the chance from 0 to 10, and each later call adds 2: 0, 10,
            // 12, 14. No upper limit is applied here.
            int interval = 2;

            if (userInfo.userHunterModeInfo.hunterAppearPercentage == 0)
            {
                interval = 10;
            }
            userInfo.userHunterModeInfo.hunterAppearPercentage += interval;
        }

    }

    public void DecreaseHunterChallengeCount()
    {
        // No lower limit; CanChallengeHunterMode treats zero or less as no attempts left.
        userInfo.userHunterModeInfo.leftChallengeCount--;
    }
    /// <summary>
    /// 헌터 도전 기능 사용 가능 여부 체크
    /// </summary>
    public bool CanChallengeHunterMode()
    {
        // 1. 헌터가 등장하지 않은 경우
        if (!userInfo.userHunterModeInfo.hunterAppear) return false;

        // 2. 헌터 아이디가 0인 경우
        if (userInfo.userHunterModeInfo.currentHunterId <= 0) return false;

        // 3. 남은 도전 횟수가 0인 경우
        if (userInfo.userHunterModeInfo.leftChallengeCount <= 0) return false;

        // 4. 헌터 모드를 클리어한 경우
        if (userInfo.userHunterModeInfo.clear) return false;

        // 5. 정해진 제한 시간이 지난 경우
        TimeSpan timeDiff = DateTime.Now.Subtract(ParseSavedTime(userInfo.userHunterModeInfo.hunterAppearTime));
        // First throws if the stored hunter id is missing from the master table.
        HunterInfo hunterInfo = MasterDataManager.Instance.GetHunterInfos().hunterInfos.First(o => o.hunterId == userInfo.userHunterModeInfo.currentHunterId);
        // Elapsed minutes are truncated before comparing. With a 60 minute limit, 59.9 minutes
        // still allows play and 60 does not.
        if ((int)timeDiff.TotalMinutes >= hunterInfo.playableMinutes) return false;

        return true;
    }

    public bool ShouldMakeHunterAppear()
    {
        // 이미 헌터가 나와 있는 경우에는 무시
        if (userInfo.userHunterModeInfo.hunterAppear) return false;

        int existingPercent = userInfo.userHunterModeInfo.hunterAppearPercentage;
        // Rolls 1 to 100. A stored chance of 10 succeeds on rolls 1 to 10, and a chance of 100 or
        // more always succeeds.
        int randomValue = UnityEngine.Random.Range(1, 101);

        return existingPercent >= randomValue;
    }

    public void AddShownExplain(string identifier)
    {
        // Keeps the list free of duplicates, so DidShowExplain is a plain membership test.
        if (!userInfo.shownExplainList.Contains(identifier))
        {
            userInfo.shownExplainList.Add(identifier);
        }

    }

    public bool DidShowExplain(string identifier)
    {
        return userInfo.shownExplainList.Contains(identifier);
    }

    // 업적 데이터 초기화 - 일반 업적에 대해서만
    public void InitUserReward()
    {
        // Only reward ids divisible by 100 start a chain, such as 100 or 200. Later tiers (101,
        // 102 and so on) are added as earlier ones are met. This runs at every start and adds only
        // entries that are missing.
        foreach (RewardInfo o in MasterDataManager.Instance.GetRewardInfos().rewardInfos.Where(o => o.rewardId % 100 == 0))
        {
            CreateUserRewardInfo(o);
        }
    }

    public void CreateUserRewardInfo(RewardInfo rewardInfo)
    {
        // An existing entry is left untouched, so this never resets claimed or claimable flags.
        if (!userInfo.userRewardInfos.Any(o => o.rewardId == rewardInfo.rewardId))
        {
            UserRewardInfo newUserRewardInfo = new UserRewardInfo();
            newUserRewardInfo.rewardId = rewardInfo.rewardId;
            newUserRewardInfo.alreadyGot = false;
            // Evaluated against current progress at creation time.
            newUserRewardInfo.canGet = CanGetReward(rewardInfo);
            userInfo.userRewardInfos.Add(newUserRewardInfo);
            // When the tier is already met, the next tier is created at once, and this can repeat.
            // For example, with 35 stars and tiers needing 10, 30 and 50 stars, entries 100, 101
            // and 102 are created, and only 102 is not yet claimable.
            if (newUserRewardInfo.canGet)
            {
                // 보상 획득 여부는 false 이므로 CheckNextRewardInfo(rewardInfo) 즉시 호출
                CheckNextRewardInfo(rewardInfo);
            }
        }
    }

    public void UpdateUserRewardInfos()
    {
        // Tiers are collected first and followed up after the loop, because CheckNextRewardInfo
        // adds to userRewardInfos, and changing a List while a foreach runs over it throws.
        List<RewardInfo> list = new List<RewardInfo>();
        foreach (UserRewardInfo o in userInfo.userRewardInfos)
        {
            RewardInfo rewardInfo = MasterDataManager.Instance.GetRewardInfo(o.rewardId);
            if ((rewardInfo != null) && CanGetReward(rewardInfo))
            {
                // canGet only ever turns true here; it is never set back to false.
                o.canGet = true;
                list.Add(rewardInfo);
            }
        }

        foreach (RewardInfo o in list)
        {
            CheckNextRewardInfo(o);
        }
    }

    public int GetRewardProgressValue(RewardConditionType conditionType)
    {
        // Condition types not listed in the switch report zero progress.
        int value = 0;

        switch (conditionType)
        {
            case RewardConditionType.StarCount:
                value = userInfo.totalStarAmount;
                break;
            case RewardConditionType.Score:
                value = userInfo.totalScore;
                break;
            case RewardConditionType.RecipeCount:
                value = userInfo.userRecipeInfos.Where(o => o.starAmount > 0).ToList().Count;
                break;
            case RewardConditionType.ComboCount:
                value = userInfo.maxComboCount;
                break;
            case RewardConditionType.SameTimeDestroyCount:
                value = userInfo.maxSameTimeDestroyCount;
                break;
            case RewardConditionType.TrashDestroyCount:
                value = userInfo.totalTrashDestroyCount;
                break;
            case RewardConditionType.PlayTime:
                value = userInfo.totalPlayTime;
                break;
            case RewardConditionType.ChefCount:
                value = GetUserChefCount();
                break;
            default:
                break;
        }
        return value;
    }

    void CheckNextRewardInfo(RewardInfo achievedReward)
    {
        // Chains continue by id plus one; an entry that already exists stops the step.
        if (userInfo.userRewardInfos.Any(o => o.rewardId == achievedReward.rewardId + 1)) return;

        RewardInfo nextReward = MasterDataManager.Instance.GetRewardInfo(achievedReward.rewardId + 1);
        // The chain ends when the next id is missing or uses a different condition type. For
        // example, 102 is not followed by 103 if 103 counts combos instead of stars.
        if (nextReward != null && nextReward.rewardConditionType == achievedReward.rewardConditionType)
        {
            CreateUserRewardInfo(nextReward);
        }
    }

    public bool HasRewardToGet()
    {
        bool ret = false;
        // Stops at the first unclaimed entry whose condition is met. Entries without a master
        // definition count as not claimable.
        foreach (UserRewardInfo o in userInfo.userRewardInfos)
        {
            if (!o.alreadyGot && CanGetReward(MasterDataManager.Instance.GetRewardInfo(o.rewardId)))
            {
                ret = true;
                break;
            }
        }

        return ret;
    }

    bool CanGetReward(RewardInfo rewardInfo)
    {
        bool ret = false;
        if (rewardInfo != null)
        {
            // Met when progress reaches the required value, with equality included: 30 stars meets
            // a 30 star condition.
            if (rewardInfo.rewardConditionValue <= GetRewardProgressValue(rewardInfo.rewardConditionType))
            {
                ret = true;
            }
        }
        return ret;
    }

    public void AddRewardItem(RewardInfo rewardInfo)
    {
        UserRewardInfo userRewardInfo = userInfo.userRewardInfos.FirstOrDefault(o => o.rewardId == rewardInfo.rewardId);

        // Grants only when the entry exists, is not yet claimed and the condition holds, so
        // calling twice gives the reward once.
        if (userRewardInfo != null && !userRewardInfo.alreadyGot && CanGetReward(rewardInfo))
        {
            AddRewardItem(userRewardInfo, rewardInfo);
        }

        // The next tier is checked even when nothing was granted.
        CheckNextRewardInfo(rewardInfo);
    }

    public List<RewardInfo> AddRewardItems()
    {
        List<RewardInfo> retList = new List<RewardInfo>();
        // Grants every claimable reward in one pass and returns the ones granted. Follow-up tiers
        // wait until after the loop for the same reason as in UpdateUserRewardInfos.
        foreach (UserRewardInfo o in userInfo.userRewardInfos)
        {
            RewardInfo rewardInfo = MasterDataManager.Instance.GetRewardInfo(o.rewardId);
            if (rewardInfo != null && !o.alreadyGot && CanGetReward(rewardInfo))
            {
                AddRewardItem(o, rewardInfo);
                retList.Add(rewardInfo);
            }
        }

        foreach (RewardInfo o in retList)
        {
            CheckNextRewardInfo(o);
        }

        return retList;
    }

    void AddRewardItem(UserRewardInfo userRewardInfo, RewardInfo rewardInfo)
    {
        // Marks the reward as claimed before paying it out.
        userRewardInfo.alreadyGot = true;
        // 일반 재화
        if (rewardInfo.rewardItemType == RewardItemType.Coin)
        {
            userInfo.coinAmount += rewardInfo.rewardItemAmount;
        }
        // 소모성 아이템
        else
        {
            // Goes through the normal item path, so temporary items are dropped and existing
            // entries are increased.
            AddUserItemInfo(rewardInfo.rewardItemId, rewardInfo.rewardItemAmount);
        }
    }

    public void UpdateDailyMissionInfo()
    {
        // 일일 레시피 정보가 없을 경우 세팅
        if (string.IsNullOrEmpty(userInfo.userDailyMissionInfo.dailyMissionStartTime))
        {
            SetDailyMissionInfo(Common.MIN_DAILY_MISSION_STAGE_NO);
        }
        // 일일 레시피 정보가 갱신되었을 경우 세팅
        else if (CheckToSetNewDailyMission() || Common.isDailyMissionDebug)
        {
            // The debug flag forces one rollover and is cleared immediately.
            Common.isDailyMissionDebug = false;
            // Marks the current stage as expired, so the Max calls below always see at least one
            // entry.
            UpdateExpiredDailyMissionStage();

            // Counts how far past the first stage the highest expired stage lies. With five master
            // entries, a highest expired stage of the first stage plus 4 gives 4.
            int passedBasicStageNum = userInfo.userDailyMissionInfo.expiredDailyMissionList.Max() - Common.MIN_DAILY_MISSION_STAGE_NO;
            int dailyMissionInfosLength = MasterDataManager.Instance.GetDailyMissionInfos().dailyMissionInfos.Length;

            // After the last stage in the master table, the list is emptied and the cycle restarts
            // at the first stage.
            if (passedBasicStageNum == dailyMissionInfosLength - 1)
            {
                userInfo.userDailyMissionInfo.expiredDailyMissionList.Clear();
                SetDailyMissionInfo(Common.MIN_DAILY_MISSION_STAGE_NO);
            }
            else
            {
                // 시작 스테이지 순정렬
                int nextStageId = userInfo.userDailyMissionInfo.expiredDailyMissionList.Max() + 1;
                // Otherwise it moves to the stage after the highest expired one, even if the
                // current stage was never finished.
                SetDailyMissionInfo(nextStageId);
            }
        }
    }
    void SetDailyMissionInfo(int stageId)
    {
        userInfo.userDailyMissionInfo.challengingStageId = stageId;
        // Attempts left are reset from the master entry for that stage.
        userInfo.userDailyMissionInfo.leftChallengeCount = MasterDataManager.Instance.GetDailyMissionInfo(stageId).challengeCount;
        userInfo.userDailyMissionInfo.dailyMissionStartTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// A saved time: written in the invariant culture; a save from before that is in the device's culture
    /// </summary>
    static DateTime ParseSavedTime(string time)
    {
        DateTime parsed;
        // When neither parse succeeds, the fallback DateTime.Parse throws instead of returning a
        // value.
        return DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed) ? parsed : DateTime.Parse(time);
    }
    /// <summary>
    /// 신규 일일 레시피 설정 여부 체크 - true: 갱신, false: 유지
    /// </summary>
    bool CheckToSetNewDailyMission()
    {
        DateTime lastUpdatedTime = ParseSavedTime(userInfo.userDailyMissionInfo.dailyMissionStartTime);
        DateTime timeNow = DateTime.Now;

        // Only the calendar dates are compared, so a start at 23:50 and a check at 00:10 the next
        // day counts as one day. A clock set backwards gives a negative count and keeps the
        // mission.
        DateTime pastDate = new DateTime(lastUpdatedTime.Year, lastUpdatedTime.Month, lastUpdatedTime.Day);
        DateTime newDate = new DateTime(timeNow.Year, timeNow.Month, timeNow.Day);

        return ((newDate - pastDate).Days >= 1) ? true : false;
    }

    public void ReduceDailyMissionLeftChallengeCount()
    {
        // When the count reaches zero or below, the current stage is marked expired.
        userInfo.userDailyMissionInfo.leftChallengeCount--;

        if (userInfo.userDailyMissionInfo.leftChallengeCount <= 0)
        {
            UpdateExpiredDailyMissionStage();
        }
    }

    public void UpdateExpiredDailyMissionStage()
    {
        // Keeps each stage id in the expired list at most once.
        if (IsExpiredDailyMissionStage() == false)
        {
            userInfo.userDailyMissionInfo.expiredDailyMissionList.Add(userInfo.userDailyMissionInfo.challengingStageId);
        }
    }

    public bool IsExpiredDailyMissionStage()
    {
        return userInfo.userDailyMissionInfo.expiredDailyMissionList.Contains(userInfo.userDailyMissionInfo.challengingStageId);
    }

    public int GetChallengingDailyMissionStageId()
    {
        return userInfo.userDailyMissionInfo.challengingStageId;
    }

    public void AddChef(int id)
    {
        // The chef list is kept free of duplicates, so its count matches the ChefCount reward
        // condition.
        if (!DidAlreadyGetChef(id))
        {
            userInfo.chefList.Add(id);
        }
    }

    public int GetUserChefCount()
    {
        return userInfo.chefList.Count;
    }

    public bool DidAlreadyGetChef(int id)
    {
        return userInfo.chefList.Contains(id);
    }

    public void BuyPremiumPackage()
    {
        userInfo.premiumPackageBuy = true;
        userInfo.coinAmount += Common.premiumPackageCoinAmount;
        // The package items go through AddUserItemInfos, so mismatched id and amount arrays add no
        // items. Nothing is saved here.
        AddUserItemInfos(Common.premiumPackageItemIds, Common.premiumPackageItemAmount);
    }

    void SetUserInfoDebug()
    {
    }

    public void ForceOpenAllRecipes()
    {
        // Sets a fixed total and rebuilds the recipe list with 3 stars on every recipe. Each entry
        // also goes into newAddedRecipes through AddRecipe.
        userInfo.totalStarAmount = 300;
        userInfo.userRecipeInfos.Clear();
        foreach (RecipeInfo recipeInfo in MasterDataManager.Instance.GetRecipeInfos().recipeInfos)
        {
            UserRecipeInfo newRecipeInfo = new UserRecipeInfo();
            newRecipeInfo.recipeId = recipeInfo.recipeIndex;
            newRecipeInfo.starAmount = 3;
            newRecipeInfo.recipeLevel = recipeInfo.difficulty;
            AddRecipe(newRecipeInfo);
        }
    }

    public void ForceGetAllChef()
    {
        // AddChef skips chefs already owned.
        foreach (ChefInfo chefInfo in MasterDataManager.Instance.GetChefInfos().chefInfos)
        {
            AddChef(chefInfo.id);
        }
    }
}

/// <summary>
/// The root object stored as JSON. Its lists and nested blocks are created empty, so a new record
/// never holds null collections.
/// </summary>
public class UserInfo
{
    public int coinAmount;
    public int eggAmount;
    public int totalStarAmount;
    public int totalScore;
    public int maxComboCount;
    public int maxSameTimeDestroyCount;
    public int totalTrashDestroyCount;
    public int totalPlayTime;
    public string skipAppVersion;
    /// <summary>
    /// Compared when merging with server data, where the higher count wins.
    /// </summary>
    public int saveCount;
    public bool installConfirm;
    public bool premiumPackageBuy;
    public int hunterPlayCount;
    public int hunterClearCount;

    /// <summary>
    /// An entry exists once a recipe is unlocked, and starAmount holds the best result.
    /// </summary>
    public List<UserRecipeInfo> userRecipeInfos = new List<UserRecipeInfo>();
    public List<UserItemInfo> userItems = new List<UserItemInfo>();
    public UserOptionInfo userOptionInfo = new UserOptionInfo();
    public UserHunterModeInfo userHunterModeInfo = new UserHunterModeInfo();
    public List<string> shownExplainList = new List<string>();

    public List<UserRewardInfo> userRewardInfos = new List<UserRewardInfo>();

    public UserDailyMissionInfo userDailyMissionInfo = new UserDailyMissionInfo();

    public List<int> chefList = new List<int>();
}

[System.Serializable]
public class UserRecipeInfo
{
    /// <summary>
    /// Matches recipeIndex in the master recipe table.
    /// </summary>
    public int recipeId;
    /// <summary>
    /// Zero means unlocked but not cleared.
    /// </summary>
    public int starAmount;
    /// <summary>
    /// Copied from the master difficulty and used to choose the hunter's recipe.
    /// </summary>
    public int recipeLevel;
}

[System.Serializable]
public class UserItemInfo
{
    public int itemId;
    public int amount;
}

[System.Serializable]
public class UserOptionInfo
{
    public bool playBGM;
    public bool playSE;
    public LanguageType selectedLanguage;
}

[System.Serializable]
public class UserHunterModeInfo
{
    [HideInInspector]
    public bool hunterAppear; // 헌터가 등장하였는지 여부
    [HideInInspector]
    public bool clear;
    /// <summary>
    /// Zero or less means no hunter is active for challenge checks.
    /// </summary>
    public int currentHunterId;
    public int hunterModeRecipeId;
    public int leftChallengeCount;
    /// <summary>
    /// Compared with a roll from 1 to 100 in ShouldMakeHunterAppear.
    /// </summary>
    public int hunterAppearPercentage;
    /// <summary>
    /// An invariant-culture time string read back by ParseSavedTime.
    /// </summary>
    public string hunterAppearTime;
}

[System.Serializable]
public class UserRewardInfo
{
    public int rewardId;
    /// <summary>
    /// Set once the reward has been paid out; it is checked before every grant.
    /// </summary>
    public bool alreadyGot;
    /// <summary>
    /// Set to true when the condition is met and not reset in this class.
    /// </summary>
    public bool canGet;
}
