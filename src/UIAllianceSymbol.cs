/*
 * Renders an alliance symbol from three layered sprites: a background picked by fieldNo, an emblem
 * picked by emblemNo, and a frame. refresh applies the numbers and runs on Awake, on inspector
 * edits, and after updateEmblemPattern loads the numbers from alliance data according to type.
 */
using System;
using UnityEngine;

public class UIAllianceSymbol : MonoBehaviour
{
	private const string BG_SPRITE_FORMAT = "AlliesSymbol_BG_{0:00}";

	private const string EMBLEM_SPRITE_FORMAT = "Symbol_{0:00}";

	[SerializeField]
	private UISprite bgSprite;

	[SerializeField]
	private UISprite emblemSprite;

	[SerializeField]
	private UISprite frameSprite;

	[Range(1f, 20f)]
	public int fieldNo;

	[Range(1f, 20f)]
	public int emblemNo;

	public int depth;

	public int type;

	public int emblemLoginIndex;

	private void Awake()
	{
		this.refresh();
	}

	public void refresh()
	{
		// A zero or negative number on either side hides all three sprites; otherwise names use
		// two digits, e.g. fieldNo 3 gives "AlliesSymbol_BG_03" and emblemNo 12 gives "Symbol_12".
		if (this.fieldNo <= 0 || this.emblemNo <= 0)
		{
			this.bgSprite.gameObject.SetActive(false);
			this.emblemSprite.gameObject.SetActive(false);
			this.frameSprite.gameObject.SetActive(false);
		}
		else
		{
			this.bgSprite.gameObject.SetActive(true);
			this.emblemSprite.gameObject.SetActive(true);
			this.frameSprite.gameObject.SetActive(true);
			this.bgSprite.spriteName = string.Format("AlliesSymbol_BG_{0:00}", this.fieldNo);
			this.emblemSprite.spriteName = string.Format("Symbol_{0:00}", this.emblemNo);
			// Depths stack background, emblem, then frame, so the frame draws on top.
			this.bgSprite.depth = this.depth;
			this.emblemSprite.depth = this.depth + 1;
			this.frameSprite.depth = this.depth + 2;
		}
	}

	private void OnValidate()
	{
		this.refresh();
	}

	public void updateEmblemPattern()
	{
		// Type 0 shows the player's own alliance emblem, and returns without refreshing if
		// alliance data isn't loaded.
		if (this.type == 0)
		{
			if (SceneSystem.DATA == null)
			{
				return;
			}
			if (SceneSystem.DATA.dataList == null || SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance] == null)
			{
				return;
			}
			if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["emblem"] != null)
			{
				// The emblem is a comma-separated pair, field first: "3,7" gives fieldNo 3 and
				// emblemNo 7; with no emblem both fall back to 5.
				string[] strs = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["emblem"].ToString().Split(new char[] { ',' });
				this.fieldNo = int.Parse(strs[0]);
				this.emblemNo = int.Parse(strs[1]);
			}
			else
			{
				this.fieldNo = 5;
				this.emblemNo = 5;
			}
		}
		else if (this.type == 1)
		{
			// Type 1 prefers the enemy emblem in the log entry at emblemLoginIndex, then the
			// top-level enemy emblem, then 5 and 5; other types keep the current numbers and only
			// refresh.
			if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["log"] != null && SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["log"][this.emblemLoginIndex] != null && SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["log"][this.emblemLoginIndex]["enemy"] != null && SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["log"][this.emblemLoginIndex]["enemy"]["emblem"] != null)
			{
				string[] strs1 = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["log"][this.emblemLoginIndex]["enemy"]["emblem"].ToString().Split(new char[] { ',' });
				this.fieldNo = int.Parse(strs1[0]);
				this.emblemNo = int.Parse(strs1[1]);
			}
			else if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["enemy"] == null || SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["enemy"]["emblem"] == null)
			{
				this.fieldNo = 5;
				this.emblemNo = 5;
			}
			else
			{
				string[] strs2 = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["enemy"]["emblem"].ToString().Split(new char[] { ',' });
				this.fieldNo = int.Parse(strs2[0]);
				this.emblemNo = int.Parse(strs2[1]);
			}
		}
		this.refresh();
	}
}
