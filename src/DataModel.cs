/*
 * Declares the data shapes for login, withdrawal rules, coin discount and token rules, per-user
 * withdrawal progress, game status updates and fetched resources. They are classes of public
 * fields marked [Serializable] so serializers can fill them, and most share the memberless
 * BaseResponseModel base. Only WithdrawListInfoModel and ResourceModel carry behavior: the first
 * adjusts per-level usage counters after a withdrawal, and the second turns raw bytes into text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

#region 登陆网络借口返回数据
public class BaseResponseModel
{
}

[Serializable]
public class WXLoginModel
{
    public string avatarUrl;
    public string nickName;
    public string token;
    public int userId;
    public int withdrawCoin;
    public int withdrawPrice;
}

[Serializable]
public class WithdrawRuleModel: BaseResponseModel
{
    public string appId;
    public string createdAt;
    public int dayLimitNum;
    public string notes;
    public int status;
    public int tokenId;
    public string tokenName;
    public long updatedAt;
    public int withdrawId;
    /// <summary>
    /// Kept in list order; MePanel builds one selectable item per entry and preselects index 0, so
    /// the panel needs at least one entry here.
    /// </summary>
    public List<WithdrawLevelItemModel> withdrawLevelModelList;
    public string withdrawName;
}

[Serializable]
public class WithdrawLevelItemModel : BaseResponseModel
{
    public int dayLimitNum;
    public int levelId;
    public float price;
    public int totalLimitNum;
}

[Serializable]
public class CoinDiscountRuleModel : BaseResponseModel
{
    public string appId;
    public List<CoinDiscountItemModel> coinDiscountModelList;
    public long createdAt;
    public int decimalNum;
    public int initMaxCoin;
    public int initMinCoin;
    public List<string> postIdList;
    public string notes;
    public string postIdName;
    public int ruleId;
    public string ruleName;
    public int status;
    public int tokenId;
    public string tokenName;
    public long updatedAt;
}

[Serializable]
public class CoinDiscountItemModel : BaseResponseModel
{
    public int coinNum;
    public float discount;
}

[Serializable]
public class TokenRuleModel : BaseResponseModel
{
    public string appId;
    public long createdAt;
    public int exchangeCoin;
    public string notes;
    public int sortNum;
    public int status;
    public int tokenId;
    public string tokenName;
    public long updatedAt;
}
[Serializable]
public class LevelUseInfo {
    public int dayUseNum;
    public int totalUseNum;
}
[Serializable]
public class WithdrawListInfoModel
{
    public float coin;
    public int dayUseNum;
    public float historyTotalCoin;
    /// <summary>
    /// Keyed by int; UpLevelUseInfoSize only touches key 0.
    /// </summary>
    public Dictionary<int, LevelUseInfo> levelUseInfo;
    public int price;
    public int tokenId;
    public float withdrawCoin;
    public int withdrawId;
    public int withdrawPrice;


    /// <summary>
    /// Starts with an empty, non-null levelUseInfo map; the other fields not set here keep their
    /// defaults.
    /// </summary>
    public WithdrawListInfoModel()
    {
        this.coin = 0;
        this.price = 0;
        this.levelUseInfo = new Dictionary<int, LevelUseInfo>();
        this.historyTotalCoin = 0;
    }
    /// <summary>
    /// Subtracts size from both counters of the key 0 entry, so a negative size raises them:
    /// passing -1 turns dayUseNum 2 into 3. Key 0 must exist, or the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public void UpLevelUseInfoSize(int size) {
        levelUseInfo[0].dayUseNum -= size;
        levelUseInfo[0].totalUseNum -= size;
    }
}

[Serializable]
public class UpdateGameStatusModel :BaseResponseModel
{
    public string tokenId;
    public string userId;
    public string data;
    
    /// <summary>
    /// The codes are static strings, not readonly, so any code can reassign them for the whole
    /// process.
    /// </summary>
    public static class EGameStatusType
    {
        public static string CUR_QUESTION_NUMBER = "200";
        public static string CUR_CORRECT_SIZE = "202";
        public static string CUR_CONTINUOUS_CORRECT_SIZE = "203";
        public static string CUR_LUCKY_DRAW_SIZE = "204";
        public static string UN_DRAW_LUCKY_DRAW_SIZE_LEVEL = "205";
        public static string CUR_LUCKY_DRAW_SZIE_LEVEL = "206";
        public static string DAILY_CORRECT_SIZE = "207";
        public static string DAILY_WITHDRAW_FINISH_1 = "208";
        public static string DAILY_WITHDRAW_FINISH_2 = "209";

        public static string IS_FIRST_SHOW_PRIVATE = "300";
        public static string TASK_ITEM_STATUS = "400";
    }
}

[Serializable]
public class ResourceModel : BaseResponseModel
{
    public string resPath;
    public byte[] content;
    
    /// <summary>
    /// A null content yields an empty string. Otherwise the bytes are decoded with
    /// Encoding.Default, whose code page depends on the runtime, so non-ASCII text reads correctly
    /// only if it was written in that same encoding.
    /// </summary>
    public string GetContentStr()
    {
        if (content == null)
        {
            return "";
        }
        
        return System.Text.Encoding.Default.GetString(content);
    }
}

#endregion
