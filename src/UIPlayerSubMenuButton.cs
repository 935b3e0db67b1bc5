/*
 * Opens a player sub-menu for the stored player ID when clicked, places it at this button's world
 * position and hands the optional action to the menu's onClick.
 */
using System;
using UnityEngine;

public class UIPlayerSubMenuButton : MonoBehaviour
{
    public string targetPlayerID;
    public UIPlayerSubMenu.Align align;
    public Action action;
    public string[] buttonList;

    public void click()
    {
        if (!string.IsNullOrEmpty(this.targetPlayerID))
        {
            UIPanel component = base.GetComponentInParent<UIPanel>();
            // A depth one above the enclosing panel draws the menu over it. A null or empty ID
            // skips all of this.
            UIPlayerSubMenu fromOtherPlayer = UIPlayerSubMenu.create(this.targetPlayerID, UISystem.instance.gameObject, this.align, this.buttonList, component.depth + 1);
            fromOtherPlayer.transform.position = base.gameObject.transform.position;
            if (this.action != null)
            {
                fromOtherPlayer.onClick += this.action;
            }
        }
    }
}
