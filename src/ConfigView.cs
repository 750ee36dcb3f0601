/*
 * Settings dialog: the about button plays the click sound and opens the about view the scene wired
 * in, and back plays it and hides this dialog.
 */
using UnityEngine;

// 设置页面
public class ConfigView : MonoBehaviour
{
    public AboutUsView mAboutUsView;

    public void SetVisible(bool isVisible)
    {
        this.gameObject.SetActive(isVisible);
    }

    public void OnClickAboutUsBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        mAboutUsView.SetVisible(true);
    }

    public void OnClickBackBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        SetVisible(false);
    }
}
