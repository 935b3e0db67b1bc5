using System;

/// <summary>
/// Color and slot of each ElementType (the keys of the "elements" json: color, then slot), and its
/// bonus texts. Power is in hundredths of the bonus rate, which reads as a percentage.
/// </summary>
public static class ElementTypeExtends
{
	public static string GetElementColor(this ElementType type)
	{
		if (type <= ElementType.MineAttackUp) {
			return ElementColor.Red;
		}
		if (type <= ElementType.StructureHPUp) {
			return ElementColor.Green;
		}
		return ElementColor.Blue;
	}

	public static int GetElementSlot(this ElementType type)
	{
		int index = (int)type;
		return index < (int)ElementType.Resource1ProductionUp ? index % 4 + 1 : index - (int)ElementType.Resource1ProductionUp + 1;
	}

	/// <summary>
	/// An unknown color and slot pair throws.
	/// </summary>
	public static ElementType getElementType(string color, string slot)
	{
		int slotNumber = int.Parse(slot);
		foreach (ElementType type in Enum.GetValues(typeof(ElementType))) {
			if (type.GetElementColor() == color && type.GetElementSlot() == slotNumber) {
				return type;
			}
		}
		throw new ArgumentException("no element for color " + color + " slot " + slot);
	}

	public static string GetBonusText(this ElementType type, int power)
	{
		return Localizable.parse("ELEMENT_BONUS_" + type.ToString().ToUpperInvariant()).Replace("<power>", power.ToString());
	}

	public static string GetBonusEmptyText(this ElementType type, int power)
	{
		return Localizable.parse("ELEMENT_BONUS_EMPTY_" + type.ToString().ToUpperInvariant()).Replace("<power>", power.ToString());
	}
}
