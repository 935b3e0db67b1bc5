/// <summary>
/// Quartz collected: the diamond collect effect with the quartz particles.
/// </summary>
public class QuartzCollectEffect : DiamondCollectEffect
{
	protected override string prefabName {
		get { return "Prefabs/effects/GameObject (quartzCollect)"; }
	}
}
