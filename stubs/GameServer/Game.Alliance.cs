// Stand-in for the game's server: alliances, their chat and aid ships, rankings and leagues.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	partial class Game
	{
		// Member ranks as UIAllianceSystem names them.
		const int LEADER = 1;
		const int SUBLEADER = 2;
		const int MEMBER = 3;
		const int WAITING = 4;
		const int JOIN_OPEN = 1;
		const int JOIN_DENIAL = 2;

		// Each alliance: its settings, point, members [{_id, rank}], waiting [_id] and chat.
		readonly Dictionary<string, JsonObject> alliances = new Dictionary<string, JsonObject>();

		void addAllianceCommands()
		{
			commands["getAlliance"] = (s, doc, p, r) => {
				string _id = flag(p["own"]) ? ownOrApplied(doc) : str(p["_id"]);
				if (!alliances.ContainsKey(_id)) throw new Refused(NOT_FOUND);
				r.List(flag(p["own"]) ? 8 : 9, allianceView(_id));
			};
			commands["searchAlliance"] = searchAlliance;
			commands["createOrUpdateAlliance"] = createOrUpdateAlliance;
			commands["joinAlliance"] = joinAlliance;
			commands["leaveAlliance"] = leaveAlliance;
			commands["approvalAlliance"] = (s, doc, p, r) => answerApplicant(doc, p, r, true);
			commands["rejectAlliance"] = (s, doc, p, r) => answerApplicant(doc, p, r, false);
			commands["changeAllianceMemberRank"] = changeAllianceMemberRank;
			commands["kickOutAllianceMember"] = kickOutAllianceMember;
			commands["sendAllianceRecruit"] = (s, doc, p, r) => {
				JsonObject alliance = ownAlliance(doc);
				post(alliance, doc, "recruit", str(alliance["description"]));
				r.List(8, allianceView(str(alliance["_id"])));
			};
			commands["addChatLog"] = (s, doc, p, r) => post(ownAlliance(doc), doc, "chat", str(p["message"]));
			commands["requestSOS"] = (s, doc, p, r) => {
				JsonObject alliance = ownAlliance(doc);
				patchAndAnswer(doc, p, r);
				post(alliance, doc, "sos", str(p["message"]));
			};
			commands["responseSOS"] = responseSOS;
			commands["getAliment"] = (s, doc, p, r) => {
				r.List(1, playerList(doc));
				r.List(20, aidOf(doc).DeepClone());
			};
			commands["getRanking"] = getRanking;
		}

		JsonObject ownAlliance(JsonObject doc)
		{
			JsonObject alliance;
			if (!alliances.TryGetValue(str(doc["alliance"]), out alliance)) throw new Refused(NOT_ALLOWED);
			return alliance;
		}

		// The player's alliance, or for an applicant the one applied to.
		static string ownOrApplied(JsonObject doc)
		{
			return str(doc["alliance"]) != "-1" ? str(doc["alliance"]) : str(doc["requestAlliance"]);
		}

		static JsonObject memberOf(JsonObject alliance, string _id)
		{
			return alliance["members"].AsArray().Select(m => m.AsObject()).FirstOrDefault(m => str(m["_id"]) == _id);
		}

		IEnumerable<string> memberIds(JsonObject alliance)
		{
			return alliance["members"].AsArray().Select(m => str(m["_id"])).ToList();
		}

		JsonObject memberView(string _id, int rank)
		{
			JsonObject doc = players[_id];
			return new JsonObject {
				["_id"] = _id, ["name"] = copy(doc["name"]), ["trophies"] = copy(doc["trophies"]), ["level"] = copy(doc["level"]),
				["intel"] = copy(doc["intel"]), ["rank"] = rank,
			};
		}

		// The alliance as lists 8 and 9 hold it, with its members' current names, levels and trophies.
		JsonNode allianceView(string _id)
		{
			JsonObject alliance;
			if (!alliances.TryGetValue(_id, out alliance)) return null;
			JsonObject view = alliance.DeepClone().AsObject();
			JsonArray members = new JsonArray();
			foreach (JsonNode member in alliance["members"].AsArray()) members.Add(memberView(str(member["_id"]), num(member["rank"])));
			JsonArray waiting = new JsonArray();
			foreach (JsonNode applicant in alliance["waiting"].AsArray()) waiting.Add(memberView(str(applicant), WAITING));
			view["members"] = members;
			view["waiting"] = waiting;
			view["maxMember"] = copy(rules["allianceMaxMember"]);
			view["intel"] = members.Sum(m => num(m["intel"]));
			view["log"] = new JsonArray();
			titanView(alliance, view);
			return view;
		}

		JsonObject summary(JsonObject alliance)
		{
			return new JsonObject {
				["_id"] = copy(alliance["_id"]), ["name"] = copy(alliance["name"]), ["memberCount"] = alliance["members"].AsArray().Count,
				["maxMember"] = copy(rules["allianceMaxMember"]), ["playStyle"] = copy(alliance["playStyle"]), ["language"] = copy(alliance["language"]),
			};
		}

		bool isOpenTo(JsonObject alliance, JsonObject doc)
		{
			return num(alliance["joinType"]) != JOIN_DENIAL && num(doc["trophies"]) >= num(alliance["requiredTrophies"])
				&& alliance["members"].AsArray().Count < num(rules["allianceMaxMember"]);
		}

		// For a player without an alliance: the open one with the most members (list 19).
		JsonNode recommendedAlliance(JsonObject doc)
		{
			if (str(doc["alliance"]) != "-1") return null;
			JsonObject best = alliances.Values.Where(a => num(a["joinType"]) == JOIN_OPEN && isOpenTo(a, doc))
				.OrderByDescending(a => a["members"].AsArray().Count).FirstOrDefault();
			return best == null ? null : summary(best);
		}

		// Sends the alliance as list 8 to its members who are signed in, each with its own document.
		void pushAlliance(JsonObject alliance, string except)
		{
			foreach (string member in memberIds(alliance).Where(m => m != except)) {
				push(member, new JsonObject { ["1"] = playerList(players[member]), ["8"] = allianceView(str(alliance["_id"])) });
			}
		}

		// A chat or alliance log entry, kept with the alliance and pushed to its members.
		void post(JsonObject alliance, JsonObject doc, string type, string message)
		{
			JsonObject member = memberOf(alliance, str(doc["_id"]));
			JsonObject entry = new JsonObject {
				["_id"] = newId(), ["alliance"] = copy(alliance["_id"]), ["createAt"] = now(), ["type"] = type, ["player_id"] = copy(doc["_id"]),
				["name"] = copy(doc["name"]), ["level"] = copy(doc["level"]), ["rank"] = member == null ? WAITING : num(member["rank"]), ["message"] = message,
			};
			JsonArray chat = alliance["chat"].AsArray();
			chat.Add(entry);
			while (chat.Count > num(rules["chatLength"])) {
				JsonNode oldest = chat[0];
				chat.RemoveAt(0);
				foreach (string id in memberIds(alliance)) push(id, new JsonObject(), "deleteChat", new JsonObject { ["_id"] = copy(oldest["_id"]) });
			}
			foreach (string id in memberIds(alliance)) push(id, new JsonObject(), "chat", entry.DeepClone());
		}

		static void setMembership(JsonObject doc, JsonObject alliance, int rank)
		{
			doc["alliance"] = copy(alliance["_id"]);
			doc["allianceName"] = copy(alliance["name"]);
			doc["allianceRank"] = rank;
			doc["requestAlliance"] = "-1";
		}

		static void clearMembership(JsonObject doc)
		{
			doc["alliance"] = "-1";
			doc["allianceName"] = string.Empty;
			doc["allianceRank"] = 0;
		}

		// Withdraws the player's application to an alliance, if any.
		void withdraw(JsonObject doc)
		{
			JsonObject applied;
			if (alliances.TryGetValue(str(doc["requestAlliance"]), out applied)) {
				JsonArray waiting = applied["waiting"].AsArray();
				waiting.Remove(waiting.FirstOrDefault(w => str(w) == str(doc["_id"])));
			}
			doc["requestAlliance"] = "-1";
		}

		void answerMembership(JsonObject doc, Reply r)
		{
			r.List(1, playerList(doc));
			r.List(8, allianceView(ownOrApplied(doc)));
		}

		void searchAlliance(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			string keyword = str(p["keyword"]);
			int playStyle = num(p["playStyle"]), language = num(p["language"]);
			JsonArray results = new JsonArray();
			foreach (JsonObject alliance in alliances.Values.Where(a => str(a["name"]).IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0
				&& (playStyle == -1 || num(a["playStyle"]) == playStyle) && (language == -1 || num(a["language"]) == language))) {
				results.Add(summary(alliance));
			}
			r.result = new JsonObject { ["results"] = results };
		}

		// Creates an alliance led by the player (the patch pays its cost), or saves its leader's settings.
		void createOrUpdateAlliance(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			JsonObject settingsSent = p["alliance"].AsObject();
			JsonObject alliance;
			if (flag(p["create"])) {
				if (str(doc["alliance"]) != "-1" || str(settingsSent["name"]).Trim() == string.Empty) throw new Refused(NOT_ALLOWED);
				applyPatch(doc, p);
				withdraw(doc);
				alliance = new JsonObject {
					["_id"] = newId(), ["point"] = 0, ["members"] = new JsonArray(new JsonObject { ["_id"] = copy(doc["_id"]), ["rank"] = LEADER }),
					["waiting"] = new JsonArray(), ["chat"] = new JsonArray(),
				};
				alliances[str(alliance["_id"])] = alliance;
			} else {
				alliance = ownAlliance(doc);
				if (num(memberOf(alliance, str(doc["_id"]))["rank"]) != LEADER) throw new Refused(NOT_ALLOWED);
			}
			foreach (string field in new[] { "name", "description", "emblem", "joinType", "requiredTrophies", "playStyle", "language" }) {
				alliance[field] = copy(settingsSent[field]);
			}
			foreach (string member in memberIds(alliance)) {
				setMembership(players[member], alliance, num(memberOf(alliance, member)["rank"]));
			}
			pushAlliance(alliance, str(doc["_id"]));
			answerMembership(doc, r);
		}

		// An open alliance takes the player at once; one that requires approval puts the application on its waiting list.
		void joinAlliance(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			JsonObject alliance;
			if (!alliances.TryGetValue(str(p["_id"]), out alliance)) throw new Refused(NOT_FOUND);
			if (str(doc["alliance"]) != "-1" || !isOpenTo(alliance, doc)) throw new Refused(NOT_ALLOWED);
			withdraw(doc);
			if (num(alliance["joinType"]) == JOIN_OPEN) {
				alliance["members"].AsArray().Add(new JsonObject { ["_id"] = copy(doc["_id"]), ["rank"] = MEMBER });
				setMembership(doc, alliance, MEMBER);
				post(alliance, doc, "join", string.Empty);
			} else {
				alliance["waiting"].AsArray().Add(copy(doc["_id"]));
				doc["requestAlliance"] = copy(alliance["_id"]);
			}
			pushAlliance(alliance, str(doc["_id"]));
			answerMembership(doc, r);
		}

		// Leaves the alliance (a leader hands over to a sub-leader or the longest member; the last one closes it), or
		// withdraws an application.
		void leaveAlliance(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			JsonObject alliance;
			if (!alliances.TryGetValue(str(doc["alliance"]), out alliance)) {
				if (str(doc["requestAlliance"]) == "-1") throw new Refused(NOT_ALLOWED);
				withdraw(doc);
				answerMembership(doc, r);
				return;
			}
			JsonArray members = alliance["members"].AsArray();
			JsonObject leaving = memberOf(alliance, str(doc["_id"]));
			post(alliance, doc, "leave", string.Empty);
			members.Remove(leaving);
			clearMembership(doc);
			if (members.Count == 0) {
				foreach (string applicant in alliance["waiting"].AsArray().Select(w => str(w))) players[applicant]["requestAlliance"] = "-1";
				alliances.Remove(str(alliance["_id"]));
			} else {
				if (num(leaving["rank"]) == LEADER) {
					JsonNode next = members.FirstOrDefault(m => num(m["rank"]) == SUBLEADER) ?? members[0];
					next["rank"] = LEADER;
					players[str(next["_id"])]["allianceRank"] = LEADER;
				}
				pushAlliance(alliance, null);
			}
			answerMembership(doc, r);
		}

		// The leader or a sub-leader takes an applicant in, or turns the application down.
		void answerApplicant(JsonObject doc, JsonObject p, Reply r, bool approve)
		{
			JsonObject alliance = ownAlliance(doc);
			if (num(memberOf(alliance, str(doc["_id"]))["rank"]) > SUBLEADER) throw new Refused(NOT_ALLOWED);
			string _id = str(p["_id"]);
			JsonArray waiting = alliance["waiting"].AsArray();
			JsonNode applicant = waiting.FirstOrDefault(w => str(w) == _id);
			if (applicant == null) throw new Refused(NOT_FOUND);
			if (approve && alliance["members"].AsArray().Count >= num(rules["allianceMaxMember"])) throw new Refused(NOT_ALLOWED);
			waiting.Remove(applicant);
			JsonObject other = players[_id];
			other["requestAlliance"] = "-1";
			if (approve) {
				alliance["members"].AsArray().Add(new JsonObject { ["_id"] = _id, ["rank"] = MEMBER });
				setMembership(other, alliance, MEMBER);
				post(alliance, other, "join", string.Empty);
				pushAlliance(alliance, str(doc["_id"]));
			} else {
				push(_id, new JsonObject { ["1"] = playerList(other) });
			}
			r.List(8, allianceView(str(alliance["_id"])));
		}

		// The leader or a sub-leader gives a lower member another rank, not above the own; handing over the lead makes the
		// leader a sub-leader.
		void changeAllianceMemberRank(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			JsonObject alliance = ownAlliance(doc);
			JsonObject own = memberOf(alliance, str(doc["_id"])), member = memberOf(alliance, str(p["_id"]));
			int rank = num(p["rank"]), ownRank = num(own["rank"]);
			if (ownRank > SUBLEADER || member == null || num(member["rank"]) <= ownRank || rank < ownRank || rank > MEMBER) throw new Refused(NOT_ALLOWED);
			member["rank"] = rank;
			players[str(member["_id"])]["allianceRank"] = rank;
			if (rank == LEADER) {
				own["rank"] = SUBLEADER;
				doc["allianceRank"] = SUBLEADER;
			}
			pushAlliance(alliance, str(doc["_id"]));
			answerMembership(doc, r);
		}

		// The leader, or a sub-leader for a member, puts a member out of the alliance.
		void kickOutAllianceMember(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			JsonObject alliance = ownAlliance(doc);
			JsonObject member = memberOf(alliance, str(p["_id"]));
			int rank = num(memberOf(alliance, str(doc["_id"]))["rank"]);
			if (member == null || rank > SUBLEADER || num(member["rank"]) <= rank) throw new Refused(NOT_ALLOWED);
			JsonObject other = players[str(member["_id"])];
			post(alliance, other, "leave", string.Empty);
			alliance["members"].AsArray().Remove(member);
			clearMembership(other);
			push(str(other["_id"]), new JsonObject { ["1"] = playerList(other), ["8"] = null });
			pushAlliance(alliance, str(doc["_id"]));
			answerMembership(doc, r);
		}

		// Sends one of the player's capital ships to a member's aid (the patch marks it away until its aliment date): it is
		// added to that member's aid ships with the drones it carries.
		void responseSOS(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			JsonObject alliance = ownAlliance(doc);
			string targetId = str(p["target_id"]);
			JsonObject ship = entryWithId(doc, num(p["capital"]));
			if (targetId == str(doc["_id"]) || memberOf(alliance, targetId) == null || ship == null) throw new Refused(NOT_ALLOWED);
			patchAndAnswer(doc, p, r);
			JsonArray layout = new JsonArray(ship.DeepClone());
			JsonObject drones = entryWithId(doc, num(ship["subSystemID"]));
			if (drones != null) layout.Add(drones.DeepClone());
			JsonObject target = players[targetId];
			JsonArray aid = target["aliment"].AsArray();
			aid.Remove(aid.FirstOrDefault(a => str(a["playerID"]) == str(doc["_id"])));
			aid.Add(new JsonObject {
				["playerID"] = copy(doc["_id"]), ["playerName"] = copy(doc["name"]), ["playerLevel"] = copy(doc["level"]), ["layout"] = layout,
				["capitalHealth"] = 100, ["limitDate"] = copy(ship["aliment"]),
				["elementSystem"] = new JsonObject { ["elements"] = copy(doc["elementSystem"]["elements"]) },
			});
			push(targetId, new JsonObject { ["1"] = playerList(target), ["20"] = aidOf(target).DeepClone() });
		}

		// Leagues of Data/Rules.json by trophies: list 13 {current, next}.
		JsonObject league(JsonObject doc)
		{
			int trophies = num(doc["trophies"]);
			JsonArray leagues = rules["leagues"].AsArray();
			int index = leagues.ToList().FindIndex(l => num(l["rangeMin"]) <= trophies && trophies <= num(l["rangeMax"]));
			return new JsonObject { ["current"] = copy(leagues[index]), ["next"] = index + 1 < leagues.Count ? copy(leagues[index + 1]) : null };
		}

		// Type 0 alliances by point, 1 all players, 2 the player's alliance, 3 the player's league (with list 13), by trophies.
		void getRanking(Session s, JsonObject doc, JsonObject p, Reply r)
		{
			int type = num(p["type"]);
			JsonArray ranking = new JsonArray();
			if (type == 0) {
				foreach (JsonObject alliance in alliances.Values.OrderByDescending(a => num(a["point"]))) {
					JsonObject row = summary(alliance);
					row["rank"] = ranking.Count + 1;
					row["point"] = copy(alliance["point"]);
					row["flex"] = 0;
					ranking.Add(row);
				}
			} else {
				JsonObject own = league(doc);
				IEnumerable<JsonObject> ranked = players.Values;
				if (type == 2) ranked = ranked.Where(o => o == doc || (str(doc["alliance"]) != "-1" && str(o["alliance"]) == str(doc["alliance"])));
				if (type == 3) ranked = ranked.Where(o => num(o["trophies"]) >= num(own["current"]["rangeMin"]) && num(o["trophies"]) <= num(own["current"]["rangeMax"]));
				foreach (JsonObject other in ranked.OrderByDescending(o => num(o["trophies"]))) {
					ranking.Add(new JsonObject {
						["_id"] = copy(other["_id"]), ["name"] = copy(other["name"]), ["level"] = copy(other["level"]), ["rank"] = ranking.Count + 1,
						["trophies"] = copy(other["trophies"]), ["allianceName"] = copy(other["allianceName"]), ["flex"] = 0,
					});
				}
				if (type == 3) r.List(13, own);
			}
			r.result = new JsonObject { ["ranking"] = ranking, ["dataCount"] = ranking.Count };
		}
	}
}
