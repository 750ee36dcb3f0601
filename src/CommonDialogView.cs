/*
 * A Unity dialog with a congratulation title image, two optional text lines and an OK button. Show
 * opens it, which re-hides the title image, then hides both lines, enables the image for the
 * chosen type and each line only when its string is non-empty, and stores the OK callback.
 * Clicking OK hides the dialog before invoking that callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CommonDialogView : MonoBehaviour
{
    public enum E_COMMON_DIALOG_TYPE
    {
        CONGRULATION,
    }

    public Image CongrulationTitleImg;
    public Text ContentTxt1;
    public Text ContentTxt2;
    public Button OkBtn;

    protected Action mOkCallback;

    private void Awake()
    {
        Reset();
    }

    /// <summary>
    /// Runs on Awake and on every SetVisible(true), so the title image starts hidden each time the
    /// dialog opens.
    /// </summary>
    protected void Reset()
    {
        CongrulationTitleImg.gameObject.SetActive(false);
    }

    private void Update()
    {

    }

    public void SetOkTitle(string str)
    {
        // Needs a child named Text with a Text component under the OK button; if Find returns null
        // this throws.
        OkBtn.transform.Find("Text").GetComponent<Text>().text = str;
    }

    public void SetContent1(string str)
    {
        ContentTxt1.text = str;
    }

    public void SetContent2(string str)
    {
        ContentTxt2.text = str;
    }

    public void OnClickOkBtn()
    {
        SetVisible(false);
        if (null != mOkCallback)
        {
            mOkCallback();
        }
    }

    public void SetOkCallback(Action callback)
    {
        mOkCallback = callback;
    }
    
    public void Show(E_COMMON_DIALOG_TYPE dialogType, string okText, string content1, string content2, Action okCallback)
    {
        this.SetVisible(true);
        this.ContentTxt1.gameObject.SetActive(false);
        this.ContentTxt2.gameObject.SetActive(false);

        switch (dialogType)
        {
            case E_COMMON_DIALOG_TYPE.CONGRULATION:
                this.CongrulationTitleImg.gameObject.SetActive(true);
                break;
            default:
                break;
        }

        this.SetOkTitle(okText); 
        // Null or empty content leaves the line hidden, since Show deactivated both lines above.
        if (!"".Equals (content1) && null != content1) {
            this.ContentTxt1.gameObject.SetActive(true);
            this.SetContent1(content1);
        }
        
        if (!"".Equals(content2) && null != content2) {
            this.ContentTxt2.gameObject.SetActive(true);
            this.SetContent2(content2);
        }
        
        SetOkCallback(okCallback);
    }

    public void Close()
    {
        this.SetVisible(false);
    }

    /// <summary>
    /// Hiding calls OnClose first; showing calls Reset before the object is activated.
    /// </summary>
    public void SetVisible(bool isVisible)
    {
        if (isVisible == false)
        {
            OnClose();
        }
        else
        {
            Reset();
        }
        this.gameObject.SetActive(isVisible);
    }

    protected  void OnFinish()
    {
        this.SetVisible(false);
    }

    protected void OnClose()
    {
    }
}
