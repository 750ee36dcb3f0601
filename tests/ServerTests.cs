/*
 * Calls NetworkMgr and the session directly against the test server to check login, the chain of
 * table loads, balance and withdrawal rules, the round trip of saved status, the reward discount
 * steps, the level table and refusal responses. Answer wraps each callback-style call: it passes a
 * callback that stores the response, settles the player and returns what was stored.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ServerTests
{
    static HttpUtils.HttpResponse<T> Answer<T>(System.Action<System.Action<HttpUtils.HttpResponse<T>>> call)
    {
        HttpUtils.HttpResponse<T> response = null;
        call(r => response = r);
        Player.Settle();
        // If the callback never ran, the result is null.
        return response;
    }

    [Fact]
    public void LoginKeepsTheTokenItIssued()
    {
        TestGame.Start();
        var response = Answer<WXLoginModel>(cb => NetworkMgr.GetIns().DoWXLogin(com.unity3d.player.UnityWrapper.WeChatCode, cb));
        Assert.Equal(0, response.Code);
        // The issued token is kept in PlayerPrefs, and LoadLocalData reads it back into the
        // session user.
        Assert.Equal(TestGame.ServerPlayer.token, PlayerPrefs.GetString("dtwzq_token"));
        TestGame.Session.LoadLocalData();
        Assert.Equal(TestGame.ServerPlayer.userId, TestGame.Session.User.UserId);
        Assert.Equal(TestGame.ServerPlayer.token, TestGame.Session.User.WXLoginModel.token);
    }

    [Fact]
    public void LoadChainFillsEveryTable()
    {
        Assert.True(TestGame.LoginByNetwork());
        var raw = TestGame.Session.RawData;
        Assert.Equal(2, raw.GetCoinDiscountRuleData().Count);
        Assert.Equal(6, raw.GetWithdrawRuleModel().withdrawLevelModelList.Count);
        Assert.Equal(1000, raw.GetTokenRuleModel().exchangeCoin);
        Assert.Equal(2, raw.GetTaskSourceData().Count);
        Assert.Equal(8, raw.GetPlayerLevelData().Count);
        Assert.Equal(3, raw.GetContinueCorrectAwardData().Count);
        Assert.Empty(raw.GetWithdrawHistoryData());
        Assert.Equal(1, TestGame.Session.User.UserLV);
    }

    [Fact]
    public void CoinsRaiseTheBalanceAndATierIsTakenOnce()
    {
        TestGame.LoginByNetwork();
        var session = TestGame.Session;
        bool credited = false;
        // 320 coins raise the balance to 32 units, that is, 0.32 yuan.
        session.UpUserBalance(320, Consts.GAME_POST_IDS.ANSWER_REWARD, false, -1, "", (ok, balance) => credited = ok && balance == 32);
        Player.Settle();
        Assert.True(credited);
        Assert.Equal(32, session.User.UserBalance);
        Assert.True(session.RawData.GetWithdrawItemHaveValidTime(0.3f));

        var results = new List<bool>();
        session.AccountWithdrawApply(1, (ok, id) => results.Add(ok));
        Player.Settle();
        session.AccountWithdrawApply(1, (ok, id) => results.Add(ok));
        Player.Settle();
        // The same tier is paid only once, and the second apply fails. The balance drops from 32
        // to 2 after the 0.3-yuan payout.
        Assert.Equal(new[] { true, false }, results);
        Assert.Equal(2, session.User.UserBalance);
        Assert.False(session.RawData.GetWithdrawItemHaveValidTime(0.3f));

        session.RawData.LoadWithdrawHistoryData(null);
        Player.Settle();
        // Only the 0.3-yuan withdrawal appears in history.
        Assert.True(session.RawData.IsExistWithdrawHistoryData(0.3f));
        Assert.False(session.RawData.IsExistWithdrawHistoryData(0.5f));
    }

    [Fact]
    public void SavedStatusComesBackIntoGameData()
    {
        TestGame.LoginByNetwork();
        var status = new Dictionary<string, string> { ["200"] = "7", ["202"] = "3", ["204"] = "2", ["400"] = "{\"task_finish_state_1\":true}" };
        Assert.Equal(0, Answer<UpdateGameStatusModel>(cb => NetworkMgr.GetIns().UpdateGameStatus(status, cb)).Code);

        // Logging in again with the same code reloads the status just saved into GameData.
        TestGame.LoginByNetwork(com.unity3d.player.UnityWrapper.WeChatCode);
        var data = TestGame.Session.GameData;
        Assert.Equal((7, 3, 2), (data.CurQuestionNumber, data.CurCorrectSize, data.CurLuckyDrawSize));
        Assert.True(data.GetTaskItemFinishedFlag(1));
    }

    [Fact]
    public void RefusalsComeBackWithACodeAndAMessage()
    {
        TestGame.LoginByNetwork();
        var wrongKey = Answer<List<TokenRuleModel>>(cb => NetworkMgr.GetIns().SendPost("wrong", "/api/syn/miniGame/token/list", new Dictionary<string, string>(), cb));
        var unknownResource = Answer<ResourceModel>(cb => NetworkMgr.GetIns().ObtainResource("other.json", cb));
        var lowBalance = Answer<object>(cb => NetworkMgr.GetIns().DoAccountWithdrawApply(2, 1, cb));
        TestGame.Session.User.WXLoginModel.token = "unknown";
        var unknownToken = Answer<WithdrawListInfoModel>(cb => NetworkMgr.GetIns().DoWithdrawInfoOne(Consts.TokenID, cb));
        TestGame.Session.User.WXLoginModel.userId = 0;
        var unknownUser = Answer<UpdateGameStatusModel>(cb => NetworkMgr.GetIns().QueryGameStatus(null, cb));
        foreach (var response in new object[] { wrongKey, unknownResource, lowBalance, unknownToken, unknownUser })
        {
            // dynamic reads Code and Msg from each differently typed response.
            dynamic r = response;
            Assert.NotEqual(0, (int)r.Code);
            Assert.False(string.IsNullOrEmpty((string)r.Msg));
        }
    }

    [Fact]
    public void RewardFollowsTheDiscountStepOfTheTotalCoins()
    {
        TestGame.LoginByNetwork();
        var session = TestGame.Session;
        (float, float) Range(float totalCoin)
        {
            session.User.WithdrawOneInfoModel.historyTotalCoin = totalCoin;
            float min = float.MaxValue, max = 0;
            // Two hundred random draws per total give a good chance of reaching near both ends of
            // the reward range.
            for (int i = 0; i < 200; i++)
            {
                var size = session.CalNormalLevelRewardSize(Consts.GAME_POST_IDS.ANSWER_REWARD);
                min = System.Math.Min(min, size);
                max = System.Math.Max(max, size);
            }
            return (min, max);
        }
        var first = Range(10000);
        var second = Range(30000);
        var last = Range(60000);
        Assert.True(first.Item1 >= 70 && first.Item2 <= 100);
        // At 30000 total coins the range is 0.8 of 70 to 100, which is 56 to 80. At 60000 it is
        // 0.5, which is 35 to 50.
        Assert.True(second.Item1 >= 56 && second.Item2 <= 80 && second.Item2 > 70);
        Assert.True(last.Item1 >= 35 && last.Item2 <= 50);
    }

    [Fact]
    public void LevelAndNextTierFollowTheirTables()
    {
        TestGame.LoginByNetwork();
        var session = TestGame.Session;
        var levels = new List<int>();
        foreach (var correct in new[] { 0, 6, 15, 5000 })
        {
            session.GameData.CurCorrectSize = correct;
            levels.Add(session.UpdatePlayerLevel());
        }
        Assert.Equal(new[] { 1, 2, 3, 3 }, levels);
        // The next tier is the first priced at or above the amount, so 0.4 gives 0.5 and anything
        // past the top tier gives null.
        Assert.Equal(0.3f, session.CalNextCustomWithdrawSize(0.3f).price);
        Assert.Equal(0.5f, session.CalNextCustomWithdrawSize(0.4f).price);
        Assert.Null(session.CalNextCustomWithdrawSize(5000));
    }
}
