/*
 * Describes one element by level, power, color and slot, with its ElementType derived from color
 * and slot. It supplies sprite names, localized names and bonus text, switching to empty-slot
 * variants when the level is zero or below.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElementData {
	
	public readonly ElementType type;

    private static Dictionary<string, int> COLOR_MAP;

    public readonly SafeInt level = 0;
    public readonly SafeInt power = 0;
    public readonly SafeString color = ElementColor.Non;
    public readonly SafeString slot = "0";

    public ElementData(int l, int p, string c, string s)
    {
        this.level = l;
        this.power = p;
        this.color = c;
        this.slot = s;
        // The type is computed only after color and slot are assigned, since it is looked up from
        // both.
        this.type = ElementTypeExtends.getElementType(this.color, this.slot);
    }


    public bool isEmpty
    {
        get
        {
            return (int)this.level <= 0;
        }
    }

    public string getSpriteName()
    {
        // Empty slots show the level-1 sprite of their color.
        if (this.isEmpty)
        {
            return getSpriteName(this.color.value, 1);
        }
        return getSpriteName(this.color.value, this.level.value);
    }

    public string getName()
    {
        if (this.isEmpty)
        {
            return Localizable.parse("LABEL_EMPTY_SLOT");
        }
        else
        {
            var labelName = string.Empty;
            // Only red, blue and green have name keys; the level number replaces "<level>" in the
            // localized text.
            switch ((string)color)
            {
				case ElementColor.Red:
					labelName = "ELEMENT_RED";
					break;
				case ElementColor.Blue:
					labelName = "ELEMENT_BLUE";
					break;
				case ElementColor.Green:
					labelName = "ELEMENT_GREEN";
					break;
            }
            return Localizable.parse(labelName).Replace("<level>", this.level.ToString());
        }
    }

    /// <summary>
    /// 현재 추가되는 총합 보너스 수치를 텍스트 형태로 리턴한다.
    /// </summary>
    /// <returns>현재 추가 되는 보너스 수치 텍스트.</returns>
    public string getBonusText()
    {
        // Power is passed in both cases; the level alone picks the filled or empty wording.
        if ((int)this.level > 0)
        {
            return this.type.GetBonusText((int)this.power);
        }
        else
        {
            return this.type.GetBonusEmptyText((int)this.power);
        }
    }

    public static string getSpriteName(string color, int level)
    {
        // For color "r" and level 3 this yields "Element_img_Element_r_3".
        return string.Format("Element_img_Element_{0}_{1}", color, level);
    }
}
