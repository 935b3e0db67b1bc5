// Stand-in for the game's server: its store (players and their accounts, alliances, galaxy maps, replays), kept in a
// file when the server is given one, so that a player created in one run of the program signs in on the next.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	partial class Game
	{
		string storeFile;

		public void Open(string file)
		{
			storeFile = file;
			if (!File.Exists(file)) return;
			JsonObject store = JsonNode.Parse(File.ReadAllText(file)).AsObject();
			fill(players, store["players"]);
			fill(alliances, store["alliances"]);
			fill(maps, store["maps"]);
			fill(replays, store["replays"]);
			foreach (KeyValuePair<string, JsonNode> a in store["accounts"].AsObject()) {
				accounts[a.Key] = new Account { hash = str(a.Value["hash"]), fbId = str(a.Value["fbId"]) };
			}
			lastLogId = num(store["lastLogId"]);
		}

		void save()
		{
			if (storeFile == null) return;
			JsonObject store = new JsonObject {
				["players"] = dump(players), ["alliances"] = dump(alliances), ["maps"] = dump(maps), ["replays"] = dump(replays),
				["accounts"] = new JsonObject(accounts.Select(a => KeyValuePair.Create(a.Key, (JsonNode)new JsonObject { ["hash"] = a.Value.hash, ["fbId"] = a.Value.fbId }))),
				["lastLogId"] = lastLogId,
			};
			File.WriteAllText(storeFile, store.ToJsonString());
		}

		static void fill<T>(Dictionary<string, T> into, JsonNode from) where T : JsonNode
		{
			foreach (KeyValuePair<string, JsonNode> p in from.AsObject()) into[p.Key] = (T)p.Value?.DeepClone();
		}

		static JsonObject dump<T>(Dictionary<string, T> from) where T : JsonNode
		{
			return new JsonObject(from.Select(p => KeyValuePair.Create(p.Key, p.Value?.DeepClone())));
		}
	}
}
