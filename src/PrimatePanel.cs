/*
 * Privacy-consent panel that records the privacy step in analytics whenever it starts or is shown
 * again. Agreeing moves on to the login panel, refusing quits the app, and the two item buttons
 * open the policy pages in a web view.
 */
using UnityEngine;

public class PrimatePanel : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Reset();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Reset()
    {
        SensorsDataMgr.GetIns().TrackLogin(SensorsDataMgr.LoginStepType.PRIVACY);
    }

    public void SetVisible(bool isVisible)
    {
        // Hiding only deactivates the object; the analytics step is sent again only when the panel
        // is shown.
        gameObject.SetActive(isVisible);
        if (isVisible)
        {
            Reset();
        }
    }

    public void OnClickArgeeBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        SensorsDataMgr.GetIns().TrackLogin(SensorsDataMgr.LoginStepType.AGREE_PRIVACY);
        Main.GetIns().OnEnterLoginPanel();
    }

    public void OnClickIgnoreBtn()
    {
        Application.Quit();
    }

    public void OnClickItem1()
    {
        AudioMgr.GetIns().PlayClickSound();
        Singleton<SessionHelper>.singleton.Main.OpenWebView("https://static.example/h5/dtwzq/privacy.html", "隐私政策");
    }

    public void OnClickItem2()
    {
        AudioMgr.GetIns().PlayClickSound();
        Singleton<SessionHelper>.singleton.Main.OpenWebView("https://static.example/h5/dtwzq/agreement.html", "用户协议");
    }
}
