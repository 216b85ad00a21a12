// Stands in for the game's server: an HTTP server on 127.0.0.1 with in-memory stores, answering the routes the client's requests call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class LocalGameServer
	{
		private HttpListener mListener;
		private Thread mThread;
		private readonly DateTime mStarted = DateTime.UtcNow;
		private readonly Dictionary<string, JObject> mEntities = new Dictionary<string, JObject>();
		private readonly Dictionary<string, Dictionary<string, string>> mAliases = new Dictionary<string, Dictionary<string, string>>();
		private readonly Dictionary<string, string> mGeneratedIds = new Dictionary<string, string>();
		private readonly Dictionary<string, Dictionary<string, long>> mBoards = new Dictionary<string, Dictionary<string, long>>();
		private readonly Dictionary<string, HashSet<string>> mFriends = new Dictionary<string, HashSet<string>>();
		private readonly Dictionary<string, DateTime> mSessions = new Dictionary<string, DateTime>();
		private readonly List<string[]> mLog = new List<string[]>();
		private readonly List<JObject> mMessages = new List<JObject>();
		private readonly Dictionary<string, List<Notification>> mNotifications = new Dictionary<string, List<Notification>>();
		private readonly Dictionary<string, HashSet<string>> mIgnoredNotifications = new Dictionary<string, HashSet<string>>();
		private long mLastNotificationId;
		private readonly Dictionary<string, Dictionary<string, long>> mChallenges = new Dictionary<string, Dictionary<string, long>>();
		private readonly Dictionary<string, Dictionary<string, HashSet<string>>> mChallengeLinks = new Dictionary<string, Dictionary<string, HashSet<string>>>();

		private const int SessionTtlSeconds = 3600;

		public int Port { get; private set; }

		/// <summary>
		/// Binds 127.0.0.1 only. Port 0 takes the setting GAME_SERVER_PORT, else a free port.
		/// </summary>
		public void Start(int port = 0)
		{
			if (port == 0)
			{
				var setting = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
				port = string.IsNullOrEmpty(setting) ? FreePort() : int.Parse(setting);
			}
			mListener = new HttpListener();
			mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			mListener.Start();
			Port = port;
			mThread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			mThread.Start();
		}

		public void Stop()
		{
			if (mListener == null)
				return;
			mListener.Close();
			mListener = null;
		}

		private static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private void Loop()
		{
			var listener = mListener;
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				Handle(context);
			}
		}

		private class Refused : Exception
		{
			public readonly int Status;
			public Refused(int status, string message) : base(message) { Status = status; }
		}

		private void Handle(HttpListenerContext context)
		{
			int status = 200;
			JToken answer;
			try
			{
				var rq = context.Request;
				// The client sends GET without a body and POST with one; the real verb is in this header.
				var method = (rq.Headers["X-HTTP-Method-Override"] ?? rq.HttpMethod).ToUpperInvariant();
				var raw = rq.RawUrl;
				int q = raw.IndexOf('?');
				var segments = (q < 0 ? raw : raw.Substring(0, q)).Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Decode).ToArray();
				var query = new Dictionary<string, JToken>();
				foreach (var pair in (q < 0 ? "" : raw.Substring(q + 1)).Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = pair.IndexOf('=');
					query[Decode(eq < 0 ? pair : pair.Substring(0, eq))] = ParseOrString(eq < 0 ? "" : Decode(pair.Substring(eq + 1)));
				}
				string text;
				using (var reader = new StreamReader(rq.InputStream, Encoding.UTF8))
					text = reader.ReadToEnd();
				var body = string.IsNullOrWhiteSpace(text) ? new JObject() : Parse(text) as JObject;
				if (body == null)
					throw new Refused(400, "body is not a JSON object");
				answer = Route(method, segments, query, body, rq.Headers["apiKey"] ?? "");
			}
			catch (Refused ex)
			{
				status = ex.Status;
				answer = new JObject { ["error"] = ex.Message };
			}
			catch (Exception ex)
			{
				status = 400;
				answer = new JObject { ["error"] = ex.Message };
			}
			try
			{
				var bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
				context.Response.StatusCode = status;
				context.Response.ContentType = "application/json";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Path segments are escaped once by the client; an older URI builder may escape them twice.
		/// </summary>
		private static string Decode(string segment)
		{
			string previous;
			do
			{
				previous = segment;
				segment = Uri.UnescapeDataString(segment);
			}
			while (segment != previous && segment.Contains('%'));
			return segment;
		}

		private static JToken Parse(string json)
		{
			using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
				return JToken.ReadFrom(reader);
		}

		private static JToken ParseOrString(string text)
		{
			try
			{
				return Parse(text);
			}
			catch (JsonException)
			{
				return new JValue(text);
			}
		}

		private JToken Route(string method, string[] s, Dictionary<string, JToken> query, JObject body, string apiKey)
		{
			int n = s.Length;
			string area = n > 0 ? s[0] : "";
			string name = n > 1 ? s[1] : "";
			switch ((method, area, n, name))
			{
				case ("GET", "r", 2, "time"):
					return new JObject { ["time"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") };
				case ("GET", "r", 2, "status"):
					return new JObject { ["status"] = "ok", ["uptime"] = (long)(DateTime.UtcNow - mStarted).TotalSeconds, ["entities"] = mEntities.Count };
				case ("GET", "r", 3, "git") when s[2] == "version":
					return new JObject { ["version"] = typeof(LocalGameServer).Assembly.GetName().Version.ToString() };
				case ("GET", "r", 2, "config"):
					return new JObject { ["host"] = "127.0.0.1", ["port"] = Port };
				case ("GET", "r", 2, "session"):
					if (!mSessions.ContainsKey(apiKey) || (DateTime.UtcNow - mSessions[apiKey]).TotalSeconds >= SessionTtlSeconds)
						mSessions[apiKey] = DateTime.UtcNow;
					return new JObject { ["session"] = apiKey + ":" + mSessions[apiKey].Ticks, ["ttl"] = SessionTtlSeconds - (long)(DateTime.UtcNow - mSessions[apiKey]).TotalSeconds };
				case ("POST", "r", 2, "echo"):
					return body;
				case ("POST", "r", 4, _) when s[2] == "notify":
				case ("POST", "r", 5, "support"):
					body["path"] = new JArray(s.Skip(1));
					body.Remove("secretKey");
					mMessages.Add(body);
					return new JObject { ["queued"] = mMessages.Count };
				case ("POST", "r", 2, "receipt"):
				case ("POST", "store", 3, _) when s[2] == "receipt":
					// No purchase is ever paid here: the client reads valid:false as a refused receipt.
					return new JObject { ["valid"] = false };
				case ("POST", "r", 2, "data"):
					return TrySave(body);
				case ("PUT", "r", 2, "data"):
					var forced = Entity(body);
					mEntities[(string)forced["EntityId"]] = forced;
					return new JObject { ["entity"] = forced };
				case ("GET", "r", 3, "data"):
					bool strip = query.ContainsKey("strip") && (bool)query["strip"];
					var found = new JObject();
					foreach (var id in Parse(s[2]).Values<string>().Where(mEntities.ContainsKey))
					{
						var entity = (JObject)mEntities[id].DeepClone();
						if (strip)
							entity.Remove("Private");
						found[id] = entity;
					}
					return found;
				case ("DELETE", "r", 3, "data"):
					return new JObject { ["removed"] = mEntities.Remove(s[2]) };
				case ("GET", "r", 3, "diff"):
					var changed = new JObject();
					foreach (var known in (JObject)Parse(s[2]))
					{
						if (mEntities.TryGetValue(known.Key, out var current) && Version(current) != known.Value.Value<long>())
							changed[known.Key] = current;
					}
					return changed;
				case ("PUT", "r", 5, "alias"):
					AliasGroup(s[2])[s[3]] = s[4];
					return new JObject { ["alias"] = s[3], ["aliasOf"] = s[4] };
				case ("DELETE", "r", 4, "alias"):
					return new JObject { ["removed"] = AliasGroup(s[2]).Remove(s[3]) };
				case ("GET", "r", 4, "alias"):
					var aliases = new JObject();
					foreach (var alias in Parse(s[3]).Values<string>().Where(AliasGroup(s[2]).ContainsKey))
						aliases[alias] = AliasGroup(s[2])[alias];
					return new JObject { ["aliases"] = aliases };
				case ("GET", "r", 3, "idgenerator"):
					if (!mGeneratedIds.ContainsKey(s[2]))
						mGeneratedIds[s[2]] = (mGeneratedIds.Count + 1).ToString();
					return new JObject { ["id"] = mGeneratedIds[s[2]] };
				case ("PUT", "r", 4, "log"):
					mLog.Add(new[] { s[2], s[3] });
					return new JObject { ["logged"] = mLog.Count };
				case ("GET", "r", 2, "log"):
					return new JObject { ["log"] = string.Join("\n", mLog.Select(l => l[0] + " " + l[1])) };
				case ("GET", "r", 3, _) when s[2] == "log":
					var tags = Parse(s[1]).Values<string>().ToList();
					return new JObject { ["log"] = string.Join("\n", mLog.Where(l => tags.Any(t => l[0] == t || l[1].Contains(t))).Select(l => l[0] + " " + l[1])) };
				case (_, "leaderboard", _, _):
					return Leaderboard(method, s, query, body);
				case ("POST", "r", 3, "notification"):
					return SendNotification(s[2], body);
				case ("GET", "r", 4, "notification"):
					return new JObject { ["notifications"] = new JArray(Inbox(s[2], s[3], query.ContainsKey("since") ? query["since"].Value<long>() : 0L).Select(e => e.Json)) };
				case ("DELETE", "r", 5, "notification"):
					// Only the owner of a channel deletes from it; on a shared channel a user ignores.
					if (s[2] != s[3])
						throw new Refused(403, "notifications of " + s[3] + " can't be deleted by " + s[2]);
					var ids = Parse(s[4]).Values<string>().ToList();
					return new JObject { ["removed"] = Channel(s[3]).RemoveAll(e => ids.Contains((string)e.Json["Id"])) };
				case ("PUT", "r", 6, "notification") when s[4] == "ignore":
					var ignored = Ignored(s[2], s[3]);
					return new JObject { ["ignored"] = Parse(s[5]).Values<string>().Count(ignored.Add) };
				case (_, "challenge", _, _):
					return Challenge(method, s, body);
			}
			throw new Refused(404, "no route " + method + " /" + string.Join("/", s));
		}

		private static JObject Entity(JObject body)
		{
			var entity = body["entity"] as JObject;
			if (entity == null || string.IsNullOrEmpty((string)entity["EntityId"]))
				throw new Refused(400, "entity with an EntityId expected");
			return entity;
		}

		private static long Version(JObject entity)
		{
			var version = entity["Version"];
			// The client's save keeps its numbers as JSON text ("Version":"3").
			long parsed;
			if (version != null && version.Type == JTokenType.String && long.TryParse((string)version, out parsed))
				return parsed;
			return version != null && version.Type == JTokenType.Integer ? (long)version : 0L;
		}

		/// <summary>
		/// Saves only over the version the client last read; on success the stored version moves one up,
		/// as the client does on its side. Otherwise answers the stored entity.
		/// </summary>
		private JObject TrySave(JObject body)
		{
			var entity = Entity(body);
			var id = (string)entity["EntityId"];
			if (mEntities.TryGetValue(id, out var stored) && Version(stored) != Version(entity))
				return new JObject { ["saved"] = false, ["entity"] = stored };
			entity["Version"] = Version(entity) + 1;
			mEntities[id] = entity;
			return new JObject { ["saved"] = true, ["entity"] = entity };
		}

		private Dictionary<string, string> AliasGroup(string group)
		{
			if (!mAliases.ContainsKey(group))
				mAliases[group] = new Dictionary<string, string>();
			return mAliases[group];
		}

		private Dictionary<string, long> Board(string boardId)
		{
			if (!mBoards.ContainsKey(boardId))
				mBoards[boardId] = new Dictionary<string, long>();
			return mBoards[boardId];
		}

		private HashSet<string> Friends(string userId)
		{
			if (!mFriends.ContainsKey(userId))
				mFriends[userId] = new HashSet<string>();
			return mFriends[userId];
		}

		/// <summary>
		/// A user's board holds the user and their friends, best score first (lowest first when reversed).
		/// </summary>
		private List<KeyValuePair<string, long>> Ranked(string userId, string boardId, bool reverse)
		{
			var board = Board(boardId);
			var circle = Friends(userId).Append(userId).Where(board.ContainsKey).Distinct().Select(u => new KeyValuePair<string, long>(u, board[u]));
			var ordered = reverse ? circle.OrderBy(e => e.Value) : circle.OrderByDescending(e => e.Value);
			return ordered.ThenBy(e => e.Key, StringComparer.Ordinal).ToList();
		}

		private static JArray Flat(IEnumerable<KeyValuePair<string, long>> entries)
		{
			var data = new JArray();
			foreach (var entry in entries)
			{
				data.Add(entry.Key);
				data.Add(entry.Value);
			}
			return data;
		}

		/// <summary>
		/// Rank is 0-based, -1 when the user has no score; near is the entry just above, the one to beat.
		/// </summary>
		private JObject Near(string userId, string boardId, bool reverse)
		{
			var ranked = Ranked(userId, boardId, reverse);
			int rank = ranked.FindIndex(e => e.Key == userId);
			int near = rank < 0 ? ranked.Count - 1 : rank - 1;
			return new JObject
			{
				["rank"] = (long)rank,
				["score"] = rank < 0 ? 0L : ranked[rank].Value,
				["nearId"] = near < 0 ? "" : ranked[near].Key,
				["nearRank"] = (long)near,
				["nearScore"] = near < 0 ? 0L : ranked[near].Value
			};
		}

		/// <summary>
		/// Inclusive bounds; a negative one counts from the end, so 0..-1 is the whole board.
		/// </summary>
		private static IEnumerable<KeyValuePair<string, long>> RankRange(List<KeyValuePair<string, long>> ranked, string firstJson, string lastJson)
		{
			long first = Parse(firstJson).Value<long>(), last = Parse(lastJson).Value<long>();
			if (first < 0) first += ranked.Count;
			if (last < 0) last += ranked.Count;
			first = Math.Max(first, 0);
			last = Math.Min(last, ranked.Count - 1);
			return first > last ? ranked.Take(0) : ranked.Skip((int)first).Take((int)(last - first + 1));
		}

		private JToken Leaderboard(string method, string[] s, Dictionary<string, JToken> query, JObject body)
		{
			int n = s.Length;
			bool reverse = (query.ContainsKey("reverse") ? query["reverse"] : body["reverse"])?.Value<bool>() ?? false;
			if (method == "PUT" && n == 4)
			{
				string userId = s[1], boardId = s[2];
				long score = Parse(s[3]).Value<long>();
				foreach (var friend in (body["friendIds"] as JArray ?? new JArray()).Values<string>())
				{
					Friends(userId).Add(friend);
					Friends(friend).Add(userId);
				}
				var board = Board(boardId);
				if (!board.ContainsKey(userId) || (reverse ? score < board[userId] : score > board[userId]))
					board[userId] = score;
				return new JObject { ["score"] = board[userId], ["rank"] = (long)Ranked(userId, boardId, reverse).FindIndex(e => e.Key == userId) };
			}
			if (method == "GET" && n == 6 && s[3] == "ranks")
			{
				return new JObject { ["data"] = Flat(RankRange(Ranked(s[1], s[2], reverse), s[4], s[5])) };
			}
			if (method == "GET" && n == 6 && s[3] == "scores")
			{
				long a = Parse(s[4]).Value<long>(), b = Parse(s[5]).Value<long>();
				return new JObject { ["data"] = Flat(Ranked(s[1], s[2], reverse).Where(e => e.Value >= Math.Min(a, b) && e.Value <= Math.Max(a, b))) };
			}
			if (method == "GET" && n == 4 && s[2] == "near")
			{
				var nearMany = new JObject();
				foreach (var boardId in Parse(s[3]).Values<string>())
					nearMany[boardId] = Near(s[1], boardId, reverse);
				return nearMany;
			}
			if (method == "GET" && n == 4 && s[3] == "near")
				return Near(s[1], s[2], reverse);
			if (method == "DELETE" && n == 4)
			{
				var board = Board(s[2]);
				return new JObject { ["removed"] = Parse(s[3]).Values<string>().Count(board.Remove) };
			}
			throw new Refused(404, "no route " + method + " /" + string.Join("/", s));
		}
			private class Notification
		{
			public JObject Json;
			public DateTime Sent;
			public DateTime Expires;
		}

		private List<Notification> Channel(string targetId)
		{
			if (!mNotifications.ContainsKey(targetId))
				mNotifications[targetId] = new List<Notification>();
			return mNotifications[targetId];
		}

		private HashSet<string> Ignored(string userId, string targetId)
		{
			var key = userId + "\n" + targetId;
			if (!mIgnoredNotifications.ContainsKey(key))
				mIgnoredNotifications[key] = new HashSet<string>();
			return mIgnoredNotifications[key];
		}

		/// <summary>
		/// One notification per target channel; a ttl above 0 (seconds) lets it expire, and the content
		/// travels as a JSON string.
		/// </summary>
		private JObject SendNotification(string senderId, JObject body)
		{
			var targets = (body["targetIds"] as JArray ?? new JArray()).Values<string>().ToList();
			long ttl = body["ttl"]?.Value<long>() ?? 0L;
			var now = DateTime.UtcNow;
			foreach (var target in targets)
			{
				Channel(target).Add(new Notification
				{
					Json = new JObject
					{
						["Id"] = (++mLastNotificationId).ToString(),
						["Type1"] = (string)body["type1"] ?? "",
						["Type2"] = (string)body["type2"] ?? "",
						["Sender"] = senderId,
						["SentDate"] = now.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
						["Content"] = (body["content"] ?? new JObject()).ToString(Formatting.None)
					},
					Sent = now,
					Expires = ttl > 0 ? now.AddSeconds(ttl) : DateTime.MaxValue
				});
			}
			return new JObject { ["sent"] = targets.Count };
		}

		/// <summary>
		/// The channel's notifications that haven't expired, that this user hasn't ignored, sent after
		/// since (ticks; 0 for all).
		/// </summary>
		private IEnumerable<Notification> Inbox(string userId, string targetId, long since)
		{
			var now = DateTime.UtcNow;
			Channel(targetId).RemoveAll(e => e.Expires <= now);
			var ignored = Ignored(userId, targetId);
			return Channel(targetId).Where(e => e.Sent.Ticks > since && !ignored.Contains((string)e.Json["Id"])).ToList();
		}

		private Dictionary<string, HashSet<string>> ChallengeLinks(string boardId)
		{
			if (!mChallengeLinks.ContainsKey(boardId))
				mChallengeLinks[boardId] = new Dictionary<string, HashSet<string>>();
			return mChallengeLinks[boardId];
		}

		private HashSet<string> Challengers(string boardId, string userId)
		{
			var links = ChallengeLinks(boardId);
			if (!links.ContainsKey(userId))
				links[userId] = new HashSet<string>();
			return links[userId];
		}

		/// <summary>
		/// A challenge board holds the scores of the users a player challenged on it, the best first;
		/// removing its last player closes it.
		/// </summary>
		private JToken Challenge(string method, string[] s, JObject body)
		{
			int n = s.Length;
			if (n < 3)
				throw new Refused(404, "no route " + method + " /" + string.Join("/", s));
			string userId = s[1], boardId = s[2];
			if (method == "PUT" && n == 4 && !mChallenges.ContainsKey(boardId))
				mChallenges[boardId] = new Dictionary<string, long>();
			var board = mChallenges.ContainsKey(boardId) ? mChallenges[boardId] : new Dictionary<string, long>();
			if (method == "PUT" && n == 4)
			{
				long score = Parse(s[3]).Value<long>();
				foreach (var friend in (body["friendIds"] as JArray ?? new JArray()).Values<string>())
				{
					Challengers(boardId, userId).Add(friend);
					Challengers(boardId, friend).Add(userId);
				}
				if (!board.ContainsKey(userId) || score > board[userId])
					board[userId] = score;
				return new JObject { ["score"] = board[userId], ["rank"] = (long)ChallengeRanked(board, boardId, userId).FindIndex(e => e.Key == userId) };
			}
			if (method == "GET" && n == 6 && s[3] == "ranks")
				return new JObject { ["data"] = Flat(RankRange(ChallengeRanked(board, boardId, userId), s[4], s[5])) };
			if (method == "DELETE" && n == 4)
			{
				var removed = Parse(s[3]).Values<string>().ToList();
				var links = ChallengeLinks(boardId);
				foreach (var id in removed)
				{
					links.Remove(id);
					foreach (var challengers in links.Values)
						challengers.Remove(id);
				}
				int count = removed.Count(board.Remove);
				bool closed = board.Count == 0;
				if (closed && mChallenges.ContainsKey(boardId))
				{
					mChallenges.Remove(boardId);
					mChallengeLinks.Remove(boardId);
				}
				return new JObject { ["removed"] = count, ["closed"] = closed };
			}
			throw new Refused(404, "no route " + method + " /" + string.Join("/", s));
		}

		private List<KeyValuePair<string, long>> ChallengeRanked(Dictionary<string, long> board, string boardId, string userId)
		{
			return Challengers(boardId, userId).Append(userId).Where(board.ContainsKey).Distinct()
				.Select(u => new KeyValuePair<string, long>(u, board[u]))
				.OrderByDescending(e => e.Value).ThenBy(e => e.Key, StringComparer.Ordinal).ToList();
		}
	}
}
