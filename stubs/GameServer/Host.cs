// Stand-in for the game's server: an HTTP listener on this machine answering what RServer sends (date, login, config
// key-values, gift codes, the world boss's events, scores, leaderboard and rewards) from its own config file, keeping its
// players, scores, claims and used codes in a JSON file in its data folder.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using ralderix;

namespace GameServer
{
    /// <summary>
    /// A request is a form POST to {base}/{route}/{in}/{out}: with in=1 each field's name and value come through the game's
    /// GameEncryption, with out=1 the reply goes back through it. A refusal answers {"result":"error"}. The config is read
    /// on every request, so an edit (a date shift, a new code) applies at once.
    /// </summary>
    public class Host : IDisposable
    {
        private const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

        /// <summary>The server's own clock, before the config's shift: the game's server keeps its times at UTC+7.</summary>
        public static DateTime clock { get { return DateTime.UtcNow.AddHours(7); } }

        // RServer's key.
        private static readonly GameEncryption sEncryption = new GameEncryption(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 });
        private static readonly JsonSerializerOptions sJson = new JsonSerializerOptions { IncludeFields = true };

        private readonly HttpListener mListener = new HttpListener();
        private readonly string mConfigPath;
        private readonly string mStorePath;
        private readonly object mLock = new object();

        private Host(int pPort, string pConfigPath, string pDataFolder)
        {
            mConfigPath = Path.GetFullPath(pConfigPath);
            Directory.CreateDirectory(pDataFolder);
            mStorePath = Path.Combine(Path.GetFullPath(pDataFolder), "store.json");
            mListener.Prefixes.Add("http://127.0.0.1:" + pPort + "/");
        }

        /// <summary>Listens on 127.0.0.1:pPort until disposed.</summary>
        public static Host start(int pPort, string pConfigPath, string pDataFolder)
        {
            Host host = new Host(pPort, pConfigPath, pDataFolder);
            host.mListener.Start();
            Task.Run(host.listen);
            return host;
        }

        public void Dispose()
        {
            mListener.Close();
        }

        private async Task listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await mListener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                lock (mLock)
                {
                    answer(context);
                }
            }
        }

        private void answer(HttpListenerContext pContext)
        {
            List<string> segments = pContext.Request.Url.AbsolutePath.Trim('/').Split('/').ToList();
            bool encryptIn = false;
            bool encryptOut = false;
            int count = segments.Count;
            if (count >= 2 && isFlag(segments[count - 2]) && isFlag(segments[count - 1]))
            {
                encryptIn = segments[count - 2] == "1";
                encryptOut = segments[count - 1] == "1";
                segments.RemoveRange(count - 2, 2);
            }
            string path = string.Join("/", segments);

            string body = new StreamReader(pContext.Request.InputStream, Encoding.UTF8).ReadToEnd();
            Dictionary<string, string> fields = new Dictionary<string, string>();

            int status = 200;
            string text;
            try
            {
                fields = readForm(HttpUtility.ParseQueryString(body), encryptIn);
                text = reply(path, fields);
                if (text == null)
                {
                    status = 404;
                    text = "not found";
                }
            }
            catch (RefusedException ex)
            {
                text = JsonSerializer.Serialize(new { result = "error", message = ex.Message });
            }
            catch (Exception ex)
            {
                // A field or config entry it can't read.
                status = 500;
                text = ex.Message;
            }
            Console.WriteLine("game server: " + path + " " + string.Join(", ", fields.Select(f => f.Key + "=" + f.Value)) + " -> " + status + " " + text);
            if (encryptOut && status == 200)
            {
                text = sEncryption.encryptValue(text);
            }

            byte[] bytes = Encoding.UTF8.GetBytes(text);
            pContext.Response.StatusCode = status;
            pContext.Response.ContentType = "text/plain; charset=utf-8";
            pContext.Response.OutputStream.Write(bytes, 0, bytes.Length);
            pContext.Response.Close();
        }

        private static bool isFlag(string pSegment)
        {
            return pSegment == "0" || pSegment == "1";
        }

        /// <summary>A request with no fields carries the single field key=value in plain text.</summary>
        private static Dictionary<string, string> readForm(NameValueCollection pForm, bool pEncrypted)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            bool placeholder = pForm.Count == 1 && pForm["key"] == "value";
            foreach (string key in pForm.AllKeys)
            {
                if (key == null || placeholder) continue;
                string value = pForm[key];
                fields[pEncrypted ? sEncryption.decryptValue(key) : key] = pEncrypted ? sEncryption.decryptValue(value) : value;
            }
            return fields;
        }

        /// <summary>The reply text for a route, null for one the server doesn't have.</summary>
        private string reply(string pPath, Dictionary<string, string> pFields)
        {
            Config config = JsonSerializer.Deserialize<Config>(File.ReadAllText(mConfigPath), sJson);
            DateTime now = clock.AddDays(config.dateShiftDays);
            switch (route(pPath))
            {
                case "index":
                    // The game reads any JSON reply as connected.
                    return "[]";
                case "index/getdate":
                    return now.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
                case "index/getConfigKeyValues":
                    return json(config.keys.Select(k => new { key = k.Key, value = k.Value }));
                case "player/autologin":
                    return autologin(pFields);
                case "player/useGiftCode":
                    return useGiftCode(config, pFields);
                case "event_world_boss/getCurrentEvent":
                    return eventReply(currentEvent(config, now));
                case "event_world_boss/getEvent":
                    return eventReply(config.worldBossEvents.FirstOrDefault(e => e.id_event == number(pFields, "eventId")));
                case "event_world_boss/postScore":
                    return postScore(config, now, pFields);
                case "event_world_boss/getLeaderboardTop":
                case "event_world_boss/getLeaderboardAround":
                case "event_world_boss/getLeaderboardPlayer":
                    return leaderboard(route(pPath), config, pFields);
                case "event_world_boss/getReward":
                    return json(rewardsOf(config, loadStore(), number(pFields, "eventId"), number(pFields, "playerId")));
                case "event_world_boss/claimReward":
                    return claimReward(config, now, pFields);
                case "event_world_boss/getAllRewards":
                    return json(config.rewardGroups.SelectMany(g => g.rewards.Select(r => rewardRow(g, r))));
                default:
                    return null;
            }
        }

        private static readonly string[] ROUTES = {
            "index", "index/getdate", "index/getConfigKeyValues", "player/autologin", "player/useGiftCode",
            "event_world_boss/getCurrentEvent", "event_world_boss/getEvent", "event_world_boss/postScore",
            "event_world_boss/getLeaderboardTop", "event_world_boss/getLeaderboardAround", "event_world_boss/getLeaderboardPlayer",
            "event_world_boss/getReward", "event_world_boss/claimReward", "event_world_boss/getAllRewards"
        };

        /// <summary>The route a path ends with, whatever base path the game's URL has before it.</summary>
        private static string route(string pPath)
        {
            return ROUTES.FirstOrDefault(r => pPath == r || pPath.EndsWith("/" + r)) ?? string.Empty;
        }

        /// <summary>The same id for the same sign-in id every time; a new one gets the next id.</summary>
        private string autologin(Dictionary<string, string> pFields)
        {
            string serviceId = text(pFields, "playServiceId");
            if (serviceId.Length == 0) throw new RefusedException("no playServiceId");
            Store store = loadStore();
            Player player = store.players.FirstOrDefault(p => p.playServiceId == serviceId);
            if (player == null)
            {
                player = new Player { id_player = store.players.Count == 0 ? 1 : store.players.Max(p => p.id_player) + 1, playServiceId = serviceId };
                store.players.Add(player);
            }
            player.displayName = text(pFields, "displayName");
            player.email = text(pFields, "email");
            player.platform = text(pFields, "platform");
            saveStore(store);
            return json(new[] { new { player.id_player } });
        }

        /// <summary>A code from the config, once per player.</summary>
        private string useGiftCode(Config pConfig, Dictionary<string, string> pFields)
        {
            string code = text(pFields, "giftCode");
            Store store = loadStore();
            Player player = playerOf(store, pFields);
            GiftCode gift = pConfig.giftCodes.FirstOrDefault(g => g.code == code);
            if (gift == null) throw new RefusedException("unknown code");
            if (store.usedCodes.Any(u => u.code == code && u.playerId == player.id_player)) throw new RefusedException("code already used");
            store.usedCodes.Add(new UsedCode { code = code, playerId = player.id_player });
            saveStore(store);
            return json(new[] { new { gift.reward_type, gift.reward_id, gift.reward_amount } });
        }

        /// <summary>The event running now, else the next to start, else the last to end.</summary>
        private static WBEvent currentEvent(Config pConfig, DateTime pNow)
        {
            List<WBEvent> events = pConfig.worldBossEvents;
            return events.FirstOrDefault(e => date(e.date_start) <= pNow && pNow < date(e.date_end))
                ?? events.Where(e => date(e.date_start) > pNow).OrderBy(e => date(e.date_start)).FirstOrDefault()
                ?? events.OrderByDescending(e => date(e.date_end)).FirstOrDefault();
        }

        private string eventReply(WBEvent pEvent)
        {
            if (pEvent == null) return "[]";
            int players = ranking(loadStore(), pEvent.id_event).Count;
            return json(new[] { new { pEvent.id_event, pEvent.date_start, pEvent.date_end, total_player = players, pEvent.id_event_group } });
        }

        /// <summary>While the event runs; the player's best score stands. Replies the player's row.</summary>
        private string postScore(Config pConfig, DateTime pNow, Dictionary<string, string> pFields)
        {
            WBEvent wbEvent = eventOf(pConfig, pFields);
            if (pNow < date(wbEvent.date_start) || pNow >= date(wbEvent.date_end)) throw new RefusedException("the event is not running");
            Store store = loadStore();
            Player player = playerOf(store, pFields);
            Score posted = new Score
            {
                eventId = wbEvent.id_event,
                playerId = player.id_player,
                score_readable = double.Parse(text(pFields, "scoreReadable"), NumberStyles.Float, CultureInfo.InvariantCulture),
                score_pow = number(pFields, "scorePow")
            };
            Score best = store.scores.FirstOrDefault(s => s.eventId == posted.eventId && s.playerId == posted.playerId);
            if (best == null)
            {
                store.scores.Add(posted);
            }
            else if (magnitude(posted) > magnitude(best))
            {
                best.score_readable = posted.score_readable;
                best.score_pow = posted.score_pow;
            }
            saveStore(store);
            return json(rows(pConfig, store, wbEvent.id_event).Where(r => r.playerId == player.id_player).Select(r => r.row));
        }

        /// <summary>Top: the first `total` rows; around: `total` rows with the player about the middle; player: the player's row.</summary>
        private string leaderboard(string pRoute, Config pConfig, Dictionary<string, string> pFields)
        {
            int eventId = number(pFields, "eventId");
            int playerId = number(pFields, "playerId");
            int total = number(pFields, "total");
            List<(int playerId, object row)> all = rows(pConfig, loadStore(), eventId);
            int index = all.FindIndex(r => r.playerId == playerId);
            IEnumerable<(int playerId, object row)> picked;
            if (pRoute.EndsWith("Player"))
            {
                picked = all.Where(r => r.playerId == playerId);
            }
            else if (pRoute.EndsWith("Around"))
            {
                int first = Math.Max(0, Math.Min((index < 0 ? all.Count : index) - total / 2, all.Count - total));
                picked = all.Skip(first).Take(total);
            }
            else
            {
                picked = all.Take(total);
            }
            return json(picked.Select(r => r.row));
        }

        /// <summary>After the event, once, the rewards of the player's rank.</summary>
        private string claimReward(Config pConfig, DateTime pNow, Dictionary<string, string> pFields)
        {
            WBEvent wbEvent = eventOf(pConfig, pFields);
            if (pNow < date(wbEvent.date_end)) throw new RefusedException("the event has not ended");
            Store store = loadStore();
            Player player = playerOf(store, pFields);
            if (store.claims.Any(c => c.eventId == wbEvent.id_event && c.playerId == player.id_player)) throw new RefusedException("already claimed");
            List<object> rewards = rewardsOf(pConfig, store, wbEvent.id_event, player.id_player);
            if (rewards.Count == 0) throw new RefusedException("no reward for this rank");
            store.claims.Add(new Claim { eventId = wbEvent.id_event, playerId = player.id_player });
            saveStore(store);
            return json(rewards);
        }

        private static List<object> rewardsOf(Config pConfig, Store pStore, int pEventId, int pPlayerId)
        {
            int rank = ranking(pStore, pEventId).FindIndex(s => s.playerId == pPlayerId) + 1;
            RewardGroup group = groupOf(pConfig, rank);
            return group == null ? new List<object>() : group.rewards.Select(r => rewardRow(group, r)).ToList();
        }

        private static object rewardRow(RewardGroup pGroup, Reward pReward)
        {
            return new { pGroup.id_reward_group, pReward.reward_type, pReward.reward_id, pReward.reward_amount };
        }

        /// <summary>An event's scores, best first; equal scores keep the order they were first posted in.</summary>
        private static List<Score> ranking(Store pStore, int pEventId)
        {
            return pStore.scores.Where(s => s.eventId == pEventId).OrderByDescending(magnitude).ToList();
        }

        private static List<(int playerId, object row)> rows(Config pConfig, Store pStore, int pEventId)
        {
            return ranking(pStore, pEventId).Select((s, i) =>
            {
                int rank = i + 1;
                RewardGroup group = groupOf(pConfig, rank);
                bool claimed = pStore.claims.Any(c => c.eventId == pEventId && c.playerId == s.playerId);
                object row = new
                {
                    rank,
                    displayName = pStore.players.First(p => p.id_player == s.playerId).displayName,
                    s.score_readable,
                    s.score_pow,
                    id_reward_group = group == null ? 0 : group.id_reward_group,
                    claim_status = claimed ? 2 : group == null ? 0 : 1
                };
                return (s.playerId, row);
            }).ToList();
        }

        private static RewardGroup groupOf(Config pConfig, int pRank)
        {
            return pConfig.rewardGroups.FirstOrDefault(g => pRank >= g.rank_from && pRank <= g.rank_to);
        }

        /// <summary>log10 of readable * 10^pow, the order of BigNumberAlpha values.</summary>
        private static double magnitude(Score pScore)
        {
            return pScore.score_readable > 0 ? pScore.score_pow + Math.Log10(pScore.score_readable) : double.NegativeInfinity;
        }

        private static WBEvent eventOf(Config pConfig, Dictionary<string, string> pFields)
        {
            int eventId = number(pFields, "eventId");
            return pConfig.worldBossEvents.FirstOrDefault(e => e.id_event == eventId) ?? throw new RefusedException("unknown event");
        }

        private static Player playerOf(Store pStore, Dictionary<string, string> pFields)
        {
            int playerId = number(pFields, "playerId");
            return pStore.players.FirstOrDefault(p => p.id_player == playerId) ?? throw new RefusedException("unknown player");
        }

        private static string text(Dictionary<string, string> pFields, string pName)
        {
            return pFields.TryGetValue(pName, out string value) ? value : string.Empty;
        }

        private static int number(Dictionary<string, string> pFields, string pName)
        {
            return int.TryParse(text(pFields, pName), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : 0;
        }

        private static DateTime date(string pText)
        {
            return DateTime.Parse(pText, CultureInfo.InvariantCulture);
        }

        private static string json(object pValue)
        {
            return JsonSerializer.Serialize(pValue, sJson);
        }

        private Store loadStore()
        {
            return File.Exists(mStorePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(mStorePath), sJson) : new Store();
        }

        private void saveStore(Store pStore)
        {
            File.WriteAllText(mStorePath, JsonSerializer.Serialize(pStore, new JsonSerializerOptions(sJson) { WriteIndented = true }));
        }

        private class RefusedException : Exception
        {
            public RefusedException(string pMessage) : base(pMessage) { }
        }

        // The config file.
        private class Config
        {
            public double dateShiftDays;
            public Dictionary<string, string> keys = new Dictionary<string, string>();
            public List<GiftCode> giftCodes = new List<GiftCode>();
            public List<WBEvent> worldBossEvents = new List<WBEvent>();
            public List<RewardGroup> rewardGroups = new List<RewardGroup>();
        }

        private class Reward
        {
            public int reward_type;
            public int reward_id;
            public float reward_amount;
        }

        private class GiftCode : Reward
        {
            public string code;
        }

        private class WBEvent
        {
            public int id_event;
            public string date_start;
            public string date_end;
            public int id_event_group;
        }

        private class RewardGroup
        {
            public int id_reward_group;
            public int rank_from;
            public int rank_to;
            public List<Reward> rewards = new List<Reward>();
        }

        // The store file.
        private class Store
        {
            public List<Player> players = new List<Player>();
            public List<Score> scores = new List<Score>();
            public List<Claim> claims = new List<Claim>();
            public List<UsedCode> usedCodes = new List<UsedCode>();
        }

        private class Player
        {
            public int id_player;
            public string playServiceId;
            public string displayName;
            public string email;
            public string platform;
        }

        private class Score
        {
            public int eventId;
            public int playerId;
            public double score_readable;
            public int score_pow;
        }

        private class Claim
        {
            public int eventId;
            public int playerId;
        }

        private class UsedCode
        {
            public string code;
            public int playerId;
        }
    }
}
