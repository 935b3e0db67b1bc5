using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class UIProfileOpenButton : MonoBehaviour
{
    private string _targetPlayerID = string.Empty;

    /// <summary>
    /// Falls back to the ID in the first entry of data list 1 when no target was set, and caches it
    /// in the field.
    /// </summary>
    public string targetPlayerID
    {
        get
        {
            if (string.IsNullOrEmpty(this._targetPlayerID))
            {
                this._targetPlayerID = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["_id"].ToString();
            }
            return this._targetPlayerID;
        }
        set
        {
            this._targetPlayerID = value;
        }
    }

    /// <summary>
    /// The button's click: the profile of the target player, the player's own when none was set.
    /// </summary>
    public void click()
    {
        SceneSystem.WORLD.GetComponent<SceneSystem>().instanceUI("ui/Panel (profile)").GetComponent<Profile>().open(this.targetPlayerID);
    }
}
