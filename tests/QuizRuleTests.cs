/*
 * Checks quiz rules that are easy to break: when a question is shown as four tiles instead of
 * text, how a double tap is handled, how the failed-dialog tip and the daily counter are worked
 * out, and when an ad reward counts. Each test logs in through TestGame and then changes panel
 * fields, destroys UI objects or sends ad callbacks straight to the PlatformWrapper object.
 */
using UnityEngine;
using Xunit;
using static TestGame;

public class QuizRuleTests
{
    [Fact]
    public void TilesOnlyForExactlyFourCharactersWithEveryTextChild()
    {
        Login();
        // Question 1013 is not exactly four characters long, so it stays as text.
        QuizPanel.ShowQuestion(1013);
        Assert.True(Shown(Quiz + "/txt_question") && !Shown(Quiz + "/view_question_mode2"));
        Assert.Equal("百闻不如一？", Text(Quiz + "/txt_question"));

        // Removing one tile's text child makes question 1002 fall back to text, even though its
        // answer has four characters.
        Object.Destroy(Root.transform.Find(Quiz + "/view_question_mode2/img_char3/txt_char").gameObject);
        QuizPanel.ShowQuestion(1002);
        Assert.True(Shown(Quiz + "/txt_question") && !Shown(Quiz + "/view_question_mode2"));
        Assert.Equal("画蛇添？", Text(Quiz + "/txt_question"));
    }

    [Fact]
    public void SecondTapWhileAResultIsPendingIsIgnored()
    {
        Login();
        Click(Quiz + "/AnswerItem1");
        Click(Quiz + "/AnswerItem2");
        Player.Wait(2);
        int marks = 0;
        foreach (var item in new[] { "AnswerItem1", "AnswerItem2" })
        {
            var t = Root.transform.Find(Quiz + "/" + item);
            // Only the first tap is processed, so exactly one item carries either mark.
            if (t.Find("img_correct").gameObject.activeSelf || t.Find("img_wrong").gameObject.activeSelf) marks++;
        }
        Assert.Equal(1, marks);
        // Exactly one of the two result dialogs is open.
        Assert.True(Shown("AnswerSuccessView") != Shown("AnswerFailedView"));
    }

    [Fact]
    public void FailedTipCountsWhatRemainsOfAnUndrawnLevel()
    {
        Login();
        var data = Session.GameData;
        data.UnDrawLuckyDrawSizeLevel = 20;
        data.CurLuckyDrawSizeLevel = 20;
        data.CurLuckyDrawSize = 5;
        Answer(false);
        // With level 20 not yet drawn and 5 counted, the tip asks for 20 - 5 = 15 more answers.
        Assert.Equal("继续答对<color=#FFEF00>15</color>道题，可以提现哦", Text("AnswerFailedView/txt_tip"));
        Assert.Equal("5/20", Text(Quiz + "/view_lucky/txt_process"));
    }

    [Fact]
    public void DailyCountIsOutOfTwoHundredPastOneHundred()
    {
        Login();
        Session.GameData.DailyCorrectSize = 100;
        QuizPanel.SetDailyWithdraw(100);
        Assert.Equal("100/100", Text(Quiz + "/btn_daily_withdraw/txt_daily_withdraw"));
        Session.GameData.DailyCorrectSize = 101;
        // Up to 100 right answers the daily counter is out of 100; from 101 it is out of 200.
        QuizPanel.SetDailyWithdraw(101);
        Assert.Equal("101/200", Text(Quiz + "/btn_daily_withdraw/txt_daily_withdraw"));
    }

    [Fact]
    public void AdAnswersCountOnlyForTheirOwnAdAndAVisibleView()
    {
        Login();
        AnswerRight(6);
        float before = ServerPlayer.coin;
        long videoId = Field<long>(QuizPanel, "mLastVideoAdId");
        var wrapper = GameObject.Find("PlatformWrapper");
        // A reward callback for a different video id leaves mIsAdReward unset, yet the sixth
        // answer's doubled reward still comes within four seconds.
        wrapper.SendMessage("onAdRewardCallback", (videoId + 1) + "|YOUR_ENCOURAGE_AD_POS_ID");
        Assert.False(Field<bool>(QuizPanel, "mIsAdReward"));
        Player.Wait(4);
        Assert.InRange(ServerPlayer.coin - before, 140, 200);

        before = ServerPlayer.coin;
        Click("GameTabPanel/btn_tab_me");
        // Even the matching video id earns nothing while the quiz view is hidden behind the Me
        // tab.
        wrapper.SendMessage("onAdRewardCallback", videoId + "|YOUR_ENCOURAGE_AD_POS_ID");
        wrapper.SendMessage("onAdDismissCallback", videoId + "|YOUR_ENCOURAGE_AD_POS_ID");
        Player.Settle();
        Assert.Equal(before, ServerPlayer.coin);
    }
}
