/*
 * Stand-in for the Android side: Unity's AndroidJavaClass/AndroidJavaObject bridge and the game's Java
 * class com.unity3d.player.UnityWrapper (WeChat login and the ad SDK). Not the real SDKs. Like the Java
 * side, it answers by sending a message to the GameObject that holds PlatformWrapper, on a later frame,
 * never inside the call.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityEngine
{
    /// <summary>A Java class, here the C# type of the same full name in this assembly.</summary>
    public class AndroidJavaClass
    {
        readonly Type mType;

        public AndroidJavaClass(string className)
        {
            mType = typeof(AndroidJavaClass).Assembly.GetType(className, true);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return AndroidJavaObject.Convert<T>(AndroidJavaObject.Call(mType, null, methodName, args));
        }
    }

    public class AndroidJavaObject
    {
        readonly object mObject;

        internal AndroidJavaObject(object obj)
        {
            mObject = obj;
        }

        public void Call(string methodName, params object[] args)
        {
            Call(mObject.GetType(), mObject, methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Convert<T>(Call(mObject.GetType(), mObject, methodName, args));
        }

        internal static object Call(Type type, object target, string methodName, object[] args)
        {
            var method = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance).First(m => m.Name == methodName);
            // As through Unity's bridge, an array passed as the params array itself arrives spread
            // over it, one argument an element, and finds no Java method of that many arguments.
            if (method.GetParameters().Length != args.Length) throw new Exception("NoSuchMethodError: " + methodName + " with " + args.Length + " arguments");
            return method.Invoke(target, args);
        }

        internal static T Convert<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(value == null ? null : new AndroidJavaObject(value));
            return (T)value;
        }
    }
}

namespace com.unity3d.player
{
    /// <summary>The game's Java class: WeChat login and the ad SDK.</summary>
    public class UnityWrapper
    {
        /// <summary>The GameObject that the Java side sends its answers to.</summary>
        public const string ReceiverName = "PlatformWrapper";
        /// <summary>The rewarded-video position: the only one that gives a reward.</summary>
        public const string RewardedPosId = "YOUR_ENCOURAGE_AD_POS_ID";

        /// <summary>The WeChat code that stands for this machine's player.</summary>
        public static string WeChatCode = "wx_" + Environment.UserName + "@" + Environment.MachineName;
        /// <summary>How long an ad plays, in simulated seconds.</summary>
        public static float AdSeconds = 3f;

        static UnityWrapper mIns;

        public static UnityWrapper GetIns()
        {
            return mIns ??= new UnityWrapper();
        }

        static void Send(float seconds, string method, string arg)
        {
            Player.Schedule(seconds, () => GameObject.Find(ReceiverName)?.SendMessage(method, arg));
        }

        public void InitWeChat()
        {
            Debug.Log("[android] InitWeChat");
        }

        public void InitAdSDK(string appId, string channel)
        {
            Debug.Log("[android] InitAdSDK " + appId + " " + channel);
        }

        public string PreLoadAd(string[] posIds)
        {
            Debug.Log("[android] PreLoadAd " + string.Join(",", posIds));
            return "";
        }

        public void LoginByWeChat()
        {
            Debug.Log("[android] LoginByWeChat");
            Send(0, "OnLoginByWeChatCallback", WeChatCode);
        }

        public void ShowAd(long adId, string posId, string tag)
        {
            Debug.Log("[android] ShowAd " + adId + " " + posId + " " + tag);
            string arg = adId + "|" + posId;
            Send(0, "onAdShowCallback", arg);
            if (posId == RewardedPosId) Send(AdSeconds, "onAdRewardCallback", arg);
            Send(AdSeconds, "onAdDismissCallback", arg);
        }
    }
}
