using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The alliance's chat and alliance log: the history in the own alliance's "chat" list, then the
/// entries the server pushes. Unread entries (newer than the last one seen, others' only) are
/// counted on the open-chat button's badge.
/// </summary>
public class ChatSystem
{
	const string READ_CHAT_DATE = "chatReadDate";
	const string READ_ALLIANCE_LOG_DATE = "allianceLogReadDate";

	public event Action<ChatData> onPushChatData;
	public event Action<ChatData> onDeleteChatData;

	List<ChatData> chatDataList = new List<ChatData>();

	public void refreshFromDataList()
	{
		chatDataList.Clear();
		JSONArray chat = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["chat"].AsArray;
		if (chat != null) {
			foreach (JSONNode entry in chat) {
				chatDataList.Add(new ChatData(entry));
			}
		}
		chatDataList.Sort();
		updateBadge();
	}

	public void addChatData(ChatData data)
	{
		chatDataList.Add(data);
		chatDataList.Sort();
		if (onPushChatData != null) {
			onPushChatData(data);
		}
		updateBadge();
	}

	public void deleteChatData(string _id)
	{
		ChatData data = chatDataList.Find(x => x._id == _id);
		if (data == null) {
			return;
		}
		chatDataList.Remove(data);
		if (onDeleteChatData != null) {
			onDeleteChatData(data);
		}
		updateBadge();
	}

	/// <summary>
	/// Newest first; a copy, so entries pushed while it is read do not disturb the reader.
	/// </summary>
	public IEnumerable<ChatData> getChatDataList()
	{
		return chatDataList.ToArray();
	}

	public void writeReadChatDateNow()
	{
		PlayerPrefs.SetString(READ_CHAT_DATE, TimeSystem.format(TimeSystem.UtcNow));
		PlayerPrefs.Save();
	}

	public void writeReadAllianceLogDateNow()
	{
		PlayerPrefs.SetString(READ_ALLIANCE_LOG_DATE, TimeSystem.format(TimeSystem.UtcNow));
		PlayerPrefs.Save();
	}

	public int getUnreadCount()
	{
		DateTime readChat = TimeSystem.parseDateTime(PlayerPrefs.GetString(READ_CHAT_DATE, string.Empty));
		DateTime readLog = TimeSystem.parseDateTime(PlayerPrefs.GetString(READ_ALLIANCE_LOG_DATE, string.Empty));
		string playerID = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["_id"].Value;
		int count = 0;
		foreach (ChatData data in chatDataList) {
			if (data.playerID != playerID && data.createAt > (data.isChatLog ? readChat : readLog)) {
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Shows the unread count on the "GameObject (badge)" child of the open-chat button, hidden at
	/// zero.
	/// </summary>
	public void updateBadge()
	{
		if (UISystem.instance == null || UISystem.instance.buttonOpenChat == null) {
			return;
		}
		Transform badge = UISystem.instance.buttonOpenChat.transform.Find("GameObject (badge)");
		if (badge == null) {
			return;
		}
		int count = getUnreadCount();
		badge.gameObject.SetActive(count > 0);
		UILabel label = badge.GetComponentInChildren<UILabel>();
		if (label != null) {
			label.text = count.ToString();
		}
	}
}
