/*
 * Switches the visible panel between the quiz panel and the Me panel, reaching both through
 * IGameTabAction. Awake puts this panel on the session, and Main calls SelectTab after login.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 标签面板: the quiz tab and the Me tab. A tab is left only when it allows it; the one left is told
/// and hidden, the one chosen is shown and told.
/// </summary>
public class GameTabPanel : MonoBehaviour
{
    public enum EGameTabType
    {
        /// <summary>
        /// Main and AskAndAnswer are the same value 0, so Main names the quiz tab, and
        /// mCurGameTabType starts there.
        /// </summary>
        Main = 0,
        AskAndAnswer = 0,
        Me = 1,
    }

    public interface IGameTabAction
    {
        void OnTabEnterActive(bool isActive);
        bool ObtainTabCanChanged();
    }

    // 问答
    public AskAndAnswerPanel mAskAndAnswerPanel;
    // 我的
    public MePanel mMePanel;
    public Button AskAndAnswerTabBtn;
    public Button MeTabBtn;
    // 通用弹框
    public CommonDialogView mCommonDialogView;

    protected EGameTabType mCurGameTabType = EGameTabType.Main;

    void Awake()
    {
        Singleton<SessionHelper>.singleton.GameTabPanel = this;
    }

    public void SelectTab(EGameTabType tabType)
    {
        // The tab being left can refuse, and then nothing changes. Selecting the current tab again
        // still runs both halves: it is told false and hidden, then shown and told true.
        if (GetTabAction(mCurGameTabType).ObtainTabCanChanged() == false)
        {
            return;
        }
        GetTabAction(mCurGameTabType).OnTabEnterActive(false);
        SetTabVisible(mCurGameTabType, false);

        mCurGameTabType = tabType;
        SetTabVisible(tabType, true);
        GetTabAction(tabType).OnTabEnterActive(true);
    }

    public EGameTabType GetCurGameTabType()
    {
        return mCurGameTabType;
    }

    /// <summary>
    /// Only the two buttons are disabled. SelectTab called from code still switches tabs.
    /// </summary>
    public void SetTabGroupEnable(bool isEnable)
    {
        AskAndAnswerTabBtn.interactable = isEnable;
        MeTabBtn.interactable = isEnable;
    }

    public CommonDialogView GetCommonDialog()
    {
        return mCommonDialogView;
    }

    public void OnClickAskAndAnswerTabBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        SelectTab(EGameTabType.AskAndAnswer);
    }

    public void OnClickMeTabBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        SelectTab(EGameTabType.Me);
    }

    protected IGameTabAction GetTabAction(EGameTabType tabType)
    {
        // Any value but Me, including Main, maps to the quiz panel.
        return tabType == EGameTabType.Me ? (IGameTabAction)mMePanel : mAskAndAnswerPanel;
    }

    protected void SetTabVisible(EGameTabType tabType, bool isVisible)
    {
        if (tabType == EGameTabType.Me)
        {
            mMePanel.SetVisible(isVisible);
        }
        else
        {
            mAskAndAnswerPanel.SetVisible(isVisible);
        }
    }
}
