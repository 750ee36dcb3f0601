using System;

/// <summary>
/// 常量. The two server roots come from a setting (the environment variables GAME_SERVER_URL and
/// GAME_LOGIC_SERVER_URL); by default both are the server stand-in on this machine.
/// </summary>
public static class Consts
{
    // 中台服务器
    public static readonly string ZT_SERVER_URL = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://localhost:5080";
    // 逻辑服务器
    public static readonly string SERVER_LOGIC_URL = Environment.GetEnvironmentVariable("GAME_LOGIC_SERVER_URL") ?? ZT_SERVER_URL;

    public const string AppId = "dtwzq";
    public const string AES_KEY = "dtwzq_aes_key_16";

    // 开发用的登录信息 (SessionHelper.InitDev)
    public const string Token = "";
    public const int UserId = -1;

    // 金币对应的代币id
    public const int TokenID = 1;

    /// <summary>
    /// 游戏内的奖励位置id, as the server's coin rules list them
    /// </summary>
    public static class GAME_POST_IDS
    {
        public const string ANSWER_REWARD = "101";
        public const string DOUBLE_ANSWER_REWARD = "102";
        public const string ANSWER_CONTINUE_CORRECT_REWARD = "103";
        public const string DOUBLE_ANSWER_CONTINUE_CORRECT_REWARD = "104";
    }
}
