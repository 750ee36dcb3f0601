/*
 * Shows the app version on an about screen and hides the screen when Back is pressed; the version
 * text is refreshed on Start and on each SetVisible(true).
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AboutUsView : MonoBehaviour
{
    public static string TAG = "关于页面";

    public Text AppVersionTxt;

    // Use this for initialization
    void Start()
    {
        Reset();
    }

    // Update is called once per frame
    void Update()
    {

    }
    protected void Reset()
    {
        AppVersionTxt.text = PlatformWrapper.GetIns().GetAppVersion();
    }

    public void OnClickBackBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        OnFinish();
    }    
    /// <summary>
    /// OnClose or Reset runs before the active state changes, so the version text is already set
    /// when the view appears.
    /// </summary>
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
        SetVisible(false);
    }

    protected void OnClose()
    {

    }
}
