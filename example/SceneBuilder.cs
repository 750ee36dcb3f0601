/*
 * Plays Unity's part: builds the game's scene as Unity would load it, with every object the scripts
 * look up by name, every inspector field and every button wired to its OnClick handler. It is built
 * under an inactive root, so that no Awake runs before the fields are set; activating the root starts it.
 */
using PTGame.UIExtensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Every helper below goes through Node, which reads the shared root, so Build must set mRoot
/// before any of them runs. The order of the Add calls also fixes the order of children, which is
/// the order Commands.Show lists texts in.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// Root of the scene being built. Each Build call replaces it, so the helpers only ever work on
    /// the latest scene.
    /// </summary>
    static GameObject mRoot;

    /// <summary>Builds the scene under the returned root, which is left inactive.</summary>
    public static GameObject Build()
    {
        mRoot = new GameObject("Scene");
        // Later SetActive calls on children only set each child's own flag. Nothing is active in
        // hierarchy until Program activates this root.
        mRoot.SetActive(false);

        var main = Add<Main>("Main");
        var audioMgr = Add<AudioMgr>("AudioMgr");
        // The path puts ClickAudio under the AudioMgr object made just above, because Node reuses
        // an existing child of that name.
        audioMgr.mClickAudioSource = Add<AudioSource>("AudioMgr/ClickAudio");
        audioMgr.mClickAudioSource.clip = Resources.Load<AudioClip>("Sounds/其它音效/按钮点击音效");
        var platformWrapper = Add<PlatformWrapper>("PlatformWrapper");
        var toast = Add<ToastManager>("ToastManager");
        // Commands.Show skips any Text whose text is empty, so empty labels stay out of its output
        // until a script fills them.
        toast.ToastTxt = Label("ToastManager/txt_toast", "");

        // 开屏广告
        var adPanel = Add<AdPanel>("AdPanel", false);
        Label("AdPanel/txt_ad", "开屏广告");
        // A non-null label becomes a child named Text. The button is clicked at AdPanel/btn_skip,
        // while show lists its caption at AdPanel/btn_skip/Text.
        Btn("AdPanel/btn_skip", adPanel.OnClickSkipBtn, "跳过");
        // The panel was made inactive above. Main.Start turns it on, and Main.OnEnterPrimatePanel
        // swaps it for the privacy panel.
        main.mAdPanel = adPanel;

        // 隐私协议
        var primatePanel = Add<PrimatePanel>("PrimatePanel", false);
        Label("PrimatePanel/txt_title", "用户协议与隐私政策");
        Btn("PrimatePanel/btn_privacy", primatePanel.OnClickItem1, "《隐私政策》");
        Btn("PrimatePanel/btn_agreement", primatePanel.OnClickItem2, "《用户协议》");
        Btn("PrimatePanel/btn_decline", primatePanel.OnClickIgnoreBtn, "不同意");
        Btn("PrimatePanel/btn_agree", primatePanel.OnClickArgeeBtn, "同意");
        main.mPrimatePanel = primatePanel;

        // 登录
        main.LoginPanel = Node("LoginPanel", false);
        // The login node stays inactive until Main.OnEnterLoginPanel, so this button can't be
        // clicked before then: Commands.Click needs it active in hierarchy.
        Btn("LoginPanel/btn_wechat", main.OnClickWXLoginBtn, "微信登录");

        // 弹框
        var successView = Add<AnswerSuccessView>("AnswerSuccessView", false);
        var failedView = Add<AnswerFailedView>("AnswerFailedView", false);
        var dailyWithdrawView = Add<DailyWithdrawView>("DailyWithdrawView", false);
        var tipsView = Add<TipsView>("TipsView", false);
        var commonDialog = Add<CommonDialogView>("CommonDialogView", false);
        var configView = Add<ConfigView>("ConfigView", false);
        var aboutUsView = Add<AboutUsView>("AboutUsView", false);

        // 标签面板
        var tabPanel = Add<GameTabPanel>("GameTabPanel", false);
        main.mGameTabPanel = tabPanel;
        tabPanel.AskAndAnswerTabBtn = Btn("GameTabPanel/btn_tab_quiz", tabPanel.OnClickAskAndAnswerTabBtn, "答题");
        tabPanel.MeTabBtn = Btn("GameTabPanel/btn_tab_me", tabPanel.OnClickMeTabBtn, "我的");
        tabPanel.mCommonDialogView = commonDialog;

        // 问答
        const string q = "GameTabPanel/AskAndAnswerPanel";
        // Node reuses the GameTabPanel object made above and creates the panel under it, hidden
        // until GameTabPanel.SelectTab shows it.
        var quiz = Add<AskAndAnswerPanel>(q, false);
        tabPanel.mAskAndAnswerPanel = quiz;
        var balanceView = Add<UserBalanceView>(q + "/UserBalanceView");
        balanceView.BalanceTxt = Label(q + "/UserBalanceView/txt_balance", "");
        // One balance view serves the quiz panel and both answer dialogs.
        quiz.mUserBalanceView = successView.mUserBalanceView = failedView.mUserBalanceView = balanceView;
        quiz.QuestionNumberTxt = Label(q + "/txt_question_number", "");
        quiz.QuestionCorrectSizeTxt = Label(q + "/txt_correct_size", "");
        quiz.QuestionContinuousCorrectSizeTxt = Label(q + "/txt_continuous_correct_size", "");
        // Node makes the missing view_lucky and view_process parents on the way, as plain objects
        // with no component.
        quiz.QuestionContinuousCorrectProcess = Add<Slider>(q + "/view_lucky/view_process/slider");
        Add<PTRoundRectGraphic>(q + "/view_lucky/view_process/slider/Background");
        Add<PTRoundRectGraphic>(q + "/view_lucky/view_process/slider/Fill Area/Fill");
        quiz.QuestionContinuousCorrectSizeProcessTxt = Label(q + "/view_lucky/txt_process", "");
        quiz.WithdrawTip = Label(q + "/view_lucky/txt_withdraw_tip", "");
        // A null label adds no Text child, so this button has no caption in show output but can
        // still be clicked by its path.
        Btn(q + "/view_lucky/btn_withdraw_process", quiz.OnClickWithdrawProcessIconBtn, null);
        Btn(q + "/btn_daily_withdraw", quiz.OnClickDayilyWithdraw, null);
        quiz.DailyWithdrawTxt = Label(q + "/btn_daily_withdraw/txt_daily_withdraw", "");
        Btn(q + "/btn_withdraw", quiz.OnClickWithdrawBtn, "提现");
        Btn(q + "/btn_piggy_bank", quiz.OnClickPiggyBankBtn, "小猪银行");
        quiz.QuestionTxt = Label(q + "/txt_question", "");
        quiz.QuestionMode2Trans = Node(q + "/view_question_mode2").transform;
        quiz.QuestionCharImgs = new Image[4];
        for (int i = 0; i < 4; i++)
        {
            quiz.QuestionCharImgs[i] = Add<Image>(q + "/view_question_mode2/img_char" + (i + 1));
            // Spaces the four character images 120 units apart: x is 0, 120, 240 and 360 for
            // img_char1 to img_char4.
            quiz.QuestionCharImgs[i].transform.localPosition = new Vector3(i * 120, 0, 0);
            Label(q + "/view_question_mode2/img_char" + (i + 1) + "/txt_char", "");
        }
        quiz.QuestionMarkImg = Add<Image>(q + "/view_question_mode2/img_question_mark");
        // AnswerItem wires the click and returns the item's transform, which is what the panel
        // field holds.
        quiz.AnswerItem1 = AnswerItem(q + "/AnswerItem1", quiz.OnClickAnswerItem1);
        quiz.AnswerItem2 = AnswerItem(q + "/AnswerItem2", quiz.OnClickAnswerItem2);
        quiz.mAnswerSuccessView = successView;
        quiz.mAnswerFailedView = failedView;
        quiz.mDailyWithdrawView = dailyWithdrawView;
        quiz.mTipsView = tipsView;

        // 我的
        const string m = "GameTabPanel/MePanel";
        var me = Add<MePanel>(m, false);
        tabPanel.mMePanel = me;
        me.IconImg = Add<Image>(m + "/img_icon");
        me.IdValueTxt = Label(m + "/txt_name", "");
        me.BalanceValueTxt = Label(m + "/txt_balance", "");
        me.LevelValueTxt = Label(m + "/txt_level", "");
        me.RemaindWithdrawTimeView = Node(m + "/view_remaind_withdraw_time").transform;
        me.RemaindWithdrawTime = Label(m + "/view_remaind_withdraw_time/txt_time", "");
        me.RemaindWithdrawTimeProcess = Add<Image>(m + "/view_remaind_withdraw_time/img_process");
        me.NextWithdrawRequiredView = Node(m + "/view_next_withdraw").transform;
        me.NextWithdrawRequired = Label(m + "/view_next_withdraw/txt_required", "");
        me.RemaindWithdrawQuestionProcess = Add<Image>(m + "/view_next_withdraw/img_process");
        me.CustomWithdrawView = Node(m + "/view_custom_withdraw").transform;
        me.CustomWithdrawLayoutGroup = Add<GridLayoutGroup>(m + "/view_custom_withdraw/grid");
        me.WithdrawConditionTitleTxt = Label(m + "/view_custom_withdraw/txt_condition_title", "");
        me.CustomWithdrawPrcess = Add<Image>(m + "/view_custom_withdraw/img_process");
        me.CustomWithdrawProcessTxt = Label(m + "/view_custom_withdraw/txt_process", "");
        me.WithdrawConditionTxt = Label(m + "/view_custom_withdraw/txt_condition", "");
        Btn(m + "/view_custom_withdraw/btn_withdraw", me.OnClickCustomWithdrawBtn, "立即提现");
        Btn(m + "/btn_withdraw_fast", me.OnClickWithdrawFastBtn, "极速提现");
        Btn(m + "/btn_extract_balance", me.OnClickWithExtractBalanceBtn, "提取余额");
        Btn(m + "/btn_history", me.OnClickWithdrawHistory, "提现记录");
        Btn(m + "/btn_config", me.OnClickConfigBtn, "设置");
        me.ConfigView = configView;
        // The history view sits inside the hidden MePanel and is hidden itself, so it can only be
        // reached once the Me tab is shown and the view is opened.
        var historyView = Add<WithdrawHistoryView>(m + "/WithdrawHistoryView", false);
        me.mWithDrawHistoryView = historyView;
        historyView.HistoryListTrans = Node(m + "/WithdrawHistoryView/list").transform;
        Btn(m + "/WithdrawHistoryView/btn_back", historyView.OnClickBackBtn, "返回");

        // 答对了
        successView.RewardSize = Label("AnswerSuccessView/txt_reward", "");
        // These calls reach into the dialog made hidden above. Each one sets only its own object
        // active, so the dialog itself stays hidden.
        successView.NextBtn = Btn("AnswerSuccessView/btn_next", successView.OnClickContinueBtn, "继续答题");
        successView.CloseBtn = Btn("AnswerSuccessView/btn_close", successView.OnClickCloseBtn, "关闭");
        Btn("AnswerSuccessView/btn_receive", successView.OnClickReceiveBtn, "看视频领取翻倍奖励");
        Btn("AnswerSuccessView/btn_withdraw", successView.OnClickWithdrawBtn, "去提现");
        successView.mAskAndAnswerPanel = quiz;

        // 答错了
        failedView.Tip1Txt = Label("AnswerFailedView/txt_tip", "");
        Btn("AnswerFailedView/btn_continue", failedView.OnClickContinueBtn, "继续答题");
        Btn("AnswerFailedView/btn_bring_back", failedView.OnClickBringBackBtn, "看视频复活");
        Btn("AnswerFailedView/btn_withdraw", failedView.OnClickWithdrawBtn, "去提现");
        failedView.mAskAndAnswerPanel = quiz;

        dailyWithdrawView.DailyCorrectSizeTxt = Label("DailyWithdrawView/txt_daily", "");
        Btn("DailyWithdrawView/btn_close", dailyWithdrawView.OnClickCloseBtn, "关闭");

        tipsView.Tip1Txt = Label("TipsView/txt_tip1", "");
        tipsView.Tip2Txt = Label("TipsView/txt_tip2", "");
        Btn("TipsView/btn_close", tipsView.OnClickCloseBtn, "关闭");

        commonDialog.CongrulationTitleImg = Add<Image>("CommonDialogView/img_title");
        commonDialog.ContentTxt1 = Label("CommonDialogView/txt_content1", "");
        commonDialog.ContentTxt2 = Label("CommonDialogView/txt_content2", "");
        // An empty label still creates the Text child, unlike null. Show lists nothing for it
        // while it stays empty.
        commonDialog.OkBtn = Btn("CommonDialogView/btn_ok", commonDialog.OnClickOkBtn, "");

        configView.mAboutUsView = aboutUsView;
        Btn("ConfigView/btn_about", configView.OnClickAboutUsBtn, "关于我们");
        Btn("ConfigView/btn_back", configView.OnClickBackBtn, "返回");
        aboutUsView.AppVersionTxt = Label("AboutUsView/txt_version", "");
        Btn("AboutUsView/btn_back", aboutUsView.OnClickBackBtn, "返回");

        // The platform wrapper gets the same quiz and dialog objects that the quiz panel uses.
        platformWrapper.mAskAndAnswerPanel = quiz;
        platformWrapper.mAnswerSuccessView = successView;
        platformWrapper.mAnswerFailedView = failedView;

        // 预制体, never shown themselves
        Node("Prefabs", false);
        var item = Add<CustomWithdrawItem>("Prefabs/CustomWithdrawItem");
        // The same path yields the same object, so the item, its background Image and its Button
        // are three components on one GameObject. Each call also sets it active, which has no
        // visible effect under the inactive Prefabs.
        item.BgImg = Add<Image>("Prefabs/CustomWithdrawItem");
        Btn("Prefabs/CustomWithdrawItem", item.OnClickItem, null);
        item.ValueTxt = Label("Prefabs/CustomWithdrawItem/txt_value", "");
        item.TipTxt = Label("Prefabs/CustomWithdrawItem/txt_tip", "");
        // Both flags start hidden. The item's SetSelectedState and SetOkFlagShow toggle them.
        item.SelectedFlag = Node("Prefabs/CustomWithdrawItem/img_selected", false);
        item.OkFlag = Node("Prefabs/CustomWithdrawItem/img_ok", false);
        Label("Prefabs/CustomWithdrawItem/img_ok/txt_ok", "已提现");
        me.CustomWithdrawItemPrefab = item.gameObject;
        // Node returns the bare object here. Its three labels are added afterwards, under that
        // same object.
        historyView.HistoryItemPrefab = Node("Prefabs/HistoryItem");
        Label("Prefabs/HistoryItem/txt_price", "");
        Label("Prefabs/HistoryItem/txt_status", "");
        Label("Prefabs/HistoryItem/txt_time", "");

        // Returned still inactive. The caller activates it to start the scripts.
        return mRoot;
    }

    // The object at the path under the root, made with its parents where missing.
    static GameObject Node(string path, bool active = true)
    {
        Transform parent = mRoot.transform;
        // Walks one name per step and makes each missing level a plain GameObject. Transform.Find
        // with a single name looks only at direct children.
        foreach (var part in path.Split('/'))
        {
            var child = parent.Find(part);
            if (child == null)
            {
                // New objects start active in themselves. Only the last level gets the requested
                // flag below, so intermediate levels made here stay active.
                child = new GameObject(part).transform;
                child.SetParent(parent);
            }
            parent = child;
        }
        // This also applies to objects that already existed, so revisiting a hidden path with the
        // default flag would show it again. Later calls that reach into hidden panels therefore
        // name only their children.
        parent.gameObject.SetActive(active);
        return parent.gameObject;
    }

    static T Add<T>(string path, bool active = true) where T : Component, new()
    {
        // Calling it twice on one path adds a second component to the same object rather than
        // making a new object.
        return Node(path, active).AddComponent<T>();
    }

    static Text Label(string path, string text)
    {
        var label = Add<Text>(path);
        label.text = text;
        return label;
    }

    static Button Btn(string path, UnityAction onClick, string label)
    {
        var button = Add<Button>(path);
        // A runtime listener, which Commands.Click reaches through onClick.Invoke.
        button.onClick.AddListener(onClick);
        if (label != null)
        {
            // Null means no caption object at all, while an empty string still makes one.
            Label(path + "/Text", label);
        }
        return button;
    }

    static Transform AnswerItem(string path, UnityAction onClick)
    {
        // The item object is the button itself. Of the three state images, only img_normal starts
        // shown.
        Btn(path, onClick, null);
        Label(path + "/txt_label", "");
        Add<Image>(path + "/img_correct", false);
        Add<Image>(path + "/img_wrong", false);
        Add<Image>(path + "/img_normal");
        // With the default flag, Node just finds the existing item again; Btn already made it
        // active.
        return Node(path).transform;
    }
}
