/*
 * Holds one play session's quiz progress in memory and passes each change of question number,
 * correct totals, streak and lucky-draw values to a shared list of listeners through the property
 * setters. The Up methods combine related counters, such as the daily and overall correct totals.
 * Question number and task flags go through NetworkMgr.UpdateGameStatus: the question number
 * changes only after the server accepts it, while a task flag is stored locally before sending.
 * Withdrawal status is polled through NetworkMgr and SessionHelper and re-queued every five
 * seconds until a payment is seen.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using LitJson;



/// <summary>
/// 游戏内的数据
/// 生命周期和游戏一致.
/// </summary>
public class GameData
{
    /// <summary>
    /// 当前正在答的题号
    /// 默认从第1题开始答(对应的索引值是0)
    /// </summary>
    protected int mCurQuestionNumber;

    // 当前累计答题正确的数量:获得金币的数量
    protected int mCurCorrectSize;

    // 当前连续答题正确的数量
    protected int mCurContinuousCorrectSize;

    // 幸运抽奖的数量
    protected int mCurLuckyDrawSize;

    // 没有抽奖的抽奖券等级
    protected int mUnDrawLuckyDrawSizeLevel;

    // 当前玩家能抽取到幸运抽奖的等级
    protected int mCurLuckyDrawSizeLevel;

    /// <summary>
    /// Correct answers counted toward the daily total; UpCurCorrectSize and UpDailyCorrectSize add
    /// to it, and it has no listeners.
    /// </summary>
    protected int mDailyCorrectSize;
    /// <summary>
    /// Both daily flags are read and written only through their plain properties below and are not
    /// sent to the server here.
    /// </summary>
    protected bool mDailyWithdrawFinish1;
    protected bool mDailyWithdrawFinish2;

    /// <summary>
    /// Position in a repeating 1 to 5 cycle that advances on every CurCorrectSize assignment; it
    /// starts at 0 because the constructor leaves it at its default.
    /// </summary>
    protected int mCurCorrectSizeFive;


    /// <summary>
    /// The constructor stores the caller's list itself, so listeners added to or removed from that
    /// list later still take part in notifications.
    /// </summary>
    protected List<IGameData> mGameDataListeners;  // 监听事件

    /// <summary>
    /// Keys come from MakeTaskItemFlagKey, and the whole dictionary is serialized to JSON and sent
    /// on every flag change.
    /// </summary>
    protected Dictionary<String,bool> mTaskItemsStatusData; // 每个任务完成的状态


    public GameData(List<IGameData> gameDataListeners)
    {
        mGameDataListeners =  gameDataListeners;

        // The constructor sets fields directly rather than through the setters, so listeners get
        // no notification of these starting values.
        mCurQuestionNumber = 1;
        mCurCorrectSize = 0;
        mCurContinuousCorrectSize = 0;
        mCurLuckyDrawSize = 0;
        mUnDrawLuckyDrawSizeLevel = 0;
        mCurLuckyDrawSizeLevel = 0;
        
        mDailyCorrectSize = 0;
        
        mDailyWithdrawFinish1 = false;
        mDailyWithdrawFinish2 = false;
        
        mTaskItemsStatusData = new Dictionary<string,bool>();
    }
        
     
    /// <summary>
    /// 任务 item 是否完成的标识
    /// </summary>
    public Dictionary<String,bool> TaskItemsStatusData
    {
        get { return mTaskItemsStatusData; }
        set { mTaskItemsStatusData = value;}
    }

    /// <summary>
    /// 当前正在答的题号
    /// 默认从第1题开始答(对应的索引值是0)
    /// </summary>
    public int CurQuestionNumber
    {
        get { return mCurQuestionNumber; }
        set
        {
            mCurQuestionNumber =  value;
            
            // Iterating from the end lets a listener remove itself during its callback without
            // shifting an unvisited listener into an index already passed; every notifying setter
            // here uses the same pattern.
            for (int i = mGameDataListeners.Count - 1; i >= 0 ; i--)
            {
                mGameDataListeners[i].OnCurQuestionNumberChanged(mCurQuestionNumber);
            }
        }
    }

    /// <summary>
    /// 我们的题目内部是从1开始计数的
    /// 数组的索引是从0开始
    /// 所以我们计算下标的时候要-1
    /// </summary>
    public int CurQuestionIdx
    {
        get { return CurQuestionNumber - 1; }
    }

    /// <summary>
    /// 增加X个题目
    /// </summary>
    public void UpCurQuestionNumber(int val = 1,Action<bool,int> finishCallback = null)
    {
        Dictionary<string,string> questionInfo = new Dictionary<string, string>();
        // Sends the target number (current plus val), not the delta; for example, at question 7
        // with val 1 the server receives "8".
        questionInfo[UpdateGameStatusModel.EGameStatusType.CUR_QUESTION_NUMBER] = (CurQuestionNumber + val).ToString();

        NetworkMgr.GetIns().UpdateGameStatus(questionInfo,  
            (HttpUtils.HttpResponse<UpdateGameStatusModel> response) =>
            {

                if( response != null && response.Code == 0)
                {
                   // The local number moves only after the server accepts; on a null or failed
                   // response it stays unchanged, and the callback reports false with the current
                   // value.
                   CurQuestionNumber = CurQuestionNumber + val;
                   finishCallback?.Invoke(true,CurQuestionNumber);  
                }
                else
                {
                    finishCallback?.Invoke(false,CurQuestionNumber);
                }
            });
    }


    /// <summary>
    /// 当前的累计正确的数量
    /// </summary>
    public int CurCorrectSize
    {
        get { return mCurCorrectSize; }
        set
        {
            mCurCorrectSize = value;
            
            for (int i = mGameDataListeners.Count - 1; i >= 0 ; i--)
            {
                mGameDataListeners[i].OnCurCorrectSizeChanged(mCurCorrectSize);
            }
            
            // Runs on every assignment regardless of the amount, so UpCurCorrectSize(3) advances
            // the five-step cycle by one step, not three.
            UpdateCorrectSizeFive();
        }
    }
    
    
    public void UpdateCorrectSizeFive()
    {
        // Example: starting from 0, five assignments give 1 through 5 and IsReachCorrectSizeFive
        // turns true at 5; the sixth assignment wraps back to 1.
        CurCorrectSizeFive += 1;
        if (CurCorrectSizeFive > 5)
        {
            CurCorrectSizeFive = 1;
        }
    }

    public int CurCorrectSizeFive
    {
        get{ return mCurCorrectSizeFive; }
        set => mCurCorrectSizeFive = value;
    }
    
    /// <summary>
    /// 5道题给的奖励
    /// </summary>
    public bool IsReachCorrectSizeFive()
    {
        return CurCorrectSizeFive == 5;
    }
    
    
    /// <summary>
    /// 每答对1次题 我们就需要更新我们的累计答题信息
    /// </summary>
    public int UpCurCorrectSize(int val)
    {
        // The daily total is raised first, without notification; the CurCorrectSize assignment
        // then notifies listeners and steps the five-step cycle.
        DailyCorrectSize += val;
        CurCorrectSize += val;
        return CurCorrectSize;
    }
    

    /// <summary>
    /// 当前的连续答对的数量
    /// </summary>
    public int CurContinuousCorrectSize
    {
        get { return mCurContinuousCorrectSize; }
        set
        {
            mCurContinuousCorrectSize = value;
            for (int i = mGameDataListeners.Count - 1; i >= 0 ; i--)
            {
                mGameDataListeners[i].OnCurContinuousCorrectSizeChanged(mCurContinuousCorrectSize);
            }
        }
    }
    
    
    /// <summary>
    /// 每答对1次题 我们就需要更新我们的连续答对次数
    /// </summary>
    public int UpCurContinuousCorrectSize(int val)
    {
        CurContinuousCorrectSize += val;
        return CurContinuousCorrectSize;
    }
    
    
    /// <summary>
    /// 更新抽奖池的值
    /// </summary>
    public int CurLuckyDrawSize
    {
        get { return mCurLuckyDrawSize; }
        set
        {
            mCurLuckyDrawSize = value;
            for (int i = mGameDataListeners.Count - 1; i >= 0 ; i--)
            {
                mGameDataListeners[i].OnCurLuckyDrawSizeChanged(mCurLuckyDrawSize);
            }
        }
    }

    /// <summary>
    /// 幸运池每答对20道题 就+1
    /// </summary>
    public int UpCurLuckyDrawSize(int val)
    {
        // Because the level starts at 0, the first call with any non-negative val meets size >=
        // level, so the level jumps to 20 and the size resets to 0. After that, adding 20 more
        // reaches size 20 >= 20, which raises the level to 40 and clears the size again.
        CurLuckyDrawSize = mCurLuckyDrawSize + val;
        
        if (mCurLuckyDrawSize >= mCurLuckyDrawSizeLevel)
        {
            UpCurLuckyDrawSizeLevel();
        }
        return mCurLuckyDrawSize;
    }

    /// <summary>
    /// 幸运抽奖的等级
    /// 这个等级是内部累加，达到一次就清零
    /// 清零后根据这个等级获得一次幸运抽奖的机会
    /// 可以累积
    /// </summary>
    public int CurLuckyDrawSizeLevel
    {
        get { return mCurLuckyDrawSizeLevel; }
        set
        {
            mCurLuckyDrawSizeLevel = value;
            
            for (int i = mGameDataListeners.Count - 1; i >= 0 ; i--)
            {
                mGameDataListeners[i].OnCurLuckyDrawSizeLevelChanged(mCurLuckyDrawSizeLevel);
            }
        }
    }
    
    /// <summary>
    /// 幸运池每答对20道题 就+1
    /// </summary>
    public int UpCurLuckyDrawSizeLevel()
    {
        // The level grows by K_LUCK_DRAW_RATE each time and is never lowered here; clearing
        // CurLuckyDrawSize notifies listeners with 0.
        CurLuckyDrawSizeLevel = mCurLuckyDrawSizeLevel + K_LUCK_DRAW_RATE;
        CurLuckyDrawSize = 0;
        return mCurLuckyDrawSizeLevel;
    }
    
    /// <summary>
    /// 没有使用掉的抽奖券等级
    /// </summary>
    public int UnDrawLuckyDrawSizeLevel
    {
        get { return mUnDrawLuckyDrawSizeLevel; }
        set
        {
            mUnDrawLuckyDrawSizeLevel = value;
            
            for (int i = mGameDataListeners.Count - 1; i >= 0 ; i--)
            {
                // This setter raises the same OnCurLuckyDrawSizeLevelChanged event as
                // CurLuckyDrawSizeLevel, so listeners receive this value through that callback.
                mGameDataListeners[i].OnCurLuckyDrawSizeLevelChanged(mUnDrawLuckyDrawSizeLevel);
            }
        }
    }
    
    /// <summary>
    /// 记录每日累计正确数 (00.00定义为当天)
    /// </summary>
    public int DailyCorrectSize
    {
        get{ return mDailyCorrectSize; }
        set => mDailyCorrectSize = value;
    }

    public int UpDailyCorrectSize(int val)
    {
        DailyCorrectSize = mDailyCorrectSize + val;
        return mDailyCorrectSize;
    }
    
    /// <summary>
    /// 任务进度1是否完成领取
    /// </summary>
    public bool DailyWithdrawFinish1
    {
        get { return mDailyWithdrawFinish1; }
        set { mDailyWithdrawFinish1 = value; }
    }
    
    /// <summary>
    /// 每日提现任务2(一次性) 
    /// </summary>
    public bool DailyWithdrawFinish2
    {
        get { return mDailyWithdrawFinish2; }
        set { mDailyWithdrawFinish2 = value; }
    }

    /// <summary>
    /// Public and mutable; changing it alters the step of every later level raise in
    /// UpCurLuckyDrawSizeLevel.
    /// </summary>
    public static int K_LUCK_DRAW_RATE = 20;

    #region Task相关

    public string MakeTaskItemFlagKey(float taskFlag)
    {
        return string.Format("task_finish_state_{0}", taskFlag);
    }
    
    public void SetTaskItemFinishedFlag(float taskFlag,bool isFinished,Action<bool> finishCallback = null)
    {
        // The local flag changes before the request and stays changed whether or not the server
        // accepts it; only the callback reports false on failure.
        mTaskItemsStatusData[MakeTaskItemFlagKey(taskFlag)] = isFinished;
        Dictionary<string, string> taskItemsParams = new Dictionary<string, string>();
        taskItemsParams[UpdateGameStatusModel.EGameStatusType.TASK_ITEM_STATUS] = JsonConvert.SerializeObject(mTaskItemsStatusData);
        NetworkMgr.GetIns().UpdateGameStatus(taskItemsParams,(HttpUtils.HttpResponse<UpdateGameStatusModel> response)=>
        {  
            if( response != null && response.Code == 0)
            {
                finishCallback?.Invoke(true);
            }
            else
            {
                finishCallback?.Invoke(false);
            }
        });
    }

    public bool GetTaskItemFinishedFlag(int taskFlag)
    {
        // The int argument converts to float, so 3 builds the same key, "task_finish_state_3", as
        // SetTaskItemFinishedFlag(3f); a key never set reads as not finished.
        if (!mTaskItemsStatusData.ContainsKey(MakeTaskItemFlagKey(taskFlag)))
        {
            return false;
        }
        else
        {
            return mTaskItemsStatusData[MakeTaskItemFlagKey(taskFlag)];
        }
    }

    #endregion


    #region 提现数据相关
    public string MakeWithdrawItemFlagKey(float withdrawFlag)
    {
        return string.Format("withdraw_item_state_{0}", withdrawFlag);
    }
    
    
	/// <summary>
	/// 查询提现状态
	/// </summary>
	public void QueryWithdrawFinish(string withdrawId,int goodId,Action<bool> callback)
	{
        NetworkMgr.GetIns().WithdrawInfo(withdrawId,goodId,
            (HttpUtils.HttpResponse<CustomWithdrawHistoryData> response) =>
        {

            // When the response is null or its Code is non-zero, the callback reports false, so
            // TryLoopQueryWithdrawFinish polls again.
            if (response != null && response.Code == 0)
            {
                // Any non-zero payStatus counts as paid; the per-withdrawal info is refreshed
                // through SessionHelper before success is reported.
                if (response.Data.payStatus != 0)
                {
                    Singleton<SessionHelper>.singleton.RequestWithdrawInfoOne((bool isSuccess, HttpUtils.HttpResponse<WithdrawListInfoModel> infoResponse) =>
                    {
                        if (infoResponse.Code == 0)
                        {
                            callback?.Invoke(true);
                        }
                        else
                        {
                            callback?.Invoke(false);
                        }
                    });
                }
                else
                {
                    callback?.Invoke(false);
                }
            }
            else
            {
                callback?.Invoke(false);
            }
        });
	}
	
	/// <summary>
	/// 尝试循环查询
	/// </summary>
	public void TryLoopQueryWithdrawFinish(string withdrawId,int goodId,Action<bool> callback)
	{
        // Seconds to wait between polls.
        float waitS = 5;


		QueryWithdrawFinish(withdrawId, goodId, isSuccess =>
		{
			if (isSuccess)
			{
                callback?.Invoke(true);
            }
			else
			{
				// Each unsuccessful check schedules a fresh call after waitS seconds, so polling
				// repeats with no limit until QueryWithdrawFinish reports true.
				LateExe.Executer executer = new LateExe.Executer(this);
				executer.DelayExecute(waitS, (object[] args) =>
				{
					TryLoopQueryWithdrawFinish(withdrawId, goodId, callback);
				});
			}
		});
	}
	#endregion
}
