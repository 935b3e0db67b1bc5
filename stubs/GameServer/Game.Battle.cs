// Stand-in for the game's server: the galaxy map, the bases to attack (other players and the NPC bases of Data/Npcs.json),
// battle results, attack logs and replays.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	partial class Game
	{
		readonly Dictionary<string, JsonArray> maps = new Dictionary<string, JsonArray>();
		readonly Dictionary<string, JsonNode> replays = new Dictionary<string, JsonNode>();
		int lastLogId = 0;

		void addBattleCommands()
		{
			commands["syncMapData"] = (s, doc, p, r) => {
				maps.Remove(str(doc["_id"]));
				mapAnswer(doc, r);
			};
			commands["collectGalaxyMapRewardPoint"] = collectMapReward;
			commands["pullRandomPlayer"] = pullRandomPlayer;
			commands["getPlayerByUid"] = (s, doc, p, r) => enemy(s, r, str(p["_id"]), str(p["type"]));
			commands["revengeMatching"] = revengeMatching;
			commands["saveBattleResult"] = saveBattleResult;
			commands["saveReplay"] = (s, doc, p, r) => {
				string _id = newId();
				replays[_id] = p.DeepClone();
				r.result = new JsonObject { ["replay_id"] = _id };
			};
			commands["loadReplay"] = (s, doc, p, r) => {
				JsonNode replay;
				if (!replays.TryGetValue(str(p["replay_id"]), out replay)) throw new Refused(NOT_FOUND);
				r.result = replay.DeepClone();
			};
			commands["setReadAttackLog"] = (s, doc, p, r) => {
				logEntry(doc, "50", str(p["incID"]))["51"] = false;
				r.List(1, playerList(doc));
			};
			commands["claimMapReward"] = (s, doc, p, r) => {
				JsonObject entry = logEntry(doc, "15", str(p["reward_id"]));
				add(doc, "diamonds", num(entry["14"]));
				entry.Remove("14");
				entry.Remove("15");
				r.List(1, playerList(doc));
			};
		}

		static JsonObject logEntry(JsonObject doc, string key, string value)
		{
			JsonObject entry = doc["attackLog"].AsArray().Select(e => e.AsObject()).FirstOrDefault(e => e[key] != null && str(e[key]) == value);
			if (entry == null) throw new Refused(NOT_FOUND);
			return entry;
		}

		void mapAnswer(JsonObject doc, Reply r)
		{
			r.List(1, playerList(doc));
			r.List(5, mapOf(doc).DeepClone());
		}

		// Bases another player may attack: players outside its alliance, then the NPC bases.
		IEnumerable<JsonObject> targetsOf(JsonObject doc)
		{
			string alliance = str(doc["alliance"]);
			IEnumerable<JsonObject> others = players.Values.Where(o => o != doc && (alliance == "-1" || str(o["alliance"]) != alliance));
			return others.OrderBy(o => random.Next()).Concat(npcs.Select(n => n.AsObject()).Where(n => str(n["type"]) == "npc"));
		}

		// A player's enemy view: its document with what an attacker may win from it.
		JsonObject enemyOf(JsonObject target)
		{
			JsonObject e = target.DeepClone().AsObject();
			if (str(target["type"]) != "player") return e;
			for (int i = 1; i <= 3; i++) {
				e["stealableResource" + i] = num(target["resource" + i]) * num(rules["stealPercent"]) / 100;
			}
			e["winTrophies"] = copy(rules["winTrophies"]);
			e["winIntel"] = copy(rules["winIntel"]);
			e["boss"] = 0;
			e["shipRewardable"] = 0;
			e["event"] = 0;
			return e;
		}

		// The player's galaxy map (list 5), made when first asked for: in each area of Settings "galaxyMapLayout" the stars
		// hold the bases the player may attack, and the last one the area's diamonds.
		JsonArray mapOf(JsonObject doc)
		{
			JsonArray map;
			if (maps.TryGetValue(str(doc["_id"]), out map)) return map;
			map = new JsonArray();
			IEnumerator<JsonObject> targets = targetsOf(doc).GetEnumerator();
			foreach (KeyValuePair<string, JsonNode> area in settings["galaxyMapLayout"].AsObject().OrderBy(a => int.Parse(a.Key))) {
				int stars = num(area.Value["star"]);
				for (int index = 1; index <= stars; index++) {
					JsonObject star;
					if (index == stars) {
						star = new JsonObject { ["_id"] = "diamonds" + area.Key, ["type"] = "galaxyDiamonds", ["amount"] = copy(rules["mapDiamonds"]) };
					} else if (targets.MoveNext()) {
						star = starOf(targets.Current);
					} else {
						continue;
					}
					star["area"] = int.Parse(area.Key);
					star["index"] = index;
					star["occupied"] = now();
					map.Add(star);
				}
			}
			maps[str(doc["_id"])] = map;
			return map;
		}

		// A star holding the target's base.
		JsonObject starOf(JsonObject target)
		{
			JsonObject e = enemyOf(target);
			return new JsonObject {
				["_id"] = copy(e["_id"]), ["id"] = copy(e["name"]), ["type"] = copy(e["type"]), ["level"] = copy(e["level"]),
				["resource1"] = copy(e["stealableResource1"]), ["resource2"] = copy(e["stealableResource2"]),
				["resource3"] = copy(e["stealableResource3"]), ["trophies"] = copy(e["winTrophies"]),
			};
		}

		void collectMapReward(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			JsonArray map = mapOf(doc);
			JsonNode star = map.FirstOrDefault(x => str(x["type"]) == "galaxyDiamonds" && num(x["area"]) == num(p["area"]) && num(x["index"]) == num(p["index"]));
			if (star == null) throw new Refused(NOT_FOUND);
			add(doc, "diamonds", num(star["amount"]));
			map.Remove(star);
			mapAnswer(doc, r);
		}

		// The base to attack or visit (lists 2 and 3): a player's, with its aid ships, or a base of Npcs.json of the star's type (an
		// NPC base, the resource base "event1", the enemy capital ship "boss", a stage of the Noise "noise").
		void enemy(Session s, Reply r, string _id, string type)
		{
			JsonObject target;
			if (type == "player" && players.TryGetValue(_id, out target)) {
				r.List(3, aidOf(target).DeepClone());
				r.List(2, new JsonArray(enemyOf(target)));
			} else if (type != "player" && (target = npcs.Select(n => n.AsObject()).FirstOrDefault(n => str(n["_id"]) == _id && str(n["type"]) == type)) != null) {
				r.List(2, new JsonArray(target.DeepClone()));
				r.List(3, new JsonArray());
			} else {
				throw new Refused(NOT_FOUND);
			}
			s.targetId = _id;
			s.targetType = type;
		}

		// An attack on a player: the defender, if signed in, is told until when its base is under attack.
		void attack(Session s, Reply r, string _id, string type)
		{
			enemy(s, r, _id, type);
			if (type == "player") {
				push(_id, new JsonObject(), "attacked", new JsonObject { ["until"] = format(DateTime.UtcNow.AddSeconds(num(rules["attackSeconds"]))) });
			}
		}

		void pullRandomPlayer(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			JsonObject[] targets = targetsOf(doc).ToArray();
			JsonObject target = targets[random.Next(targets.Length)];
			attack(s, r, str(target["_id"]), str(target["type"]));
		}

		// Attacks the player who attacked: the patch pays the diamonds, and the attacker's log entries are marked revenged with
		// the star of the map that holds it ("7": "area,index"), the first base's star when the map holds it nowhere.
		void revengeMatching(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			string attacker = str(p["_id"]);
			logEntry(doc, "35", attacker);
			JsonObject raider = player(attacker);
			applyPatch(doc, p);
			JsonArray map = mapOf(doc);
			JsonNode star = map.FirstOrDefault(x => str(x["_id"]) == attacker);
			if (star == null) {
				JsonNode replaced = map.First(x => str(x["type"]) != "galaxyDiamonds");
				star = starOf(raider);
				star["area"] = copy(replaced["area"]);
				star["index"] = copy(replaced["index"]);
				star["occupied"] = now();
				map[map.IndexOf(replaced)] = star;
			}
			foreach (JsonNode entry in doc["attackLog"].AsArray().Where(e => str(e["35"]) == attacker)) {
				entry["36"] = true;
				entry["7"] = str(star["area"]) + "," + str(star["index"]);
			}
			attack(s, r, attacker, "player");
			r.List(1, playerList(doc));
		}

		// Stores the client's patch and result (quartzes won, a capital won, the capital's repairs ending repairDate seconds from now, the win: a
		// beaten event star leaves the player's eventMap, a beaten stage of the Noise moves its progress on), and on the
		// defending player the resources the result stole and the trophies, the damages and an attack log entry; the star is occupied.
		void saveBattleResult(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			JsonObject result = p["result"] as JsonObject ?? new JsonObject();
			applyPatch(doc, new JsonObject { ["player"] = copy(p["player"]) });
			bool won = num(p["didWin"]) == 1;
			JsonObject capital = entryWithId(doc, num(p["capital"]));
			if (capital != null && p["repairDate"] != null) capital["subSystemBuilt"] = format(DateTime.UtcNow.AddSeconds(num(p["repairDate"])));
			if (p["capitalUnlocked"] != null) {
				int id = num(p["capitalUnlocked"]);
				JsonObject ship = entryWithId(doc, id);
				if (ship == null) {
					ship = new JsonObject { ["_id"] = newId(), ["id"] = id, ["x"] = 0, ["z"] = 0, ["level"] = 1, ["built"] = now(), ["updated"] = now(), ["buildExp"] = 0 };
					doc["layout"].AsArray().Add(ship);
				}
				ship["locked"] = 0;
			}
			if (won) doc["won"].AsArray().Add(now());
			if (won && s.targetType == "noise") doc["noiseStatus"]["progress"] = num(doc["noiseStatus"]["progress"]) + 1;
			if (won && doc["eventMap"] is JsonArray events) {
				foreach (JsonNode beaten in events.Where(e => str(e["_id"]) == s.targetId).ToList()) events.Remove(beaten);
			}
			if (result["quartzes"] is JsonObject) {
				foreach (KeyValuePair<string, JsonNode> quartz in result["quartzes"].AsObject()) addQuartz(elementSystem(doc)["quartzes"].AsObject(), quartz.Key, num(quartz.Value));
			}
			JsonObject defender;
			if (s.targetType == "player" && players.TryGetValue(s.targetId, out defender)) {
				JsonNode stolen = result["stolen"];
				for (int i = 1; i <= 3; i++) {
					defender["resource" + i] = Math.Max(0, num(defender["resource" + i]) - num(stolen?["resource" + i]));
				}
				int trophies = num(result["trophies"]);
				defender["trophies"] = Math.Max(0, num(defender["trophies"]) - trophies);
				if (p["damages"] != null) defender["damages"] = copy(p["damages"]);
				defender["attackLog"].AsArray().Add(new JsonObject {
					["0"] = won ? 0 : 1, ["1"] = copy(doc["name"]), ["2"] = copy(stolen?["resource1"]), ["3"] = copy(stolen?["resource2"]),
					["4"] = copy(stolen?["resource3"]), ["5"] = -trophies, ["6"] = now(), ["16"] = copy(doc["level"]), ["17"] = copy(doc["trophies"]),
					["18"] = copy(p["capital"]), ["19"] = copy(p["capitalLevel"]), ["20"] = copy(p["capitalHealth"]), ["21"] = copy(p["beforeShipHP"]),
					["23"] = copy(p["useUnits"]), ["24"] = copy(p["useSkills"]), ["30"] = copy(p["replay_id"]),
					["35"] = copy(doc["_id"]), ["36"] = false, ["50"] = ++lastLogId, ["51"] = true,
				});
				push(s.targetId, new JsonObject { ["1"] = playerList(defender) });
			}
			foreach (JsonNode star in mapOf(doc).Where(x => str(x["_id"]) == s.targetId)) star["occupied"] = now();
			mapAnswer(doc, r);
			r.result = result.DeepClone();
		}
	}
}
