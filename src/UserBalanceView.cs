using System;
using UnityEngine;
using UnityEngine.UI;

// 用户余额条
public class UserBalanceView : MonoBehaviour
{
    public Text BalanceTxt;

    // 显示余额 (元)
    public void Reset()
    {
        BalanceTxt.text = string.Format("{0:N2}元", Math.Round(Singleton<SessionHelper>.singleton.User.UserBalance / 100.0f, 2));
    }

    /// <summary>
    /// Credits the reward on the server, then shows the new balance.
    /// </summary>
    public void SetUserBalanceInfo(float size, string gamePosId, bool isAdReward, long videoLogId, string videoTimestamp, Vector3 fromPosition, Transform parent)
    {
        Singleton<SessionHelper>.singleton.UpUserBalance(size, gamePosId, isAdReward, videoLogId, videoTimestamp, (bool isSuccess, int balance) =>
        {
            Reset();
        });
    }
}
