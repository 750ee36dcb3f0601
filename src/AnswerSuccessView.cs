/*
 * Drives the popup shown after a correct answer (RESULT) or a task achievement (TASK_REWARD).
 * SetViewType picks which button is visible and which scene is tracked and passed to the rewarded
 * ad, so it should be called before SetVisible(true), because Reset reads the type. Receive
 * requests a rewarded ad. The reward callback sets a flag, and the close callback passes that flag
 * and the ad id to the receive callback, then runs OnFinish. In RESULT mode, OnFinish sends the
 * raised counters to the server and reshows the current question when the reply arrives.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AnswerSuccessView : MonoBehaviour
    , PlatformWrapper.IAdInterface
{
    public enum K_SUCCESS_VIEW_TYPE
    {
        RESULT = 0,
        TASK_REWARD = 1
    }
    public UserBalanceView mUserBalanceView;
    public Text RewardSize;
    public AskAndAnswerPanel mAskAndAnswerPanel;
    /// <summary>
    /// Run by Continue and Close before the popup hides; may be null.
    /// </summary>
    protected System.Action mNextCallback = null;
    /// <summary>
    /// Gets whether the reward callback fired before the ad closed, plus the ad id.
    /// </summary>
    protected System.Action<bool, long> mReceiveCallback;
    /// <summary>
    /// Read by Reset, OnClickReceiveBtn and OnFinish; change it only through SetViewType so the
    /// buttons match.
    /// </summary>
    protected K_SUCCESS_VIEW_TYPE mViewType = K_SUCCESS_VIEW_TYPE.RESULT;

    public Button NextBtn;
    public Button CloseBtn;
    protected bool mIsAdReward = false;
    void Awake()
    {
      
    }

    void Start()
    {
        Init();
    }

    void Init()
    {
        Reset();
    }
    /// <summary>
    /// The tracked scene follows mViewType; any other value tracks nothing.
    /// </summary>
    void Reset()
    {
        mUserBalanceView.Reset();
        mIsAdReward = false;
        if (mViewType == K_SUCCESS_VIEW_TYPE.RESULT)
        {
            SensorsDataMgr.GetIns().TrackScene(SensorsDataMgr.SceneType.SETTLEMENT_SUCCESS, SensorsDataMgr.SceneModuleType.SCENE_SHOW);
        } else if (mViewType == K_SUCCESS_VIEW_TYPE.TASK_REWARD)
        {
            SensorsDataMgr.GetIns().TrackScene(SensorsDataMgr.SceneType.TASK_ACHIEVEMENT, SensorsDataMgr.SceneModuleType.SCENE_SHOW);
        }
    }
    // Update is called once per frame
    void Update()
    {

    }

    public void SetNextCallback(System.Action callback)
    {
        mNextCallback = callback;
    }

    public void SetReceiveCallback(System.Action<bool, long> callback)
    {
        mReceiveCallback = callback;
    }
    public void OnClickWithdrawBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        Singleton<SessionHelper>.singleton.GameTabPanel.SelectTab(GameTabPanel.EGameTabType.Me);

        OnFinish();
    }

    public void OnClickReceiveBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        if(mViewType == K_SUCCESS_VIEW_TYPE.RESULT)
        {
            PlatformWrapper.GetIns().ShowAdByEncourage(SensorsDataMgr.SceneType.SETTLEMENT_SUCCESS);
        } else if (mViewType == K_SUCCESS_VIEW_TYPE.TASK_REWARD)
        {
            PlatformWrapper.GetIns().ShowAdByEncourage(SensorsDataMgr.SceneType.TASK_ACHIEVEMENT);
        }
    }

    public void OnClickContinueBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        // The callback runs before OnFinish, so it sees the counters before they are raised.
        mNextCallback?.Invoke();
        OnFinish();
    }

    public void SetRewardSize(float size)
    {
        // Rounds to two decimals, then formats with N2 using the current culture's separators,
        // e.g. 0.456 shows as 0.46.
        RewardSize.text = string.Format("{0:N2}", System.Math.Round(size, 2));
    }

    public void SetViewType(K_SUCCESS_VIEW_TYPE viewType)
    {
        // Both buttons are hidden first so only the one matching the type is shown; an unknown
        // type leaves both hidden.
        NextBtn.gameObject.SetActive(false);
        CloseBtn.gameObject.SetActive(false);
        mViewType = viewType;
        if (viewType == K_SUCCESS_VIEW_TYPE.RESULT)
        {
            NextBtn.gameObject.SetActive(true);
        } else if (viewType == K_SUCCESS_VIEW_TYPE.TASK_REWARD)
        {
            CloseBtn.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Close skips OnFinish, so no game status is sent; it runs the callback, shows an interstitial
    /// ad and hides the popup.
    /// </summary>
    public void OnClickCloseBtn()
    {
        AudioMgr.GetIns().PlayClickSound();

        mNextCallback?.Invoke();
        PlatformWrapper.GetIns().ShowAdByInterstitial();

  
        SetVisible(false);
    }
    public void SetVisible(bool isVisible)
    {
        if(!isVisible)
        {
            OnClose();
        }
        else
        {
            Reset();
        }

        this.gameObject.SetActive(isVisible);
    }

    protected void OnFinish()
    {
        if(mViewType == K_SUCCESS_VIEW_TYPE.RESULT)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Each Up call is given 1 and its returned value is sent; the lucky draw level is sent
            // as it stands.
            dic.Add(UpdateGameStatusModel.EGameStatusType.CUR_CONTINUOUS_CORRECT_SIZE, Singleton<SessionHelper>.singleton.GameData.UpCurContinuousCorrectSize(1).ToString());
            dic.Add(UpdateGameStatusModel.EGameStatusType.CUR_CORRECT_SIZE, Singleton<SessionHelper>.singleton.GameData.UpCurCorrectSize(1).ToString());
            dic.Add(UpdateGameStatusModel.EGameStatusType.CUR_LUCKY_DRAW_SIZE, Singleton<SessionHelper>.singleton.GameData.UpCurLuckyDrawSize(1).ToString());
            dic.Add(UpdateGameStatusModel.EGameStatusType.CUR_LUCKY_DRAW_SZIE_LEVEL, Singleton<SessionHelper>.singleton.GameData.CurLuckyDrawSizeLevel.ToString());
            // The current question is shown once the reply arrives, even when Code is nonzero; the
            // error is only logged.
            NetworkMgr.GetIns().UpdateGameStatus(dic, (HttpUtils.HttpResponse<UpdateGameStatusModel> response) =>
            {
                if(response.Code != 0)
                {
                    Debug.LogError("AnswerSuccessView:OnFinish UpdateGameStatus exception code:" + response.Code + ", msg:" + response.Msg);
                }
                mAskAndAnswerPanel.ShowCurQuestion();

            });
        }
        // The popup hides at once, without waiting for the request to complete.
        SetVisible(false);
        SensorsDataMgr.GetIns().SetProfileSet();
    }

    protected void OnClose()
    {

    }
    void PlatformWrapper.IAdInterface.OnAdShowCallback(long adId, string posId, PlatformWrapper.TAdType adType)
    {
        if (!this.gameObject.activeSelf) return;
    }

    void PlatformWrapper.IAdInterface.OnAdRewardCallback(long adId, string posId, PlatformWrapper.TAdType adType)
    {
        if (!this.gameObject.activeSelf) return;
        mIsAdReward = true;
    }

    void PlatformWrapper.IAdInterface.OnAdCloseCallback(long adId, string posId, PlatformWrapper.TAdType adType)
    {
        if (!this.gameObject.activeSelf) return;
        // The receive callback runs before OnFinish, so in RESULT mode the counters are updated
        // after the reward is handled.
        mReceiveCallback?.Invoke(mIsAdReward, adId);
        OnFinish();
    }
}
