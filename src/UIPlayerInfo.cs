/*
 * Keeps a player header in sync with the data system. OnEnable draws once and subscribes to
 * onSetData, and OnDisable unsubscribes. onDataUpdate ignores other data types and writes the
 * name, trophies, level and three exp values, and each exp setter recomputes the gauge. Update
 * refreshes the VIP cooldown label every frame.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class UIPlayerInfo : MonoBehaviour 
{
	[SerializeField]
	UILabel nameLabel;

	[SerializeField]
	UILabel trophiesLabel;

	[SerializeField]
	UISprite expGageSprite;

	[SerializeField]
	UILabel levelLabel;

	//inspector 에서 DetailOpen의 raycast 처리를 위해 사용
	[SerializeField]
	Collider[] colliders;

	//be enable if vip user
	[SerializeField]
	UIWidget[] vipIcons;

	[SerializeField]
	UILabel vipCoolTimeLabel;

	int _nextExp;
	int _currentExp;
	int _beforeExp;
	TimeSpan vipCool;

	bool _detailOpenEnable = true;

	#region prop 

	public string playerName
	{
		get
		{
			return nameLabel.text;
		}
		set
		{
			nameLabel.text = value;
		}
	}

	public int trophies
	{
		get
		{
			// Parses the label text, so it throws if the label holds non-numeric text.
			return int.Parse( trophiesLabel.text );
		}
		set
		{
			trophiesLabel.text = value.ToString();
		}
	}

	public int level
	{
		get
		{
			return int.Parse( levelLabel.text );
		}
		set
		{
			levelLabel.text = value.ToString();
		}
	}

	public int nextExp
	{
		get
		{
			return _nextExp;
		}
		set
		{
			_nextExp = value;
			feedGage();
		}
	}

	public int currentExp
	{
		get
		{
			return _currentExp;
		}
		set
		{
			_currentExp = value;
			feedGage();
		}
	}

	public int beforeExp
	{
		get
		{
			return _beforeExp;
		}
		set
		{
			_beforeExp = value;
			feedGage();
		}
	}

	public bool detailOpenEnable
	{
		get
		{
			return _detailOpenEnable;
		}
		set
		{
			_detailOpenEnable = value;
			// colliders must be assigned, or this loop throws.
			foreach( Collider col in colliders )
			{
				col.enabled = _detailOpenEnable;
			}
		}
	}

	#endregion

	// Use this for initialization
	void Start () 
	{
		
	}

	void OnEnable()
	{
		onDataUpdate((int)DataSystem.DataType.Player);
		SceneSystem.DATA.dataList.onSetData += onDataUpdate;
	}

	void OnDisable()
	{
		SceneSystem.DATA.dataList.onSetData -= onDataUpdate;
	}

	/// <summary>
	/// Shows the player's document; the gauge runs from this level's total exp to the next one's.
	/// </summary>
	void onDataUpdate(int dataType)
	{
		if (dataType != (int)DataSystem.DataType.Player) {
			return;
		}
		PlayerInfoData info = SceneSystem.DATA.getPlayerInfoData(0);
		JSONNode expTable = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["playerExp"];
		playerName = info.name;
		trophies = info.winPoint;
		level = info.level;
		// The exp table is indexed by level minus one; at level 3 the gauge runs from expTable[1]
		// to expTable[2], and at level 1 it starts from 0.
		beforeExp = info.level >= 2 ? expTable[info.level - 2].AsInt : 0;
		nextExp = expTable[info.level - 1].AsInt;
		// Every setter refreshes the gauge, so only the fill after this last assignment reflects
		// all three new values.
		currentExp = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["exp"].AsInt;
	}
	
	// Update is called once per frame
	void Update () 
	{
		vipCool = SceneSystem.DATA.vipSystem.getShortenCoolTimeSpan( VipShortenMode.Construction );
		if( vipCool.TotalSeconds > 0 )
		{
			// The span is negated before formatting.
			vipCoolTimeLabel.text = TimeSystem.timeSpanToTime( -vipCool, false );
		}
		else
		{
			vipCoolTimeLabel.text = Localizable.parse( "LABEL_VIP_AVAILABLE" );
		}
	}

	void feedGage() 
	{
		if( expGageSprite != null )
		{
			// Fraction of the way from this level's exp to the next one's: before 100, next 300
			// and current 150 give 50/200 = 0.25; equal before and next divide by zero.
			expGageSprite.fillAmount  = ( _currentExp - _beforeExp  ) / (float)( _nextExp - _beforeExp  );
		}
	}
	
	public void openVipDetail()
	{
		UIVipSystemInfo.open();
	}
}
