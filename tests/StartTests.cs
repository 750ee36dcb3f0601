/*
 * Covers the launch flow: the splash ad and how it is left, the privacy screen with its pages and
 * its decline and agree choices, and WeChat login up to the quiz tab, including a refused login
 * that can be tried again. Start resets the game, and Output captures the log lines written by the
 * platform wrapper.
 */
using UnityEngine;
using Xunit;
using static TestGame;

public class StartTests
{
    [Fact]
    public void SplashShowsItsAdAndMovesOnBySkipOrByItself()
    {
        var output = Output(() => Start());
        Assert.Contains("onAdShowCallback", output);
        Assert.Contains("[android] PreLoadAd YOUR_ENCOURAGE_AD_POS_ID,YOUR_INTERSTITIAL_AD_POS_ID", output);
        Assert.True(Shown("AdPanel"));
        Click("AdPanel/btn_skip");
        Assert.True(Shown("PrimatePanel") && !Shown("AdPanel"));

        Start();
        // The splash is still up at 4.5 seconds and has moved on by 5.5 without a skip.
        Player.Wait(4.5f);
        Assert.True(Shown("AdPanel"));
        Player.Wait(1);
        Assert.True(Shown("PrimatePanel") && !Shown("AdPanel"));
    }

    [Fact]
    public void PrivacyScreenOpensItsPagesQuitsOnDeclineAndLogsInOnAgree()
    {
        Start();
        Click("AdPanel/btn_skip");
        var output = Output(() =>
        {
            Click("PrimatePanel/btn_privacy");
            Click("PrimatePanel/btn_agreement");
        });
        Assert.Contains("OpenURL https://static.example/h5/dtwzq/privacy.html", output);
        Assert.Contains("OpenURL https://static.example/h5/dtwzq/agreement.html", output);
        Click("PrimatePanel/btn_agree");
        Assert.True(Shown("LoginPanel/btn_wechat") && !Shown("PrimatePanel"));

        Start();
        Click("AdPanel/btn_skip");
        Click("PrimatePanel/btn_decline");
        // Declining the privacy terms quits the player.
        Assert.True(Player.IsQuit);
    }

    [Fact]
    public void WeChatLoginReachesTheQuizTab()
    {
        Login();
        Assert.True(Shown("GameTabPanel/AskAndAnswerPanel") && !Shown("LoginPanel"));
        Assert.Equal("第<color=#fc3c3c>1</color>题", Text("GameTabPanel/AskAndAnswerPanel/txt_question_number"));
        Assert.Equal("答对:<color=#fc3c3c>0</color>", Text("GameTabPanel/AskAndAnswerPanel/txt_correct_size"));
        Assert.Equal("0.00元", Text("GameTabPanel/AskAndAnswerPanel/UserBalanceView/txt_balance"));
        Assert.Equal("一年有几个季节？", Text("GameTabPanel/AskAndAnswerPanel/txt_question"));
        Assert.Equal(TestGame.ServerPlayer.token, Session.User.WXLoginModel.token);
    }

    [Fact]
    public void RefusedLoginShowsAToastAndCanBeTriedAgain()
    {
        // The server refuses the code passed to Start, so the login panel stays with a failure
        // toast.
        Start("");
        Click("AdPanel/btn_skip");
        Click("PrimatePanel/btn_agree");
        Click("LoginPanel/btn_wechat");
        Assert.True(Shown("ToastManager/txt_toast") && Shown("LoginPanel/btn_wechat"));
        Assert.StartsWith("登录失败", Text("ToastManager/txt_toast"));

        // A new unique code makes the retry succeed from the same panel.
        com.unity3d.player.UnityWrapper.WeChatCode = "test_retry_" + System.Guid.NewGuid();
        Click("LoginPanel/btn_wechat");
        Assert.True(Shown("GameTabPanel/AskAndAnswerPanel") && !Shown("LoginPanel"));
    }
}
