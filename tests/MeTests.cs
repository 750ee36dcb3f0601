/*
 * Drives the Me tab through the shared TestGame harness. Each test logs in, credits coins or
 * answers questions, clicks UI paths and then reads labels, toasts and the server-side player
 * record. Credit and TryWithdraw cover the two steps most tests repeat: adding coins and trying
 * one withdrawal tier. The tests check the profile labels, the six withdrawal tiers and their
 * order of refusals, the follow-up poll after a withdrawal, and the history, settings and about
 * screens.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

public class MeTests
{
    const string Me = "GameTabPanel/MePanel";
    const string Tiers = Me + "/view_custom_withdraw/grid/CustomWithdrawItem(Clone)";

    /// <summary>
    /// Posts coins as an answer reward and then settles the player so the callback runs and the
    /// labels update before the caller reads them.
    /// </summary>
    static void Credit(float coins)
    {
        Session.UpUserBalance(coins, Consts.GAME_POST_IDS.ANSWER_REWARD, false, -1, "", null);
        Player.Settle();
    }

    /// <summary>
    /// Tier indexes start at 1 here, so Tier(1) is the first cloned withdraw item.
    /// </summary>
    static string Tier(int i) => Tiers + "[" + i + "]";

    /// <summary>
    /// Selects a tier, presses withdraw and returns the toast text, which is empty or stale if the
    /// attempt opens the success dialog instead of a toast.
    /// </summary>
    static string TryWithdraw(int tier)
    {
        Click(Tier(tier));
        Click(Me + "/view_custom_withdraw/btn_withdraw");
        return Text("ToastManager/txt_toast");
    }

    [Fact]
    public void MeTabShowsTheProfileAndTheTiers()
    {
        Login();
        Credit(1250);
        Click("GameTabPanel/btn_tab_me");
        Assert.Equal("玩家" + ServerPlayer.userId, Text(Me + "/txt_name"));
        // 1250 coins become a balance of 125, which shows as 125 / 100 = 1.25 yuan, the same
        // coins-over-ten scale as ServerTests.
        Assert.Equal("1.25元", Text(Me + "/txt_balance"));
        Assert.Equal("1", Text(Me + "/txt_level"));
        Assert.NotNull(Get<Image>(Me + "/img_icon").sprite);
        Assert.Equal(6, Enumerable.Range(1, 6).Count(i => Shown(Tier(i))));
        Assert.Equal(new[] { "新人专享", "新人专享", "仅一次", "仅一次", "仅一次", "仅一次" }, Enumerable.Range(1, 6).Select(i => Text(Tier(i) + "/txt_tip")));
        Assert.True(Shown(Tier(1) + "/img_selected"));
        Assert.Equal("答对5道题即可提现", Text(Me + "/view_custom_withdraw/txt_condition"));

        Click(Tier(3));
        Assert.Equal(new[] { 3 }, Enumerable.Range(1, 6).Where(i => Shown(Tier(i) + "/img_selected")));
        Assert.Equal("300元提现说明", Text(Me + "/view_custom_withdraw/txt_condition_title"));
        Assert.Equal("余额达到300元且账号等级达到30级即可提现", Text(Me + "/view_custom_withdraw/txt_condition"));
        // The 1.25 yuan balance against the 300-yuan tier gives 1.25 / 300 = 0.4167 percent, which
        // shows rounded to two places.
        Assert.Equal("0.42%", Text(Me + "/view_custom_withdraw/txt_process"));
    }

    [Fact]
    public void WithdrawalIsTakenByTheServerAndLeadsBackToTheQuiz()
    {
        Login();
        AnswerRight(5);
        Click("GameTabPanel/btn_tab_me");
        var toast = TryWithdraw(1);
        // Five right answers meet the tier-1 condition, so the server accepts 0.3 yuan and records
        // exactly one withdrawal.
        Assert.StartsWith("成功提现0.3元", toast);
        Assert.Single(ServerPlayer.withdrawals);
        Assert.Equal("成功提现<color=#D14824>0.3 元</color>", Text("CommonDialogView/txt_content1"));
        // The title is only checked one frame after the dialog's content is set.
        Player.Frame();
        Assert.True(Shown("CommonDialogView/img_title"));
        Assert.Equal(string.Format("{0:N2}元", Session.User.UserBalance / 100.0f), Text(Me + "/txt_balance"));

        Click("CommonDialogView/btn_ok");
        Assert.True(Shown(Quiz) && !Shown(Me) && !Shown("CommonDialogView"));
        // The withdrawal status poll has not fired by 7.9 seconds after the dialog closes but has
        // fired by 8.1.
        Assert.DoesNotContain("DoWithdrawInfoOne", Output(() => Player.Wait(7.9f)));
        Assert.Contains("DoWithdrawInfoOne", Output(() => Player.Wait(0.2f)));
    }

    [Fact]
    public void HistoryFastWithdrawalSettingsAndAbout()
    {
        Login();
        AnswerRight(5);
        Click("GameTabPanel/btn_tab_me");
        TryWithdraw(1);
        Click("CommonDialogView/btn_ok");
        Click("GameTabPanel/btn_tab_me");

        Click(Me + "/btn_history");
        Assert.Equal("0.30元", Text(Me + "/WithdrawHistoryView/list/HistoryItem(Clone)/txt_price"));
        Assert.Equal("审核中", Text(Me + "/WithdrawHistoryView/list/HistoryItem(Clone)/txt_status"));
        Click(Me + "/WithdrawHistoryView/btn_back");
        Assert.False(Shown(Me + "/WithdrawHistoryView"));

        Click(Me + "/btn_withdraw_fast");
        // The toast text is the count of right answers still needed that the game gives after this
        // withdrawal.
        Assert.Equal("还差16道题,即可提现", Text("ToastManager/txt_toast"));

        Click(Me + "/btn_config");
        Click("ConfigView/btn_about");
        Assert.Equal("1.0.0", Text("AboutUsView/txt_version"));
        Click("AboutUsView/btn_back");
        Click("ConfigView/btn_back");
        Assert.False(Shown("AboutUsView") || Shown("ConfigView"));
    }

    [Fact]
    public void WithdrawChecksRunInOrderAndSendNothingWhenRefused()
    {
        Login();
        Click("GameTabPanel/btn_tab_me");
        // The checks run in this order: balance, then the five-answer rule, then the level, then
        // whether the tier was already taken. Each refusal shows a toast and nothing is sent to
        // the server. With no coins, the balance check refuses first.
        Assert.Equal("现金余额不足，继续游戏赚取更多现金", TryWithdraw(1));
        Credit(299);
        // 299 coins still come short of the 0.3-yuan tier; one more coin reaches it, and then the
        // five-answer rule refuses instead.
        Assert.Equal("现金余额不足，继续游戏赚取更多现金", TryWithdraw(1));
        Credit(1);
        Assert.Equal("答对5道题即可提现", TryWithdraw(1));
        Credit(300000);
        // Tier 3 needs level 30, so even a large balance is refused at level 1.
        Assert.Equal("该档位需要达到30级可领取，当前1级，继续努力", TryWithdraw(3));
        Assert.Empty(ServerPlayer.withdrawals);

        Click("GameTabPanel/btn_tab_quiz");
        AnswerRight(5);
        Click("GameTabPanel/btn_tab_me");
        Assert.StartsWith("成功提现", TryWithdraw(1));
        Click("CommonDialogView/btn_ok");
        Click("GameTabPanel/btn_tab_me");
        // Tiers 1 and 2 share one newcomer allowance, so after tier 1 has been paid, tier 2 is
        // refused as already withdrawn.
        Assert.Equal("该档位已提现，请勿重复提现", TryWithdraw(2));
        Assert.Single(ServerPlayer.withdrawals);
    }

    [Fact]
    public void UsedUpTiersShowTheirFlagAndFixedTiersAreGrey()
    {
        Login();
        AnswerRight(5);
        Click("GameTabPanel/btn_tab_me");
        Assert.False(Shown(Tier(1) + "/img_ok"));
        TryWithdraw(1);
        Click("CommonDialogView/btn_ok");
        // Waiting past the eight-second status poll lets the tier flags refresh before the tab is
        // reopened.
        Player.Wait(8);
        Click("GameTabPanel/btn_tab_me");
        Assert.True(Shown(Tier(1) + "/img_ok") && Shown(Tier(2) + "/img_ok"));
        Assert.False(Shown(Tier(3) + "/img_ok"));
        Assert.Equal(Color.gray, Get<Image>(Tier(3)).color);
        Assert.Equal(Color.white, Get<Image>(Tier(1)).color);
    }

    [Fact]
    public void FastWithdrawalSaysNothingPastTheLevel()
    {
        Login();
        // The lucky-draw count is already above its level, so the fast-withdraw button stays
        // silent.
        Session.GameData.CurLuckyDrawSizeLevel = 20;
        Session.GameData.CurLuckyDrawSize = 21;
        Click("GameTabPanel/btn_tab_me");
        Click(Me + "/btn_withdraw_fast");
        Assert.False(Shown("ToastManager/txt_toast"));
    }

    [Fact]
    public void BalanceAndLevelLabelsFollowAChange()
    {
        Login();
        Click("GameTabPanel/btn_tab_me");
        Credit(12000);
        Assert.Equal("12.00元", Text(Me + "/txt_balance"));
        // 15 right answers map to level 3 in the level table, as LevelAndNextTierFollowTheirTables
        // also shows.
        Session.GameData.CurCorrectSize = 15;
        Session.UpdatePlayerLevel();
        Assert.Equal("3", Text(Me + "/txt_level"));
    }
}
