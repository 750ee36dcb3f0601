/*
 * Drives the popup shown after a wrong answer. Each show refreshes the balance, clears the
 * ad-reward flag and tracks the scene. Bring Back requests a rewarded ad, and the ad callbacks act
 * only while the popup is visible: a reward marks the flag and steps the question back, and
 * closing the ad finishes the popup. OnFinish hides the popup, and without a reward it zeroes the
 * correct-answer streak and reshows the current question.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AnswerFailedView : MonoBehaviour
    , PlatformWrapper.IAdInterface
{
    public UserBalanceView mUserBalanceView;
    public Text Tip1Txt;
    public  AskAndAnswerPanel mAskAndAnswerPanel;
    /// <summary>
    /// Set only by the reward callback and cleared on each show; OnFinish reads it to choose
    /// between resetting the streak and leaving the question to the panel.
    /// </summary>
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
        Debug.Log("AnswerFailedView Init");
    }

    void Reset()
    {
        mUserBalanceView.Reset();
        mIsAdReward = false;
        SensorsDataMgr.GetIns().TrackScene(SensorsDataMgr.SceneType.SETTLEMENT_FAILED, SensorsDataMgr.SceneModuleType.SCENE_SHOW);
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void OnClickWithdrawBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        Singleton<SessionHelper>.singleton.GameTabPanel.SelectTab(GameTabPanel.EGameTabType.Me);

        OnFinish();
    }

    public void OnClickBringBackBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        PlatformWrapper.GetIns().ShowAdByEncourage(SensorsDataMgr.SceneType.SETTLEMENT_FAILED);
        SensorsDataMgr.GetIns().TrackScene(SensorsDataMgr.SceneType.SETTLEMENT_FAILED, SensorsDataMgr.SceneModuleType.NORMAL_REWARD);
    }

    public void OnClickContinueBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        OnFinish();
    }

    public void SetContiueCorrectTip(int val)
    {
        Tip1Txt.text = string.Format("继续答对<color=#FFEF00>{0}</color>道题，可以提现哦", val);
    }

    public void SetVisible(bool isVisible)
    {
        // The object is activated before Reset runs, so Reset and its tracking happen with the
        // popup already active.
        this.gameObject.SetActive(isVisible);
        if (!isVisible)
        {
            OnClose();
        }
        else
        {
            Reset();
        }
    }

    protected void OnFinish()
    {
        SetVisible(false);
        // After a reward, the panel already received QueryPreQuestionId, so the streak is kept and
        // the current question is not reshown here.
        if (!mIsAdReward)
        {
            Singleton<SessionHelper>.singleton.GameData.CurContinuousCorrectSize = 0;
            mAskAndAnswerPanel.ShowCurQuestion();
        }
        SensorsDataMgr.GetIns().SetProfileSet();
    }

    protected void OnClose()
    {
    }

    void PlatformWrapper.IAdInterface.OnAdShowCallback(long adId, string posId, PlatformWrapper.TAdType adType)
    {
        // Each ad callback returns early while the popup is hidden, so it acts only for ads
        // requested while this view is showing.
        if (!this.gameObject.activeSelf) return;
    }

    void PlatformWrapper.IAdInterface.OnAdRewardCallback(long adId, string posId, PlatformWrapper.TAdType adType)
    {
        if (!this.gameObject.activeSelf) return;
        mIsAdReward = true;

        SensorsDataMgr.GetIns().TrackScene(SensorsDataMgr.SceneType.SETTLEMENT_FAILED, SensorsDataMgr.SceneModuleType.VIDEO_REWARD);

        // The question number is passed -1 before the panel is asked for the previous question id.
        Singleton<SessionHelper>.singleton.GameData.UpCurQuestionNumber(-1);
        mAskAndAnswerPanel.QueryPreQuestionId();
    }

    /// <summary>
    /// Closing the ad finishes the popup whether or not a reward arrived; mIsAdReward picks the
    /// branch in OnFinish.
    /// </summary>
    void PlatformWrapper.IAdInterface.OnAdCloseCallback(long adId, string posId, PlatformWrapper.TAdType adType)
    {
        if (!this.gameObject.activeSelf) return;
        OnFinish();
    }


}
