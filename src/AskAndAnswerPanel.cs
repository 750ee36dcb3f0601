/*
 * Runs a two-choice quiz screen. Question ids and rows are read from the local SQLite database,
 * and the correct and wrong answers are placed on a random side. A tap is resolved into a right or
 * wrong result with icons and sound, then a result dialog appears after a delay. Counters come
 * from the shared GameData on SessionHelper, and the panel registers as a game-data listener so
 * they redraw when those values change. A correct answer produces a reward amount and a receive
 * callback, which runs either from the success dialog or, after a rewarded video, from the ad
 * close handler.
 */
using System;
using System.Collections;
using System.Data;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// 问答游戏内容面板
public class AskAndAnswerPanel : MonoBehaviour, IUser, IGameData, GameTabPanel.IGameTabAction, PlatformWrapper.IAdInterface
{
    // 用户余额条
    public UserBalanceView mUserBalanceView;
    public Text QuestionNumberTxt;
    /// <summary>
    /// Shows the running correct count as rich text; see SetQuestionCorrectSize.
    /// </summary>
    public Text QuestionCorrectSizeTxt;
    // 越答越快
    public Slider QuestionContinuousCorrectProcess;
    public Text QuestionContinuousCorrectSizeTxt;
    /// <summary>
    /// Shows lucky-draw progress as "current/level", written by UpdateLuckDrawInfo.
    /// </summary>
    public Text QuestionContinuousCorrectSizeProcessTxt;
    /// <summary>
    /// Filled by SetWithdrawTipQuestionSize with how many more correct answers are needed, or with
    /// a ready message once none remain.
    /// </summary>
    public Text WithdrawTip;
    // 问题内容文本
    public Text QuestionTxt;
    // 答案项 左
    public Transform AnswerItem1;
    // 答案项 右
    public Transform AnswerItem2;

    // 答对了
    public AnswerSuccessView mAnswerSuccessView;
    // 答错了
    public AnswerFailedView mAnswerFailedView;
    // 每日提现弹框
    public DailyWithdrawView mDailyWithdrawView;
    // 提示
    public TipsView mTipsView;
    /// <summary>
    /// Shows the daily correct count over a cap of 100, or over 200 once the daily count passes
    /// 100.
    /// </summary>
    public Text DailyWithdrawTxt;
    // 问题展示主节点
    public Transform QuestionMode2Trans;
    // 问题字符图片
    public Image[] QuestionCharImgs;
    // 问题标识图片
    public Image QuestionMarkImg;
    // 当前需要替换的问题字符
    public Text CurReplaceQuestionCharTxt;

    // 答案1文本
    protected Text mAnswerItem1Txt;
    // 答案2文本
    protected Text mAnswerItem2Txt;
    // 当前正确答案项
    protected Transform mCurCorrectAnswerItem;
    // 所有问题id
    protected int[] mAllQuestionIds;
    // 是否看视频挣了钱
    protected bool mIsAdReward;
    /// <summary>
    /// Written by OnTabEnterActive; Init starts it false.
    /// </summary>
    protected bool mTabItemActive;
    // 上次看视频id
    protected long mLastVideoAdId;
    /// <summary>
    /// Id of the last interstitial requested here; OnAdCloseCallback only rearms the ad timer when
    /// the closing ad matches it.
    /// </summary>
    protected long mLastInterstitialAdId;
    // 是否答对了
    protected bool mIsResultCorrect;
    // 是否正跳转到结果中 做一个屏障
    protected bool mIsGotoResultPaneling;
    // 广告延迟显示时间s
    protected float KDelayShowAd = 60f;

    /// <summary>
    /// Called by name through Invoke, from Start and after a matching interstitial closes. It
    /// requests an ad only while the main tab is selected; otherwise nothing in this class rearms
    /// the timer.
    /// </summary>
    protected void DelayShowAd()
    {
        if (Singleton<SessionHelper>.singleton.GameTabPanel.GetCurGameTabType() == GameTabPanel.EGameTabType.Main)
        {
            this.mLastInterstitialAdId = PlatformWrapper.GetIns().ShowAdByInterstitial();
        }
    }

    // 第一次启用时
    void Start()
    {
        // The first interstitial waits KDelayShowAd seconds, 60 as initialised, after the panel
        // first starts.
        this.Invoke("DelayShowAd", KDelayShowAd);

        // Init runs after the ad timer is armed, so the timer starts even before the first
        // question is loaded.
        this.Init();
    }

    // Update is called once per frame
    void Update()
    {

    }

    // 初始化
    protected void Init()
    {
        mTabItemActive = false;

        // Answer labels are cached by child name txt_label. ResetQuestion clears these labels, so
        // caching must come before it.
        mAnswerItem1Txt = AnswerItem1.Find("txt_label").GetComponent<Text>();
        mAnswerItem2Txt = AnswerItem2.Find("txt_label").GetComponent<Text>();

        // 查询所有问题id
        mAllQuestionIds = this.QueryAllQuestionIds();
        // The result and tip dialogs start hidden until an answer or an ad needs them.
        mAnswerSuccessView.SetVisible(false);
        mAnswerFailedView.SetVisible(false);
        mTipsView.SetVisible(false);

        // Clears any leftover answer state first, then shows the question at the saved index from
        // GameData.
        ResetQuestion();
        this.ShowQuestion(this.QueryCurQuestionId());

        // Registered so GameData changes call the IGameData handlers below and redraw the
        // counters.
        Singleton<SessionHelper>.singleton.AddGameDataListener(this);
        // 添加用户监听
        Singleton<SessionHelper>.singleton.AddUserListener(this);

        // Fills every counter from GameData and clears the ad-reward flag.
        this.Reset();
    }

    // 重设
    protected void Reset()
    {
        // 设置问题数量
        SetQuestionNumber(Singleton<SessionHelper>.singleton.GameData.CurQuestionNumber);
        // 设置问题对的数量
        SetQuestionCorrectSize(Singleton<SessionHelper>.singleton.GameData.CurCorrectSize);
        // The continuous-correct count is written directly; OnCurContinuousCorrectSizeChanged
        // keeps it current afterwards.
        QuestionContinuousCorrectSizeTxt.text = Singleton<SessionHelper>.singleton.GameData.CurContinuousCorrectSize.ToString();

        // The progress slider and withdraw tip are derived together in UpdateLuckDrawInfo.
        this.UpdateLuckDrawInfo();

        // 设置每日提现
        SetDailyWithdraw(Singleton<SessionHelper>.singleton.GameData.DailyCorrectSize);
        mUserBalanceView.Reset();
        mIsAdReward = false;
    }

    // 当服务initialized 重写
    protected void OnServerInitialized()
    {
    }

    // 当点击提现进度图标按钮
    public void OnClickWithdrawProcessIconBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        // The remaining count is the lucky-draw level minus the current lucky-draw size; e.g.
        // level 10 and size 7 gives 3.
        ToastManager.GetInstance().CreatToast(string.Format("还差{0}道题,即可获得元", Singleton<SessionHelper>.singleton.GameData.CurLuckyDrawSizeLevel - Singleton<SessionHelper>.singleton.GameData.CurLuckyDrawSize));
    }

    // 当点击提现按钮
    public void OnClickWithdrawBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
        // Switches to the Me tab; this panel keeps its state and only pauses or resumes audio
        // through OnTabEnterActive.
        Singleton<SessionHelper>.singleton.GameTabPanel.SelectTab(GameTabPanel.EGameTabType.Me);
    }

    // 当点击day 每日可提现次数
    public void OnClickDayilyWithdraw()
    {
        AudioMgr.GetIns().PlayClickSound();
        mDailyWithdrawView.SetVisible(true);
    }

    // 当点击小猪银行按钮
    public void OnClickPiggyBankBtn()
    {
        AudioMgr.GetIns().PlayClickSound();
    }

    // 当点击答案item 1时
    public void OnClickAnswerItem1()
    {
        // The answer is resolved before the click sound plays; OnAnswerResult drops the tap if a
        // previous result is still pending.
        this.OnAnswerResult(AnswerItem1);
        AudioMgr.GetIns().PlayClickSound();
    }

    // 当点击答案item 2时
    public void OnClickAnswerItem2()
    {
        this.OnAnswerResult(AnswerItem2);
        AudioMgr.GetIns().PlayClickSound();
    }

    // 当答案结果时
    protected void OnAnswerResult(Transform targetAnswerItem)
    {
        // Guard against a second tap until DelayShowResult releases the flag.
        if (mIsGotoResultPaneling)
        {
            return;
        }
        mIsGotoResultPaneling = true;
        // Correct only when the tapped item is the transform that UpdateAnswer chose for the right
        // answer.
        var isCorrect = targetAnswerItem == mCurCorrectAnswerItem;
        var correctImgTrans = targetAnswerItem.Find("img_correct");
        var wrongImgTrans = targetAnswerItem.Find("img_wrong");
        var normalImgTrans = targetAnswerItem.Find("img_normal");
        var answerTxt = targetAnswerItem.Find("txt_label").GetComponent<Text>();
        // An item whose normal image is hidden has already been answered, so the flag is released
        // and the tap is ignored.
        if (normalImgTrans.gameObject.activeSelf == false)
        {
            mIsGotoResultPaneling = false;
            return;
        }

        if (isCorrect)
        {
            correctImgTrans.gameObject.SetActive(true);
            wrongImgTrans.gameObject.SetActive(false);
            normalImgTrans.gameObject.SetActive(false);
            // Only the correct label turns bold; ResetQuestion restores normal style for both
            // labels.
            answerTxt.fontStyle = FontStyle.Bold;
        }
        else
        {
            correctImgTrans.gameObject.SetActive(false);
            wrongImgTrans.gameObject.SetActive(true);
            normalImgTrans.gameObject.SetActive(false);
        }

        // Stored because DelayShowResult is invoked by name and takes no arguments.
        mIsResultCorrect = isCorrect;

        // Stopping clears the reading loop's tag, so the reading does not replay over the result
        // sound on the same source.
        AudioMgr.GetIns().StopQuestion();
        AudioMgr.GetIns().PlayAnswerResult(isCorrect);

        // For a correct grid question, the mark fades out and the answer character fades in over
        // about 1 s, then the result waits 0.3 s more. In every other case the result follows
        // after 1.5 s.
        if (QuestionMarkImg.gameObject.activeSelf && mIsResultCorrect && CurReplaceQuestionCharTxt != null)
        {
            FadeInOutQuestionFlag(QuestionMarkImg, CurReplaceQuestionCharTxt, () =>
            {
                this.Invoke("DelayShowResult", 0.3f);
            });
        }
        else
        {
            this.Invoke("DelayShowResult", 1.5f);
        }
    }

    // 显示成功弹框
    public void ShowSuccessDialog(AnswerSuccessView.K_SUCCESS_VIEW_TYPE viewType, float rewardSize, Action<bool, long> receiveCallback, Action nextCallback)
    {
        // All dialog settings are applied before it is made visible.
        mAnswerSuccessView.SetViewType(viewType);
        mAnswerSuccessView.SetRewardSize(rewardSize);
        mAnswerSuccessView.SetReceiveCallback(receiveCallback);
        mAnswerSuccessView.SetNextCallback(nextCallback);
        mAnswerSuccessView.SetVisible(true);
    }

    // 当延迟显示结果时
    protected void DelayShowResult()
    {
        // The panel may have been hidden during the Invoke delay; in that case none of the steps
        // below run.
        if (!this.gameObject.activeSelf)
        {
            return;
        }

        if (mIsResultCorrect)
        {
            // Reward returns the base amount plus a callback that can later pay either the base or
            // the doubled amount.
            var (successRewardTotalSize, receiveCallback) = Reward();
            ShowSuccessDialog(AnswerSuccessView.K_SUCCESS_VIEW_TYPE.RESULT, successRewardTotalSize, receiveCallback, () =>
            {
                // On Next, if the correct count has reached the five threshold, a rewarded video
                // starts and OnAdCloseCallback pays later. Otherwise the base reward is paid now
                // with ad flag false and log id -1.
                if (CheckAchieveFiveCorrectAnswer() == false)
                {
                    // 无看视频
                    receiveCallback?.Invoke(false, -1);
                }
            });
        }
        else
        {
            // Progress is the unclaimed level when it differs from the current level, otherwise
            // the current lucky-draw size. E.g. both levels 10 and size 7 gives 7, so the tip
            // receives 10 - 7 = 3.
            int withdrawSize = Singleton<SessionHelper>.singleton.GameData.CurLuckyDrawSizeLevel != Singleton<SessionHelper>.singleton.GameData.UnDrawLuckyDrawSizeLevel ? Singleton<SessionHelper>.singleton.GameData.UnDrawLuckyDrawSizeLevel : Singleton<SessionHelper>.singleton.GameData.CurLuckyDrawSize;
            mAnswerFailedView.SetContiueCorrectTip(Singleton<SessionHelper>.singleton.GameData.UnDrawLuckyDrawSizeLevel - withdrawSize);
            mAnswerFailedView.SetVisible(true);
        }

        // 加一个问题
        Singleton<SessionHelper>.singleton.GameData.UpCurQuestionNumber();
        this.QueryNextQuestionId();
        // Releases the tap guard; the answered item still shows its result icon until the next
        // ResetQuestion.
        mIsGotoResultPaneling = false;
    }

    // 奖励
    protected (float, Action<bool, long>) Reward()
    {
        // 答题奖励
        string gamePosId = Consts.GAME_POST_IDS.ANSWER_REWARD;

        // The base amount is computed with the ad flag false. The callback captures gamePosId and
        // successRewardTotalSize and overwrites both when a video was watched. The returned float
        // is copied at return, so it stays the base amount.
        var successRewardTotalSize = Singleton<SessionHelper>.singleton.CalNormalSuccessRewardSize(gamePosId, false);
        // isAdReward selects base or doubled payout; videoLogId is passed through to the balance
        // view, with -1 when no ad ran.
        Action<bool, long> receiveCallback = (isAdReward, videoLogId) =>
        {
            if (isAdReward)
            {
                // 看视频
                gamePosId = Consts.GAME_POST_IDS.DOUBLE_ANSWER_REWARD;
                // The doubled payout uses the double-reward position id and true for the ad flag,
                // so both the amount and the id change together.
                successRewardTotalSize = Singleton<SessionHelper>.singleton.CalNormalSuccessRewardSize(gamePosId, true);

                mTipsView.Show(TipsView.TTipsViewType.REWARD);
                mTipsView.SetTip1Txt("看视频辛苦啦");
                // The amount is shown with two decimals through the N2 format.
                mTipsView.SetTip2Txt(string.Format("获得翻倍奖励 +{0}", string.Format("{0:N2}", successRewardTotalSize)));

                // Tracking records the paid amount together with the user's current coin value.
                SensorsDataMgr.GetIns().TrackScene(SensorsDataMgr.SceneType.SETTLEMENT_SUCCESS, SensorsDataMgr.SceneModuleType.VIDEO_REWARD, successRewardTotalSize, Singleton<SessionHelper>.singleton.User.WithdrawOneInfoModel.coin);
            }
            else
            {
                SensorsDataMgr.GetIns().TrackScene(SensorsDataMgr.SceneType.SETTLEMENT_SUCCESS, SensorsDataMgr.SceneModuleType.NORMAL_REWARD, successRewardTotalSize, Singleton<SessionHelper>.singleton.User.WithdrawOneInfoModel.coin);
            }

            // 这先用户余额条飞出动画 动画完成前不不能切
            mUserBalanceView.SetUserBalanceInfo(successRewardTotalSize, gamePosId, isAdReward, videoLogId, Tools.GetTimeStamp(), mCurCorrectAnswerItem.position, this.transform);
        };

        // The tuple lets the success dialog and the ad close handler use the same payout path.
        return (successRewardTotalSize, receiveCallback);
    }

    // 设置是否Paneling跳转到结果标识
    protected void SetIsGotoResultPanelingFlag(bool isTrue)
    {
        // The tab group is disabled while the flag is set and re-enabled when it is cleared.
        this.mIsGotoResultPaneling = isTrue;
        Singleton<SessionHelper>.singleton.GameTabPanel.SetTabGroupEnable(!this.mIsGotoResultPaneling);
    }

    // 指出错误答案
    public void PointOutCorructAnswer()
    {
        // Shows the wrong icon on whichever item does not hold the correct answer; the correct
        // item is left unchanged.
        Transform otherAnswerItem;

        if (AnswerItem1 == mCurCorrectAnswerItem)
        {
            otherAnswerItem = AnswerItem2;
        }
        else
        {
            otherAnswerItem = AnswerItem1;
        }

        otherAnswerItem.Find("img_wrong").gameObject.SetActive(true);
    }

    // 展示问题
    public void ShowQuestion(int questionId)
    {
        // Loads the row and fills the view first. The play_url value, lowercased, names the
        // reading clip, which is replayed with 8 s between plays. An empty value or "0" stops any
        // reading instead.
        var playUrl = this.UpdateQuestion(this.QueryQuestionItem(questionId)).play_url.ToLower();
        if (playUrl != null && (playUrl.Equals("") == false) && (playUrl.Equals("0") == false))
        {
            // Resources paths carry no extension; e.g. "q12.mp3" becomes "q12".
            playUrl = playUrl.Replace(".mp3", "");
            AudioMgr.GetIns().PlayQuestionAndIntervalLoop(playUrl, 8);
        }
        else
        {
            AudioMgr.GetIns().StopQuestion();
        }
    }

    // 展示当前问题
    public void ShowCurQuestion()
    {
        this.ShowQuestion(this.QueryCurQuestionId());
    }

    // 新问题
    public void NewQuestion()
    {
        // 加一个问题
        Singleton<SessionHelper>.singleton.GameData.UpCurQuestionNumber();
        // Counts one more question in GameData, then shows the id that follows the saved index.
        this.ShowQuestion(this.QueryNextQuestionId());
    }

    // 更新问题详情
    protected QuestionModel UpdateQuestion(QuestionModel model)
    {
        // Order: clear the view, place the answers, then try the four-character grid when
        // content_type is "1". If the grid cannot be filled, plain text is used.
        this.ResetQuestion();
        this.UpdateAnswer(model);
        if ("1".Equals(model.content_type))
        {
            if (this.UpdateQuestionByQuestionMark(model))
            {
                return model;
            }
        }
        this.UpdateQuestionByLabel(model);
        return model;
    }

    // 更新答案
    protected void UpdateAnswer(QuestionModel model)
    {
        // RandomRange with ints excludes the upper bound, so this yields 0 or 1 and each side gets
        // the correct answer about half the time.
        if (UnityEngine.Random.RandomRange(0, 2) == 0)
        {
            mAnswerItem1Txt.text = model.answer;
            mAnswerItem2Txt.text = model.error_answer;
            mCurCorrectAnswerItem = AnswerItem1;
        }
        else
        {
            mAnswerItem1Txt.text = model.error_answer;
            mAnswerItem2Txt.text = model.answer;
            mCurCorrectAnswerItem = AnswerItem2;
        }
    }

    // 通过标签更新问题
    protected QuestionModel UpdateQuestionByLabel(QuestionModel model)
    {
        // Plain-text mode shows the question label and hides the character grid.
        QuestionTxt.gameObject.SetActive(true);
        QuestionMode2Trans.gameObject.SetActive(false);
        QuestionTxt.text = model.desc;
        return model;
    }

    // 通过问题标记更新
    protected bool UpdateQuestionByQuestionMark(QuestionModel model)
    {
        // The mark image starts hidden and is shown only if a question-mark character is found.
        QuestionMarkImg.gameObject.SetActive(false);

        bool hasMarkChar = false;

        char[] chars = model.desc.ToCharArray();
        // The grid is used only when desc has exactly four characters; QuestionCharImgs needs at
        // least four entries.
        if (chars.Length == 4)
        {
            for (var i = 0; i < chars.Length; i++)
            {
                string str = chars[i].ToString();
                // Both the ASCII and the full-width question mark count as the blank.
                if (str.Equals("?") || str.Equals("？"))
                {
                    QuestionMarkImg.gameObject.SetActive(true);
                    QuestionMarkImg.transform.localPosition = QuestionCharImgs[i].transform.localPosition;
                    // The blank slot's text gets the answer and is kept for the fade-in on a
                    // correct tap and for ResetQuestionFlag.
                    CurReplaceQuestionCharTxt = QuestionCharImgs[i].transform.Find("txt_char").GetComponent<Text>();
                    SetQuestionChar(QuestionCharImgs[i], model.answer);
                }
                else
                {
                    if (SetQuestionChar(QuestionCharImgs[i], str))
                    {
                        hasMarkChar = true;
                    }
                    else
                    {
                        // A non-blank slot without a txt_char child cancels the grid, and the loop
                        // stops there.
                        hasMarkChar = false;
                        break;
                    }
                }
            }
        }
        else
        {
            hasMarkChar = false;
        }

        // Grid mode replaces the text label only when every non-blank slot was filled.
        if (hasMarkChar)
        {
            QuestionTxt.gameObject.SetActive(false);
            QuestionMode2Trans.gameObject.SetActive(true);
        }

        return hasMarkChar;
    }

    // 设置问题char
    protected bool SetQuestionChar(Image charImg, string str)
    {
        // Returns whether the image has a txt_char child; the text is set only when that child
        // exists.
        bool hasChildChar = false;
        var charTxtTrans = charImg.transform.Find("txt_char");
        if (charTxtTrans != null)
        {
            charTxtTrans.GetComponent<Text>().text = str;
            hasChildChar = true;
        }
        return hasChildChar;
    }

    // 重设问题
    protected void ResetQuestion()
    {
        // Each new question starts with no ad reward earned.
        mIsAdReward = false;

        QuestionMode2Trans.gameObject.SetActive(false);
        QuestionTxt.text = "";
        mAnswerItem1Txt.text = "";
        mAnswerItem2Txt.text = "";

        mAnswerItem1Txt.fontStyle = FontStyle.Normal;
        mAnswerItem2Txt.fontStyle = FontStyle.Normal;

        // Restoring img_normal re-enables taps, because OnAnswerResult ignores items whose normal
        // image is hidden.
        this.ResetAnswerItem(AnswerItem1);
        this.ResetAnswerItem(AnswerItem2);

        // Restores full alpha on the previous answer character and on the mark image, undoing
        // FadeInOutQuestionFlag before the reference is dropped.
        ResetQuestionFlag(CurReplaceQuestionCharTxt, QuestionMarkImg);
        CurReplaceQuestionCharTxt = null;
    }

    // 重设答案item
    protected void ResetAnswerItem(Transform anwserItem)
    {
        anwserItem.Find("img_correct").gameObject.SetActive(false);
        anwserItem.Find("img_wrong").gameObject.SetActive(false);
        anwserItem.Find("img_normal").gameObject.SetActive(true);
    }

    // 随机问题item
    protected QuestionModel RandomQuestionItem()
    {
        // The int overload returns an index in [0, Length), so every stored id can be picked.
        var randomIdx = UnityEngine.Random.RandomRange(0, mAllQuestionIds.Length);
        return this.QueryQuestionItem(mAllQuestionIds[randomIdx]);
    }

    // 下一个问题item
    protected QuestionModel NextQuestionItem()
    {
        var nextQuestionIdx = this.QueryNextQuestionId();
        if (mAllQuestionIds.Length <= nextQuestionIdx)
        {
            return null;
        }
        return this.QueryQuestionItem(mAllQuestionIds[nextQuestionIdx]);
    }

    // 查询前一个问题id
    public int QueryPreQuestionId()
    {
        // Reads the saved index; an index out of range falls back to 0.
        var destQuestionIdx = Singleton<SessionHelper>.singleton.GameData.CurQuestionIdx;
        if ((mAllQuestionIds.Length <= destQuestionIdx) || (destQuestionIdx < 0))
        {
            destQuestionIdx = 0;
        }
        return mAllQuestionIds[destQuestionIdx];
    }

    // 查询下一个问题id
    public int QueryNextQuestionId()
    {
        // Wraps past the end; e.g. 50 ids and CurQuestionIdx 49 gives 50, which resets to 0 and
        // returns the first id. GameData's index is only read here, not changed.
        var destQuestionIdx = Singleton<SessionHelper>.singleton.GameData.CurQuestionIdx + 1;
        if ((mAllQuestionIds.Length <= destQuestionIdx) || (destQuestionIdx < 0))
        {
            destQuestionIdx = 0;
        }
        return mAllQuestionIds[destQuestionIdx];
    }

    // 查询当前 question id
    protected int QueryCurQuestionId()
    {
        // An index out of range, including a negative one, falls back to the first id.
        var destQuestionIdx = Singleton<SessionHelper>.singleton.GameData.CurQuestionIdx;
        if ((mAllQuestionIds.Length <= destQuestionIdx) || (destQuestionIdx < 0))
        {
            destQuestionIdx = 0;
        }
        return mAllQuestionIds[destQuestionIdx];
    }

    // 安全的下一个问题item
    protected QuestionModel SafeNextQuestionItem()
    {
        var rt = this.NextQuestionItem();
        if (rt == null)
        {
            rt = this.SafeNextQuestionItem();
        }
        return rt;
    }

    // 查询问题item
    protected QuestionModel QueryQuestionItem(int questionId)
    {
        // Opens game.db on each call and matches question_id as text.
        SqliteDbHelper dbHelper = new SqliteDbHelper("game.db");
        var reader = dbHelper.ExecuteQuery("select * from questions where question_id='" + questionId + "'");
        QuestionModel questionModel = null;
        // Columns are read as strings; id is parsed to int. The result stays null when no row
        // matches.
        while (reader.Read())
        {
            questionModel = new QuestionModel();
            questionModel.desc = reader.GetString(reader.GetOrdinal("desc"));
            questionModel.id = int.Parse(reader.GetString(reader.GetOrdinal("id")));
            questionModel.question_id = reader.GetString(reader.GetOrdinal("question_id"));
            questionModel.content_type = reader.GetString(reader.GetOrdinal("content_type"));
            questionModel.answer = reader.GetString(reader.GetOrdinal("answer"));
            questionModel.error_answer = reader.GetString(reader.GetOrdinal("error_answer"));
            questionModel.play_url = reader.GetString(reader.GetOrdinal("play_url"));
            // Only the first matching row is used.
            break;
        }
        reader.Close();
        return questionModel;
    }

    // 查询所有问题ids
    protected int[] QueryAllQuestionIds()
    {
        SqliteDbHelper dbHelper = new SqliteDbHelper("game.db");
        // Ids keep the order in which the reader returns them; CurQuestionIdx indexes positions in
        // this array.
        var reader = dbHelper.ExecuteQuery("select question_id from questions");
        var idArr = new ArrayList();
        while (reader.Read())
        {
            idArr.Add(reader.GetString(reader.GetOrdinal("question_id")));
        }
        reader.Close();

        var rtArr = new int[idArr.Count];
        for (int i = 0; i < idArr.Count; i++)
        {
            // Stored as strings, parsed to int here.
            rtArr[i] = int.Parse(idArr[i].ToString());
        }
        return rtArr;
    }

    // 设置可见
    public void SetVisible(bool isVisible)
    {
        // Showing the panel refreshes counters and the balance view from GameData.
        this.gameObject.SetActive(isVisible);
        if (isVisible)
        {
            this.Reset();
        }
    }

    // 当用户余额改变
    void IUser.OnUserBalanceChanged(float val)
    {

    }

    // 当用户lv改变
    void IUser.OnUserLVChanged(float val)
    {

    }

    // 当gameData CurQuestionNumber改变时
    void IGameData.OnCurQuestionNumberChanged(int val)
    {
        SetQuestionNumber(val);
    }

    // 当gameData CurCorrectSize 改变时
    void IGameData.OnCurCorrectSizeChanged(int val)
    {
        // The daily counter is redrawn here too, from DailyCorrectSize in GameData rather than
        // from val.
        SetQuestionCorrectSize(val);
        // 设置每日提现
        SetDailyWithdraw(Singleton<SessionHelper>.singleton.GameData.DailyCorrectSize);
    }

    // 当gameData CurContinuousCorrectSize 改变时
    void IGameData.OnCurContinuousCorrectSizeChanged(int val)
    {
        QuestionContinuousCorrectSizeTxt.text = val.ToString();
    }

    // 当gameData CurLuckyDrawSize 改变时
    void IGameData.OnCurLuckyDrawSizeChanged(int val)
    {
        this.UpdateLuckDrawInfo();
    }

    // 当gameData CurLuckyDrawSizeLevel 改变时
    void IGameData.OnCurLuckyDrawSizeLevelChanged(int val)
    {
        this.UpdateLuckDrawInfo();
    }

    // 更新幸运抽奖信息
    protected void UpdateLuckDrawInfo()
    {
        // Uses the same progress rule as the failure tip. The slider value is progress over the
        // unclaimed level; e.g. 7 / 10 gives 0.7.
        int withdrawCurrentSize = Singleton<SessionHelper>.singleton.GameData.CurLuckyDrawSizeLevel != Singleton<SessionHelper>.singleton.GameData.UnDrawLuckyDrawSizeLevel ? Singleton<SessionHelper>.singleton.GameData.UnDrawLuckyDrawSizeLevel : Singleton<SessionHelper>.singleton.GameData.CurLuckyDrawSize;
        QuestionContinuousCorrectProcess.value = (float)withdrawCurrentSize / Singleton<SessionHelper>.singleton.GameData.UnDrawLuckyDrawSizeLevel;
        QuestionContinuousCorrectSizeProcessTxt.text = string.Format("{0}/{1}", withdrawCurrentSize, Singleton<SessionHelper>.singleton.GameData.UnDrawLuckyDrawSizeLevel);
        // The tip receives the remaining count; zero or less switches it to the ready message.
        this.SetWithdrawTipQuestionSize((Singleton<SessionHelper>.singleton.GameData.UnDrawLuckyDrawSizeLevel - withdrawCurrentSize));
    }

    // 检查是否达到五次正确答案
    protected bool CheckAchieveFiveCorrectAnswer()
    {
        bool hasVideo = false;
        // The rewarded video id is stored so the ad callbacks can match it. Returning true tells
        // the caller the payout waits for the ad.
        if (Singleton<SessionHelper>.singleton.GameData.IsReachCorrectSizeFive())
        {
            this.mLastVideoAdId = PlatformWrapper.GetIns().ShowAdByEncourage(SensorsDataMgr.SceneType.FIVE_VIDEO);
            hasVideo = true;
        }
        return hasVideo;
    }

    // 显示等待视图
    public void ShowWaitingView()
    {
        // The callback shows a slow-network toast.
        mTipsView.Show(TipsView.TTipsViewType.WAITING, 5, () =>
        {
            ToastManager.GetInstance().CreatToast(string.Format("网速不给力~请稍后再试"));
        });

        mTipsView.SetTip1Txt("数据飞快加载中，请稍等");
    }

    // 设置问题数量
    public void SetQuestionNumber(int val)
    {
        // The number is wrapped in a rich-text colour tag.
        QuestionNumberTxt.text = string.Format("第<color=#fc3c3c>{0}</color>题", val.ToString());
    }

    // 设置答对数量
    public void SetQuestionCorrectSize(int val)
    {
        QuestionCorrectSizeTxt.text = string.Format("答对:<color=#fc3c3c>{0}</color>", val.ToString());
    }

    // 设置提现提示问题最大数量
    public void SetWithdrawTipQuestionSize(int val)
    {
        // Zero or below means a draw is ready; val is passed but has no placeholder in that
        // message.
        if (val <= 0)
        {
            WithdrawTip.text = string.Format("恭喜获得抽奖机会，快去<color=#fc3c3c>抽奖</color>吧", val.ToString());
        }
        else
        {
            WithdrawTip.text = string.Format("继续答对<color=#fc3c3c>{0}</color>道题，再次<color=#fc3c3c>抽奖</color>哦", val.ToString());
        }
    }

    // 设置每日提现
    public void SetDailyWithdraw(int val)
    {
        // The cap is 100 until DailyCorrectSize passes 100, then 200. E.g. 120 shows 120/200 and
        // 100 shows 100/100. The cap reads GameData while the shown number is val.
        var maxValue = 100;

        if (Singleton<SessionHelper>.singleton.GameData.DailyCorrectSize > 100)
        {
            maxValue = 200;
        }

        DailyWithdrawTxt.text = string.Format("{0}/{1}", val.ToString(), maxValue);
    }

    // 淡入淡出提问flag
    public void FadeInOutQuestionFlag(Image fromGraphic, Text toGraphic, Action finishCallback = null)
    {
        // The target text is made transparent first. The mark then fades to 0 over 0.5 s with
        // OutCubic, the text fades to 1 over 0.5 s, and the callback runs last.
        toGraphic.color = new Color(toGraphic.color.r, toGraphic.color.g, toGraphic.color.b, 0);
        fromGraphic.DOFade(0, 0.5f).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            toGraphic.DOFade(1, 0.5f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                finishCallback?.Invoke();
            });
        });
    }

    // 重设提问flag
    public void ResetQuestionFlag(Text fromGraphic, Image toGraphic)
    {
        // Null checks are needed because text questions leave CurReplaceQuestionCharTxt null.
        if (fromGraphic != null)
        {
            fromGraphic.color = new Color(fromGraphic.color.r, fromGraphic.color.g, fromGraphic.color.b, 1);
        }
        if (toGraphic != null)
        {
            toGraphic.color = new Color(toGraphic.color.r, toGraphic.color.g, toGraphic.color.b, 1);
        }
    }

    // 当标签item 活动变化时
    public void OnTabEnterActive(bool isActive)
    {
        mTabItemActive = isActive;

        // Resume only clears the pause flag, so the reading returns on the loop's next turn;
        // pausing stops the clip at once.
        if (mTabItemActive)
        {
            AudioMgr.GetIns().ResumeQuestion();
        }
        else
        {
            AudioMgr.GetIns().PauseQuestion();
        }
    }

    // 获取标签 能 变化
    public bool ObtainTabCanChanged()
    {
        // Tabs may change only while no answer result is pending.
        return (this.mIsGotoResultPaneling == false);
    }

    // 当广告位显示回调
    void PlatformWrapper.IAdInterface.OnAdShowCallback(long adId, string posId, PlatformWrapper.TAdType adType)
    {
        // Ad events are ignored while the panel is hidden.
        if (!this.gameObject.activeSelf)
        {
            return;
        }
        // The waiting tip is hidden once a rewarded video actually shows.
        if (adType == PlatformWrapper.TAdType.Encourage)
        {
            mTipsView.SetVisible(false);
        }
    }

    // 当广告位得到回调
    void PlatformWrapper.IAdInterface.OnAdRewardCallback(long adId, string posId, PlatformWrapper.TAdType adType)
    {
        if (!this.gameObject.activeSelf)
        {
            return;
        }
        // Only the rewarded video requested by CheckAchieveFiveCorrectAnswer marks the reward
        // earned.
        if (mLastVideoAdId == adId && adType == PlatformWrapper.TAdType.Encourage)
        {
            mIsAdReward = true;
        }
    }

    // 当广告位关闭回调
    void PlatformWrapper.IAdInterface.OnAdCloseCallback(long adId, string posId, PlatformWrapper.TAdType adType)
    {
        if (!this.gameObject.activeSelf)
        {
            return;
        }
        if (adType == PlatformWrapper.TAdType.Encourage)
        {
            mTipsView.SetVisible(false);

            if (mLastVideoAdId == adId)
            {
                // A fresh Reward() builds a new callback, which pays the doubled amount when the
                // reward callback fired and the base amount otherwise.
                this.Reward().Item2?.Invoke(mIsAdReward, adId);
            }
        }
        else if (adType == PlatformWrapper.TAdType.Interstitial)
        {
            // Only the interstitial this panel requested rearms the next timed ad.
            if (mLastInterstitialAdId == adId)
            {
                this.Invoke("DelayShowAd", KDelayShowAd);
            }
        }
    }
}
