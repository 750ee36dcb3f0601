/*
 * Checks GameData's counters on a bare instance with an empty or a recording listener list, and
 * its task flags and a refused question number on the session that TestGame.Start sets up; the
 * last test runs Player.Settle so that the server's answer has come back before anything is
 * asserted.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameDataTests
{
    class Recorder : IGameData
    {
        public readonly List<string> Calls = new List<string>();
        public void OnCurQuestionNumberChanged(int val) => Calls.Add("number " + val);
        public void OnCurCorrectSizeChanged(int val) => Calls.Add("correct " + val);
        public void OnCurContinuousCorrectSizeChanged(int val) => Calls.Add("streak " + val);
        public void OnCurLuckyDrawSizeChanged(int val) => Calls.Add("draw " + val);
        public void OnCurLuckyDrawSizeLevelChanged(int val) => Calls.Add("level " + val);
    }

    [Fact]
    public void FiveStepCycleIsFullAtEveryFifthAssignmentWhateverTheAmount()
    {
        var data = new GameData(new List<IGameData>());
        var full = new List<bool>();
        for (int i = 0; i < 6; i++)
        {
            // Amounts 3, 1, 1, 1, 1, 1 give running totals 3, 4, 5, 6, 7, 8, yet only the fifth
            // call reports full, at a total of 7, so the check counts assignments, not the total.
            data.UpCurCorrectSize(i == 0 ? 3 : 1);
            full.Add(data.IsReachCorrectSizeFive());
        }
        Assert.Equal(new[] { false, false, false, false, true, false }, full);
        Assert.Equal(8, data.CurCorrectSize);
        Assert.Equal(8, data.DailyCorrectSize);
    }

    [Fact]
    public void LuckyDrawLevelStepsByTwentyAndClearsTheCount()
    {
        var data = new GameData(new List<IGameData>());
        // The first draw lifts the level to 20 and leaves the count at 0; 19 more only raise the
        // count, and the twentieth steps the level to 40 and clears the count again.
        data.UpCurLuckyDrawSize(1);
        Assert.Equal((20, 0), (data.CurLuckyDrawSizeLevel, data.CurLuckyDrawSize));
        for (int i = 0; i < 19; i++) data.UpCurLuckyDrawSize(1);
        Assert.Equal((20, 19), (data.CurLuckyDrawSizeLevel, data.CurLuckyDrawSize));
        data.UpCurLuckyDrawSize(1);
        Assert.Equal((40, 0), (data.CurLuckyDrawSizeLevel, data.CurLuckyDrawSize));
    }

    [Fact]
    public void ListenersAreToldOfEachChange()
    {
        var recorder = new Recorder();
        var data = new GameData(new List<IGameData> { recorder });
        data.CurQuestionNumber = 4;
        data.UpCurCorrectSize(1);
        data.UpCurContinuousCorrectSize(2);
        data.UpCurLuckyDrawSize(1);
        data.UnDrawLuckyDrawSizeLevel = 20;
        // A draw that steps the level reports the new count, then the level, then the cleared
        // count; setting UnDrawLuckyDrawSizeLevel is reported as a level change too.
        Assert.Equal(new[] { "number 4", "correct 1", "streak 2", "draw 1", "level 20", "draw 0", "level 20" }, recorder.Calls);
    }

    [Fact]
    public void TaskFlagsAreKeptUnderTheirKey()
    {
        TestGame.Start();
        var data = TestGame.Session.GameData;
        data.SetTaskItemFinishedFlag(3f, true);
        Assert.True(data.GetTaskItemFinishedFlag(3));
        Assert.False(data.GetTaskItemFinishedFlag(4));
        // The flag set with 3f is found under the integer key 3 and stored as task_finish_state_3.
        Assert.True(data.TaskItemsStatusData["task_finish_state_3"]);
    }

    [Fact]
    public void QuestionNumberStaysWhenTheServerRefuses()
    {
        TestGame.Start();
        var data = TestGame.Session.GameData;
        bool? called = null;
        // The callback records true only when it is told the server refused and is given the
        // unchanged number 1.
        data.UpCurQuestionNumber(1, (ok, number) => called = !ok && number == 1);
        // Settle keeps running frames while the request is pending or an answer is due, so the
        // callback has run before the asserts.
        Player.Settle();
        Assert.True(called);
        Assert.Equal(1, data.CurQuestionNumber);
    }
}
