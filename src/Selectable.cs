using UnityEngine;

/// <summary>
/// Marks a structure held in the player's selection.
/// </summary>
public class Selectable : MonoBehaviour
{
	/// <summary>
	/// Lets the structure go where it stands, through its Draggable, and removes the mark.
	/// </summary>
	public void saveAndDestroy()
	{
		GetComponent<Draggable>().deselect();
		Destroy(this);
	}
}
