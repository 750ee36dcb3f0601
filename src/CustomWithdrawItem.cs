/*
 * One withdraw tier tile: its setters fill the value, tip, gray look and flags. A click passes its
 * UserData to the handler in ClickCustomWithdrawEvent, then marks the tile selected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// 提现档位item
public class CustomWithdrawItem : MonoBehaviour
{
    public Text ValueTxt;
    public Text TipTxt;
    public Image BgImg;
    public GameObject SelectedFlag;
    public GameObject OkFlag;

    // 档位数据
    public System.Object UserData;
    public Action<System.Object> ClickCustomWithdrawEvent;

    public void SetValueLabel(float val)
    {
        ValueTxt.text = string.Format("{0}元", val);
    }

    public void SetSelectedState(bool isSelected)
    {
        SelectedFlag.SetActive(isSelected);
    }

    public void SetTip(string str)
    {
        TipTxt.text = str;
    }

    public void SetGrayWithdrawItem()
    {
        BgImg.color = Color.gray;
    }

    public void SetOkFlagShow(bool isShow)
    {
        OkFlag.SetActive(isShow);
    }

    // The handler clears every selection first, so this item is selected after it.
    public void OnClickItem()
    {
        AudioMgr.GetIns().PlayClickSound();
        // With no handler set, the click still plays the sound and shows the selected flag.
        ClickCustomWithdrawEvent?.Invoke(UserData);
        SetSelectedState(true);
    }
}
