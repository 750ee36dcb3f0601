/*
 * Daily withdraw dialog: showing it refreshes the count from the session's game data before
 * activating it, and close hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

// 每日提现弹框
public class DailyWithdrawView : MonoBehaviour
{
    public Text DailyCorrectSizeTxt;

    public void SetVisible(bool isVisible)
    {
        if (isVisible)
        {
            Reset();
        }
        this.gameObject.SetActive(isVisible);
    }

    // Today's right answers against 100, or against 200 once past 100.
    protected void Reset()
    {
        var dailyCorrectSize = Singleton<SessionHelper>.singleton.GameData.DailyCorrectSize;
        // For example, a count of 100 shows 100/100 and a count of 101 shows 101/200.
        DailyCorrectSizeTxt.text = string.Format("{0}/{1}", dailyCorrectSize, dailyCorrectSize > 100 ? 200 : 100);
    }

    public void OnClickCloseBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        SetVisible(false);
    }
}
