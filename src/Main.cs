using UnityEngine;

/// <summary>
/// 入口: the script Unity starts. It readies the Android side and the analytics, shows the splash,
/// then the privacy screen and the login screen, whose WeChat login loads the player and opens the
/// quiz tab.
/// </summary>
public class Main : MonoBehaviour
{
    protected static Main mIns;

    // 开屏广告
    public AdPanel mAdPanel;
    // 隐私协议
    public PrimatePanel mPrimatePanel;
    // 登录界面
    public GameObject LoginPanel;
    public GameTabPanel mGameTabPanel;

    public static Main GetIns()
    {
        return mIns;
    }

    void Awake()
    {
        mIns = this;
        Singleton<SessionHelper>.singleton.Main = this;
    }

    void Start()
    {
        PlatformWrapper.GetIns().Init();
        PlatformWrapper.GetIns().InitWeChat();
        PlatformWrapper.GetIns().InitAdSDK(Consts.AppId, "android");
        PlatformWrapper.GetIns().PreLoadAd(new string[] { "YOUR_ENCOURAGE_AD_POS_ID", "YOUR_INTERSTITIAL_AD_POS_ID" });
        SensorsDataMgr.GetIns().InitSuperProperties();

        mAdPanel.gameObject.SetActive(true);
    }

    // 进入隐私协议
    public void OnEnterPrimatePanel()
    {
        mAdPanel.gameObject.SetActive(false);
        mPrimatePanel.gameObject.SetActive(true);
    }

    // 进入登录
    public void OnEnterLoginPanel()
    {
        mPrimatePanel.SetVisible(false);
        LoginPanel.SetActive(true);
        SensorsDataMgr.GetIns().TrackLogin(SensorsDataMgr.LoginStepType.LOGIN_SCENE);
    }

    // 当点击微信登录
    public void OnClickWXLoginBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        SensorsDataMgr.GetIns().TrackLogin(SensorsDataMgr.LoginStepType.WECHAT_LOGIN);
        PlatformWrapper.GetIns().LoginByWeChat((string code) =>
        {
            NetworkMgr.GetIns().DoWXLogin(code, (HttpUtils.HttpResponse<WXLoginModel> response) =>
            {
                if (response.Code != 0)
                {
                    OnLoginFailed(response.Msg);
                    return;
                }
                Singleton<SessionHelper>.singleton.LoadLocalData();
                SensorsDataMgr.GetIns().Login();
                Singleton<SessionHelper>.singleton.LoadData((bool isSuccess) =>
                {
                    if (!isSuccess)
                    {
                        OnLoginFailed("数据加载失败");
                        return;
                    }
                    // A failed balance fetch leaves an empty balance; the game goes on.
                    Singleton<SessionHelper>.singleton.RequestWithdrawInfoOne((bool isInfoSuccess, HttpUtils.HttpResponse<WithdrawListInfoModel> infoResponse) =>
                    {
                        LoginPanel.SetActive(false);
                        mGameTabPanel.gameObject.SetActive(true);
                        mGameTabPanel.SelectTab(GameTabPanel.EGameTabType.Main);
                        SensorsDataMgr.GetIns().TrackLogin(SensorsDataMgr.LoginStepType.MAIN_SCENE);
                    });
                });
            });
        });
    }

    // The login screen stays for another try.
    protected void OnLoginFailed(string msg)
    {
        SensorsDataMgr.GetIns().TrackLogin(SensorsDataMgr.LoginStepType.WECHAT_LOGIN, msg);
        ToastManager.GetInstance().CreatToast("登录失败，请稍后重试：" + msg);
    }

    // 打开网页
    public void OpenWebView(string url, string title)
    {
        Debug.Log("Main:OpenWebView " + title + " " + url);
        Application.OpenURL(url);
    }
}
