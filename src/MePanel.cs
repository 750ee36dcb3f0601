/*
 * Drives the profile and withdrawal panel: name, avatar, balance, level, draw progress, and a grid
 * of selectable withdrawal levels built from the withdrawal rule. Awake calls Init, which
 * registers the panel as a game-data and user listener on the SessionHelper singleton and then
 * runs Reset. SetVisible(true) runs Reset again, so every showing rebuilds from current session
 * state. Selecting a level stores it in mCurCustomWithdrawLevelItem through
 * SetCustomWithdrawPrcess. OnClickCustomWithdrawBtn later checks that stored level against
 * balance, remaining uses, correct answers and player level before asking SessionHelper to apply
 * the withdrawal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = System.Object;

public class MePanel : MonoBehaviour, IUser, IGameData, GameTabPanel.IGameTabAction
{
    public static string TAG = "设置页面";
        
    public Text IdValueTxt;
    public Text BalanceValueTxt;
    public Text LevelValueTxt;
    public Image IconImg;

    public Text RemaindWithdrawTime;
    public Image RemaindWithdrawTimeProcess;

    public Text NextWithdrawRequired;
    public Image RemaindWithdrawQuestionProcess;

    public GameObject CustomWithdrawItemPrefab;
    public GridLayoutGroup CustomWithdrawLayoutGroup;

    public Text WithdrawConditionTitleTxt;
    public Image CustomWithdrawPrcess;
    public Text CustomWithdrawProcessTxt;
    public Text WithdrawConditionTxt;

    /// <summary>
    /// Items in creation order; index 0 is the level ResetWithdrawView preselects.
    /// </summary>
    protected List<CustomWithdrawItem> mCustomWithdrawItemContainer;
    /// <summary>
    /// The same items keyed by price; a repeated price overwrites the earlier entry here while the
    /// list keeps both.
    /// </summary>
    protected IDictionary<float, CustomWithdrawItem> mCustomWithdrawItemContainerMap;

    public Transform RemaindWithdrawTimeView;
    public Transform NextWithdrawRequiredView;
    public Transform CustomWithdrawView;
    
    public ConfigView ConfigView;

    public WithdrawHistoryView mWithDrawHistoryView;
    
    protected const float mViewLessXSize = 0f;
    /// <summary>
    /// Set on the first Reset and never cleared, so the position block in Reset runs once per
    /// instance.
    /// </summary>
    protected bool mIsLessMode;

    /// <summary>
    /// Level last passed to SetCustomWithdrawPrcess; OnClickCustomWithdrawBtn depends on it, and
    /// ResetWithdrawView sets it on every Reset.
    /// </summary>
    protected WithdrawLevelItemModel mCurCustomWithdrawLevelItem;
    private void Awake()
    {
        Init();
    }

    private void Update()
    {
        
    }

    public void Init()
    {
        // Created before Reset, which clears them first.
        mCustomWithdrawItemContainer = new List<CustomWithdrawItem>();
        mCustomWithdrawItemContainerMap = new Dictionary<float, CustomWithdrawItem>();
        Singleton<SessionHelper>.singleton.AddGameDataListener(this);
        Singleton<SessionHelper>.singleton.AddUserListener(this);
        
        Reset();
    }

    public void Reset()
    {
        // Emptied before ResetWithdrawView adds new items, so its index 0 is the first item of
        // this rebuild rather than one whose GameObject was just deleted.
        mCustomWithdrawItemContainer.Clear();
        mCustomWithdrawItemContainerMap.Clear();
        mWithDrawHistoryView.SetVisible(false);
        
        // A null nickname shows as an empty string.
        SetUserIdValue((Singleton<SessionHelper>.singleton.User.WXLoginModel.nickName == null ? "" : Singleton<SessionHelper>.singleton.User.WXLoginModel.nickName));
        
        SetUserBalanceValue(Singleton<SessionHelper>.singleton.User.UserBalance);
        
        // Recomputes the level before UserLV is read, so the label shows the updated value.
        Singleton<SessionHelper>.singleton.UpdatePlayerLevel();
        SetUserLVValue(Singleton<SessionHelper>.singleton.User.UserLV);
        
        // With CurLuckyDrawSize 7 and CurLuckyDrawSizeLevel 10, the bar fills to 0.7 and the next
        // line reports 3 questions left.
        SetRemaindWithdrawQuestionProcess(Singleton<SessionHelper>.singleton.GameData.CurLuckyDrawSize, Singleton<SessionHelper>.singleton.GameData.CurLuckyDrawSizeLevel);
        SetNextWithdrawRequired(Singleton<SessionHelper>.singleton.GameData.CurLuckyDrawSizeLevel - Singleton<SessionHelper>.singleton.GameData.CurLuckyDrawSize);

        ResetWithdrawView();
        
        RemaindWithdrawTimeView.gameObject.SetActive(false);
        if (mIsLessMode == false)
        {
           
            mIsLessMode = true;
            NextWithdrawRequiredView.localPosition += new Vector3(0f, 0f, 0f);
           
            CustomWithdrawView.localPosition += new Vector3(0f, 0f, 0f);
        }

        // StartCoroutine only works on an active GameObject, which is why SetVisible activates the
        // object before calling Reset.
        StartCoroutine(Tools.LoadSprite(IconImg, Singleton<SessionHelper>.singleton.User.WXLoginModel.avatarUrl));

    }

    protected void ResetWithdrawView()
    {
        Tools.DeleteAllChildren(CustomWithdrawLayoutGroup.transform);
        
        WithdrawRuleModel withdrawRuleModel = Singleton<SessionHelper>.singleton.RawData.GetWithdrawRuleModel();

        for (int i = 0; i < withdrawRuleModel.withdrawLevelModelList.Count; ++i)
        {
            CreateCustomWithdrawNextItem(withdrawRuleModel.withdrawLevelModelList[i]);
        }

        // The click handler runs first because it deselects every item; only then is item 0 marked
        // selected. Reversing the order would leave it unselected.
        OnClickCustomWithdrawEvent(mCustomWithdrawItemContainer[0].UserData);
        mCustomWithdrawItemContainer[0].SetSelectedState(true);
    }
    
    /// <summary>
    /// Instantiates an item under the grid. If QueryCustomWithdrawDataByLevel finds data for the
    /// price, the item gets the once-only tip and is grayed. Otherwise it gets the new-user tip,
    /// and its OK flag shows exactly when GetWithdrawItemHaveValidTime returns false. Clicks route
    /// back to OnClickCustomWithdrawEvent with the level as UserData.
    /// </summary>
    public void CreateCustomWithdrawNextItem(WithdrawLevelItemModel data)
    {
        GameObject go =
            Tools.AddItemGameobject(CustomWithdrawItemPrefab, CustomWithdrawLayoutGroup.gameObject);
        go.GetComponent<CustomWithdrawItem>().SetValueLabel(data.price);
        go.GetComponent<CustomWithdrawItem>().SetSelectedState(false);
        
        
        if (Singleton<SessionHelper>.singleton.RawData.QueryCustomWithdrawDataByLevel(data.price) != null)
        {
            go.GetComponent<CustomWithdrawItem>().SetTip("仅一次");
            go.GetComponent<CustomWithdrawItem>().SetGrayWithdrawItem();
        }
        else
        {
            go.GetComponent<CustomWithdrawItem>().SetTip("新人专享");
            go.GetComponent<CustomWithdrawItem>().SetOkFlagShow(!Singleton<SessionHelper>.singleton.RawData.GetWithdrawItemHaveValidTime(data.price));
        }
        
        go.GetComponent<CustomWithdrawItem>().UserData = data;
        go.GetComponent<CustomWithdrawItem>().ClickCustomWithdrawEvent = OnClickCustomWithdrawEvent;
        
        mCustomWithdrawItemContainer.Add(go.GetComponent<CustomWithdrawItem>());
        mCustomWithdrawItemContainerMap[data.price] = go.GetComponent<CustomWithdrawItem>();
    }

    
    /// <summary>
    /// Clears every item's selected state, then refreshes the progress for the clicked level using
    /// the balance converted from cents to yuan. userData must be a WithdrawLevelItemModel, since
    /// the cast otherwise yields null and SetCustomWithdrawPrcess reads its price.
    /// </summary>
    protected void OnClickCustomWithdrawEvent(System.Object userData)
    {
        for (int i = 0; i < mCustomWithdrawItemContainer.Count; ++i)
        {
            mCustomWithdrawItemContainer[i].SetSelectedState(false);
        }
        
        SetCustomWithdrawPrcess(Singleton<SessionHelper>.singleton.User.UserBalance / 100.0f, userData as WithdrawLevelItemModel);
    }
    
    public void OnClickConfigBtn()
    {
        ConfigView.SetVisible(true);
    }

    public void OnClickWithExtractBalanceBtn()
    {
    }

   
    public void OnClickWithdrawFastBtn()
    {
        Singleton<SessionHelper>.singleton.DoWithdraw();
    }

    public void OnClickWithdrawHistory()
    {
        mWithDrawHistoryView.SetVisible(true);
    }
   
    public void SetUserIdValue(string val)
    {
        IdValueTxt.text = val;
    }
    

    public void SetUserBalanceValue(float val)
    {
        // val is in cents: 1234 becomes 12.34, and the N2 format also adds group separators, so
        // 123400 prints as 1,234.00.
        BalanceValueTxt.text = string.Format("{0:N2}元", Math.Round(val / 100.0f, 2));
    }

    public void SetUserLVValue(int val)
    {
        LevelValueTxt.text = val.ToString();
    }

    public void SetRemaindWithdrawTime(string val)
    {
        RemaindWithdrawTime.text = val;
    }

    public void SetRemaindWithdrawTimeProcess(float val, float totalVal)
    {
        RemaindWithdrawTimeProcess.fillAmount = val / totalVal;
        
    }

    public void SetNextWithdrawRequired(int val)
    {
        // The color tags render only while the Text component has rich text enabled.
        NextWithdrawRequired.text = string.Format("距离下次 <color=#FF2B2B>提现</color> 机会，还差<color=#FF2B2B>{0}</color>道题", val);
    }

    public void SetRemaindWithdrawQuestionProcess(float val, float totalVal)
    {
        RemaindWithdrawQuestionProcess.fillAmount = val / totalVal;
    }


    /// <summary>
    /// val is the balance in yuan, clamped to the level price so the bar never passes full. For
    /// example, a balance of 1.5 against price 0.3 gives fill 1 and 100%, while against price 5 it
    /// gives 0.3 and 30%. The condition text uses balance-only wording when the level's data asks
    /// for more than the user's coin, balance-plus-level wording otherwise, and
    /// five-correct-answers wording when the level has no data. The level is stored last for the
    /// withdraw button.
    /// </summary>
    public void SetCustomWithdrawPrcess(float val, WithdrawLevelItemModel withdrawLevelItemModel)
    {
        if (val >= withdrawLevelItemModel.price)
        {
            val = withdrawLevelItemModel.price;
        }
        float coin = Singleton<SessionHelper>.singleton.User.WithdrawOneInfoModel.coin;
        CustomWithdrawData customWithdrawData = Singleton<SessionHelper>.singleton.RawData.QueryCustomWithdrawDataByLevel(withdrawLevelItemModel.price);
        if (customWithdrawData != null)
        {
            if (customWithdrawData.balance_value > coin)
            {
                WithdrawConditionTxt.text = string.Format("余额达到{0}元即可提现", customWithdrawData.balance_value);
            }
            else
            {
                WithdrawConditionTxt.text = string.Format("余额达到{0}元且账号等级达到{1}级即可提现", customWithdrawData.balance_value, customWithdrawData.require_level);
            }

        }
        else
        {
            WithdrawConditionTxt.text = string.Format("答对5道题即可提现");
        }
        
        WithdrawConditionTitleTxt.text = string.Format("{0}元提现说明", withdrawLevelItemModel.price);
        CustomWithdrawPrcess.fillAmount = val / withdrawLevelItemModel.price;
        CustomWithdrawProcessTxt.text = string.Format("{0}%", Math.Round(val / withdrawLevelItemModel.price * 100, 2));

        mCurCustomWithdrawLevelItem = withdrawLevelItemModel;
    }

    public void OnClickCustomWithdrawBtn()
    {
        // Tracking is sent on every press before any check, so rejected attempts are recorded too;
        // the second argument adds the level's coin value to the historical total.
        SensorsDataMgr.GetIns().TrackWithdraw( "点击按钮",
            Singleton<SessionHelper>.singleton.User.WithdrawOneInfoModel.historyTotalCoin + Singleton<SessionHelper>.singleton.CashConvertToCoin(mCurCustomWithdrawLevelItem.price), 
            Singleton<SessionHelper>.singleton.CashConvertToCoin(mCurCustomWithdrawLevelItem.price),
            mCurCustomWithdrawLevelItem.price );
        
        // price is in yuan; UserBalance is in cents, so it is compared in yuan.
        if (mCurCustomWithdrawLevelItem.price > Singleton<SessionHelper>.singleton.User.UserBalance / 100.0f)
        {
            ToastManager.GetInstance().CreatToast(string.Format("现金余额不足，继续游戏赚取更多现金"));
            return;
        }
        // A level with no valid time left is rejected as already withdrawn.
        bool haveValid = Singleton<SessionHelper>.singleton.RawData.GetWithdrawItemHaveValidTime(mCurCustomWithdrawLevelItem.price);
        if (haveValid == false)
        {
            ToastManager.GetInstance().CreatToast("该档位已提现，请勿重复提现");
            return;
        }

        // Levels without custom data get a default with level requirement 0 and the first level's
        // price as balance, and are instead gated on at least five correct answers.
        CustomWithdrawData customWithdrawData = Singleton<SessionHelper>.singleton.RawData.QueryCustomWithdrawDataByLevel(mCurCustomWithdrawLevelItem.price);
        if (customWithdrawData == null)
        {
            WithdrawRuleModel withdrawRuleModel = Singleton<SessionHelper>.singleton.RawData.GetWithdrawRuleModel();
            customWithdrawData = new CustomWithdrawData();
            customWithdrawData.balance_value = withdrawRuleModel.withdrawLevelModelList[0].price;
            customWithdrawData.require_level = 0;

            if (Singleton<SessionHelper>.singleton.GameData.CurCorrectSize < 5)
            {
                ToastManager.GetInstance().CreatToast(string.Format("答对5道题即可提现"));
                return;
            }
        }

        // The default data above passes this gate unless UserLV is negative.
        if (customWithdrawData.require_level > Singleton<SessionHelper>.singleton.User.UserLV)
        {
            ToastManager.GetInstance().CreatToast(string.Format("该档位需要达到{0}级可领取，当前{1}级，继续努力", customWithdrawData.require_level, Singleton<SessionHelper>.singleton.User.UserLV));
            return;
        }
        // Only the level id goes to the server; everything after runs in the callback.
        Singleton<SessionHelper>.singleton.AccountWithdrawApply(mCurCustomWithdrawLevelItem.levelId, (isSuccess, withdrawId) =>
        {
           
            
            if (isSuccess)
            {
                // Requests fresh withdrawal info after an 8 second delay with an empty callback,
                // while the local counters are bumped directly below.
                LateExe.Executer executer = new LateExe.Executer(this);
                executer.DelayExecute(8f, (x) =>
                {
                    Singleton<SessionHelper>.singleton.RequestWithdrawInfoOne((b, model) =>
                    {
                    });
                });
                
                
                // Passing -1 adds one to the day and total use counts of level key 0.
                Singleton<SessionHelper>.singleton.User.WithdrawOneInfoModel.UpLevelUseInfoSize(-1);
                Singleton<SessionHelper>.singleton.GameTabPanel.GetCommonDialog().Show(CommonDialogView.E_COMMON_DIALOG_TYPE.CONGRULATION, "继续答题",
                    string.Format("成功提现<color=#D14824>{0} 元</color>", mCurCustomWithdrawLevelItem.price),
                    "可在【提现记录】查看到账信息",
                    () =>
                    {
                        Singleton<SessionHelper>.singleton.GameTabPanel.SelectTab(GameTabPanel.EGameTabType.AskAndAnswer);
                    }
                );
                ToastManager.GetInstance().CreatToast(string.Format("成功提现{0}元，系统将在审核后发放到您的微信账户，继续游戏赚取更多现金吧", mCurCustomWithdrawLevelItem.price));
                SensorsDataMgr.GetIns().TrackWithdraw( "提现成功",
                    Singleton<SessionHelper>.singleton.User.WithdrawOneInfoModel.historyTotalCoin,
                    mCurCustomWithdrawLevelItem.price, 
                    mCurCustomWithdrawLevelItem.price );
                
                SensorsDataMgr.GetIns().TrackScene(SensorsDataMgr.SceneType.WITHDRAW_SUCCESS_SCENE, SensorsDataMgr.SceneModuleType.SCENE_SHOW, 
                    mCurCustomWithdrawLevelItem.price, Singleton<SessionHelper>.singleton.User.WithdrawOneInfoModel.coin, "", null);
            }
            else
            {
                // Every failure gets the same busy-server toast; withdrawId is never read.
                ToastManager.GetInstance().CreatToast("当前服务器繁忙，请稍后再试");
            }
        });
    }

    void IUser.OnUserBalanceChanged(float val)
    {
        SetUserBalanceValue(val);
    }

    /// <summary>
    /// Writes the float as-is, so unlike SetUserLVValue a fractional level would show its decimals.
    /// </summary>
    void IUser.OnUserLVChanged(float val)
    {
        LevelValueTxt.text = val.ToString();
    }

    void IGameData.OnCurQuestionNumberChanged(int val)
    {
        
    }

    void IGameData.OnCurCorrectSizeChanged(int val)
    {
    }

    void IGameData.OnCurContinuousCorrectSizeChanged(int val)
    {
        
    }

    void IGameData.OnCurLuckyDrawSizeChanged(int val)
    {
        
    }

    void IGameData.OnCurLuckyDrawSizeLevelChanged(int val)
    {
        
    }

    /// <summary>
    /// Activates before Reset so the avatar coroutine can start; hiding skips Reset.
    /// </summary>
    public void SetVisible(bool isVisible)
    {
        gameObject.SetActive(isVisible);

        if (isVisible)
        {
            Reset();
        }
    }

    public void OnTabEnterActive(bool isActive)
    {
    }

    /// <summary>
    /// Leaving this tab is always allowed.
    /// </summary>
    public bool ObtainTabCanChanged()
    {
        return true;
    }

}
