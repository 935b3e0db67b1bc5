using System;

/// <summary>
/// The drones in the order they unlock, each with the star command level that unlocks it, seen
/// from one star command level (DataSystem.getUnlockDroneTable builds it).
/// </summary>
public class UnlockDroneTableData
{
	int[] unlockOrder;
	int[] unlockLevels;
	int starCommandLevel;

	public UnlockDroneTableData(int[] unlockOrder, int[] unlockLevels, int starCommandLevel)
	{
		this.unlockOrder = unlockOrder;
		this.unlockLevels = unlockLevels;
		this.starCommandLevel = starCommandLevel;
	}

	public int[] getUnlockOrder()
	{
		return unlockOrder;
	}

	public int getUnlockDroneCount()
	{
		int count = 0;
		foreach (int level in unlockLevels) {
			if (level <= starCommandLevel) {
				count++;
			}
		}
		return count;
	}

	public bool checkUnlockFromID(int droneID)
	{
		int index = Array.IndexOf(unlockOrder, droneID);
		return index >= 0 && unlockLevels[index] <= starCommandLevel;
	}

	/// <summary>
	/// The drone that the star command level unlocks, or -1.
	/// </summary>
	public int getUnlockDroneIDFromSCLevel(int level)
	{
		int index = Array.IndexOf(unlockLevels, level);
		return index < 0 ? -1 : unlockOrder[index];
	}
}
