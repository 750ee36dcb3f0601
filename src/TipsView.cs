using System;
using UnityEngine;
using UnityEngine.UI;

// 提示框: a reward tip, or a waiting tip that gives up after a while
public class TipsView : MonoBehaviour
{
    public enum TTipsViewType
    {
        REWARD,
        WAITING,
    }

    public Text Tip1Txt;
    public Text Tip2Txt;

    protected Action mTimeoutCallback;

    public void Show(TTipsViewType viewType)
    {
        Show(viewType, 0, null);
    }

    /// <summary>
    /// If the tip is still shown after timeoutS seconds, it hides and calls timeoutCallback.
    /// </summary>
    public void Show(TTipsViewType viewType, float timeoutS, Action timeoutCallback)
    {
        mTimeoutCallback = timeoutCallback;
        Tip2Txt.gameObject.SetActive(viewType == TTipsViewType.REWARD);
        SetVisible(true);

        CancelInvoke("OnTimeout");
        if (timeoutCallback != null)
        {
            Invoke("OnTimeout", timeoutS);
        }
    }

    protected void OnTimeout()
    {
        if (!this.gameObject.activeSelf)
        {
            return;
        }
        SetVisible(false);
        mTimeoutCallback?.Invoke();
    }

    public void SetTip1Txt(string str)
    {
        Tip1Txt.text = str;
    }

    public void SetTip2Txt(string str)
    {
        Tip2Txt.text = str;
    }

    public void SetVisible(bool isVisible)
    {
        this.gameObject.SetActive(isVisible);
    }

    public void OnClickCloseBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        SetVisible(false);
    }
}
