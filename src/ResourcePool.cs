using UnityEngine;

/// <summary>
/// On a resource structure (ids 2-4, making resource 1-3): what it has made since it was last
/// collected (its layout entry's "updated"), at its hourly rate raised by the VIP and element
/// bonuses, up to its own storage. Selected (a tap on it or its icon) while something waits and
/// the player's storage has room, it is collected, and the sub menu stays closed (UISubMenuSystem).
/// </summary>
public class ResourcePool : MonoBehaviour
{
	Status status;

	void Awake()
	{
		status = GetComponent<Status>();
	}

	bool selected;

	void Update()
	{
		if (DragSystem.SELECTED == gameObject && !selected && displayIcon && !strageFull) {
			collect();
		}
		selected = DragSystem.SELECTED == gameObject;
	}

	/// <summary>
	/// Adds the yield to the player's resource, up to the storage maximum, and starts the pool
	/// again; a full storage takes nothing.
	/// </summary>
	public void collect()
	{
		if (strageFull) {
			UISystem.displayAnnouncement(Localizable.parse(Localizable.MSG_MAX_STORAGE_REACHED));
			return;
		}
		int room = SceneSystem.DATA.getMaxResourceLevels(0)[resourceID - 1] - SceneSystem.DATA.getResourceValue(0, resourceID);
		int amount = Mathf.Min((int)currentYield, room);
		if (amount < 1) {
			return;
		}
		status.updated = TimeSystem.format(TimeSystem.UtcNow);
		SceneSystem.DATA.collectResource(status._id, resourceID, amount);
		CollectEffectable.create("Common_Icon_Resource_0" + resourceID, transform, UISystem.instance.panelResourceUI.transform);
	}

	int resourceID
	{
		get { return status.id - Status.ID_RESOURCE_1 + 1; }
	}

	public float maxYield
	{
		get {
			switch (resourceID) {
			case DataSystem.RESOURCES_1_ID: return status.maxStorage1;
			case DataSystem.RESOURCES_2_ID: return status.maxStorage2;
			default: return status.maxStorage3;
			}
		}
	}

	public float currentYield
	{
		get {
			if (!TimeSystem.timeInPast(status.builtDateTime)) {
				return 0f;
			}
			float rate = SceneSystem.DATA.vipSystem.getResourceGainRate();
			ElementBoard elementBoard = SceneSystem.DATA.elementSystem.elementBoard;
			if (resourceID == DataSystem.RESOURCES_1_ID) {
				rate += elementBoard.getElementPower(ElementType.Resource1ProductionUp);
			} else if (resourceID == DataSystem.RESOURCES_2_ID) {
				rate += elementBoard.getElementPower(ElementType.Resource2ProductionUp);
			}
			double hours = (TimeSystem.UtcNow - TimeSystem.parseDateTime(status.updated)).TotalHours;
			return Mathf.Min(maxYield, (float)(hours * status.resourcesPerHour * rate));
		}
	}

	/// <summary>
	/// At least one whole unit is waiting to be collected.
	/// </summary>
	public bool displayIcon
	{
		get { return currentYield >= 1f; }
	}

	public bool isFull
	{
		get { return currentYield >= maxYield; }
	}

	/// <summary>
	/// The player's storage of this resource is full, so nothing more can be collected.
	/// </summary>
	public bool strageFull
	{
		get {
			return SceneSystem.DATA.getResourceValue(0, resourceID) >= SceneSystem.DATA.getMaxResourceLevels(0)[resourceID - 1];
		}
	}
}
