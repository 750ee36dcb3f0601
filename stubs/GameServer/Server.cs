// Stand-in for the game's server (platform and logic server), for running the game on this machine. Not the real server.
// Speaks the game's HttpUtils protocol over HttpListener; all state lives in memory and is lost when it stops.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Player
    {
        public int userId;
        public string code;
        public string token;
        public string nickName;
        public string avatarUrl;
        public float coin;
        public float historyTotalCoin;
        public float withdrawCoin;
        public int withdrawPrice;
        public int dayUseNum;
        public int totalUseNum;
        public string useDay;
        public Dictionary<string, string> status = new Dictionary<string, string>();
        public List<WithdrawRecord> withdrawals = new List<WithdrawRecord>();
        public List<string> videoStarts = new List<string>();
    }

    public class WithdrawRecord
    {
        public int withdrawId;
        public int levelId;
        public int totalPrice;
        public int payStatus;
        public string createdAt;
    }

    public class Server
    {
        static readonly string[] AesPaths =
        {
            "/api/syn/miniGame/user/wxLogin", "/api/syn/miniGame/coinRule/list", "/api/syn/miniGame/token/list",
            "/api/syn/miniGame/withdrawRule/list", "/updateGameStatus", "/queryGameStatus", "/obtainResource",
        };
        static readonly string[] TokenPaths =
        {
            "/api/syn/miniGame/user/info", "/api/syn/miniGame/account/coin/record",
            "/api/syn/miniGame/user/token/withdrawInfo", "/api/syn/miniGame/user/token/withdrawInfo/one",
            "/api/syn/miniGame/account/withdraw/apply", "/api/syn/miniGame/account/withdraw/apply/list",
            "/api/syn/miniGame/account/withdraw/info", "/api/syn/miniGame/video/record/start",
        };
        static readonly string[] Resources = { "task.json", "账号等级.json", "连对奖励.json" };

        // A 1x1 transparent PNG.
        static readonly byte[] BlankPng =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
            0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x06, 0x00, 0x00, 0x00, 0x1F, 0x15, 0xC4,
            0x89, 0x00, 0x00, 0x00, 0x0A, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0x00, 0x01, 0x00, 0x00,
            0x05, 0x00, 0x01, 0x0D, 0x0A, 0x2D, 0xB4, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44, 0xAE,
            0x42, 0x60, 0x82,
        };

        public readonly int SettingsPort;
        public readonly string AesKey;
        public readonly int TokenId;
        public readonly JArray CoinRules, TokenRules, WithdrawRules;

        readonly string dataDir;
        readonly object gate = new object();
        readonly List<Player> players = new List<Player>();
        int nextUserId = 10001;
        int nextWithdrawId = 1;

        public Server()
        {
            string baseDir = AppContext.BaseDirectory;
            dataDir = Path.Combine(baseDir, "data");
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(baseDir, "settings.json")));
            SettingsPort = (int)settings["port"];
            string envPort = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            if (!string.IsNullOrEmpty(envPort)) SettingsPort = int.Parse(envPort);
            AesKey = (string)settings["aesKey"];
            TokenId = (int)settings["tokenId"];
            CoinRules = JArray.Parse(File.ReadAllText(Path.Combine(dataDir, "coin_rules.json")));
            TokenRules = JArray.Parse(File.ReadAllText(Path.Combine(dataDir, "token_rules.json")));
            WithdrawRules = JArray.Parse(File.ReadAllText(Path.Combine(dataDir, "withdraw_rules.json")));
        }

        public int Start(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            var thread = new Thread(() => Serve(listener)) { IsBackground = true, Name = "GameServer" };
            thread.Start();
            return port;
        }

        public Player FindPlayerByCode(string wxCode)
        {
            lock (gate) return players.Find(p => p.code == wxCode);
        }

        void Serve(HttpListener l)
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch (Exception) { return; } // listener stopped
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string path = req.Url.AbsolutePath;
            int code = 0;
            try
            {
                if (req.HttpMethod == "GET" && path.StartsWith("/avatar/") && path.EndsWith(".png"))
                {
                    ctx.Response.ContentType = "image/png";
                    ctx.Response.OutputStream.Write(BlankPng, 0, BlankPng.Length);
                    ctx.Response.Close();
                    Console.WriteLine($"{req.HttpMethod} {path} png");
                    return;
                }
                var fields = ReadFields(req);
                JToken data = null;
                string msg = "success";
                lock (gate) code = Dispatch(path, req.Headers["key"], fields, req.Headers["Host"], ref data, ref msg);
                var body = new JObject { ["code"] = code, ["msg"] = msg, ["data"] = code == 0 ? data : null };
                WriteJson(ctx, body);
            }
            catch (Exception e)
            {
                code = 500;
                Console.WriteLine(e);
                try { WriteJson(ctx, new JObject { ["code"] = 500, ["msg"] = "服务器错误", ["data"] = null }); } catch (Exception) { }
            }
            Console.WriteLine($"{req.HttpMethod} {path} {code}");
        }

        static Dictionary<string, string> ReadFields(HttpListenerRequest req)
        {
            var fields = new Dictionary<string, string>();
            void Add(string text)
            {
                var parsed = HttpUtility.ParseQueryString(text, Encoding.UTF8);
                foreach (string k in parsed.AllKeys)
                    if (k != null) fields[k] = parsed[k];
            }
            Add(req.Url.Query.TrimStart('?'));
            if (req.HasEntityBody)
                using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) Add(reader.ReadToEnd());
            return fields;
        }

        static void WriteJson(HttpListenerContext ctx, JObject body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        // Runs under the lock. Returns the answer's code; sets data or msg.
        int Dispatch(string path, string key, Dictionary<string, string> f, string host, ref JToken data, ref string msg)
        {
            Player p = null;
            if (Array.IndexOf(AesPaths, path) >= 0)
            {
                if (key != AesKey) { msg = "密钥错误"; return 401; }
                if (path == "/updateGameStatus" || path == "/queryGameStatus")
                {
                    int.TryParse(Field(f, "userId"), out int uid);
                    p = players.Find(x => x.userId == uid);
                    if (p == null) { msg = "未知的用户"; return 403; }
                }
            }
            else if (Array.IndexOf(TokenPaths, path) >= 0)
            {
                p = players.Find(x => x.token == key);
                if (key == null || p == null) { msg = "未知的token"; return 402; }
                ResetDay(p);
            }
            else { msg = "未知的接口"; return 404; }

            switch (path)
            {
                case "/api/syn/miniGame/user/wxLogin":
                    string wxCode = Field(f, "code");
                    if (wxCode == "") { msg = "登录失败"; return 400; }
                    // Here the login code itself is the player's lasting identity: a code that was
                    // seen before logs in as the same player, and any other non-empty code creates
                    // a new one. WeChat's own login codes are single-use and short-lived, and a
                    // server is expected to exchange them with WeChat to learn who the user is; no
                    // such exchange happens here.
                    p = players.Find(x => x.code == wxCode);
                    if (p == null)
                    {
                        int id = nextUserId++;
                        p = new Player
                        {
                            userId = id, code = wxCode, token = Guid.NewGuid().ToString("N"), nickName = "玩家" + id,
                            avatarUrl = $"http://{host}/avatar/{id}.png", useDay = Today(),
                        };
                        players.Add(p);
                    }
                    data = UserInfo(p);
                    return 0;
                case "/api/syn/miniGame/user/info":
                    data = UserInfo(p);
                    return 0;
                case "/api/syn/miniGame/coinRule/list": data = CoinRules; return 0;
                case "/api/syn/miniGame/token/list": data = TokenRules; return 0;
                case "/api/syn/miniGame/withdrawRule/list": data = WithdrawRules; return 0;
                case "/api/syn/miniGame/account/coin/record":
                    float add = float.Parse(Field(f, "coinNum"), CultureInfo.InvariantCulture);
                    p.coin += add;
                    p.historyTotalCoin += add;
                    data = p.coin;
                    return 0;
                case "/api/syn/miniGame/user/token/withdrawInfo":
                    data = new JArray(WithdrawInfo(p));
                    return 0;
                case "/api/syn/miniGame/user/token/withdrawInfo/one":
                    data = WithdrawInfo(p);
                    return 0;
                case "/api/syn/miniGame/account/withdraw/apply":
                    return Apply(p, f, ref data, ref msg);
                case "/api/syn/miniGame/account/withdraw/apply/list":
                    data = new JArray(Enumerable.Reverse(p.withdrawals).Select(r => JObject.FromObject(r)));
                    return 0;
                case "/api/syn/miniGame/account/withdraw/info":
                    int.TryParse(Field(f, "withdrawId"), out int wid);
                    var rec = p.withdrawals.Find(r => r.withdrawId == wid);
                    if (rec == null) { msg = "未知的提现记录"; return 404; }
                    data = JObject.FromObject(rec);
                    return 0;
                case "/api/syn/miniGame/video/record/start":
                    p.videoStarts.Add(Field(f, "videoLogId"));
                    return 0;
                case "/updateGameStatus":
                    var update = JObject.Parse(Field(f, "data") == "" ? "{}" : Field(f, "data"));
                    foreach (var prop in update.Properties()) p.status[prop.Name] = (string)prop.Value;
                    data = StatusAnswer(p, p.status);
                    return 0;
                case "/queryGameStatus":
                    var keys = JArray.Parse(Field(f, "data") == "" ? "[]" : Field(f, "data")).Select(k => (string)k).ToList();
                    var map = keys.Count == 0 ? p.status
                        : p.status.Where(kv => keys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value);
                    data = StatusAnswer(p, map);
                    return 0;
                case "/obtainResource":
                    string resPath = Field(f, "resPath");
                    if (Array.IndexOf(Resources, resPath) < 0) { msg = "资源不存在"; return 404; }
                    byte[] bytes = File.ReadAllBytes(Path.Combine(dataDir, resPath));
                    data = new JObject { ["resPath"] = resPath, ["content"] = Convert.ToBase64String(bytes) };
                    return 0;
            }
            msg = "未知的接口";
            return 404;
        }

        int Apply(Player p, Dictionary<string, string> f, ref JToken data, ref string msg)
        {
            int.TryParse(Field(f, "levelId"), out int levelId);
            var tier = WithdrawRule()["withdrawLevelModelList"].FirstOrDefault(t => (int)t["levelId"] == levelId);
            if (tier == null) { msg = "未知的档位"; return 404; }
            double tierPrice = (double)tier["price"];
            int cents = (int)Math.Round(tierPrice * 100);
            if (Price(p) < cents) { msg = "余额不足"; return 501; }
            if (p.dayUseNum >= (int)tier["dayLimitNum"] || p.totalUseNum >= (int)tier["totalLimitNum"])
            {
                msg = "该档位提现次数已用完";
                return 502;
            }
            float cost = (float)(tierPrice * ExchangeCoin());
            p.coin -= cost;
            p.withdrawCoin += cost;
            p.withdrawPrice += cents;
            p.dayUseNum++;
            p.totalUseNum++;
            var rec = new WithdrawRecord
            {
                withdrawId = nextWithdrawId++, levelId = levelId, totalPrice = cents, payStatus = 0,
                createdAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            };
            p.withdrawals.Add(rec);
            data = rec.withdrawId;
            return 0;
        }

        JObject UserInfo(Player p) => new JObject
        {
            ["avatarUrl"] = p.avatarUrl, ["nickName"] = p.nickName, ["token"] = p.token,
            ["userId"] = p.userId, ["withdrawCoin"] = (int)p.withdrawCoin, ["withdrawPrice"] = p.withdrawPrice,
        };

        JObject WithdrawInfo(Player p)
        {
            var levelUse = new JObject();
            if (p.withdrawals.Count > 0)
                levelUse["0"] = new JObject { ["dayUseNum"] = p.dayUseNum, ["totalUseNum"] = p.totalUseNum };
            return new JObject
            {
                ["coin"] = p.coin, ["dayUseNum"] = p.dayUseNum, ["historyTotalCoin"] = p.historyTotalCoin,
                ["levelUseInfo"] = levelUse, ["price"] = Price(p), ["tokenId"] = TokenId,
                ["withdrawCoin"] = p.withdrawCoin, ["withdrawId"] = WithdrawRule()["withdrawId"],
                ["withdrawPrice"] = p.withdrawPrice,
            };
        }

        JObject StatusAnswer(Player p, Dictionary<string, string> map) => new JObject
        {
            ["tokenId"] = TokenId.ToString(CultureInfo.InvariantCulture),
            ["userId"] = p.userId.ToString(CultureInfo.InvariantCulture),
            ["data"] = JsonConvert.SerializeObject(map),
        };

        // Balance in cents.
        int Price(Player p) => (int)Math.Floor(p.coin * 100 / ExchangeCoin() + 1e-4);

        double ExchangeCoin() => (double)TokenRules.First(t => (int)t["tokenId"] == TokenId)["exchangeCoin"];

        JToken WithdrawRule() => WithdrawRules[0];

        static void ResetDay(Player p)
        {
            if (p.useDay == Today()) return;
            p.useDay = Today();
            p.dayUseNum = 0;
        }

        static string Today() => DateTime.Now.ToString("yyyy-MM-dd");

        static string Field(Dictionary<string, string> f, string name) => f.TryGetValue(name, out var v) && v != null ? v : "";
    }
}
