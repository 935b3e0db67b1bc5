/// <summary>
/// What a VIP time shortening applies to; the number keys its data in VipMasterData and the player's
/// "vip" record.
/// </summary>
public enum VipShortenMode
{
	Construction = 0,
	CapitalRepair = 1,
	Research = 2,
}
