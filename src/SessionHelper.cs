/*
 * Holds the session state shared across the game as a Singleton: the user, game progress, raw
 * configuration data, the main and tab panels, and the listener lists given to User and GameData
 * at construction. LoadLocalData restores the WeChat login model from PlayerPrefs. LoadData loads
 * the configuration and, on success, recomputes the player level before calling back. Reward,
 * level and withdrawal calculations read rule tables from RawData. The balance and withdrawal
 * methods call NetworkMgr and then refresh User.WithdrawOneInfoModel with a second request before
 * reporting.
 */
using System.Collections.Generic;
using UnityEngine;
using PTGame.UIExtensions;
using System;

public class SessionHelper : Singleton<SessionHelper>
{
    /// <summary>
    /// The same list instances are handed to User and GameData in the constructor, and the Add and
    /// Remove methods change them in place rather than replacing them.
    /// </summary>
    protected List<IUser> mUserListeners;
    protected List<IGameData> mGameDataListeners;

    protected User mUser;
    protected GameData mGameData;
    protected RawData mRawData;
   
    protected GameTabPanel mGameTabPanel;
    protected Main mMain;

    protected bool mIsFirstPrivate;

    public SessionHelper()
    {
        mUserListeners = new List<IUser>();
        mGameDataListeners = new List<IGameData>();

        SetIsFirstPrivate(false);

        mUser = new User(mUserListeners);
        mGameData = new GameData(mGameDataListeners);
        mRawData = new RawData();
    }

    protected void InitDev()
    {
        PlayerPrefs.SetString("dtwzq_token", Consts.Token);
        PlayerPrefs.SetInt("dtwzq_userid", Consts.UserId);
        PlayerPrefs.SetString("dtwzq_user_icon", "https://avatar.example/test/132");
        PlayerPrefs.SetString("dtwzq_user_name", "Test");
    }

    public void LoadLocalData()
    {
        WXLoginModel wXLoginModel = new WXLoginModel();
        // Missing keys fall back to userId -1 and empty strings, so a first launch still produces
        // a model, with userId -1.
        wXLoginModel.userId = PlayerPrefs.GetInt("dtwzq_userid", -1);
        wXLoginModel.avatarUrl = PlayerPrefs.GetString("dtwzq_user_icon", "");
        wXLoginModel.token = PlayerPrefs.GetString("dtwzq_token", "");
        wXLoginModel.nickName = PlayerPrefs.GetString("dtwzq_user_name", "");

        Debug.Log("11111111111111111111111111 SessionHelper:LoadLocalData userId:" + wXLoginModel.userId + " ,nickName:" + wXLoginModel.nickName);
        Singleton<SessionHelper>.singleton.User.WXLoginModel = wXLoginModel;
    }

    public void LoadData(Action<bool> finishCallback)
    {
        // UpdatePlayerLevel needs RawData's level table, so it runs only after a successful load;
        // finishCallback receives the same success flag in either case.
        mRawData.Load((bool isSuccess) =>
        {
            if (isSuccess)
            {
                UpdatePlayerLevel();
            }
            finishCallback?.Invoke(isSuccess);
        });

        Debug.Log("SessionHelper finish init");
    }
    
    public Main Main
    {
        get
        {
            return mMain;
        }
        set
        {
            mMain = value;
        }
    }
    
    public GameTabPanel GameTabPanel
    {
        get
        {
            return mGameTabPanel;
        }
        set
        {
            mGameTabPanel = value;
        }
    }
    
    public User User
    {
        get
        {
            return mUser;
        }
        set
        {
            mUser = value;
        }
    }

    public GameData GameData
    {
        get
        {
            return mGameData;
        }
    }

    public RawData RawData
    {
        get
        {
            return mRawData;
        }
    }

    public void AddUserListener(IUser user)
    {
        mUserListeners.Add(user);
    }

    public void RemoveUserListener(IUser user)
    {
        mUserListeners.Remove(user);
    }

    public void AddGameDataListener(IGameData gameData)
    {
        mGameDataListeners.Add(gameData);
    }

    public void RemoveGameDataListener(IGameData gameData)
    {
        mGameDataListeners.Remove(gameData);
    }

    public void DoWithdraw()
    {
        // Only warns when too few questions have been answered: a size of 7 against a level of 10
        // shows a toast saying 3 are still needed.
        if (Singleton<SessionHelper>.singleton.GameData.CurLuckyDrawSize < Singleton<SessionHelper>.singleton.GameData.CurLuckyDrawSizeLevel)
        {
            ToastManager.GetInstance().CreatToast(string.Format("还差{0}道题,即可提现", Singleton<SessionHelper>.singleton.GameData.CurLuckyDrawSizeLevel - Singleton<SessionHelper>.singleton.GameData.CurLuckyDrawSize));
        }
    }

    public void SetIsFirstPrivate(bool isFirst)
    {
        mIsFirstPrivate = isFirst;
    }

    public bool IsFirstPrivate()
    {
        return mIsFirstPrivate;
    }

    public void RenderGraphic(Transform progressTrans)
    {
        Color color;
        // Each color is applied only if its hex string parses. Both child paths must exist under
        // progressTrans, or Find returns null and GetComponent throws.
        if (ColorUtility.TryParseHtmlString("#C8E4DC", out color))
        {
            PTRoundRectGraphic backgroundGraphic = progressTrans.Find("view_process/slider/Background").GetComponent<PTRoundRectGraphic>();
            backgroundGraphic.color = color;
            backgroundGraphic._cornerArea = 0.5f;
        }
        if (ColorUtility.TryParseHtmlString("#359479", out color))
        {
            PTRoundRectGraphic fillGraphic = progressTrans.Find("view_process/slider/Fill Area/Fill").GetComponent<PTRoundRectGraphic>();
            fillGraphic.color = color;
            fillGraphic._cornerArea = 0.5f;
        }
    }

    public WithdrawLevelItemModel CalNextCustomWithdrawSize(float querySize)
    {
        WithdrawLevelItemModel withdrawLevelItemModel = null;
        WithdrawRuleModel withdrawRuleModel = RawData.GetWithdrawRuleModel();
        for (int i = 0; i < withdrawRuleModel.withdrawLevelModelList.Count; ++i)
        {
            // Returns the first tier whose price is at least querySize, so with prices 0.3, 1 and
            // 5, a query of 0.8 returns the 1 tier. A query above every price returns null.
            // Treating the result as the "next" tier relies on ascending price order.
            if (querySize <= withdrawRuleModel.withdrawLevelModelList[i].price)
            {
                withdrawLevelItemModel = withdrawRuleModel.withdrawLevelModelList[i];
                break;
            }
        }
        return withdrawLevelItemModel;
    }

    public WithdrawLevelItemModel GetWithdrawLevelItemModel(float price)
    {
        WithdrawLevelItemModel withdrawLevelItemModel = null;
        WithdrawRuleModel withdrawRuleModel = RawData.GetWithdrawRuleModel();
        for (int i = 0; i < withdrawRuleModel.withdrawLevelModelList.Count; ++i)
        {
            // Exact float equality; the result is null unless some tier's price matches exactly.
            if (price == withdrawRuleModel.withdrawLevelModelList[i].price)
            {
                withdrawLevelItemModel = withdrawRuleModel.withdrawLevelModelList[i];
                break;
            }
        }
        return withdrawLevelItemModel;
    }

    public int UpdatePlayerLevel()
    {
        var customPlayerLevelData = RawData.GetPlayerLevelData();
        for (int i = 0; i < customPlayerLevelData.Count; ++i)
        {
            // Takes the first level whose questionSize is at least CurCorrectSize: thresholds 10,
            // 30 and 60 with 25 correct give the level at 30. If the count exceeds every
            // threshold, UserLV keeps its previous value.
            if (customPlayerLevelData[i].questionSize >= GameData.CurCorrectSize)
            {
                User.UserLV = customPlayerLevelData[i].level;
                break;
            }
        }

        return User.UserLV;
    }

    public float CalNormalSuccessRewardSize(string postId, bool isAdReward)
    {
        var normalLevelRewardSize = CalNormalLevelRewardSize(postId);

        var continueCorrectRewardSize = 0;

        var totalAddSize = normalLevelRewardSize + continueCorrectRewardSize;
        Debug.Log("SessionHelper:CalNormalSuccessRewardSize postId:" + postId + ", totalAddSize:" + totalAddSize + ", normalLevelRewardSize:" + normalLevelRewardSize + ", continueCorrectRewardSize:" + continueCorrectRewardSize);
        return totalAddSize;
    }

    public float CalContinueCorrectRewardSize(bool isAdReward)
    {
        // Chooses the doubled or plain continue-correct position id, then reuses the base-reward
        // calculation with that id's discount rule.
        return CalNormalLevelRewardSize(isAdReward ? Consts.GAME_POST_IDS.DOUBLE_ANSWER_CONTINUE_CORRECT_REWARD : Consts.GAME_POST_IDS.ANSWER_CONTINUE_CORRECT_REWARD);
    }

    public float CalNormalLevelRewardSize(string postId)
    {
        var discountRule = Singleton<SessionHelper>.singleton.RawData.GetCoinDiscountRuleModel(postId);
        var curTotalCoin = Singleton<SessionHelper>.singleton.User.WithdrawOneInfoModel.historyTotalCoin;
        var discountPercent = -1.0f;
        for (int i = 0; i < discountRule.coinDiscountModelList.Count; ++i)
        {
            // Finds the first tier whose coinNum exceeds the lifetime total and takes the discount
            // of the tier before it. With coinNum 0, 1000 and 5000 and discounts 100, 80 and 50, a
            // total of 2000 stops at 5000 and takes 80. A total of 0, or one below the first tier,
            // gives 100.
            if (discountRule.coinDiscountModelList[i].coinNum > curTotalCoin || curTotalCoin == 0)
            {
                if (i == 0)
                {
                    discountPercent = 100;
                    break;
                }
                discountPercent = discountRule.coinDiscountModelList[i-1].discount;
                break;
            }
        }
        // If the total is at or above every tier's coinNum, the last tier's discount applies; an
        // empty list means no discount.
        if (discountPercent == -1)
        {
            if (discountRule.coinDiscountModelList.Count != 0)
            {
                discountPercent = discountRule.coinDiscountModelList[discountRule.coinDiscountModelList.Count - 1].discount;
            }
            else
            {
                discountPercent = 100;
            }
        }

        // Discounts are percentages, so 80 becomes 0.8.
        discountPercent /= 100;

        // Draws on a scaled range to respect decimalNum: with decimalNum 2, min 0.5, max 1.2 and
        // 80%, the draw runs from 40 to 96, is divided by 100 to give 0.40 to 0.96, and is rounded
        // to two places.
        var decimalNum = (int)Math.Pow(10, discountRule.decimalNum);
        var minCoin = discountRule.initMinCoin * discountPercent;
        var maxCoin = discountRule.initMaxCoin * discountPercent;
        var randomNormalReward = UnityEngine.Random.Range(minCoin * decimalNum, maxCoin * decimalNum);
        randomNormalReward /= decimalNum;
        var resultSize = (float)System.Math.Round(randomNormalReward, discountRule.decimalNum);
        Debug.Log("SessionHelper:CalNormalLevelRewardSize curTotalCoin:" + curTotalCoin + " resultSize:" + resultSize + " randomNormalReward:" + randomNormalReward + " ,discountPercent:" + discountPercent + 
            " initMinCoin:" + discountRule.initMinCoin + ", initMaxCoin:" + discountRule.initMaxCoin + " postId:" + postId + " decimalNum:" + discountRule.decimalNum + " minCoin:" + minCoin + " maxCoin:" + maxCoin);
        return resultSize;
    }

    /// <summary>
    /// Records the coin change, then refetches withdraw info before reporting the balance. A
    /// failure in either step reports false, including a failed refetch after the coin record has
    /// already succeeded.
    /// </summary>
    public void UpUserBalance(float size, string gamePosId, bool isAdReward, long videoLogId, string videoTimestamp, Action<bool, int> finishCallback)
    {
        NetworkMgr.GetIns().DoAccountCoinRecord(size, gamePosId, isAdReward, videoLogId, videoTimestamp, (HttpUtils.HttpResponse<float> response) => {
            if (response.Code == 0)
            {
                NetworkMgr.GetIns().DoWithdrawInfoOne(Consts.TokenID, (HttpUtils.HttpResponse<WithdrawListInfoModel> wResponse) =>
                {
                    if (wResponse != null && wResponse.Data != null && wResponse.Code == 0)
                    {
                        User.WithdrawOneInfoModel = wResponse.Data;
                        finishCallback?.Invoke(true, User.UserBalance);
                    }
                    else
                    {
                        finishCallback?.Invoke(false, User.UserBalance);
                    }
                });
            }
            else
            {
                finishCallback?.Invoke(false, User.UserBalance);
                Debug.LogError("增加货币失败，请稍后重试");
            }
        });
    }

    public void AccountWithdrawApply(int levelId, Action<bool, string> finishCallback)
    {
        NetworkMgr
            .GetIns()
            .DoAccountWithdrawApply(levelId, Singleton<SessionHelper>.singleton.RawData.GetWithdrawRuleModel().withdrawId,
            (HttpUtils.HttpResponse<object> response) =>
            {
                if (response == null || response.Code != 0)
                {
                    finishCallback?.Invoke(false, "");
                }
                else
                {
                    // Data is untyped; its ToString becomes the returned id, or an empty string if
                    // Data is absent.
                    var withdrawId = (response.Data != null ? response.Data.ToString() : "");
                    NetworkMgr.GetIns().DoWithdrawInfoOne(Consts.TokenID,
                        (HttpUtils.HttpResponse<WithdrawListInfoModel> wResponse) =>
                        {
                            if (wResponse != null && wResponse.Data != null && wResponse.Code == 0)
                            {
                                User.WithdrawOneInfoModel = wResponse.Data;
                            }

                            // Success is reported even if the refetch fails, because the apply
                            // request itself succeeded; only the local model is left as it was.
                            finishCallback?.Invoke(true, withdrawId);
                        });
                }
            });
    }

    public void RequestWithdrawInfoOne(Action<bool, HttpUtils.HttpResponse<WithdrawListInfoModel>> finishCallback)
    {
        NetworkMgr.GetIns().DoWithdrawInfoOne(Consts.TokenID,
            (HttpUtils.HttpResponse<WithdrawListInfoModel> response) =>
            {
                if (response != null && response.Code == 0)
                {
                    User.WithdrawOneInfoModel = response.Data;
                    finishCallback?.Invoke(true, response);
                }
                else
                {
                    // On failure the model is replaced with an empty one that has zero coin, zero
                    // price and an empty level map, so later reads find a model. On success Data
                    // is stored even if it is null.
                    User.WithdrawOneInfoModel = new WithdrawListInfoModel();
                    User.WithdrawOneInfoModel.coin = 0;
                    User.WithdrawOneInfoModel.price = 0;
                    User.WithdrawOneInfoModel.levelUseInfo = new Dictionary<int, LevelUseInfo>();
                    finishCallback?.Invoke(false, response);
                }
            });
    }
    

    public float CalContinueCorrectRewardSize(int continueCorrectSize)
    {
        var rule = RawData.GetContinueCorrectAwardData();
        for (int i = 0; i < rule.Count; ++i)
        {
            // Bounds are inclusive and the first matching range wins: ranges 3–5 and 6–10 give the
            // 6–10 reward for 6. No match gives 0.
            if (rule[i].questionMinSize <= continueCorrectSize && rule[i].questionMaxSize >= continueCorrectSize)
            {
                return rule[i].rewardSize;
            }
        }
        return 0;
    }

    public float CashConvertToCoin(float cashSize)
    {
        // Linear conversion: an exchangeCoin of 10000 turns 0.3 cash into 3000 coins.
        return RawData.GetTokenRuleModel().exchangeCoin * cashSize;
    }
}
