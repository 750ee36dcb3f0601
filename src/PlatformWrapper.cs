/*
 * Bridges the game to an Android Java class for WeChat login and ad display, and passes ad events
 * back out to the game's answer panels. Awake fills the table from ad type to position id and the
 * listener list, then publishes the instance through GetIns. Init must run before any native call,
 * because every call goes through mJar and only Init creates it. Outgoing calls fetch the Java
 * singleton through its static GetIns and invoke a named method on it. Incoming ad payloads have
 * the form "adId|posId"; they are split, mapped back to an ad type by reverse lookup, and sent to
 * each registered listener.
 */
using UnityEngine;

public class PlatformWrapper : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so GetIns returns null until this component has awakened, and a later Awake on
    /// another instance replaces it.
    /// </summary>
    private static PlatformWrapper mIns;

    protected AndroidJavaClass mJar;

    public enum TAdType
    {
        Splash = 0,
        Encourage = 1,
        InformationFlow = 2,
        Interstitial = 3,
        UnKnow = 4,
    };

    /// <summary>
    /// Implemented by the three panels assigned in the inspector; each one receives every ad event,
    /// not only events for ads it requested, so it must filter by adId or adType itself.
    /// </summary>
    public interface IAdInterface
    {
        void OnAdShowCallback(long adId, string posId, TAdType adType);
        void OnAdRewardCallback(long adId, string posId, TAdType adType);
        void OnAdCloseCallback(long adId, string posId, TAdType adType);
    }

    public AnswerFailedView mAnswerFailedView;
    public AnswerSuccessView mAnswerSuccessView;
    public AskAndAnswerPanel mAskAndAnswerPanel;

    /// <summary>
    /// UnKnow has no entry, so indexing the table with it throws KeyNotFoundException;
    /// GetAdTypeByPosId returns UnKnow for any position id that is not in the table.
    /// </summary>
    protected System.Collections.Generic.IDictionary<TAdType, string> mAdDataDict;
    protected System.Collections.Generic.IList<IAdInterface> mAdInterfaceList;

    void Awake()
    {
        mAdDataDict = new System.Collections.Generic.Dictionary<TAdType, string>();
        mAdDataDict.Add(TAdType.Splash, "YOUR_SPLASH_AD_POS_ID");
        mAdDataDict.Add(TAdType.Encourage, "YOUR_ENCOURAGE_AD_POS_ID");
        mAdDataDict.Add(TAdType.InformationFlow, "YOUR_INFORMATION_FLOW_AD_POS_ID");
        mAdDataDict.Add(TAdType.Interstitial, "YOUR_INTERSTITIAL_AD_POS_ID");

        mAdInterfaceList = new System.Collections.Generic.List<IAdInterface>();
        // Listeners are notified in this order. A panel left unassigned in the inspector is added
        // here as null.
        mAdInterfaceList.Add(mAskAndAnswerPanel);
        mAdInterfaceList.Add(mAnswerSuccessView);
        mAdInterfaceList.Add(mAnswerFailedView);

        mIns = this;
    }

    public static PlatformWrapper GetIns()
    {
        return mIns;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        Debug.Log("PlatformWrapper Init");
        mJar = new AndroidJavaClass("com.unity3d.player.UnityWrapper");
    }

    public void InitWeChat()
    {
        mJar.CallStatic<AndroidJavaObject>("GetIns").Call("InitWeChat");
    }

    /// <summary>
    /// Holds only one pending login callback; a second LoginByWeChat before the reply replaces the
    /// first, and the first is then never called.
    /// </summary>
    private System.Action<string> mWXLoginCallback;
    /// <summary>
    /// 微信登录
    /// </summary>
    /// <param name="finishCallback"></param>
    public void LoginByWeChat(System.Action<string> finishCallback)
    {
        Debug.Log("PlatformWrapper WXLogin");
        mWXLoginCallback = finishCallback;
        mJar.CallStatic<AndroidJavaObject>("GetIns").Call("LoginByWeChat");
    }

    /// <summary>
    /// Delivers the code to the pending callback once and then clears it, so a repeated reply is
    /// ignored and a reply with no pending request does nothing.
    /// </summary>
    public void OnLoginByWeChatCallback(string code)
    {
        if (mWXLoginCallback != null)
        {
            mWXLoginCallback.Invoke(code);
            mWXLoginCallback = null;
        }
    }

    public void InitAdSDK(string appId, string channel)
    {
        Debug.Log("PlatformWrapper InitAdSDK");
        mJar.CallStatic<AndroidJavaObject>("GetIns").Call("InitAdSDK", appId, channel);
    }

    public void PreLoadAd(string[] posIds)
    {
        Debug.Log("PlatformWrapper:PreLoadAd");
        // The array is cast to object so it is passed as a single Java String[] argument rather
        // than expanded into Call's params list; the string result is discarded.
        mJar.CallStatic<AndroidJavaObject>("GetIns").Call<string>("PreLoadAd", (object)posIds);
    }

    public long ShowAd(string posId, string tag = null)
    {
        // The id is generated on this side so the caller has it at once and can match it against
        // the adId carried by later show, reward and close events.
        long adId = Tools.GenerateId();
        Debug.Log("PlatformWrapper:ShowAd adId:" + adId + " posId:" + posId + " tag:" + tag);
        if (tag == null)
        {
            // Null is replaced with an empty string so the native call always receives a string
            // tag.
            tag = "";
        }
        mJar.CallStatic<AndroidJavaObject>("GetIns").Call("ShowAd", adId, posId, tag);

        return adId;
    }

    public void ShowAdBySplash(string tag = null)
    {
        ShowAd(mAdDataDict[TAdType.Splash], tag);
    }

    public long ShowAdByEncourage(string tag = null)
    {
        var posId = mAdDataDict[TAdType.Encourage];
        var adId = ShowAd(posId, tag);
        
        // Reports the video start with the same adId returned to the caller. The ad has already
        // been requested, and a non-zero response code is only logged.
        NetworkMgr.GetIns().DoVideoRecordStart(adId, Tools.GetTimeStamp(), (HttpUtils.HttpResponse<BaseResponseModel> response) =>
        {
            if (response.Code != 0)
            {
                Debug.LogError("向中台发送激励视频开始失败 adId:" + adId + " Code:" + response.Code);
            }
        });

        return adId;
    }

    public long ShowAdByInformationFlow(string tag = null)
    {
        return ShowAd(mAdDataDict[TAdType.InformationFlow], tag);
    }

    public long ShowAdByInterstitial(string tag = null)
    {
        return ShowAd(mAdDataDict[TAdType.Interstitial], tag);
    }

    public void onAdLoadFailCallback(string adIdAndPosId)
    {
        Debug.Log("PlatformWrapper:onAdLoadFailCallback posId:" + adIdAndPosId);
    }

    public void onAdShowCallback(string adIdAndPosId)
    {
        // For example, "1700|p1" gives adId 1700 and posId "p1". A payload without '|' throws at
        // parts[1], and a non-numeric adId throws FormatException when the loop parses it.
        string[] parts = adIdAndPosId.Split('|');
        Debug.Log("PlatformWrapper:onAdShowCallback posId:" + adIdAndPosId);

        TAdType adType = GetAdTypeByPosId(parts[1]);
        for (var i = 0; i < mAdInterfaceList.Count; ++i)
        {
            mAdInterfaceList[i].OnAdShowCallback(long.Parse(parts[0]), parts[1], adType);
        }
    }

    public void onAdRewardCallback(string adIdAndPosId)
    {
        string[] parts = adIdAndPosId.Split('|');
        Debug.Log("PlatformWrapper:onAdRewardCallback posId:" + adIdAndPosId);

        TAdType adType = GetAdTypeByPosId(parts[1]);
        for (var i = 0; i < mAdInterfaceList.Count; ++i)
        {
            mAdInterfaceList[i].OnAdRewardCallback(long.Parse(parts[0]), parts[1], adType);
        }
    }

    public void onAdDismissCallback(string adIdAndPosId)
    {
        string[] parts = adIdAndPosId.Split('|');
        Debug.Log("PlatformWrapper:onAdDismissCallback posId:" + adIdAndPosId);

        TAdType adType = GetAdTypeByPosId(parts[1]);
        // Closing the splash ad is recorded as a login-flow step before the listeners are
        // notified.
        if (adType == TAdType.Splash)
        {
            SensorsDataMgr.GetIns().TrackLogin(SensorsDataMgr.LoginStepType.SPLASH_AD);
        }
        for (var i = 0; i < mAdInterfaceList.Count; ++i)
        {
            mAdInterfaceList[i].OnAdCloseCallback(long.Parse(parts[0]), parts[1], adType);
        }
    }

    /// <summary>
    /// Linear reverse lookup: if two types share a position id, the first one enumerated wins, and
    /// a null posId yields UnKnow because string Equals(null) is false.
    /// </summary>
    public TAdType GetAdTypeByPosId(string posId)
    {
        foreach (var kvp in mAdDataDict)
        {
            if (kvp.Value.Equals(posId))
            {
                return kvp.Key;
            }
        }
        return TAdType.UnKnow;
    }

    /// <summary>
    /// 获取IMEI码
    /// </summary>
    /// <returns></returns>
    public string GetImei()
    {
        Debug.Log("PlatformWrapper GetImei");
        return "test_imei";
    }

    /// <summary>
    /// 获取Mac码
    /// </summary>
    /// <returns></returns>
    public string GetMac()
    {
        Debug.Log("PlatformWrapper GetMac");
        return "test_mac";
    }

    public string GetSystemInfoOS()
    {
        return SystemInfo.operatingSystem;
    }

    public string GetAppVersion()
    {
        return Application.version;
    }

}
