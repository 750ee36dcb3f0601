// Starts the game as the example does, against the server stand-in run in this process on a free port.
using System;
using System.Reflection;
using com.unity3d.player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    public static readonly GameServer.Server Server = new GameServer.Server();
    public static GameObject Root;

    static TestGame()
    {
        var url = "http://localhost:" + Server.Start(0);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
        Environment.SetEnvironmentVariable("GAME_LOGIC_SERVER_URL", url);
    }

    public static SessionHelper Session => Singleton<SessionHelper>.singleton;

    /// <summary>A new start of the game with a new player: the scene built and activated, the splash shown.</summary>
    public static void Start(string weChatCode = null)
    {
        Reset(weChatCode);
        Root = SceneBuilder.Build();
        Root.SetActive(true);
        Player.Settle();
    }

    /// <summary>A new start of the player with no scene yet, and a new player unless a code is given.</summary>
    static void Reset(string weChatCode = null)
    {
        Player.Reset();
        typeof(Singleton<SessionHelper>).GetField("s_singleton", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        UnityWrapper.WeChatCode = weChatCode ?? "test_" + Guid.NewGuid().ToString("N");
    }

    /// <summary>The login chain through NetworkMgr and SessionHelper, the scene left on the splash; true once loaded.</summary>
    public static bool LoginByNetwork(string weChatCode = null)
    {
        Start(weChatCode);
        NetworkMgr.GetIns().DoWXLogin(UnityWrapper.WeChatCode, null);
        Player.Settle();
        Session.LoadLocalData();
        bool loaded = false;
        Session.LoadData(ok => loaded = ok);
        Player.Settle();
        return loaded;
    }

    /// <summary>From the start through splash, privacy and WeChat login to the quiz tab.</summary>
    public static void Login(string weChatCode = null)
    {
        Start(weChatCode);
        Player.Wait(UnityWrapper.AdSeconds);
        Click("AdPanel/btn_skip");
        Click("PrimatePanel/btn_agree");
        Click("LoginPanel/btn_wechat");
        Player.Settle();
    }

    /// <summary>What the game prints to the console while the action runs.</summary>
    public static string Output(Action action)
    {
        var saved = Console.Out;
        var writer = new System.IO.StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(saved);
        }
        return writer.ToString();
    }

    public static void Click(string path)
    {
        Commands.Click(Root, path);
    }

    public static T Get<T>(string path)
    {
        return Commands.Find(Root, path).GetComponent<T>();
    }

    public static string Text(string path)
    {
        return Get<Text>(path).text;
    }

    public static bool Shown(string path)
    {
        return Commands.Find(Root, path).gameObject.activeInHierarchy;
    }

    public const string Quiz = "GameTabPanel/AskAndAnswerPanel";

    public static AskAndAnswerPanel QuizPanel => Get<AskAndAnswerPanel>(Quiz);

    /// <summary>Taps the right or the wrong answer and waits for the result dialog.</summary>
    public static void Answer(bool right)
    {
        var correct = Field<Transform>(QuizPanel, "mCurCorrectAnswerItem").gameObject.name;
        Click(Quiz + "/" + (right == (correct == "AnswerItem1") ? "AnswerItem1" : "AnswerItem2"));
        Player.Wait(2);
    }

    /// <summary>Answers right and continues, the given number of times.</summary>
    public static void AnswerRight(int times)
    {
        for (int i = 0; i < times; i++)
        {
            Answer(true);
            Click("AnswerSuccessView/btn_next");
        }
    }

    public static GameServer.Player ServerPlayer => Server.FindPlayerByCode(UnityWrapper.WeChatCode);

    public static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }
}
