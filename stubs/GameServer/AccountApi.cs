// Stand-in for the game's server: the HTTP account API (billing, leaderboard, store receipts) and avatar images.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using Loto.Data;

namespace GameServer
{
    public sealed class AccountApi
    {
        // IAPComponent's packs (store ids com.renverex.loto.<pack>): the amount and the currency.
        static readonly string[] packs = { "2000silver", "5500silver", "12000silver", "27000silver", "20gold", "55gold", "120gold", "270gold" };
        static readonly byte[] png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

        readonly HttpListener listener = new HttpListener();

        public int Port { get; private set; }

        public AccountApi(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "AccountApi" }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        Serve(ctx);
                    }
                    catch (Exception)
                    {
                        // The client went away mid-answer (a player stopped): nothing left to tell it.
                        ctx.Response.Abort();
                    }
                });
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            var res = ctx.Response;
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                byte[] body;
                if (path.StartsWith("/avatar/"))
                {
                    res.ContentType = "image/png";
                    body = png;
                }
                else
                {
                    string text = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    object answer;
                    using (var doc = JsonDocument.Parse(text))
                    {
                        lock (Accounts.Sync)
                        {
                            answer = Answer(path.TrimEnd('/'), doc.RootElement);
                        }
                    }
                    if (answer == null)
                    {
                        res.StatusCode = 404;
                        answer = new { status = "not found" };
                    }
                    res.ContentType = "application/json";
                    body = JsonSerializer.SerializeToUtf8Bytes(answer);
                }
                res.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                // The client's WWW reports an HTTP error through its error callback.
                res.StatusCode = 400;
                var body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { status = "error", msg = e.Message }));
                res.OutputStream.Write(body, 0, body.Length);
            }
            finally
            {
                res.Close();
            }
        }

        static string Str(JsonElement e, string name)
        {
            JsonElement v;
            return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : string.Empty;
        }

        static int Int(JsonElement e, string name, int otherwise)
        {
            JsonElement v;
            return e.TryGetProperty(name, out v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : otherwise;
        }

        static object Answer(string path, JsonElement req)
        {
            string cmd = Str(req, "cmd");
            switch (path)
            {
                case "/billing/loto":
                    switch (cmd)
                    {
                        case "init":
                            var a = Int(req, "acc_type", 0) == 2 && Str(req, "acc_id") != string.Empty
                                ? Accounts.BindVk(Str(req, "uid"), Str(req, "acc_id"), Str(req, "username"), Str(req, "avatar"))
                                : Accounts.ByUid(Str(req, "uid"));
                            return Info(a, cmd);
                        case "get_info":
                            return Info(Accounts.ByUid(Str(req, "uid")), cmd);
                        case "unbind":
                            Accounts.Unbind(Str(req, "uuid"));
                            return new { status = "OK", cmd };
                        case "get_bonus":
                            return Bonus(Accounts.ByUid(Str(req, "uid")));
                    }
                    return new { status = "unknown cmd", cmd };
                case "/lb/loto":
                    return Around(Accounts.ByUid(Str(req, "uid")), Math.Max(1, Int(req, "count", 10)));
                case "/store/receipt/loto":
                    return Receipt(Accounts.ByUid(Str(req, "uid")), req);
            }
            return null;
        }

        // The day the bonus is for; due when not yet taken today (the next day when taken yesterday, else day 0).
        static bool BonusDue(Account a, out int day)
        {
            var today = DateTime.UtcNow.Date;
            if (a.LastBonus == today)
            {
                day = a.BonusDay;
                return false;
            }
            day = a.LastBonus == today.AddDays(-1) ? Math.Min(a.BonusDay + 1, DailyBonus.silverCoinsCount.Length - 1) : 0;
            return true;
        }

        static object Info(Account a, string cmd)
        {
            int day;
            bool due = BonusDue(a, out day);
            return new
            {
                status = "OK", cmd, username = a.Name, balance = a.Silver, second_balance = a.Gold, ad_enable = !a.Paid,
                daily_bonus = due, daily_bonus_level = day, exp = a.Exp, exps = a.Exps, lvl = a.Level, avatar = a.Avatar
            };
        }

        static object Bonus(Account a)
        {
            int day;
            if (!BonusDue(a, out day))
            {
                return new { status = "already taken", cmd = "get_bonus" };
            }
            var done = Enumerable.Range(0, a.Items.Length).Where(a.Collected).ToArray();
            int silver = DailyBonus.silverCoinsCount[day] + done.Sum(c => DailyBonus.collectionsBonusSilver[c]);
            int gold = DailyBonus.goldCoinsCount[day] + done.Sum(c => DailyBonus.collectionsBonusGold[c]);
            a.Silver += silver;
            a.Gold += gold;
            a.BonusDay = day;
            a.LastBonus = DateTime.UtcNow.Date;
            return new
            {
                status = "OK", cmd = "get_bonus", reward = silver, reward_2 = gold, balance = a.Silver, second_balance = a.Gold,
                daily_bonus_level = day
            };
        }

        static object Row(Account a, int rank)
        {
            return new { username = a.Name, score = a.Score, avatar = a.Avatar, rank };
        }

        static object Around(Account a, int count)
        {
            var ranked = Accounts.Ranked();
            int me = ranked.IndexOf(a);
            int from = Math.Max(0, Math.Min(me - count / 2, ranked.Count - count));
            return new
            {
                status = "OK", cmd = "around", player = Row(a, me + 1),
                top = ranked.Take(3).Select((x, i) => Row(x, i + 1)).ToArray(),
                scores = ranked.Skip(from).Take(count).Select((x, i) => Row(x, from + i + 1)).ToArray()
            };
        }

        // Accepts a receipt whose payload's json names one of the game's packs. The real server would check the
        // signature against the store's key, confirm the order with the store and refuse a receipt used before.
        static object Receipt(Account a, JsonElement req)
        {
            JsonElement receipt;
            string product = string.Empty;
            if (req.TryGetProperty("receipt", out receipt) && Str(receipt, "json") != string.Empty)
            {
                using (var doc = JsonDocument.Parse(Str(receipt, "json")))
                {
                    product = Str(doc.RootElement, "productId");
                }
            }
            string pack = packs.FirstOrDefault(p => product == p || product == "com.renverex.loto." + p);
            if (pack == null)
            {
                return new { status = "invalid receipt", msg = "unknown product", cmd = "receipt" };
            }
            int amount = int.Parse(new string(pack.TakeWhile(char.IsDigit).ToArray()));
            if (pack.EndsWith("gold"))
            {
                a.Gold += amount;
            }
            else
            {
                a.Silver += amount;
            }
            a.Paid = true;
            return new { status = "OK", msg = string.Empty, cmd = "receipt", balance = a.Silver, s_balance = a.Gold };
        }
    }
}
