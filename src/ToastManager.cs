/*
 * Shows a text on one label and hides it two seconds later; the last instance to wake is the one
 * GetInstance returns.
 */
using UnityEngine;
using UnityEngine.UI;

// 提示条: shows a text for a while, then hides it
public class ToastManager : MonoBehaviour
{
    public Text ToastTxt;

    protected static ToastManager mIns;
    // 显示时间s
    protected float KToastShowTime = 2f;

    public static ToastManager GetInstance()
    {
        return mIns;
    }

    void Awake()
    {
        mIns = this;
        ToastTxt.gameObject.SetActive(false);
    }

    public void CreatToast(string text)
    {
        Debug.Log("Toast: " + text);
        ToastTxt.text = text;
        ToastTxt.gameObject.SetActive(true);
        // Restarts the timer, so a newer toast isn't hidden early by the older one's pending hide.
        CancelInvoke("HideToast");
        Invoke("HideToast", KToastShowTime);
    }

    protected void HideToast()
    {
        ToastTxt.gameObject.SetActive(false);
    }
}
