using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AdPanel : MonoBehaviour
{
    public static string TAG = "广告页面";

    // Use this for initialization
    void Start()
    {
        // A null argument is passed, so this panel hands no callback to the splash ad.
        PlatformWrapper.GetIns().ShowAdBySplash(null);
        // The splash moves on by itself after 5 s unless Skip is pressed first.
        this.Invoke("DelayHiddenPanel", 5f);
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void OnClickSkipBtn()
    {
        Main.GetIns().OnEnterPrimatePanel();
    }

    void DelayHiddenPanel()
    {
        // Guards against a delayed call arriving after the panel has already been hidden, so the
        // next panel is not entered twice.
        if (!this.gameObject.activeSelf) return;
        Main.GetIns().OnEnterPrimatePanel();
    }
}
