/*
 * Builds one chat or alliance-log entry from a server JSON object, turning system event types into
 * localized text with the player's name filled in. Entries order newest first through both
 * comparison interfaces, and the two flags split them into plain chat versus every other type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;


[System.Serializable]
public class ChatData : System.IComparable<ChatData>, IComparer<ChatData>
{
	public string _id;
	public string allianceID;
	public System.DateTime createAt;
	public string type;
	public string playerID;
	public string playerName;
	public int level;
	public int rank;
	public string message;
	
	public ChatData (JSONNode data)
	{
		this._id = string.Empty;
		this.allianceID = string.Empty;
		this.createAt = DateTime.MinValue.ToUniversalTime();
		this.type = string.Empty;
		this.playerID = string.Empty;
		this.playerName = string.Empty;
		this.message = string.Empty;
		
		this._id = data ["_id"];
		this.allianceID = data ["alliance"];
		// DateTime.Parse throws FormatException when "createAt" is not a recognizable date, so a
		// malformed entry fails the whole constructor; the parsed time is converted to UTC so
		// entries compare on one clock.
		this.createAt = DateTime.Parse (data ["createAt"]).ToUniversalTime ();
		this.type = data ["type"];
		this.playerID = data["player_id"];
		this.playerName = data ["name"];
        this.level = data["level"].AsInt;
        this.rank = data["rank"].AsInt;

        // The four event types ignore the JSON "message" and build text from a localized template
        // whose "<name>" placeholder becomes the player's name.
        if (this.type == "join")
        {
            this.message = Localizable.parse("MSG_LOG_JOIN").Replace("<name>", this.playerName);
        }
        else if (this.type == "leave")
        {
            this.message = Localizable.parse("MSG_LOG_LEAVE").Replace("<name>", this.playerName);
        }
        else if (this.type == "titan_start")
        {
            this.message = Localizable.parse("MSG_LOG_TITAN_ASSAULT_START").Replace("<name>", this.playerName);
        }
        else if (this.type == "titan_end")
        {
            this.message = Localizable.parse("MSG_LOG_TITAN_ASSAULT_END").Replace("<name>", this.playerName);
        }
        else
        {
            string tempMessage = data["message"];
            // A null or empty message is stored as a single space rather than left empty.
            if (string.IsNullOrEmpty(tempMessage))
            {
                this.message = " ";
            }
            else
            {
                this.message = tempMessage;
            }
        }
	}
	
	int IComparable<ChatData>.CompareTo (ChatData other)
	{
		// Negating the comparison puts later times first: an entry at 10:00 against one at 09:00
		// gives -1, so sorting yields newest first.
		return -DateTime.Compare (this.createAt, other.createAt);
	}
	
	/// <summary>
	/// Same newest-first rule as CompareTo, for passing an instance as a comparer.
	/// </summary>
	int IComparer<ChatData>.Compare (ChatData x, ChatData y)
	{
		return -DateTime.Compare (x.createAt, y.createAt);
	}

	public bool isChatLog {
		get {
			return this.type == "chat";
		}
	}

	/// <summary>
	/// Exactly the complement of isChatLog, so join, leave and titan events all count as alliance
	/// logs.
	/// </summary>
	public bool isAllianceLog {
		get {
			return this.type != "chat";
		}
	}
}
