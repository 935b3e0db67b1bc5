// Stand-in for the game's server: titan assaults, from Data/TitanAssault.json. An alliance sees its titans on the galaxy map
// (taMap); attacking one starts its operation for the template's seconds (taStatus, list 17). Each battle on an area adds the
// points the client won and a log entry; once every area is destroyed the operation is over and each attacker gets the
// template's reward (player.taReward). List 18 holds the alliance's operations, the running one last.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	partial class Game
	{
		JsonObject titan;

		void addTitanCommands(string dataFolder)
		{
			titan = load(dataFolder, "TitanAssault.json").AsObject();
			commands["getTitanAssault"] = getTitanAssault;
			commands["getTitanArea"] = getTitanArea;
			commands["saveTitanBattleResult"] = saveTitanBattleResult;
		}

		static JsonArray operationsOf(JsonObject alliance)
		{
			if (alliance["taLogs"] == null) alliance["taLogs"] = new JsonArray();
			return alliance["taLogs"].AsArray();
		}

		// The alliance's operation still on, or null.
		static JsonObject runningOperation(JsonObject alliance)
		{
			JsonObject last = alliance == null ? null : operationsOf(alliance).LastOrDefault() as JsonObject;
			return last != null && date(last["opEnd"]) > DateTime.UtcNow ? last : null;
		}

		JsonObject allianceOf(JsonObject doc)
		{
			JsonObject alliance;
			return alliances.TryGetValue(str(doc["alliance"]), out alliance) ? alliance : null;
		}

		// What the alliance view (list 8) shows of titan assaults.
		void titanView(JsonObject alliance, JsonObject view)
		{
			JsonArray map = new JsonArray();
			foreach (JsonObject t in titan["titans"].AsArray()) {
				JsonObject star = t.DeepClone().AsObject();
				star.Remove("areas");
				star["enable"] = true;
				map.Add(star);
			}
			view["taMap"] = map;
			view["taStatus"] = copy(runningOperation(alliance));
			view.Remove("taLogs");
		}

		JsonNode titanStatus(JsonObject doc)
		{
			return copy(runningOperation(allianceOf(doc)));
		}

		JsonArray titanLogs(JsonObject doc)
		{
			JsonObject alliance = allianceOf(doc);
			return alliance == null ? new JsonArray() : operationsOf(alliance).DeepClone().AsArray();
		}

		void titanAnswer(JsonObject doc, Reply r)
		{
			r.List(1, playerList(doc));
			r.List(8, allianceView(str(doc["alliance"])));
			r.List(17, titanStatus(doc));
			r.List(18, titanLogs(doc));
		}

		// Attacking a titan of the map starts its operation, unless another one is on.
		void getTitanAssault(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			JsonObject alliance = ownAlliance(doc);
			JsonObject running = runningOperation(alliance);
			if (running == null) {
				JsonNode t = titan["titans"].AsArray().FirstOrDefault(x => str(x["_id"]) == str(p["_id"]));
				if (t == null) throw new Refused(NOT_FOUND);
				JsonArray areas = new JsonArray();
				foreach (JsonObject a in t["areas"].AsArray()) {
					areas.Add(new JsonObject {
						["_id"] = copy(a["_id"]), ["name"] = copy(a["name"]), ["isCore"] = copy(a["isCore"]), ["level"] = copy(a["level"]),
						["point"] = copy(a["point"]), ["currentPoint"] = 0, ["mapID"] = copy(a["mapID"]), ["cameraRotate"] = copy(a["cameraRotate"]),
					});
				}
				operationsOf(alliance).Add(new JsonObject {
					["_id"] = copy(t["_id"]), ["titanType"] = copy(t["titanType"]), ["localizeKey"] = copy(t["localizeKey"]),
					["opEnd"] = format(DateTime.UtcNow.AddSeconds(num(titan["seconds"]))), ["point"] = areas.Sum(a => num(a["point"])),
					["currentPoint"] = 0, ["areas"] = areas, ["attackLog"] = new JsonArray(),
				});
			} else if (str(running["_id"]) != str(p["_id"])) {
				throw new Refused(NOT_ALLOWED);
			}
			titanAnswer(doc, r);
		}

		// An area of the running operation to attack (list 2, the template's base of the area with the damages of its past
		// battles, which the client's layout reads; nothing to steal).
		void getTitanArea(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			JsonObject operation = runningOperation(allianceOf(doc));
			JsonArray areas = operation == null ? new JsonArray() : operation["areas"].AsArray();
			JsonNode area = areas.FirstOrDefault(a => str(a["_id"]) == str(p["_id"]));
			if (area == null) throw new Refused(NOT_FOUND);
			JsonNode template = titan["titans"].AsArray().SelectMany(t => t["areas"].AsArray()).First(a => str(a["_id"]) == str(p["_id"]));
			r.List(2, new JsonArray(new JsonObject {
				["_id"] = copy(area["_id"]), ["name"] = copy(area["name"]), ["type"] = "titanArea", ["level"] = copy(area["level"]),
				["alliance"] = "-1", ["layout"] = copy(template["layout"]), ["damages"] = copy(area["damages"]), ["elementSystem"] = new JsonObject { ["elements"] = new JsonObject() },
				["stealableResource1"] = 0, ["stealableResource2"] = 0, ["stealableResource3"] = 0,
			}));
			r.List(3, new JsonArray());
			r.result = new JsonObject {
				["titanType"] = copy(operation["titanType"]), ["areaIndex"] = areas.IndexOf(area), ["point"] = copy(area["point"]),
				["currentPoint"] = copy(area["currentPoint"]), ["mapID"] = copy(area["mapID"]), ["cameraRotate"] = copy(area["cameraRotate"]),
			};
			s.targetId = str(area["_id"]);
			s.targetType = "titanArea";
		}

		// The points won go to the area, the operation and the alliance, with a log entry of the battle (no units used: {});
		// the battle's damages replace those of the same structures on the area.
		void saveTitanBattleResult(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			JsonObject result = p["result"] as JsonObject ?? new JsonObject();
			JsonObject alliance = allianceOf(doc);
			JsonObject operation = runningOperation(alliance);
			JsonNode area = operation == null ? null : operation["areas"].AsArray().FirstOrDefault(a => str(a["_id"]) == s.targetId);
			if (area == null) throw new Refused(NOT_FOUND);
			int point = num(result["point"]);
			area["currentPoint"] = num(area["currentPoint"]) + point;
			if (p["damages"] is JsonArray) {
				JsonArray damages = p["damages"].DeepClone().AsArray();
				foreach (JsonNode stored in area["damages"] as JsonArray ?? new JsonArray()) {
					if (!damages.Any(d => str(d["_id"]) == str(stored["_id"]))) damages.Add(stored.DeepClone());
				}
				area["damages"] = damages;
			}
			operation["currentPoint"] = num(operation["currentPoint"]) + point;
			alliance["point"] = num(alliance["point"]) + point;
			operation["attackLog"].AsArray().Add(new JsonObject {
				["0"] = ++lastLogId, ["1"] = operation["areas"].AsArray().IndexOf(area), ["2"] = point, ["3"] = now(), ["4"] = num(p["didWin"]),
				["5"] = copy(doc["_id"]), ["6"] = copy(doc["name"]), ["7"] = copy(doc["level"]), ["8"] = copy(doc["trophies"]), ["9"] = copy(p["capital"]),
				["10"] = copy(p["capitalLevel"]), ["11"] = copy(p["capitalHealth"]), ["12"] = copy(p["beforeShipHP"]), ["13"] = copy(p["useUnits"] ?? new JsonObject()),
				["14"] = copy(p["useSkills"] ?? new JsonObject()), ["15"] = copy(p["replay_id"]), ["16"] = copy(p["elementBonusDroneAttackUp"]),
				["17"] = copy(p["elementBonusDroneHPUp"]), ["18"] = copy(p["elementBonusCapitalShipAttackUp"]), ["19"] = copy(p["elementBonusCapitalShipHPUp"]),
			});
			if (operation["areas"].AsArray().All(a => num(a["currentPoint"]) >= num(a["point"]))) {
				operation["opEnd"] = now();
				foreach (string attacker in operation["attackLog"].AsArray().Select(e => str(e["5"])).Distinct()) {
					JsonObject fighter;
					if (players.TryGetValue(attacker, out fighter)) fighter["taReward"] = new JsonObject { ["id"] = newId(), ["rewards"] = copy(titan["reward"]) };
				}
			}
			titanAnswer(doc, r);
			r.result = result.DeepClone();
		}
	}
}
