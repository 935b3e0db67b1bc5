/*
 * Drives the alliance create and settings form. Awake fills the four slide boxes from settings
 * data and helper strings. resetAllianceData then sets the form up for creating an alliance, or
 * setAllianceData loads an existing alliance's JSON for editing. Both set the same box defaults
 * before any override. The two input handlers clean the text after each edit.
 */
using System;
using System.Globalization;
using UnityEngine;

public class UIAllianceSetting : MonoBehaviour
{
	public UIInput nameLabel;

	public UIInput descriptionLabel;

	public UIAllianceSymbol symbol;

	public UISlideBox joinMethodBox;

	public UISlideBox requiredScoreBox;

	public UISlideBox playStyleBox;

	public UISlideBox languageBox;

	public GameObject createSettingsButton;

	public GameObject saveSettingsButton;

	public void OnChangeName()
	{
		var stringInfo = new StringInfo(this.nameLabel.value);
		// A string whose text elements span several chars is cleared outright: "A" plus an emoji
		// stored as a surrogate pair has Length 3 but 2 text elements, so the name becomes empty.
		if (stringInfo.LengthInTextElements < this.nameLabel.value.Length)
		{
			this.nameLabel.value = string.Empty;
		}
		// Line breaks are removed so the name stays on one line; the description handler keeps
		// them.
		this.nameLabel.value = this.nameLabel.value.Replace("\n", string.Empty).Replace("\r", string.Empty);
		this.nameLabel.value = StringExtensions.SubstringInByte(this.nameLabel.value, this.nameLabel.characterLimit);
		this.nameLabel.value = NGUIText.StripSymbols(this.nameLabel.value);
		if (this.nameLabel.value.Replace(" ", string.Empty).Replace("　", string.Empty).Length == 0)
		{
			this.nameLabel.value = this.nameLabel.value.Replace(" ", string.Empty).Replace("　", string.Empty);
		}
		this.nameLabel.label.text = this.nameLabel.value;
	}

	public void OnChangeDesc()
	{
		var stringInfo = new StringInfo(this.descriptionLabel.value);
		if (stringInfo.LengthInTextElements < this.descriptionLabel.value.Length)
		{
			this.descriptionLabel.value = string.Empty;
		}
		this.descriptionLabel.value = StringExtensions.SubstringInByte(this.descriptionLabel.value, this.descriptionLabel.characterLimit);
		this.descriptionLabel.value = NGUIText.StripSymbols(this.descriptionLabel.value);
		this.descriptionLabel.label.text = this.descriptionLabel.value;
	}

	private void Awake()
	{
		// Items are added in code order, so a box index equals the code given to the string
		// helpers, e.g. joinMethodBox index 2 shows getJoinTypeString(2).
		this.joinMethodBox.itemList.Add(UIAllianceSystem.getJoinTypeString(0));
		this.joinMethodBox.itemList.Add(UIAllianceSystem.getJoinTypeString(1));
		this.joinMethodBox.itemList.Add(UIAllianceSystem.getJoinTypeString(2));
		for (int i = 0; i < SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["alliance"]["allianceTrophies"].Count; i = i + 1)
		{
			// Entries are the ToString text of each allianceTrophies value; setAllianceData finds
			// the selected entry by comparing against this text.
			this.requiredScoreBox.itemList.Add(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["alliance"]["allianceTrophies"][i].ToString());
		}
		this.playStyleBox.itemList.Add(UIAllianceSystem.getPlayStyleString(0));
		this.playStyleBox.itemList.Add(UIAllianceSystem.getPlayStyleString(1));
		this.playStyleBox.itemList.Add(UIAllianceSystem.getPlayStyleString(2));
		this.playStyleBox.itemList.Add(UIAllianceSystem.getPlayStyleString(3));
		// The bound is inclusive: a maxLanguageIndex of 5 yields six languages, indices 0 through
		// 5.
		for (int j = 0; j <= SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["alliance"]["maxLanguageIndex"].AsInt; j = j + 1)
		{
			this.languageBox.itemList.Add(UIAllianceSystem.getLanguageString(j));
		}
	}

	public void resetAllianceData()
	{
		base.transform.Find("Label (title)").GetComponent<UILabel>().text = Localizable.parse("LABEL_ALLIANCE_CREATION");
		this.nameLabel.value = string.Empty;
		this.descriptionLabel.value = string.Empty;
		this.nameLabel.transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
		this.descriptionLabel.transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
		this.createSettingsButton.SetActive(true);
		this.saveSettingsButton.SetActive(false);
		int asInt = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["alliance"]["allianceCreateCost"].AsInt;
		this.createSettingsButton.transform.Find("Label (cost)").GetComponent<UILabel>().text = asInt.ToString();
		// The cost turns red when it exceeds the player's resource1 and yellow otherwise, e.g. a
		// cost of 1000 is red against 800 and yellow against 1000.
		if (asInt > SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["resource1"].AsInt)
		{
			this.createSettingsButton.transform.Find("Label (cost)").GetComponent<UILabel>().color = ColorExtends.SetFromHexString("FF0000");
		}
		else
		{
			this.createSettingsButton.transform.Find("Label (cost)").GetComponent<UILabel>().color = ColorExtends.SetFromHexString("FFFF00");
		}
		// Create mode keeps the name input clickable with its background shown; setAllianceData
		// turns both off, so an existing name can't be edited.
		this.nameLabel.GetComponent<Collider>().enabled = true;
		this.nameLabel.transform.Find("Background").gameObject.SetActive(true);
		this.requiredScoreBox.index = 0;
		this.joinMethodBox.index = 1;
		this.playStyleBox.index = 3;
		this.languageBox.index = 0;
		// The saved locale name is parsed into a SystemLanguage and mapped through
		// langIndexLocalizeKeyTable; that index is used only within maxLanguageIndex, else
		// language stays 0. settingsLocalize must name a SystemLanguage present in the table.
		if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["alliance"]["maxLanguageIndex"].AsInt >= UIAllianceSystem.langIndexLocalizeKeyTable[(SystemLanguage)Enum.Parse(typeof(SystemLanguage), LocalSaveData.settingsLocalize)])
		{
			this.languageBox.index = UIAllianceSystem.langIndexLocalizeKeyTable[(SystemLanguage)Enum.Parse(typeof(SystemLanguage), LocalSaveData.settingsLocalize)];
		}
	}

	public void setAllianceData(SimpleJSON.JSONNode node)
	{
		base.transform.Find("Label (title)").GetComponent<UILabel>().text = Localizable.parse("LABEL_ALLIANCE_SETTINGS");
		this.nameLabel.value = node["name"].Value;
		this.descriptionLabel.value = node["description"].Value;
		this.createSettingsButton.SetActive(false);
		this.saveSettingsButton.SetActive(true);
		this.nameLabel.GetComponent<Collider>().enabled = false;
		this.nameLabel.transform.Find("Background").gameObject.SetActive(false);
		this.requiredScoreBox.index = 0;
		// requiredScoreBox stays at 0 when the field is absent or matches no entry.
		if (node["requiredTrophies"] != null)
		{
			for (int i = 0; i < this.requiredScoreBox.itemList.Count; i = i + 1)
			{
				if (this.requiredScoreBox.itemList[i] == node["requiredTrophies"].ToString())
				{
					this.requiredScoreBox.index = i;
					break;
				}
			}
		}
		this.joinMethodBox.index = 1;
		if (node["joinType"] != null)
		{
			// joinType, playStyle and language are parsed as integers and used directly as box
			// indices, which relies on the code-order lists built in Awake.
			this.joinMethodBox.index = int.Parse(node["joinType"].ToString());
		}
		this.playStyleBox.index = 3;
		if (node["playStyle"] != null)
		{
			this.playStyleBox.index = int.Parse(node["playStyle"].ToString());
		}
		this.languageBox.index = 0;
		if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["alliance"]["maxLanguageIndex"].AsInt >= UIAllianceSystem.langIndexLocalizeKeyTable[(SystemLanguage)Enum.Parse(typeof(SystemLanguage), LocalSaveData.settingsLocalize)])
		{
			this.languageBox.index = UIAllianceSystem.langIndexLocalizeKeyTable[(SystemLanguage)Enum.Parse(typeof(SystemLanguage), LocalSaveData.settingsLocalize)];
		}
		// A language stored on the alliance overrides the locale-derived default chosen above.
		if (node["language"] != null)
		{
			this.languageBox.index = int.Parse(node["language"].ToString());
		}
	}
}
