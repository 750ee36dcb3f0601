/*
 * Wraps the game's backend calls in a lazily created singleton that sends form requests through
 * HttpUtils. Each public request method builds its own field dictionary and picks the string
 * passed as the first argument: the shared Consts.AES_KEY for login, rule lists and logic-server
 * calls, or the session token for account, video and withdraw calls. It then hands these to
 * SendPost or SendGet. Both funnel into Send, which adds a second dictionary of common fields read
 * from the current SessionHelper session and then calls HttpUtils.Post or Get. Callbacks run after
 * the response is logged, but DoWXLogin first saves login data to PlayerPrefs and QueryGameStatus
 * first writes game progress into SessionHelper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using LitJson;
using UnityEngine.Serialization;
using Newtonsoft.Json;

public class NetworkMgr
{
    /// <summary>
    /// The single instance, created on the first GetIns call and not replaced afterwards.
    /// </summary>
    private static NetworkMgr mIns;

    /// <summary>
    /// Private, so GetIns is the only way to obtain an instance.
    /// </summary>
    private NetworkMgr()
    {
    }

    public static NetworkMgr GetIns()
    {
        // Lazy creation: Init runs once, right after construction and before the instance is
        // returned, so the HttpUtils base URL is set before any request method can run.
        if (mIns == null)
        {
            mIns = new NetworkMgr();
            mIns.Init();
        }

        return mIns;
    }

    private void Init()
    {
        // Sets the base URL on the shared HttpUtils instance. Requests sent with a null svrUrl
        // carry no other server address, while the logic-server calls pass Consts.SERVER_LOGIC_URL
        // explicitly.
        HttpUtils.instance.SetBaseUrl(Consts.ZT_SERVER_URL);
    }

    /// <summary>
    /// 微信登录
    /// </summary>
    public void DoWXLogin(string code, Action<HttpUtils.HttpResponse<WXLoginModel>> callback)
    {
        Dictionary<string, string> pars = new Dictionary<string, string>();
        {
            pars.Add("appId", Consts.AppId);
            pars.Add("channal", "android");
            pars.Add("code", code);
            pars.Add("imei", PlatformWrapper.GetIns().GetImei());
            pars.Add("mac", PlatformWrapper.GetIns().GetMac());
            pars.Add("oaid", "string");
            pars.Add("system", PlatformWrapper.GetIns().GetSystemInfoOS());
            pars.Add("version", PlatformWrapper.GetIns().GetAppVersion());
        }
        // Uses Consts.AES_KEY as the key argument. Send still adds userId and token from whatever
        // WXLoginModel the session holds at this moment.
        SendPost<WXLoginModel>(Consts.AES_KEY, "/api/syn/miniGame/user/wxLogin", pars, (response) =>
        {
            Debug.Log("NetworkMgr DoWXLogin response:" + response);
            // Only a non-null response with Code 0 counts as success. On success the token, user
            // id, avatar URL and nickname are written to PlayerPrefs before the callback runs, so
            // the callback can read them back. Any other outcome skips storage, but the callback
            // is still invoked, possibly with null.
            if (response != null && response.Code == 0)
            {
                PlayerPrefs.SetString("dtwzq_token", response.Data.token);
                PlayerPrefs.SetInt("dtwzq_userid", response.Data.userId);
                PlayerPrefs.SetString("dtwzq_user_icon", response.Data.avatarUrl);
                PlayerPrefs.SetString("dtwzq_user_name", response.Data.nickName);
                Debug.Log("222222222222222222222>NetworkMgr userId:" + response.Data.userId.ToString() + ", localUserId:" +
                          PlayerPrefs.GetInt("dtwzq_userid", 0));
            }
            callback?.Invoke(response);
        });
    }


    /// <summary>
    /// 获取用户信息
    /// </summary>
    public void DoGetUserInfo(Action<HttpUtils.HttpResponse<WXLoginModel>> callback)
    {
        Dictionary<string, string> pars = new Dictionary<string, string>();
        // A GET with an empty form: the request carries only the token key argument and the common
        // fields Send adds. Reading WXLoginModel.token throws if the session has no WXLoginModel.
        SendGet<WXLoginModel>(Singleton<SessionHelper>.singleton.User.WXLoginModel.token, "/api/syn/miniGame/user/info", pars, (response) =>
        {
            Debug.Log("NetworkMgr DoGetUserInfo response:" + response);
            callback?.Invoke(response);
        });
    }
    
    /// <summary>
    /// 用户账户记录
    /// </summary>
    public void DoAccountCoinRecord(float coinNum, string gamePosId, Action<HttpUtils.HttpResponse<float>> callback)
    {
        // Overload for rewards not earned through an ad. It passes false, -1 and "", so eventType
        // is sent as "-1", videoLogId as "-1" and videoTimestamp as an empty string, never null.
        DoAccountCoinRecord(coinNum, gamePosId, false, -1, "", callback);
    } 
    
    /// <summary>
    /// 用户账户记录
    /// </summary>
    /// <param name="coinNum">金币数量</param>
    /// <param name="gamePosId">位置ID</param>
    /// <param name="isAdByEncourage">是否是广告激励获取</param>
    /// <param name="videoLogId">广告视频日志ID</param>
    /// <param name="videoTimestamp">广告视频时间戳</param>
    public void DoAccountCoinRecord(float coinNum, string gamePosId, bool isAdByEncourage, long videoLogId, string videoTimestamp, Action<HttpUtils.HttpResponse<float>> callback)
    {
        // Resolved before the form is built. If GetCoinDiscountRuleModel returns null for this
        // gamePosId, reading ruleId throws and no request is sent.
        int coinRuleId = Singleton<SessionHelper>.singleton.RawData.GetCoinDiscountRuleModel(gamePosId).ruleId;

        Dictionary<string, string> pars = new Dictionary<string, string>();
        {
            pars.Add("appId", Consts.AppId);
            pars.Add("coinNum", coinNum.ToString());
            pars.Add("coinRuleId", coinRuleId.ToString());
            pars.Add("current", "1");
            // Sent as "1" for an ad-incentive reward and "-1" otherwise. For example, the short
            // overload always produces "-1".
            pars.Add("eventType", (isAdByEncourage ? 1 : -1).ToString());
            // A null gamePosId becomes an empty string here, although the raw value was already
            // used for the rule lookup above.
            pars.Add("gamePosId", gamePosId ?? "");
            pars.Add("pageSize", "20");
            pars.Add("timeStamp", Tools.GetTimeStamp());
            pars.Add("total", "0");
            pars.Add("tpg", "0");
            // userId and token repeat the common fields Send adds, both read from WXLoginModel. A
            // null token is sent as an empty string.
            pars.Add("userId", Singleton<SessionHelper>.singleton.User.WXLoginModel.userId.ToString());
            pars.Add("token", Singleton<SessionHelper>.singleton.User.WXLoginModel.token ?? "");
            pars.Add("videoLogId", videoLogId.ToString());
            // Unlike the other string fields, videoTimestamp has no ?? "" fallback here, so a null is
            // added as it stands.
            pars.Add("videoTimestamp", videoTimestamp);
        }

        // The payload is typed as a single float, which callers read from response.Data.
        SendPost<float>(Singleton<SessionHelper>.singleton.User.WXLoginModel.token, "/api/syn/miniGame/account/coin/record", pars, (response) =>
        {
            Debug.Log("NetworkMgr DoWXLogin response:" + response);
            callback?.Invoke(response);
        });
    }

    /// <summary>
    /// 用户账户提现申请
    /// </summary>
    public void DoAccountWithdrawApply(int levelId, int withdrawId, Action<HttpUtils.HttpResponse<object>> callback)
    {
        Dictionary<string, string> pars = new Dictionary<string, string>();
        {
            pars.Add("appId", Consts.AppId);
            pars.Add("current", "1");
            pars.Add("levelId", levelId.ToString());
            pars.Add("pageSize", "20");
            pars.Add("timeStamp", Tools.GetTimeStamp());
            pars.Add("total", "0");
            pars.Add("tpg", "0");
            // userId comes from User.UserId here, while Send's common userId comes from
            // WXLoginModel.userId; these are separate session members.
            pars.Add("userId", Singleton<SessionHelper>.singleton.User.UserId.ToString());
            pars.Add("withdrawId", withdrawId.ToString());
        }
        // The result type is object, so the callback gets no typed payload and callers check Code
        // instead.
        SendPost<object>(Singleton<SessionHelper>.singleton.User.WXLoginModel.token, "/api/syn/miniGame/account/withdraw/apply", pars, (response) =>
        {
            Debug.Log("NetworkMgr DoWXLogin response:" + response);
            callback?.Invoke(response);
        });
    }
    
    /// <summary>
    /// 获取金币规则
    /// </summary>
    public void DoGetCoinRule(Action<HttpUtils.HttpResponse<List<CoinDiscountRuleModel>>> callback)
    {
        Dictionary<string, string> pars = new Dictionary<string, string>();
        {
            pars.Add("appId", Consts.AppId);
            pars.Add("current", "0");
            pars.Add("pageSize", "20");
            pars.Add("total", "0");
            pars.Add("tpg", "0");
            pars.Add("userId", Singleton<SessionHelper>.singleton.User.UserId.ToString());
        }

        // Rule lists pass the shared AES key, not the session token, as the key argument.
        SendPost<List<CoinDiscountRuleModel>>(Consts.AES_KEY, "/api/syn/miniGame/coinRule/list", pars, (response) =>
        {
            Debug.Log("NetworkMgr DoWXLogin response:" + response);
            callback?.Invoke(response);
        });
    }

    /// <summary>
    /// 获取代币规则
    /// </summary>
    public void DoGetTokenRule(Action<HttpUtils.HttpResponse<List<TokenRuleModel>>> callback)
    {
        Dictionary<string, string> pars = new Dictionary<string, string>();
        {
            pars.Add("appId", Consts.AppId);
            pars.Add("current", "0");
            pars.Add("pageSize", "20");
            pars.Add("tokenId", "");
            pars.Add("tokenName", "");
            pars.Add("userId", Singleton<SessionHelper>.singleton.User.UserId.ToString());
        }
        SendPost<List<TokenRuleModel>>(Consts.AES_KEY, "/api/syn/miniGame/token/list", pars, (response) =>
        {
            Debug.Log("NetworkMgr DoWXLogin response:" + response);
            callback?.Invoke(response);
        });
    }
    
    /// <summary>
    /// 获取可提现列表
    /// </summary>
    public void DoGetWithdrawRule(Action<HttpUtils.HttpResponse<List<WithdrawRuleModel>>> callback)
    {
        Dictionary<string, string> pars = new Dictionary<string, string>();
        {
            pars.Add("appId", Consts.AppId);
            pars.Add("current", "0");
            pars.Add("pageSize", "20");
            // status is fixed at "1". No userId is added to this form, so the only user id in the
            // request is Send's common field.
            pars.Add("status", "1");
            pars.Add("withdrawId", "");
            pars.Add("withdrawName", "");
        }
        SendPost<List<WithdrawRuleModel>>(Consts.AES_KEY, "/api/syn/miniGame/withdrawRule/list", pars, (response) =>
        {
            Debug.Log("NetworkMgr DoWXLogin response:" + response);
            callback?.Invoke(response);
        });
    }

    /// <summary>
    /// 视频广告开始记录上报
    /// </summary>
    public void DoVideoRecordStart(long videoLogId, string videoTimestamp, Action<HttpUtils.HttpResponse<BaseResponseModel>> callback)
    {
        // Takes the same videoLogId and videoTimestamp that the full DoAccountCoinRecord overload
        // accepts. Here a null timestamp becomes "", unlike there.
        Dictionary<string, string> pars = new Dictionary<string, string>();
        {
            pars.Add("appId", Consts.AppId);
            pars.Add("current", "0");
            pars.Add("pageSize", "20");
            pars.Add("total", "0");
            pars.Add("tpg", "0");
            pars.Add("userId", Singleton<SessionHelper>.singleton.User.UserId.ToString());
            pars.Add("videoLogId", videoLogId.ToString());
            pars.Add("videoTimestamp", videoTimestamp ?? "");
        }
        SendPost<BaseResponseModel>(Singleton<SessionHelper>.singleton.User.WXLoginModel.token, "/api/syn/miniGame/video/record/start", pars, (response) =>
        {
            Debug.Log("NetworkMgr DoVideoRecordStart response:" + response);
            callback?.Invoke(response);
        });
    }

    /// <summary>
    /// 获取用户-代币-提现信息
    /// </summary>
    public void DoWithdrawInfo(Action<HttpUtils.HttpResponse<List<WithdrawListInfoModel>>> callback)
    {
        Dictionary<string, string> pars = new Dictionary<string, string>();
        {
            pars.Add("appId", Consts.AppId);
            pars.Add("current", "0");
            pars.Add("pageSize", "20");
            pars.Add("total", "0");
            pars.Add("tpg", "0");
            pars.Add("userId", Singleton<SessionHelper>.singleton.User.UserId.ToString());
        }
        // Returns every entry as one List<WithdrawListInfoModel>. DoWithdrawInfoOne below fetches
        // a single entry by tokenId.
        SendPost<List<WithdrawListInfoModel>>(Singleton<SessionHelper>.singleton.User.WXLoginModel.token, "/api/syn/miniGame/user/token/withdrawInfo", pars, (response) =>
        {
            Debug.Log("NetworkMgr DoWithdrawInfo response:" + response);
            callback?.Invoke(response);
        });
    }
    
    /// <summary>
    /// 获取用户-代币-提现信息-单个
    /// </summary>
    public void DoWithdrawInfoOne(int tokenId, Action<HttpUtils.HttpResponse<WithdrawListInfoModel>> callback)
    {
        Dictionary<string, string> pars = new Dictionary<string, string>();
        {
            pars.Add("appId", Consts.AppId);
            pars.Add("current", "0");
            pars.Add("pageSize", "20");
            pars.Add("total", "0");
            pars.Add("tpg", "0");
            pars.Add("userId", Singleton<SessionHelper>.singleton.User.UserId.ToString());
            pars.Add("tokenId", tokenId.ToString());
        }
        // The key argument falls back to "" when the token is null, as it does in
        // QueryWithdrawHistory and WithdrawInfo. The other token-keyed calls pass the token as it
        // stands.
        SendPost<WithdrawListInfoModel>(Singleton<SessionHelper>.singleton.User.WXLoginModel.token ?? "", "/api/syn/miniGame/user/token/withdrawInfo/one", pars, (response) =>
        {
            Debug.Log("NetworkMgr DoWithdrawInfoOne response:" + response);
            callback?.Invoke(response);
        });
    }
    
    /// <summary>
    /// 查询提现历史
    /// </summary>
    public void QueryWithdrawHistory(Action<HttpUtils.HttpResponse<List<CustomWithdrawHistoryData>>> callback)
    {
        Dictionary<string, string> pars = new Dictionary<string, string>();
        {
            pars.Add("appId", Consts.AppId);
            // Only appId and userId are sent; this form has no paging fields.
            pars.Add("userId", Singleton<SessionHelper>.singleton.User.UserId.ToString());
        }
        SendPost<List<CustomWithdrawHistoryData>>(Singleton<SessionHelper>.singleton.User.WXLoginModel.token ?? "", "/api/syn/miniGame/account/withdraw/apply/list", pars, (response) =>
        {
            Debug.Log("NetworkMgr QueryWithdrawHistory response:" + response);
            callback?.Invoke(response);
        });
    }

    /// <summary>
    /// 响应状态信息
    /// </summary>
    public void WithdrawInfo(string withdrawId, int goodId, Action<HttpUtils.HttpResponse<CustomWithdrawHistoryData>> callback)
    {
        Dictionary<string, string> pars = new Dictionary<string, string>();
        {
            pars.Add("appId", Consts.AppId);
            pars.Add("userId", Singleton<SessionHelper>.singleton.User.UserId.ToString());
            pars.Add("goodId", goodId.ToString());
            // payType is fixed at "10". withdrawId has no null fallback, so a null is added to the
            // form as it stands.
            pars.Add("payType", "10");
            pars.Add("withdrawId", withdrawId);
        }
        SendPost<CustomWithdrawHistoryData>(Singleton<SessionHelper>.singleton.User.WXLoginModel.token ?? "", "/api/syn/miniGame/account/withdraw/info", pars, (response) =>
        {
            Debug.Log("NetworkMgr WithdrawInfo response:" + response);
            callback?.Invoke(response);
        });
    }
    
    
    /// <summary>
    /// 更新游戏内状态(存储类型)
    /// </summary>
    public void UpdateGameStatus(Dictionary<string, string> args, Action<HttpUtils.HttpResponse<UpdateGameStatusModel>> callback)
    {
        Dictionary<string, string> pars = new Dictionary<string, string>();
        {
            pars.Add("appId", Consts.AppId);
            // statusType "3" and statusValue "20" are the same on every call; the actual state
            // travels in data.
            pars.Add("statusType", "3");
            pars.Add("statusValue", "20");
            pars.Add("userId", Singleton<SessionHelper>.singleton.User.UserId.ToString());
            // Newtonsoft serializes args into one JSON string. For example, a single entry k→"5"
            // becomes {"k":"5"}, and a null args becomes the text "null".
            pars.Add("data", Newtonsoft.Json.JsonConvert.SerializeObject(args));
        }
        // The trailing Consts.SERVER_LOGIC_URL selects the SendPost overload that names the server
        // explicitly.
        SendPost<UpdateGameStatusModel>(Consts.AES_KEY, "/updateGameStatus", pars, (response) =>
        {
            Debug.Log("NetworkMgr DoWithdrawInfoOne response:" + response);
            callback?.Invoke(response);
        }, Consts.SERVER_LOGIC_URL);
    }
    
    /// <summary>
    /// 查询游戏内状态(存储类型) -- /queryGameStatus
    /// </summary>
    public void QueryGameStatus(List<string> queryKeys, Action<HttpUtils.HttpResponse<UpdateGameStatusModel>> callback)
    {
        // A null list is replaced so that data is serialized as "[]" instead of "null".
        if (queryKeys == null)
        {
            queryKeys = new List<string>();
        }
        Dictionary<string, string> pars = new Dictionary<string, string>();
        {
            // This form carries no appId, but Send's common fields still include one.
            pars.Add("userId", Singleton<SessionHelper>.singleton.User.UserId.ToString());
            pars.Add("data", Newtonsoft.Json.JsonConvert.SerializeObject(queryKeys));
        }
        SendPost<UpdateGameStatusModel>(Consts.AES_KEY, "/queryGameStatus", pars, (response) =>
        {
            // A refused or failed query, or a JSON null, leaves dataDict empty, so the loop is
            // skipped and the callback still runs. A value that does not parse makes Int32.Parse
            // or bool.Parse throw, which ends the loop early and skips the callback.
            Dictionary<string, string> dataDict = response?.Data?.data == null ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Data.data);
            if (dataDict == null) dataDict = new Dictionary<string, string>();
            Debug.Log("NetworkMgr DoWithdrawInfoOne logic dataDict:" + dataDict);
            foreach (KeyValuePair<string, string> pair in dataDict)
            {
                // Each key is compared with the EGameStatusType members in turn and written to the
                // matching GameData field. A key that matches none is ignored. For example, a
                // value "7" under the key equal to CUR_CORRECT_SIZE sets CurCorrectSize to 7.
                if (UpdateGameStatusModel.EGameStatusType.CUR_QUESTION_NUMBER.Equals(pair.Key))
                {
                    Singleton<SessionHelper>.singleton.GameData.CurQuestionNumber = Int32.Parse(pair.Value);
                }
                else if (UpdateGameStatusModel.EGameStatusType.CUR_CORRECT_SIZE.Equals(pair.Key))
                {
                    Singleton<SessionHelper>.singleton.GameData.CurCorrectSize = Int32.Parse(pair.Value);
                }
                else if (UpdateGameStatusModel.EGameStatusType.CUR_CONTINUOUS_CORRECT_SIZE.Equals(pair.Key))
                {
                    Singleton<SessionHelper>.singleton.GameData.CurContinuousCorrectSize = Int32.Parse(pair.Value);
                }
                else if (UpdateGameStatusModel.EGameStatusType.CUR_LUCKY_DRAW_SIZE.Equals(pair.Key))
                {
                    Singleton<SessionHelper>.singleton.GameData.CurLuckyDrawSize = Int32.Parse(pair.Value);
                }
                else if (UpdateGameStatusModel.EGameStatusType.UN_DRAW_LUCKY_DRAW_SIZE_LEVEL.Equals(pair.Key))
                {
                    Singleton<SessionHelper>.singleton.GameData.UnDrawLuckyDrawSizeLevel = Int32.Parse(pair.Value);
                }
                else if (UpdateGameStatusModel.EGameStatusType.CUR_LUCKY_DRAW_SZIE_LEVEL.Equals(pair.Key))
                {
                    Singleton<SessionHelper>.singleton.GameData.CurLuckyDrawSizeLevel = Int32.Parse(pair.Value);
                }
                else if (UpdateGameStatusModel.EGameStatusType.DAILY_CORRECT_SIZE.Equals(pair.Key))
                {
                    Singleton<SessionHelper>.singleton.GameData.DailyCorrectSize = Int32.Parse(pair.Value);
                }
                else if (UpdateGameStatusModel.EGameStatusType.DAILY_WITHDRAW_FINISH_1.Equals(pair.Key))
                {
                    // bool.Parse accepts "true" or "false" in any letter case; any other text
                    // throws.
                    Singleton<SessionHelper>.singleton.GameData.DailyWithdrawFinish1 = bool.Parse(pair.Value);
                }
                else if (UpdateGameStatusModel.EGameStatusType.DAILY_WITHDRAW_FINISH_2.Equals(pair.Key))
                {
                    Singleton<SessionHelper>.singleton.GameData.DailyWithdrawFinish2 = bool.Parse(pair.Value);
                }
                else if (UpdateGameStatusModel.EGameStatusType.IS_FIRST_SHOW_PRIVATE.Equals(pair.Key))
                {
                    // This flag is set through SetIsFirstPrivate rather than a plain GameData
                    // field.
                    Singleton<SessionHelper>.singleton.SetIsFirstPrivate(bool.Parse(pair.Value));
                }
                else if (UpdateGameStatusModel.EGameStatusType.TASK_ITEM_STATUS.Equals(pair.Key))
                {
                    // The value is itself a JSON object of string to bool, and it replaces
                    // TaskItemsStatusData wholesale. A value of "null" sets it to null.
                    Singleton<SessionHelper>.singleton.GameData.TaskItemsStatusData =
                        JsonConvert.DeserializeObject<Dictionary<string, bool>>(pair.Value);
                }
                
            }
            // Runs after all GameData writes, so the callback sees the restored state.
            callback?.Invoke(response);
        }, Consts.SERVER_LOGIC_URL);
    }
    
    /// <summary>
    /// 获取资源（配置表）
    /// </summary>
    public void ObtainResource(string resPath, Action<HttpUtils.HttpResponse<ResourceModel>> callback)
    {
        Dictionary<string, string> pars = new Dictionary<string, string>();
        {
            pars.Add("appId", Consts.AppId);
            pars.Add("userId", Singleton<SessionHelper>.singleton.User.UserId.ToString());
            pars.Add("resPath", resPath);
        }
        // resPath is sent as given. Like the other logic-server calls, this uses the AES key and
        // Consts.SERVER_LOGIC_URL.
        SendPost<ResourceModel>(Consts.AES_KEY, "/obtainResource", pars, (response) =>
        {
            Debug.Log("NetworkMgr ObtainResource response:" + response);
            callback?.Invoke(response);
        }, Consts.SERVER_LOGIC_URL);
    }

    /// <summary>
    /// Overload for calls that name their server URL; the logic-server requests use it.
    /// </summary>
    public void SendPost<T>(string aesKey, string method, Dictionary<string, string> formFields,
        Action<HttpUtils.HttpResponse<T>> action, string svrUrl)
        where T : new()
    {
        Send(aesKey, "POST", method, formFields, action, svrUrl);
    }
    
    /// <summary>
    /// Passes null for svrUrl. Every request that does not name Consts.SERVER_LOGIC_URL goes
    /// through this form.
    /// </summary>
    public void SendPost<T>(string aesKey, string method, Dictionary<string, string> formFields,
        Action<HttpUtils.HttpResponse<T>> action)
        where T : new()
    {
        Send(aesKey, "POST", method, formFields, action, null);
    }
    
    /// <summary>
    /// Has no svrUrl parameter because Send's GET branch never forwards one.
    /// </summary>
    public void SendGet<T>(string aesKey, string method, Dictionary<string, string> formFields,
        Action<HttpUtils.HttpResponse<T>> action) 
        where T : new()
    {
        Send(aesKey, "GET", method, formFields, action, null);
    }
    
    public void Send<T>(string aesKey, string requestMethod, string method, Dictionary<string, string> formFields,
        Action<HttpUtils.HttpResponse<T>> action,
        string svrUrl)
        where T : new()
    {
        // The common fields go in a dictionary separate from formFields, and both are handed to
        // HttpUtils. Keys such as appId, userId and token can appear in each, and Send neither
        // merges them nor removes duplicates.
        Dictionary<string, string> newPars = new Dictionary<string, string>();
        newPars.Add("appId", Consts.AppId);
        newPars.Add("appV", PlatformWrapper.GetIns().GetAppVersion());
        newPars.Add("os", "1");
        newPars.Add("sdkV", "v1.0.0");
        // userId and token are read from the session on every request, so the values in effect at
        // send time are used. DoWXLogin itself writes PlayerPrefs, not this model.
        newPars.Add("userId", Singleton<SessionHelper>.singleton.User.WXLoginModel.userId.ToString());
        newPars.Add("token", Singleton<SessionHelper>.singleton.User.WXLoginModel.token ?? "");
        // The comparison is exact and case-sensitive. Any requestMethod other than "POST" takes
        // the GET branch, and svrUrl is dropped there.
        if ("POST".Equals(requestMethod))
        {
            HttpUtils.instance.Post(aesKey,method, newPars, formFields, action, svrUrl);
        }
        else
        {
            HttpUtils.instance.Get(aesKey,method, newPars, formFields, action);
        }
    }
}
