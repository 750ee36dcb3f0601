/*
 * Holds the server-provided rule tables and configuration lists in fields for later lookups. Load
 * runs LoadFromZTServer, which chains its requests strictly one after another: coin rules,
 * withdrawal rules, token rules, a game-status query, task.json, 账号等级.json, 连对奖励.json and finally
 * the withdrawal history. Each step starts only inside the previous step's success branch. The
 * first failure ends the chain with false and leaves the tables already stored in place. The
 * getters return the stored lists directly, so callers must wait for Load to report success;
 * withdrawal tiers are instead built in code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Text;

public class RawData
{
    /// <summary>
    /// 玩家等级升级数据
    /// </summary>
    protected List<CustomPlayerLevelData> mPlayerLevelData;

    /// <summary>
    /// 玩家连对奖励
    /// </summary>
    protected List<CustomContinueCorrectAwardData> mContinueCorrectRewardData;

    // 2023.6.30 增加金币数量折算
    protected List<CoinDiscountRuleModel> mCoinDiscountRuleData;

    // 2023.7.1 增加token折算
    protected List<TokenRuleModel> mTokenRuleData;

    // 2023.7.3 增加提现档位的数据
    protected List<WithdrawRuleModel> mWithdrawRuleData;
    

    // 2023.7.31 增加提现记录的数据
    protected List<CustomWithdrawHistoryData> mWithdrawHistoryData;
    
    
    // 2023.8.10 增加任务在Server进行变化任务配置
    protected List<TaskSourceData> mTaskSourceData;
    
    
    public RawData()
    {
        // Starts as an empty list so IsExistWithdrawHistoryData and GetWithdrawHistoryData work
        // before the history has loaded; a successful load replaces this list.
        mWithdrawHistoryData = new List<CustomWithdrawHistoryData>();
    }
    
    
    
    public void Load(Action<bool> finishCallback)
    {
        // The callback receives exactly the chain's overall result; this wrapper only adds
        // logging.
        LoadFromZTServer((bool isSuccess) =>
        {
            Debug.Log("SessionHelper:Load 获取中台数据是否成功:" + isSuccess.ToString());

            finishCallback?.Invoke(isSuccess);
        });
    }

    #region 从中台获取数据.

    //从中台获取数据.来替换我们写死的那部分.
    public void LoadFromZTServer(Action <bool> finishCallback)
    {
        //第二步 拿coin对应的配置信息（1个金币可以转多少token）

        NetworkMgr.GetIns().DoGetCoinRule((HttpUtils.HttpResponse<List<CoinDiscountRuleModel>> response) =>
        {
            
            // Each level of the chain checks for a null response and a zero Code before storing
            // Data and starting the next request.
            if(response != null && response.Code == 0)
            {
                mCoinDiscountRuleData = response.Data;
                
                //第三步 拿到提现的配置信息对应的档位
                NetworkMgr.GetIns().DoGetWithdrawRule((HttpUtils.HttpResponse<List<WithdrawRuleModel>> withdrawResponse) =>
                {
                    if(withdrawResponse != null && withdrawResponse.Code == 0)
                    {
                        mWithdrawRuleData = withdrawResponse.Data;
                        
                        //加载token配置信息
                        NetworkMgr.GetIns().DoGetTokenRule((HttpUtils.HttpResponse<List<TokenRuleModel>> tokenResponse) =>
                        {
                            
                            if(tokenResponse != null && tokenResponse.Code == 0)
                            {
                                mTokenRuleData = tokenResponse.Data;
                                
                                // The game-status reply only gates the chain; none of its data is
                                // stored in this class.
                                NetworkMgr.GetIns().QueryGameStatus(null,(HttpUtils.HttpResponse<UpdateGameStatusModel> statusResponse) =>
                                {
                                    if(statusResponse != null && statusResponse.Code == 0)
                                    {
                                        LoadTaskData((bool isSuccess,List<TaskSourceData> taskSourceData) =>
                                        {
                                            if (isSuccess)
                                            {
                                                //第六步 读取升级奖励
                                                mTaskSourceData = taskSourceData;
                                                
                                                LoadPlayerLevelData((bool levelSuccess,List<CustomPlayerLevelData> data) =>
                                                {
                                                    if (levelSuccess)
                                                    {
                                                        //第七步 读取连对奖励
                                                        mPlayerLevelData = data;
                                                        
                                                        LoadContinueCorrectRewardData((bool rewardSuccess,List<CustomContinueCorrectAwardData> continueCorrectRewardData) =>
                                                        {
                                                            if (rewardSuccess)
                                                            {
                                                                mContinueCorrectRewardData = continueCorrectRewardData;

                                                                //第五步 获取最近的提现记录数据
                                                                LoadWithdrawHistoryData((bool historySuccess,List<CustomWithdrawHistoryData> withdrawHistoryData) => 
                                                                {
                                                                    // The chain's result is the history load's result,
                                                                    // since every earlier step has already succeeded at
                                                                    // this point.
                                                                    finishCallback?.Invoke(historySuccess);
                                                                });
                                                            }
                                                            else
                                                            {
                                                                finishCallback?.Invoke(false);
                                                            }
                                                        });
                                                    }
                                                    else
                                                    {
                                                        finishCallback?.Invoke(false);
                                                    }

                                                });
                                                
                                                
                                            }
                                            else
                                            {
                                                finishCallback?.Invoke(false);
                                            }
                                        });
                                    }
                                    else
                                    {
                                        finishCallback?.Invoke(false);
                                    }
                                    
                                } );
                            }
                            else
                            {
                                finishCallback?.Invoke(false);
                            }
                            
                        });
                        
                    }
                    else
                    {
                        finishCallback?.Invoke(false);
                    }
                });
            }
            else
            {
                finishCallback?.Invoke(false);
            }
            
        });
    }

    public List<TaskSourceData> LoadTaskData(Action<bool,List<TaskSourceData>> finishCallback)
    {
        // The list is returned at once and filled inside the callback, so the return value holds
        // entries only after the response has been parsed; LoadFromZTServer uses the callback
        // argument instead.
        List<TaskSourceData> ret = new List<TaskSourceData>();

        NetworkMgr.GetIns().ObtainResource(
                "task.json",
                (HttpUtils.HttpResponse<ResourceModel> response) =>
                {
                    
                    if(response.Code == 0)
                    {
                        // The resource bytes are decoded with Encoding.Default and parsed by
                        // LitJson as an array of objects. Each object needs size and reward fields
                        // that int.Parse and float.Parse accept; otherwise the parse throws and
                        // the callback is not reached.
                        JsonData jsonData = JsonMapper.ToObject(Encoding.Default.GetString(response.Data.content));

                        foreach (JsonData item in jsonData)
                        {
                            TaskSourceData data = new TaskSourceData();
                            data.size = int.Parse(item["size"].ToString());
                            data.reward = float.Parse(item["reward"].ToString());
                            
                            ret.Add(data);
                        }
                        
                        finishCallback?.Invoke(true,ret);
                        
                    }
                    else
                    {
                        finishCallback?.Invoke(false,null);
                    }
                    
                });

        return ret;
    }

    /// <summary>
    /// Null until the task.json step of LoadFromZTServer has succeeded.
    /// </summary>
    public List<TaskSourceData> GetTaskSourceData()
    {
        return mTaskSourceData;
    }
    
    
    /// <summary>
    /// 检查是否更新完成
    /// </summary>
    protected bool CheckUpdateFromZTServerFinish()
    {
        // True only when the three rule tables from the first three steps are all loaded; the
        // resource lists and the history are not checked.
        if (mWithdrawRuleData != null && mCoinDiscountRuleData != null && mTokenRuleData != null)
        {
            return true;
        }

        return false;
    }

    public List<CoinDiscountRuleModel> GetCoinDiscountRuleData()
    {
        return mCoinDiscountRuleData;
    }

    /// <summary>
    /// 获取比例
    /// </summary>
    public CoinDiscountRuleModel GetCoinDiscountRuleModel(string postId)
    {
        // Requires the coin rules to be loaded. The first rule whose postIdList contains postId is
        // returned, and null means no rule lists it.
        List<CoinDiscountRuleModel> datas = GetCoinDiscountRuleData();
            
        for (int i = 0; i < datas.Count; i++)
        {
            for (int j = 0; j < datas[i].postIdList.Count; j++)
            {
                if (datas[i].postIdList[j].Equals(postId))
                {
                    //平台与推广ID对应的数据
                    return datas[i];
                }
            }
        }

        return null;
    }

    
    /// <summary>
    /// 提现档位比例
    /// </summary>
    public WithdrawRuleModel GetWithdrawRuleModel()
    {
        // Only the first withdrawal rule is used, so the list must be loaded and non-empty.
        return mWithdrawRuleData[0];
    }


    /// <summary>
    /// 获取token比例
    /// </summary>
    public TokenRuleModel GetTokenRuleModel()
    {
        for (int i = 0; i < mTokenRuleData.Count; i++)
        {
            // Returns the rule whose tokenId matches Consts.TokenID, or null when no loaded rule
            // has that id.
            if (mTokenRuleData[i].tokenId == Consts.TokenID)
            {
                return mTokenRuleData[i];
            }
        }

        return null;
    }
    #endregion


    #region 获取提现档位的数据

    /// <summary>
    /// 根据档次查询玩家提现的数据
    /// </summary>
    public CustomWithdrawData QueryCustomWithdrawDataByLevel(float balance)
    {
        // Matches balance_value exactly against the fixed tiers, so 500 returns the second tier
        // and 400 returns null; require_level is not consulted.
        List<CustomWithdrawData> datas = LoadCustomWithdrawDataByLevel();

        for (int i = 0; i < datas.Count; i++)
        {
            if (datas[i].balance_value == balance)
            {
                return datas[i];
            }
        }

        return null;
    }
    
    
    /// <summary>
    /// 根据提现的档位和用户等级加载数据
    /// </summary>
    public List<CustomWithdrawData> LoadCustomWithdrawDataByLevel()
    {
        // Builds a new list on every call, so changes a caller makes to the result do not affect
        // later lookups; all four tiers carry the same require_level.
        List<CustomWithdrawData> ret = new List<CustomWithdrawData>();
        
       CustomWithdrawData temp = new CustomWithdrawData();

       temp.balance_value = 300;
       temp.require_level = 30;
       ret.Add(temp);
        
       temp = new CustomWithdrawData();
       temp.balance_value = 500;
       temp.require_level = 30;
       ret.Add(temp);
        
       temp = new CustomWithdrawData();
       temp.balance_value = 1000;
       temp.require_level = 30;
       ret.Add(temp);

       temp = new CustomWithdrawData();
       temp.balance_value = 2000;
       temp.require_level = 30;
       ret.Add(temp);

       return  ret;
    }
    

    #endregion

    #region 账号等级的数据

    /// <summary>
    /// 加载玩家等级数据
    /// </summary>
    public void LoadPlayerLevelData(Action<bool,List<CustomPlayerLevelData>>finishCallback)
    {
        List<CustomPlayerLevelData> ret = new List<CustomPlayerLevelData>();

        NetworkMgr.GetIns().ObtainResource(
                "账号等级.json",
                (HttpUtils.HttpResponse<ResourceModel> response) =>
                {
                    
                    if(response.Code == 0)
                    {
                        // Each entry maps a level to its questionSize; values are taken as stored,
                        // and the list keeps the file's order.
                        JsonData jsonData = JsonMapper.ToObject(Encoding.Default.GetString(response.Data.content));

                        foreach (JsonData item in jsonData)
                        {
                            CustomPlayerLevelData data = new CustomPlayerLevelData();
                            data.level = int.Parse(item["level"].ToString());
                            data.questionSize = int.Parse(item["questionSize"].ToString());
                            
                            ret.Add(data);
                        }
                        
                        finishCallback?.Invoke(true,ret);
                        
                    }
                    else
                    {                        
                        finishCallback?.Invoke(false,null);
                    }
                });
    }
    
    /// <summary>
    /// Null until the level step of LoadFromZTServer has succeeded.
    /// </summary>
    public List<CustomPlayerLevelData> GetPlayerLevelData()
    {
        return mPlayerLevelData;
    }
    #endregion


    #region 连对奖励的数据
    /// <summary>
    /// 连对奖励
    /// </summary>
    public void LoadContinueCorrectRewardData(Action<bool,List<CustomContinueCorrectAwardData>> finishCallback)
    {
        List<CustomContinueCorrectAwardData> ret = new List<CustomContinueCorrectAwardData>();

        NetworkMgr.GetIns().ObtainResource(
                "连对奖励.json",
                (HttpUtils.HttpResponse<ResourceModel> response) =>
                {
                    
                    if(response != null && response.Code == 0)
                    {
                        JsonData jsonData = JsonMapper.ToObject(Encoding.Default.GetString(response.Data.content));

                        foreach (JsonData item in jsonData)
                        {
                            CustomContinueCorrectAwardData data = new CustomContinueCorrectAwardData();
                            // Each entry covers a streak range from questionMinSize to
                            // questionMaxSize with its rewardSize; ranges are stored as given,
                            // with no sorting or overlap checks.
                            data.questionMinSize = int.Parse(item["questionMinSize"].ToString());
                            data.questionMaxSize = int.Parse(item["questionMaxSize"].ToString());
                            data.rewardSize = float.Parse(item["rewardSize"].ToString());
                            
                            ret.Add(data);
                        }
                        
                        finishCallback?.Invoke(true,ret);
                    }
                    else
                    {                        
                        finishCallback?.Invoke(false,null);
                    }
                });
    }

    public List<CustomContinueCorrectAwardData> GetContinueCorrectAwardData()
    {
        return mContinueCorrectRewardData;
    }
    #endregion

    #region 提现记录的数据

    public void LoadWithdrawHistoryData(Action<bool,List<CustomWithdrawHistoryData>> finishCallback)
    {
        NetworkMgr.GetIns().QueryWithdrawHistory(
            (HttpUtils.HttpResponse<List<CustomWithdrawHistoryData>> response) =>
            {
                 
              if(response != null && response.Code == 0)
              {
                  // The stored history is replaced only on success; a failure keeps the previous
                  // list, which starts as the empty list from the constructor.
                  mWithdrawHistoryData = response.Data;

                  Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>" + mWithdrawHistoryData.Count);
                  
                  finishCallback?.Invoke(true,mWithdrawHistoryData);
              }
              else
              {
                  finishCallback?.Invoke(false,null);
              }
        });
    }

    /// <summary>
    /// 判断提现数据是否存在
    /// </summary>
    public bool IsExistWithdrawHistoryData(float val)
    {
        Debug.Log("aaaaaaaa33333333333333333333333333333>" + "val:" + val);

        for (int i = 0; i < mWithdrawHistoryData.Count; i++)
        {
            // totalPrice is divided by 100 before the comparison, so a record with totalPrice
            // 30000 matches val 300; the first match returns true.
            float price = mWithdrawHistoryData[i].totalPrice / 100.0f;
            
            Debug.Log("33333333333333333333333333333>" + "val:" + val + ",totalPrice:" + price + ",==>"+ ( price == val ? "true" : "false" ));
            
            if (price == val)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 判断某个档位是否还有有效次数
    /// </summary>
    public bool GetWithdrawItemHaveValidTime(float level)
    {
        bool ret = false;
        
        // Reads the per-withdrawal usage from SessionHelper's User and the first withdrawal rule;
        // a null info or a null usage list yields false.
        WithdrawListInfoModel info = Singleton<SessionHelper>.singleton.User.WithdrawOneInfoModel;

        WithdrawRuleModel rule = Singleton<SessionHelper>.singleton.RawData.GetWithdrawRuleModel();
        
        if (info != null)
        {
            //查询服务器的数据 文案写
            if (info.levelUseInfo != null)
            {
                // An empty usage list is treated as unused, so true is returned without checking
                // any limit.
                if (info.levelUseInfo.Count == 0)
                {
                    ret = true;
                    return ret;
                }

                if (rule != null)
                {
                    // Limits come from the tier found for level, but usage is always read from the
                    // first usage entry. Example: totalLimitNum 3, totalUseNum 1, dayLimitNum 1
                    // and dayUseNum 0 give true; with dayUseNum 1 the result is false.
                    if (rule.withdrawLevelModelList != null && rule.withdrawLevelModelList.Count != 0)
                    {
                        //找到总提现次数&&每日提现次数对应的档次
                        WithdrawLevelItemModel item = Singleton<SessionHelper>.singleton.GetWithdrawLevelItemModel(level);

                        //总提现次数查询服务器返回
                        if (item.totalLimitNum > info.levelUseInfo[0].totalUseNum)
                        {
                            //每日提现次数查询服务器返回
                            if (item.dayLimitNum > info.levelUseInfo[0].dayUseNum)
                            {
                                ret = true;
                                return ret;
                            }
                        }
                    }
                }
            }
        }
        
        return ret;
    }
    
    public List<CustomWithdrawHistoryData> GetWithdrawHistoryData()
    {
        return mWithdrawHistoryData;
    }
    #endregion
}
