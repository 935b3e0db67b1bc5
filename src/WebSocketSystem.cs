// Wire protocol between the game and its server (the server stand-in is written from this):
//
// HTTP (LoginSystem through WWWSystem.wrapAndSend; POST, JSON object body, JSON object reply):
//   /checkVersion {version}            -> {valid:1} | {update:storeUrl} | {redirect:1} | {error:code} | {maint:{code,msg}}
//   /createPlayer {name, osInfo}       -> {_id, hash} | {error:code}  (26: a banned word in the name)
//   /login        {_id, hash}          -> {ws:"ws://host:port/path", token, time} | {error} | {maint:{code,msg}}
//                                         (maint code 1 still carries ws/token/time: login goes on)
//   /fbLogin      {fb_id, osInfo}      -> {_id, hash}, both "" when no player is linked
//   /getPlayersByName, /getNPCsByName, /getTitanAreasByName {name} -> {players [{_id, name}]} (the debug panel's
//                                         look-ups, before any login; its sign-in sends hash LoginSystem.createHash(_id))
//   Dates are UTC text "yyyy-MM-ddTHH:mm:ssZ"; "time" is the server's clock (TimeSystem).
//
// WebSocket (text frames, one JSON object each), opened on the address that /login names:
//   client -> server  {"cmd": name, "seq": n, "params": {...}}
//     The first message on a socket is cmd "login" {_id, hash, token, type: "player"|"npc"|"titanArea"}.
//     Messages still unanswered when a socket drops are sent again after the next login.
//   server -> client  {"seq": n, "cmd": name, "lists": {"<index>": value, ...}, "result": {...}}
//     or {"seq": n, "cmd": name, "error": code} for a refused command.
//     "lists" are stored into SceneSystem.DATA.dataList at each index, in any order, before the
//     command's own handling; DataSystem.DataType names every index and the shape of each list,
//     and each request method of DataSystem names the lists and result keys its reply carries.
//   Commands (params -> what the reply carries; "patch" = DataSystem's player/layout patch -> lists 1, result {_id}):
//     login -> lists 0-6, 8, 13, 14, 17-21, result {time} | errorReport {condition, stackTrace, scene} -> an empty reply
//     patch: beginConstruction, beginConstructionWithInstantCompletion, instantConstruction, cancelConstruction,
//       instantRepairs, setResearch, setResearchWithInstant, instantResearch, cancelResearch, updateExp,
//       removeStructureDamages, saveTutorial, clearMapArea, setDispatchOperation, collectDispatchReward, saveSNSRewards,
//       claimMonthlyPassReward, vipShorten, moveStructure, collectResource, collectElement, instantElementGeneration,
//       cancelElementGeneration, beginAttack
//     requestSOS {message} + patch | responseSOS {target_id, capital} + patch (the ship joins the target's aliment)
//     syncMapData -> lists 1, 5 | collectGalaxyMapRewardPoint {area, index} -> lists 1, 5
//     pullRandomPlayer, getPlayerByUid {_id, type}, revengeMatching {_id, player} -> lists 2, 3 (revenge: 1 too)
//     saveBattleResult {battle..., player, result} -> lists 1, 5, result as sent
//     saveTitanBattleResult {battle..., result} -> lists 1, 8, 17, result as sent
//     saveReplay {replay} -> result {replay_id} | loadReplay {replay_id} -> result: the replay as saved
//     setReadAttackLog {incID} | claimMapReward {reward_id} -> list 1
//     getTitanAssault {_id} -> lists 8, 17 | getTitanArea {_id} -> list 2, result {titanType, areaIndex, point,
//       currentPoint, mapID, cameraRotate} | claimTAReward {_id, index} -> list 1
//     getAlliance {_id, own} -> list 8 (own) or 9 | searchAlliance {keyword, playStyle, language} -> result {results}
//     createOrUpdateAlliance {alliance, create, player}, joinAlliance {_id, recommended}, leaveAlliance -> lists 1, 8
//     approvalAlliance, rejectAlliance {_id}, sendAllianceRecruit -> list 8 | addChatLog {message} -> "chat" pushes
//     getAliment -> lists 1, 20 | getRanking {type} -> result {ranking, dataCount} (type 3: list 13 too)
//     validateReceiptWithAddItem {item, receipt, signature, platform} -> list 1 (a receipt the server cannot
//       verify with the store is refused) | buyPaidItemDebug {productID}: refused
//     canBuyQuartz, buyQuartz, beginElemenetGeneration {color, level}, collectAchievement {index}, fbConnected {fb_id, force}
//       -> list 1
//   server pushes (seq 0): "chat" {result: chat entry}, "deleteChat" {result:{_id}},
//     "attacked" {result:{until: date}} (another player attacks this base: the socket closes),
//     and "lists" alone to refresh data another player changed (alliance, aid).
using UnityEngine;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SimpleJSON;

/// <summary>
/// The game server's socket. Requests get a sequence id; a request counts as sent once its reply
/// has arrived and been stored. Replies are read on a socket thread and handled in Update, on the
/// engine's frames.
/// </summary>
public class WebSocketSystem : MonoBehaviour
{
	public static WebSocketSystem instance;

	static int lastSeq = 0;
	// Requests without a reply yet, in sending order.
	static readonly SortedDictionary<int, string> unanswered = new SortedDictionary<int, string>();

	ClientWebSocket socket;
	string url = string.Empty;
	string token = string.Empty;
	bool isOpen = false;
	bool closing = false;
	int loginSeq = -1;
	Task sendChain = Task.CompletedTask;
	readonly ConcurrentQueue<string> inbox = new ConcurrentQueue<string>();
	// Put in the inbox by the socket thread when the socket ends.
	const string CLOSED = "";

	void Awake()
	{
		instance = this;
		unanswered.Clear();
	}

	void Start()
	{
		// A stored player signs in; a new one first names a player (debug modes pick one instead).
		if (!EncryptedPlayerPrefs.HasKey("_id" + LoginSystem.idPostFix) && SceneSystem.GAME_MODE < SceneSystem.GAME_MODE_DEVELOPMENT) {
			LoginSystem.instance.showCreatePlayerPanel();
		} else {
			LoginSystem.instance.login();
		}
	}

	void OnDestroy()
	{
		closeSocket();
		if (instance == this) {
			instance = null;
		}
	}

	void Update()
	{
		string message;
		while (inbox.TryDequeue(out message)) {
			if (message == CLOSED) {
				onClosed();
				continue;
			}
			JSONNode json = JSONNode.Parse(message);
			int seq = json["seq"].AsInt;
			if (seq != 0 && seq != loginSeq && !unanswered.ContainsKey(seq)) {
				continue;
			}
			unanswered.Remove(seq);
			SceneSystem.DATA.receive(json);
		}
	}

	/// <summary>
	/// Signs in over HTTP; the reply comes back through afterLogin.
	/// </summary>
	public void login()
	{
		LoginSystem.instance.auth();
	}

	/// <summary>
	/// Opens the socket at the address the login reply names and sends the login command first.
	/// </summary>
	public void afterLogin(Dictionary<string, object> data)
	{
		url = data["ws"].ToString();
		token = data.ContainsKey("token") ? data["token"].ToString() : string.Empty;
		if (data.ContainsKey("time")) {
			TimeSystem.setServerTime(data["time"].ToString());
		}
		connect();
	}

	void connect()
	{
		closeSocket();
		closing = false;
		ClientWebSocket ws = new ClientWebSocket();
		socket = ws;
		sendChain = ws.ConnectAsync(new Uri(url), CancellationToken.None);
		sendChain.ContinueWith(t => receiveLoop(ws));
		loginSeq = ++lastSeq;
		write(SceneSystem.DATA.loginMessage(loginSeq, token));
		foreach (string pending in unanswered.Values) {
			write(pending);
		}
		isOpen = true;
	}

	async Task receiveLoop(ClientWebSocket ws)
	{
		byte[] buffer = new byte[64 * 1024];
		StringBuilder text = new StringBuilder();
		try {
			while (ws.State == WebSocketState.Open) {
				WebSocketReceiveResult r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
				if (r.MessageType == WebSocketMessageType.Close) {
					break;
				}
				text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
				if (r.EndOfMessage) {
					inbox.Enqueue(text.ToString());
					text.Clear();
				}
			}
		} catch (Exception e) {
			Debug.LogWarning("socket: " + e.Message);
		}
		if (ws == socket) {
			inbox.Enqueue(CLOSED);
		}
	}

	void write(string message)
	{
		ClientWebSocket ws = socket;
		byte[] bytes = Encoding.UTF8.GetBytes(message);
		sendChain = sendChain.ContinueWith(t => {
			if (ws.State == WebSocketState.Open) {
				ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
			}
		});
	}

	void onClosed()
	{
		isOpen = false;
		if (!closing) {
			ErrorPopup.displayMaintenanceWarning(string.Empty, string.Empty, true);
		}
	}

	/// <summary>
	/// Sends one command and returns its sequence id; a closed socket keeps it until the next login.
	/// </summary>
	public static int send(string cmd, JSONNode parameters)
	{
		int seq = ++lastSeq;
		string message = "{\"cmd\":\"" + cmd + "\",\"seq\":" + seq + ",\"params\":" + parameters.ToString() + "}";
		unanswered[seq] = message;
		if (instance != null && instance.isOpen) {
			instance.write(message);
		}
		return seq;
	}

	/// <summary>
	/// True once the reply to seq has arrived and been stored.
	/// </summary>
	public static bool isSent(int seq)
	{
		return !unanswered.ContainsKey(seq);
	}

	public static bool isSentAll()
	{
		return unanswered.Count == 0;
	}

	/// <summary>
	/// Signs in again after the socket dropped; unanswered requests go out again after the login.
	/// </summary>
	public static void retry()
	{
		instance.login();
	}

	public void closeSocket()
	{
		closing = true;
		isOpen = false;
		if (socket != null) {
			ClientWebSocket ws = socket;
			socket = null;
			if (ws.State == WebSocketState.Open) {
				ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
			} else {
				ws.Abort();
			}
		}
	}

	public string getURL()
	{
		return url;
	}
}
