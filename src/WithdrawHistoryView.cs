/*
 * Lists the player's withdrawal records: showing the panel clears the list and asks
 * SessionHelper's raw data for the records, then adds one prefab item for each, with price, status
 * and time, once the answer comes back.
 */
using UnityEngine;
using UnityEngine.UI;

// 提现记录
public class WithdrawHistoryView : MonoBehaviour
{
    // 记录item: children txt_price, txt_status, txt_time
    public GameObject HistoryItemPrefab;
    public Transform HistoryListTrans;

    /// <summary>
    /// Showing reloads the history from the server and lists it again.
    /// </summary>
    public void SetVisible(bool isVisible)
    {
        this.gameObject.SetActive(isVisible);
        if (isVisible)
        {
            Reset();
        }
    }

    protected void Reset()
    {
        Tools.DeleteAllChildren(HistoryListTrans);
        Singleton<SessionHelper>.singleton.RawData.LoadWithdrawHistoryData((bool isSuccess, System.Collections.Generic.List<CustomWithdrawHistoryData> datas) =>
        {
            if (!isSuccess)
            {
                // On failure the list stays empty, since it was already cleared.
                return;
            }
            for (int i = 0; i < datas.Count; ++i)
            {
                GameObject go = Tools.AddItemGameobject(HistoryItemPrefab, HistoryListTrans.gameObject);
                // totalPrice is in cents: 150 shows as 1.50元.
                go.transform.Find("txt_price").GetComponent<Text>().text = string.Format("{0:N2}元", datas[i].totalPrice / 100.0f);
                // Any nonzero payStatus shows as paid; zero shows as under review.
                go.transform.Find("txt_status").GetComponent<Text>().text = datas[i].payStatus != 0 ? "已到账" : "审核中";
                go.transform.Find("txt_time").GetComponent<Text>().text = datas[i].createdAt;
            }
        });
    }

    public void OnClickBackBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        SetVisible(false);
    }
}
