/*
 * Wraps the SensorsAnalytics SDK behind a lazily created singleton and turns game state into
 * user-profile properties and three kinds of tracked event: page events, login-progress steps and
 * withdrawals. The convenience overloads read current values from the SessionHelper singleton and
 * forward them to the explicit overloads. Those overloads build a property dictionary and pass it
 * to Track. Exceptions thrown by the SDK calls are caught and dropped. The nested static classes
 * hold the event names and the string values sent as page names, page modules and login steps.
 */
using System.Collections.Generic;
using UnityEngine;

public class SensorsDataMgr
{
    protected static SensorsDataMgr mIns;

    /// <summary>
    /// Creates the instance and runs Init on first use; later calls return the same object.
    /// </summary>
    public static SensorsDataMgr GetIns()
    {
        if (mIns == null)
        {
            mIns = new SensorsDataMgr();
            mIns.Init();
        }
        return mIns;
    }

    private void Init()
    {
    }

    /// <summary>
    /// The id is sent as its decimal string, so 42 becomes "42".
    /// </summary>
    public void Login(int userId)
    {
        try
        {
            SensorsAnalytics.SensorsDataAPI.Login(userId.ToString());
        }
        catch(System.Exception e)
        {

        }
    }

    public void Login()
    {
        // Needs SessionHelper's User to be set, since it reads UserId before any try block.
        Login(Singleton<SessionHelper>.singleton.User.UserId);
    }

    public void InitSuperProperties()
    {
        try
        {
            var superProperties = new Dictionary<string, object>();
            SensorsAnalytics.SensorsDataAPI.RegisterSuperProperties(superProperties);
        }
        catch(System.Exception e)
        {

        }
    }

    public void SetProfileSet(float withdrawMoney, float totalCoin, float curCoin, int roleLevel, int currentLevel, int totalAnswerNum)
    {
        try
        {
            // These keys are the profile property names the SDK receives; values are boxed as the
            // float or int passed in.
            var properties = new Dictionary<string, object>();
            properties.Add("withdraw_money", withdrawMoney);
            properties.Add("total_coin", totalCoin);
            properties.Add("cur_coin", curCoin);
            properties.Add("role_level", roleLevel);
            properties.Add("current_level", currentLevel);
            properties.Add("total_answer_num", totalAnswerNum);

            SensorsAnalytics.SensorsDataAPI.ProfileSet(properties);
        }
        catch(System.Exception e)
        {

        }
    }

    public void SetProfileSet()
    {
        // Maps session values onto the profile: withdrawCoin becomes withdraw money,
        // historyTotalCoin the total coin, coin the current coin, CurQuestionNumber the current
        // level and CurCorrectSize the total answers. WithdrawOneInfoModel must be non-null, or
        // this throws outside the try block.
        SetProfileSet(Singleton<SessionHelper>.singleton.User.WithdrawOneInfoModel.withdrawCoin, 
            Singleton<SessionHelper>.singleton.User.WithdrawOneInfoModel.historyTotalCoin,
            Singleton<SessionHelper>.singleton.User.WithdrawOneInfoModel.coin, 
            Singleton<SessionHelper>.singleton.User.UserLV, 
            Singleton<SessionHelper>.singleton.GameData.CurQuestionNumber,
             Singleton<SessionHelper>.singleton.GameData.CurCorrectSize
             );
    }

    public void Track(string eventName, Dictionary<string, object> properties)
    {
        try
        {
            SensorsAnalytics.SensorsDataAPI.Track(eventName, properties);
        }
        catch(System.Exception e)
        {

        }
    }

    /// <summary>
    /// These are mutable static fields, not constants, so reassigning one changes what every later
    /// Track call sends.
    /// </summary>
    public static class EventType 
    {
        public static string PAGE_EVENT = "page_event";
        public static string LOGIN_PROGRESS = "login_progress";
        public static string WITHDRAW = "withdraw";
    }

    //场景名
    public static class SceneType
    {
        public static string SETTLEMENT_SUCCESS = "通关结算界面";
        public static string SETTLEMENT_FAILED = "失败结算界面";
        public static string FIVE_VIDEO = "五关视频";
        public static string TASK_ACHIEVEMENT = "成就任务";
        public static string ALPAY_JUMP_SCENE = "支付宝跳转界面";
        public static string WITHDRAW_SUCCESS_SCENE = "提现成功界面";
    }

    //场景模块
    public static class SceneModuleType
    {
        public static string SCENE_SHOW = "页面展示";
        public static string NORMAL_REWARD = "普通领奖";
        public static string VIDEO_REWARD = "视频领奖";
        public static string TASK_COMPLETE = "任务完成";
    }

    //登陆步骤
    public static class LoginStepType
    {
        public static string PRIVACY = "隐私协议界面";
        public static string AGREE_PRIVACY = "同意隐私协议";
        public static string DEVICE_PERMISSION_SCENE = "设备权限界面";
        public static string DEVICE_PERMISSION = "设备权限授权";
        public static string SPLASH_AD = "开屏广告";
        public static string LOGIN_SCENE = "登录界面";
        public static string WECHAT_LOGIN = "微信登录";
        public static string MAIN_SCENE = "游戏主界面";
    }

    /// <summary>
    /// Keys are sent exactly as spelled here, including page_moudle. A null task_condition or
    /// jump_type is still added, with a null value.
    /// </summary>
    public void TrackScene(string page_name, string page_moudle, int current_level, float coin_money, float coin_after_money, string task_condition, string jump_type)
    {
        var properties = new Dictionary<string, object>();
        properties.Add("page_name", page_name);
        properties.Add("page_moudle", page_moudle);
        properties.Add("current_level", current_level);
        properties.Add("coin_money", coin_money);
        properties.Add("coin_after_money", coin_after_money);
        properties.Add("task_condition", task_condition);
        properties.Add("jump_type", jump_type);

        Track(SensorsDataMgr.EventType.PAGE_EVENT, properties);
    }

    public void TrackScene(string page_name, string page_moudle, float coin_money = 0, float coin_after_money = 0, string task_condition = null, string jump_type = null)
    {
        // current_level comes from GameData.CurQuestionNumber at the moment of the call.
        TrackScene(page_name, page_moudle, Singleton<SessionHelper>.singleton.GameData.CurQuestionNumber, coin_money, coin_after_money, task_condition, jump_type);
    }

    public void TrackLogin(string login_step, string login_state = null)
    {
        var properties = new Dictionary<string, object>();
        properties.Add("login_step", login_step);
        // login_state is added even when null, so every login event carries both keys.
        properties.Add("login_state", login_state);

        Track(SensorsDataMgr.EventType.LOGIN_PROGRESS, properties);
    }

    public void TrackWithdraw(string crash_status, float total_withdraw_count, float with_draw_coin, float withdraw_money_num)
    {
        var properties = new Dictionary<string, object>();
        properties.Add("crash_status", crash_status);
        properties.Add("total_withdraw_count", total_withdraw_count);
        properties.Add("with_draw_coin", with_draw_coin);
        properties.Add("withdraw_money_num", withdraw_money_num);

        Track(SensorsDataMgr.EventType.WITHDRAW, properties);
    }
}
