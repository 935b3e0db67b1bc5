// Stand-in for the game's server: its state (players, alliances, replays, galaxy maps) and the commands of the protocol
// described at the top of src/WebSocketSystem.cs. The client computes the game's rules and sends patches; this keeps them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	// A refused command or request: the reply carries the code as "error".
	class Refused : Exception
	{
		public readonly int Code;

		public Refused(int code)
		{
			Code = code;
		}
	}

	// What a command answers: the lists stored into the client's dataList and its result.
	class Reply
	{
		public readonly JsonObject lists = new JsonObject();
		public JsonNode result = new JsonObject();

		public void List(int index, JsonNode value)
		{
			lists[index.ToString()] = value;
		}
	}

	partial class Game
	{
		// Error codes: not allowed, no such thing, not enough to pay, a receipt that cannot be verified; 26 a banned
		// word in a name (LoginSystem shows its own message for it).
		const int NOT_ALLOWED = 1;
		const int NOT_FOUND = 2;
		const int NOT_ENOUGH = 3;
		const int UNVERIFIED = 4;
		const int BANNED_WORD = 26;

		class Account
		{
			public string hash;
			// Issued by /login, each good for one socket sign-in.
			public readonly HashSet<string> tokens = new HashSet<string>();
			public string fbId;
		}

		delegate void Command(Session session, JsonObject doc, JsonObject p, Reply r);

		readonly object sync = new object();
		readonly Random random = new Random();
		readonly JsonArray structures, skills, paidItems, npcs;
		readonly JsonObject settings, rules, newPlayer, noise;
		readonly Dictionary<string, Command> commands;

		readonly Dictionary<string, JsonObject> players = new Dictionary<string, JsonObject>();
		readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
		readonly Dictionary<string, Session> online = new Dictionary<string, Session>();

		public Game(string dataFolder)
		{
			structures = load(dataFolder, "Structures.json").AsArray();
			skills = load(dataFolder, "Skills.json").AsArray();
			paidItems = load(dataFolder, "PaidItems.json").AsArray();
			npcs = load(dataFolder, "Npcs.json").AsArray();
			settings = load(dataFolder, "Settings.json").AsObject();
			rules = load(dataFolder, "Rules.json").AsObject();
			newPlayer = load(dataFolder, "NewPlayer.json").AsObject();
			noise = load(dataFolder, "Noise.json").AsObject();
			Command patch = (s, doc, p, r) => patchAndAnswer(doc, p, r);
			commands = new Dictionary<string, Command> {
				{ "errorReport", (s, doc, p, r) => { } },
				{ "beginConstruction", patch }, { "beginConstructionWithInstantCompletion", patch }, { "instantConstruction", patch },
				{ "cancelConstruction", patch }, { "instantRepairs", patch }, { "setResearch", patch }, { "setResearchWithInstant", patch },
				{ "instantResearch", patch }, { "cancelResearch", patch }, { "updateExp", patch }, { "removeStructureDamages", patch },
				{ "saveTutorial", patch }, { "clearMapArea", patch }, { "setDispatchOperation", patch }, { "collectDispatchReward", patch },
				{ "saveSNSRewards", patch }, { "vipShorten", patch }, { "claimMonthlyPassReward", claimMonthlyPassReward },
				{ "moveStructure", patch }, { "collectResource", patch },
				{ "collectElement", patch }, { "instantElementGeneration", patch }, { "cancelElementGeneration", patch }, { "beginAttack", patch },
				{ "validateReceiptWithAddItem", (s, doc, p, r) => { throw new Refused(UNVERIFIED); } },
				{ "buyPaidItemDebug", (s, doc, p, r) => { throw new Refused(NOT_ALLOWED); } },
				{ "canBuyQuartz", canBuyQuartz }, { "buyQuartz", buyQuartz }, { "beginElemenetGeneration", beginElementGeneration },
				{ "collectAchievement", collectAchievement }, { "fbConnected", fbConnected }, { "claimTAReward", claimTAReward },
			};
			addBattleCommands();
			addAllianceCommands();
			addTitanCommands(dataFolder);
		}

		static JsonNode load(string folder, string name)
		{
			return JsonNode.Parse(File.ReadAllText(Path.Combine(folder, name)));
		}

		//=== values ===

		static int num(JsonNode node)
		{
			JsonValue value = node as JsonValue;
			if (value == null) return 0;
			int i;
			double d;
			string s;
			bool b;
			if (value.TryGetValue(out i)) return i;
			if (value.TryGetValue(out d)) return (int)d;
			if (value.TryGetValue(out s) && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (int)d;
			if (value.TryGetValue(out b)) return b ? 1 : 0;
			return 0;
		}

		static string str(JsonNode node)
		{
			string s;
			if (node == null) return string.Empty;
			return node is JsonValue && node.AsValue().TryGetValue(out s) ? s : node.ToJsonString();
		}

		static bool flag(JsonNode node)
		{
			return str(node) == "true" || num(node) != 0;
		}

		static JsonNode copy(JsonNode node)
		{
			return node == null ? null : node.DeepClone();
		}

		static string format(DateTime time)
		{
			return time.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
		}

		static string now()
		{
			return format(DateTime.UtcNow);
		}

		static DateTime date(JsonNode node)
		{
			string text = str(node);
			if (text == string.Empty) return DateTime.MinValue;
			return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		}

		static string newId()
		{
			return Guid.NewGuid().ToString("N").Substring(0, 24);
		}

		static JsonObject entryOf(JsonObject doc, string _id)
		{
			return doc["layout"].AsArray().Select(e => e.AsObject()).FirstOrDefault(e => str(e["_id"]) == _id);
		}

		static JsonObject entryWithId(JsonObject doc, int id)
		{
			return doc["layout"].AsArray().Select(e => e.AsObject()).FirstOrDefault(e => num(e["id"]) == id);
		}

		static void add(JsonObject doc, string field, int amount)
		{
			int value = num(doc[field]) + amount;
			if (value < 0) throw new Refused(NOT_ENOUGH);
			doc[field] = value;
		}

		JsonObject player(string _id)
		{
			JsonObject doc;
			if (!players.TryGetValue(_id, out doc)) throw new Refused(NOT_FOUND);
			return doc;
		}

		// The aid ships defending the player (list 20), without those whose stay has ended.
		static JsonArray aidOf(JsonObject doc)
		{
			JsonArray aid = doc["aliment"].AsArray();
			foreach (JsonNode ship in aid.Where(a => date(a["limitDate"]) <= DateTime.UtcNow).ToList()) aid.Remove(ship);
			return aid;
		}

		// The player's document as list 1 holds it.
		static JsonArray playerList(JsonObject doc)
		{
			aidOf(doc);
			return new JsonArray(doc.DeepClone());
		}

		void push(string playerId, JsonObject lists, string cmd = "lists", JsonNode result = null)
		{
			Session session;
			if (!online.TryGetValue(playerId, out session)) return;
			JsonObject message = new JsonObject { ["seq"] = 0, ["cmd"] = cmd, ["lists"] = lists };
			if (result != null) message["result"] = result;
			session.Send(message.ToJsonString());
		}

		JsonObject named(IEnumerable<JsonObject> docs, JsonObject p)
		{
			string name = str(p["name"]);
			JsonArray found = new JsonArray();
			foreach (JsonObject doc in docs.Where(d => str(d["name"]).IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)) {
				found.Add(new JsonObject { ["_id"] = copy(doc["_id"]), ["name"] = copy(doc["name"]) });
			}
			return new JsonObject { ["players"] = found };
		}

		//=== HTTP: LoginSystem ===

		public JsonObject Http(string path, JsonObject q, string socketAddress)
		{
			lock (sync) {
				try {
					switch (path) {
					case "/checkVersion": return checkVersion(q);
					case "/createPlayer": return createPlayer(q);
					case "/login": return login(q, socketAddress);
					case "/fbLogin": return fbLogin(q);
					case "/getPlayersByName": return named(players.Values, q);
					case "/getNPCsByName": return named(npcs.Select(n => n.AsObject()), q);
					case "/getTitanAreasByName": return named(titan["titans"].AsArray().SelectMany(t => t["areas"].AsArray()).Select(a => a.AsObject()), q);
					}
					return null;
				} catch (Refused e) {
					return new JsonObject { ["error"] = e.Code };
				} finally {
					save();
				}
			}
		}

		JsonObject checkVersion(JsonObject q)
		{
			Version version;
			if (Version.TryParse(str(q["version"]), out version) && version >= Version.Parse(str(rules["minVersion"]))) {
				return new JsonObject { ["valid"] = 1 };
			}
			return new JsonObject { ["update"] = copy(rules["storeUrl"]) };
		}

		// A new base: the template's structures built now, each layout entry with its own _id.
		JsonObject createPlayer(JsonObject q)
		{
			string name = str(q["name"]).Trim();
			if (name == string.Empty) throw new Refused(NOT_ALLOWED);
			foreach (JsonNode word in rules["bannedWords"].AsArray()) {
				if (name.IndexOf(str(word), StringComparison.OrdinalIgnoreCase) >= 0) throw new Refused(BANNED_WORD);
			}
			JsonObject doc = newPlayer.DeepClone().AsObject();
			string _id = newId();
			doc["_id"] = _id;
			doc["name"] = name;
			foreach (JsonObject entry in doc["layout"].AsArray()) {
				entry["_id"] = newId();
				entry["built"] = now();
				entry["updated"] = now();
				entry["buildExp"] = 0;
				entry["locked"] = entry["locked"]?.DeepClone() ?? 0;
			}
			players[_id] = doc;
			Account account = new Account { hash = Guid.NewGuid().ToString("N") };
			accounts[_id] = account;
			return new JsonObject { ["_id"] = _id, ["hash"] = account.hash };
		}

		// The debug panel signs a found player in with LoginSystem.createHash(_id), blank in the client: taken too.
		Account signIn(string _id, string hash)
		{
			Account account;
			if (!accounts.TryGetValue(_id, out account) || (account.hash != hash && hash != string.Empty)) throw new Refused(NOT_FOUND);
			return account;
		}

		JsonObject login(JsonObject q, string socketAddress)
		{
			Account account = signIn(str(q["_id"]), str(q["hash"]));
			string token = Guid.NewGuid().ToString("N");
			account.tokens.Add(token);
			return new JsonObject { ["ws"] = socketAddress, ["token"] = token, ["time"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture) };
		}

		JsonObject fbLogin(JsonObject q)
		{
			string fbId = str(q["fb_id"]);
			foreach (KeyValuePair<string, Account> linked in accounts.Where(a => fbId != string.Empty && a.Value.fbId == fbId)) {
				return new JsonObject { ["_id"] = linked.Key, ["hash"] = linked.Value.hash };
			}
			return new JsonObject { ["_id"] = string.Empty, ["hash"] = string.Empty };
		}

		//=== the socket ===

		public string Receive(Session session, string text)
		{
			JsonObject message = JsonNode.Parse(text).AsObject();
			string cmd = str(message["cmd"]);
			JsonObject p = message["params"] as JsonObject ?? new JsonObject();
			JsonObject reply = new JsonObject { ["seq"] = num(message["seq"]), ["cmd"] = cmd };
			lock (sync) {
				try {
					Reply r = new Reply();
					Command command;
					if (cmd == "login") {
						socketLogin(session, p, r);
					} else if (session.playerId == null || !commands.TryGetValue(cmd, out command)) {
						throw new Refused(NOT_ALLOWED);
					} else {
						command(session, players[session.playerId], p, r);
					}
					if (r.lists.Count > 0) reply["lists"] = r.lists;
					reply["result"] = r.result;
				} catch (Refused e) {
					reply["error"] = e.Code;
				} catch (Exception e) {
					Console.Error.WriteLine(cmd + ": " + e);
					reply["error"] = NOT_ALLOWED;
				}
				save();
				return reply.ToJsonString();
			}
		}

		public void Left(Session session)
		{
			lock (sync) {
				Session current;
				if (session.playerId != null && online.TryGetValue(session.playerId, out current) && current == session) online.Remove(session.playerId);
			}
		}

		// The first message on a socket: a player with a token from /login. NPC and titan area accounts of the
		// debug sign-in are not served here.
		void socketLogin(Session session, JsonObject p, Reply r)
		{
			string _id = str(p["_id"]);
			if (str(p["type"]) != "player" || !signIn(_id, str(p["hash"])).tokens.Remove(str(p["token"]))) throw new Refused(NOT_ALLOWED);
			session.playerId = _id;
			online[_id] = session;
			JsonObject doc = players[_id];
			r.List(0, structures.DeepClone());
			r.List(1, playerList(doc));
			r.List(2, null);
			r.List(3, null);
			r.List(4, skills.DeepClone());
			r.List(5, mapOf(doc).DeepClone());
			r.List(6, settings.DeepClone());
			r.List(8, allianceView(str(doc["alliance"])));
			r.List(13, league(doc));
			r.List(14, paidItems.DeepClone());
			r.List(17, titanStatus(doc));
			r.List(18, titanLogs(doc));
			r.List(19, recommendedAlliance(doc));
			r.List(20, aidOf(doc).DeepClone());
			r.List(21, noise.DeepClone());
			r.result = new JsonObject { ["time"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture) };
		}

		//=== the player's own commands ===

		// Stores DataSystem's patch {player: {field: value}, layout: [entry]}: an entry with an _id changes those fields
		// (or is removed with remove: true), one without is a new entry and gets an _id, answered as result {_id}. Nothing
		// is stored when a balance would go below zero or an entry is unknown.
		JsonObject applyPatch(JsonObject doc, JsonObject p)
		{
			JsonObject player = p["player"] as JsonObject ?? new JsonObject();
			JsonArray layout = p["layout"] as JsonArray ?? new JsonArray();
			foreach (string balance in new[] { "resource1", "resource2", "resource3", "diamonds" }) {
				if (player[balance] != null && num(player[balance]) < 0) throw new Refused(NOT_ENOUGH);
			}
			foreach (JsonObject change in layout) {
				if (change["_id"] != null && entryOf(doc, str(change["_id"])) == null) throw new Refused(NOT_FOUND);
			}
			foreach (KeyValuePair<string, JsonNode> field in player) {
				if (field.Key == "_id") continue;
				if (field.Value == null) doc.Remove(field.Key);
				else doc[field.Key] = field.Value.DeepClone();
			}
			JsonObject result = new JsonObject();
			JsonArray entries = doc["layout"].AsArray();
			foreach (JsonObject change in layout) {
				if (change["_id"] == null) {
					JsonObject created = change.DeepClone().AsObject();
					created["_id"] = newId();
					entries.Add(created);
					result["_id"] = copy(created["_id"]);
					continue;
				}
				JsonObject entry = entryOf(doc, str(change["_id"]));
				if (flag(change["remove"])) {
					entries.Remove(entry);
					continue;
				}
				foreach (KeyValuePair<string, JsonNode> field in change) {
					entry[field.Key] = copy(field.Value);
				}
			}
			return result;
		}

		void patchAndAnswer(JsonObject doc, JsonObject p, Reply r)
		{
			r.result = applyPatch(doc, p);
			r.List(1, playerList(doc));
		}

		// Only a player holding an unexpired monthly pass (bought in the store) takes its daily diamonds; the pass keeps
		// its stored expiry.
		void claimMonthlyPassReward(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			JsonNode pass = doc["monthlyPass"];
			if (pass == null || date(pass["expirationDate"]).Date < DateTime.UtcNow.Date) throw new Refused(NOT_ALLOWED);
			JsonNode expiry = copy(pass["expirationDate"]);
			r.result = applyPatch(doc, p);
			doc["monthlyPass"]["expirationDate"] = expiry;
			r.List(1, playerList(doc));
		}

		JsonObject elementSystem(JsonObject doc)
		{
			JsonObject elements = doc["elementSystem"].AsObject();
			if (elements["quartzes"] == null) elements["quartzes"] = new JsonObject();
			return elements;
		}

		static void addQuartz(JsonObject quartzes, string key, int count)
		{
			quartzes[key] = num(quartzes[key]) + count;
		}

		// The quartz merchant visits for visitSeconds, then not again until intervalSeconds have passed.
		void canBuyQuartz(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			JsonObject merchantRules = rules["quartzMerchant"].AsObject();
			JsonObject elements = elementSystem(doc);
			DateTime limit = date(elements["merchant"] == null ? null : elements["merchant"]["limitDate"]);
			if (limit.AddSeconds(num(merchantRules["intervalSeconds"])) <= DateTime.UtcNow) {
				elements["merchant"] = new JsonObject {
					["limitDate"] = format(DateTime.UtcNow.AddSeconds(num(merchantRules["visitSeconds"]))),
					["price"] = copy(merchantRules["prices"][0]),
					["buyCount"] = 0,
					["imageType"] = random.Next(num(merchantRules["imageTypes"])),
				};
			}
			r.List(1, playerList(doc));
		}

		// A purchase from the visiting merchant: a random quartz for the price in diamonds, named in the result; the price is -1 after the last,
		// the last of the price list or of the VIP level's buyQuartzCount.
		void buyQuartz(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			JsonObject elements = elementSystem(doc);
			JsonObject merchant = elements["merchant"] as JsonObject;
			if (merchant == null || date(merchant["limitDate"]) <= DateTime.UtcNow || num(merchant["price"]) < 0) throw new Refused(NOT_ALLOWED);
			add(doc, "diamonds", -num(merchant["price"]));
			JsonObject master = settings["elementSystem"].AsObject();
			string[] colors = { "r", "g", "b" };
			int level = random.Next(num(master["battleDropQuartzMin"]), num(master["battleDropQuartzMax"]) + 1);
			string quartz = colors[random.Next(colors.Length)] + level;
			addQuartz(elements["quartzes"].AsObject(), quartz, 1);
			r.result = new JsonObject { ["buyQuartzType"] = quartz };
			int bought = num(merchant["buyCount"]) + 1;
			JsonArray prices = rules["quartzMerchant"]["prices"].AsArray();
			merchant["buyCount"] = bought;
			int count = 0;
			foreach (JsonNode vip in settings["vip"].AsArray()) {
				if (num(vip["requirePoint"]) <= num(doc["vip"]["point"])) count = num(vip["buyQuartzCount"]);
			}
			merchant["price"] = bought < prices.Count && bought < count ? num(prices[bought]) : -1;
			r.List(1, playerList(doc));
		}

		// Refining takes quartzToElement quartzes of the color and level; the element's slot and power come out at random.
		void beginElementGeneration(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			JsonObject elements = elementSystem(doc);
			string color = str(p["color"]);
			int level = num(p["level"]);
			JsonArray genTime = settings["elementSystem"]["genTime"].AsArray();
			JsonNode slots = rules["elementSlots"][color];
			if (elements["generating"] != null || slots == null || level < 1 || level > genTime.Count) throw new Refused(NOT_ALLOWED);
			JsonObject quartzes = elements["quartzes"].AsObject();
			int need = num(settings["elementSystem"]["quartzToElement"]);
			if (num(quartzes[color + level]) < need) throw new Refused(NOT_ENOUGH);
			addQuartz(quartzes, color + level, -need);
			JsonNode power = rules["elementPower"][level - 1];
			elements["generating"] = new JsonObject {
				["genStart"] = now(),
				["genEnd"] = format(DateTime.UtcNow.AddSeconds(num(genTime[level - 1]))),
				["level"] = level,
				["pow"] = random.Next(num(power[0]), num(power[1]) + 1),
				["color"] = color,
				["slot"] = (random.Next(num(slots)) + 1).ToString(),
			};
			r.List(1, playerList(doc));
		}

		// The next tier of the achievement, once the player's stat reaches it: its reward in diamonds.
		void collectAchievement(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			int index = num(p["index"]);
			JsonArray all = settings["achievements"].AsArray();
			if (index < 0 || index >= all.Count) throw new Refused(NOT_FOUND);
			JsonArray tiers = all[index].AsArray();
			JsonArray collected = doc["achievements"].AsArray();
			while (collected.Count <= index) collected.Add(0);
			int done = num(collected[index]);
			if (done >= tiers.Count || num(doc[str(tiers[0]["stat"])]) < num(tiers[done]["requirement"])) throw new Refused(NOT_ALLOWED);
			collected[index] = done + 1;
			add(doc, "diamonds", num(tiers[done]["reward"]));
			r.List(1, playerList(doc));
		}

		// Links the Facebook account; one linked to another player is taken over only when forced.
		void fbConnected(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			string fbId = str(p["fb_id"]);
			foreach (Account other in accounts.Values.Where(a => a.fbId == fbId && a != accounts[s.playerId]).ToList()) {
				if (!flag(p["force"])) throw new Refused(NOT_ALLOWED);
				other.fbId = null;
			}
			accounts[s.playerId].fbId = fbId;
			r.List(1, playerList(doc));
		}

		// One slot of the titan assault reward: type 0 diamonds, 1-3 resources 1-3, 4 quartzes.
		void claimTAReward(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			JsonNode reward = doc["taReward"];
			int index = num(p["index"]);
			if (reward == null || str(reward["id"]) != str(p["_id"]) || index < 0 || index >= reward["rewards"].AsArray().Count) throw new Refused(NOT_FOUND);
			JsonNode slot = reward["rewards"][index];
			int type = num(slot["type"]);
			if (type == 0) add(doc, "diamonds", num(slot["amount"]));
			else if (type >= 1 && type <= 3) add(doc, "resource" + type, num(slot["amount"]));
			else if (type == 4) {
				foreach (KeyValuePair<string, JsonNode> quartz in slot["quartz"].AsObject()) addQuartz(elementSystem(doc)["quartzes"].AsObject(), quartz.Key, num(quartz.Value));
			}
			doc.Remove("taReward");
			r.List(1, playerList(doc));
		}
	}
}
