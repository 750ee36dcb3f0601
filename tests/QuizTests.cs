/*
 * Plays through the quiz panel: showing questions as text or tiles with a looping sound, crediting
 * and saving right answers, the five-answer video cycle, the wrong-answer and bring-back paths,
 * the navigation buttons, tab switching while a result is pending, and the periodic interstitial
 * ad. Output captures the log written during an action. Counting log lines such as the audio play
 * marker is how the sound and ad timing is checked. A small extension at the end searches a
 * transform tree by name.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

public class QuizTests
{
    [Fact]
    public void QuestionShowsAsTextOrTilesAndItsSoundLoops()
    {
        var output = Output(() =>
        {
            Login();
            Player.Wait(10);
        });
        // The question sound plays twice in ten seconds, so it repeats.
        Assert.Equal(2, output.Split("[audio] play 1001").Length - 1);
        Assert.True(Shown(Quiz + "/txt_question") && !Shown(Quiz + "/view_question_mode2"));
        Assert.Equal("0/100", Text(Quiz + "/btn_daily_withdraw/txt_daily_withdraw"));
        output = Output(() =>
        {
            QuizPanel.ShowCurQuestion();
            Player.Wait(10);
        });
        Assert.Equal(2, output.Split("[audio] play 1001").Length - 1);

        Answer(true);
        output = Output(() =>
        {
            Click("AnswerSuccessView/btn_next");
            Player.Wait(10);
        });
        Assert.True(Shown(Quiz + "/view_question_mode2") && !Shown(Quiz + "/txt_question"));
        Assert.Equal("画蛇添足", string.Concat(Enumerable.Range(1, 4).Select(i => Text(Quiz + "/view_question_mode2/img_char" + i + "/txt_char"))));
        Assert.True(Shown(Quiz + "/view_question_mode2/img_question_mark"));
        Assert.Equal(2, output.Split("[audio] play 1002").Length - 1);
        Assert.Equal("第<color=#fc3c3c>2</color>题", Text(Quiz + "/txt_question_number"));
    }

    [Fact]
    public void RightAnswerIsCreditedSavedAndMovesOn()
    {
        Login();
        Answer(true);
        var right = Field<Transform>(QuizPanel, "mCurCorrectAnswerItem");
        Assert.True(right.Find("img_correct").gameObject.activeSelf);
        Assert.True(Shown("AnswerSuccessView/btn_next") && !Shown("AnswerSuccessView/btn_close"));
        float reward = float.Parse(Text("AnswerSuccessView/txt_reward"));
        Assert.InRange(reward, 70, 100);

        Click("AnswerSuccessView/btn_next");
        Assert.Equal(reward, ServerPlayer.coin);
        // Coins are divided by ten and floored into balance units shown over 100. For example, 85
        // coins give 8, shown as 0.08 yuan.
        Assert.Equal(string.Format("{0:N2}元", System.Math.Floor(reward / 10) / 100), Text(Quiz + "/UserBalanceView/txt_balance"));
        // Keys 200, 202 and 204 hold the question number, correct count and lucky-draw count, as
        // SavedStatusComesBackIntoGameData shows.
        Assert.Equal(new[] { "2", "1", "1", "0" }, new[] { "200", "202", "203", "204" }.Select(k => ServerPlayer.status[k]));
        Assert.False(Shown("AnswerSuccessView"));
        Assert.Equal("答对:<color=#fc3c3c>1</color>", Text(Quiz + "/txt_correct_size"));
        Assert.Equal("画", Text(Quiz + "/view_question_mode2/img_char1/txt_char"));
    }

    [Fact]
    public void FullFiveStepCycleTurnsContinueIntoADoubledVideo()
    {
        Login();
        AnswerRight(5);
        // Five right answers complete the cycle, so the next right answer's next button plays a
        // video instead of just moving on.
        Assert.True(Session.GameData.IsReachCorrectSizeFive());
        float before = ServerPlayer.coin;
        Answer(true);
        var output = Output(() =>
        {
            Click("AnswerSuccessView/btn_next");
            Player.Wait(4);
        });
        Assert.Contains("ShowAd", output);
        Assert.Contains("tag:" + SensorsDataMgr.SceneType.FIVE_VIDEO, output);
        // The doubled reward lands between 140 and 200 coins, twice the single 70 to 100.
        Assert.InRange(ServerPlayer.coin - before, 140, 200);
        Assert.True(Shown("TipsView"));
        Assert.StartsWith("获得翻倍奖励", Text("TipsView/txt_tip2"));
    }

    [Fact]
    public void ReceiveWatchesAVideoForTheDoubledReward()
    {
        Login();
        Answer(true);
        Click("AnswerSuccessView/btn_receive");
        // Receive starts exactly one rewarded video on the server.
        Assert.Single(ServerPlayer.videoStarts);
        Player.Wait(4);
        Assert.InRange(ServerPlayer.coin, 140, 200);
        Assert.True(Shown("TipsView") && !Shown("AnswerSuccessView"));
        Assert.Equal("1", ServerPlayer.status["202"]);
    }

    [Fact]
    public void WrongAnswerShowsTheFailedDialogAndContinueClearsTheStreak()
    {
        Login();
        Answer(true);
        Click("AnswerSuccessView/btn_next");
        Assert.Equal(1, Session.GameData.CurContinuousCorrectSize);
        Answer(false);
        // Single fails unless exactly one wrong mark is active under the quiz panel.
        var wrongItem = Root.transform.Find(Quiz).GetComponentsInChildrenNamed("img_wrong").Single(t => t.gameObject.activeSelf);
        Assert.NotNull(wrongItem);
        Assert.True(Shown("AnswerFailedView"));
        Assert.Equal("继续答对<color=#FFEF00>0</color>道题，可以提现哦", Text("AnswerFailedView/txt_tip"));
        Click("AnswerFailedView/btn_continue");
        Assert.Equal(0, Session.GameData.CurContinuousCorrectSize);
        Assert.False(Shown("AnswerFailedView"));
        Assert.Equal("水在零度以下会变成什么？", Text(Quiz + "/txt_question"));
    }

    [Fact]
    public void BringBackStepsTheNumberBackAndLeavesTheOtherAnswer()
    {
        Login();
        Answer(false);
        // A wrong answer already moves the saved question number on to 2.
        Assert.Equal("2", ServerPlayer.status["200"]);
        Click("AnswerFailedView/btn_bring_back");
        Player.Wait(4);
        Assert.False(Shown("AnswerFailedView"));
        // Bringing the question back after the video returns key 200 to 1, and the remaining
        // answer is the right one.
        Assert.Equal("1", ServerPlayer.status["200"]);
        Assert.Equal(1, Session.GameData.CurQuestionNumber);
        Answer(true);
        Assert.True(Shown("AnswerSuccessView"));
    }

    [Fact]
    public void QuizButtonsLeadWhereTheySay()
    {
        Login();
        Click(Quiz + "/btn_withdraw");
        Assert.True(Shown("GameTabPanel/MePanel") && !Shown(Quiz));
        Click("GameTabPanel/btn_tab_quiz");
        Answer(true);
        Click("AnswerSuccessView/btn_withdraw");
        Assert.True(Shown("GameTabPanel/MePanel") && !Shown("AnswerSuccessView"));
        Click("GameTabPanel/btn_tab_quiz");
        Answer(false);
        Click("AnswerFailedView/btn_withdraw");
        Assert.True(Shown("GameTabPanel/MePanel") && !Shown("AnswerFailedView"));
        Click("GameTabPanel/btn_tab_quiz");

        Click(Quiz + "/view_lucky/btn_withdraw_process");
        Assert.StartsWith("还差", Text("ToastManager/txt_toast"));
        Click(Quiz + "/btn_daily_withdraw");
        Assert.Equal("1/100", Text("DailyWithdrawView/txt_daily"));
        Click("DailyWithdrawView/btn_close");
        Assert.False(Shown("DailyWithdrawView"));
        Assert.Contains("[audio] play 按钮点击音效", Output(() => Click(Quiz + "/btn_piggy_bank")));
    }

    [Fact]
    public void TabsWaitForAPendingResultAndPauseTheQuestionSound()
    {
        Login();
        Click(Field<Transform>(QuizPanel, "mCurCorrectAnswerItem") == Root.transform.Find(Quiz + "/AnswerItem1") ? Quiz + "/AnswerItem1" : Quiz + "/AnswerItem2");
        Click("GameTabPanel/btn_tab_me");
        // The tab click is ignored while the answer result is still pending.
        Assert.True(Shown(Quiz) && !Shown("GameTabPanel/MePanel"));
        Player.Wait(2);
        Click("AnswerSuccessView/btn_next");

        Click("GameTabPanel/btn_tab_me");
        Assert.True(Shown("GameTabPanel/MePanel") && !Shown(Quiz));
        // No question sound plays while the Me tab is open.
        Assert.DoesNotContain("[audio] play", Output(() => Player.Wait(20)));
        var output = Output(() =>
        {
            Click("GameTabPanel/btn_tab_quiz");
            Player.Wait(10);
        });
        Assert.True(Shown(Quiz));
        Assert.Contains("[audio] play 1002", output);
    }

    [Fact]
    public void InterstitialShowsEverySixtySecondsOnTheQuizTab()
    {
        Login();
        var output = Output(() => Player.Wait(59));
        Assert.DoesNotContain("YOUR_INTERSTITIAL_AD_POS_ID", output);
        output = Output(() => Player.Wait(70));
        // Within 59 to 129 seconds of the quiz tab being open, the interstitial shows twice, once
        // per sixty seconds.
        Assert.Equal(2, output.Split("ShowAd adId").Length - 1);
        Assert.Contains("onAdDismissCallback", output);
    }
}

static class Find
{
    /// <summary>
    /// Walks the tree depth first and yields every descendant with the given name, parents before
    /// children. The root itself is never tested.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<Transform> GetComponentsInChildrenNamed(this Transform root, string name)
    {
        foreach (Transform child in root)
        {
            if (child.gameObject.name == name) yield return child;
            foreach (var t in child.GetComponentsInChildrenNamed(name)) yield return t;
        }
    }
}
