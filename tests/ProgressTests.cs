/*
 * Checks that quiz progress, server status keys, the loading-wait view, the task-reward dialog and
 * withdrawal polling behave as intended when driven through TestGame. Most tests change game data
 * or click through answers, call Player.Settle or Player.Wait so pending callbacks and timers run,
 * and then compare GameData, UI text or the status map kept by ServerPlayer. Progress is reloaded
 * by logging in again with the same WeChat code, which brings back the saved player.
 */
using UnityEngine;
using Xunit;
using static TestGame;

public class ProgressTests
{
    [Fact]
    public void ProgressComesBackAtTheNextLogin()
    {
        Login();
        // Three right answers, one wrong answer followed by continue, and one right answer give 5
        // answered questions. That puts the player on question 6 with 4 correct and a streak of 1
        // after the continue cleared it.
        AnswerRight(3);
        Answer(false);
        Click("AnswerFailedView/btn_continue");
        AnswerRight(1);
        Session.GameData.SetTaskItemFinishedFlag(2, true);
        Player.Settle();
        // Reusing this code on the second login returns the same server-side player, so saved
        // status comes back instead of a fresh start.
        var code = com.unity3d.player.UnityWrapper.WeChatCode;

        Login(code);
        var data = Session.GameData;
        Assert.Equal((6, 4, 1), (data.CurQuestionNumber, data.CurCorrectSize, data.CurContinuousCorrectSize));
        Assert.Equal((20, 3), (data.CurLuckyDrawSizeLevel, data.CurLuckyDrawSize));
        Assert.True(data.GetTaskItemFinishedFlag(2));
        Assert.Equal("第<color=#fc3c3c>6</color>题", Text(Quiz + "/txt_question_number"));
        Assert.Equal("答对:<color=#fc3c3c>4</color>", Text(Quiz + "/txt_correct_size"));
        Assert.Equal("1", Text(Quiz + "/txt_continuous_correct_size"));
        Assert.Equal("对", Text(Quiz + "/view_question_mode2/img_char1/txt_char"));
    }

    [Fact]
    public void WaitingViewGivesUpAfterFiveSeconds()
    {
        Login();
        QuizPanel.ShowWaitingView();
        Assert.True(Shown("TipsView") && !Shown("TipsView/txt_tip2"));
        Assert.Equal("数据飞快加载中，请稍等", Text("TipsView/txt_tip1"));
        // The view is still up at 4.9 seconds and gone by 5.1, when the timeout toast appears.
        Player.Wait(4.9f);
        Assert.True(Shown("TipsView"));
        Player.Wait(0.2f);
        Assert.False(Shown("TipsView"));
        Assert.Equal("网速不给力~请稍后再试", Text("ToastManager/txt_toast"));
    }

    [Fact]
    public void NewQuestionStepsOnAndTheOtherAnswerCanBePointedOut()
    {
        Login();
        QuizPanel.NewQuestion();
        Player.Settle();
        // Status key 200 holds the question number, so one call to NewQuestion moves it from 1 to
        // 2.
        Assert.Equal("2", ServerPlayer.status["200"]);
        Assert.Equal("画", Text(Quiz + "/view_question_mode2/img_char1/txt_char"));
        Assert.Equal("第<color=#fc3c3c>2</color>题", Text(Quiz + "/txt_question_number"));

        QuizPanel.PointOutCorructAnswer();
        // Whichever item holds the right answer, only the other one gets the wrong mark.
        var right = Field<Transform>(QuizPanel, "mCurCorrectAnswerItem").gameObject.name;
        var other = right == "AnswerItem1" ? "AnswerItem2" : "AnswerItem1";
        Assert.True(Shown(Quiz + "/" + other + "/img_wrong") && !Shown(Quiz + "/" + right + "/img_wrong"));
    }

    [Fact]
    public void TaskRewardDialogClosesWithoutReportingProgress()
    {
        Login();
        bool next = false;
        // A task reward only offers close, and closing runs the given callback and then shows an
        // interstitial ad.
        QuizPanel.ShowSuccessDialog(AnswerSuccessView.K_SUCCESS_VIEW_TYPE.TASK_REWARD, 0.3f, null, () => next = true);
        Assert.True(Shown("AnswerSuccessView/btn_close") && !Shown("AnswerSuccessView/btn_next"));
        var output = Output(() => Click("AnswerSuccessView/btn_close"));
        Assert.True(next);
        Assert.Contains("YOUR_INTERSTITIAL_AD_POS_ID", output);
        Assert.False(Shown("AnswerSuccessView"));
        // Key 202 holds the correct count, so a missing key means no answer progress was reported.
        Assert.False(ServerPlayer.status.ContainsKey("202"));
    }

    [Fact]
    public void TaskFlagIsSavedToTheServer()
    {
        Login();
        bool saved = false;
        Session.GameData.SetTaskItemFinishedFlag(5, true, ok => saved = ok);
        Player.Settle();
        Assert.True(saved);
        // Task flags are stored under key 400 as a JSON object keyed per task number.
        Assert.Equal("{\"task_finish_state_5\":true}", ServerPlayer.status["400"]);
    }

    [Fact]
    public void WithdrawalIsPolledUntilItIsPaid()
    {
        Assert.True(LoginByNetwork());
        Session.UpUserBalance(300, Consts.GAME_POST_IDS.ANSWER_REWARD, false, -1, "", null);
        Player.Settle();
        string withdrawId = null;
        Session.AccountWithdrawApply(1, (ok, id) => withdrawId = id);
        Player.Settle();

        bool? paid = null;
        Session.GameData.TryLoopQueryWithdrawFinish(withdrawId, 0, ok => paid = ok);
        // In 12 seconds of unpaid status the query repeats three times without ever calling back.
        var output = Output(() => Player.Wait(12));
        Assert.Null(paid);
        // Splitting on the log line and subtracting one counts how often it occurs.
        Assert.Equal(3, output.Split("NetworkMgr WithdrawInfo response").Length - 1);
        ServerPlayer.withdrawals[0].payStatus = 1;
        // Once the server marks the withdrawal paid, the next poll within five seconds reports
        // success.
        Player.Wait(5);
        Assert.True(paid);

        bool? unknown = null;
        // An id the server does not know gives false instead of polling on.
        Session.GameData.QueryWithdrawFinish("0", 0, ok => unknown = ok);
        Player.Settle();
        Assert.False(unknown);
    }

    [Fact]
    public void UserInfoIsTheLoggedInPlayer()
    {
        Assert.True(LoginByNetwork());
        HttpUtils.HttpResponse<WXLoginModel> response = null;
        NetworkMgr.GetIns().DoGetUserInfo(r => response = r);
        Player.Settle();
        Assert.Equal(0, response.Code);
        Assert.Equal(ServerPlayer.userId, response.Data.userId);
        Assert.Equal(ServerPlayer.nickName, response.Data.nickName);
    }

    [Fact]
    public void ProgressBarIsColouredAndRounded()
    {
        Login();
        Session.RenderGraphic(Root.transform.Find(Quiz + "/view_lucky"));
        var background = Get<PTGame.UIExtensions.PTRoundRectGraphic>(Quiz + "/view_lucky/view_process/slider/Background");
        var fill = Get<PTGame.UIExtensions.PTRoundRectGraphic>(Quiz + "/view_lucky/view_process/slider/Fill Area/Fill");
        // The colour channels are compared as bytes over 255, together with the rounded-corner
        // fraction of each bar.
        Assert.Equal((200 / 255f, 228 / 255f, 220 / 255f, 0.5f), (background.color.r, background.color.g, background.color.b, background._cornerArea));
        Assert.Equal((53 / 255f, 148 / 255f, 121 / 255f, 0.5f), (fill.color.r, fill.color.g, fill.color.b, fill._cornerArea));
    }
}
