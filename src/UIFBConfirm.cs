/*
 * Shows a confirmation panel when the Facebook account is already linked to saved data, naming
 * that player and level. The player can cancel, which closes the panel and logs out of Facebook,
 * force the link, or log in as the linked player.
 */
using UnityEngine;
using System.Text;

public class UIFBConfirm : MonoBehaviour
{
    [SerializeField] private UILabel messageLabel;

    /// <summary>
    /// Creates the panel under the UI root and fills in the message before returning it.
    /// </summary>
    public static UIFBConfirm create(string playerName, int level)
    {
        GameObject asset = SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/ui/Panel (fbConfirm)", AssetSystem.LoadAssetMode.RESOURCES);
        Transform panel = Instantiate(asset.transform);
        panel.parent=UISystem.instance.transform;
        panel.localPosition=Vector3.zero;
        panel.localScale=Vector3.one;
        UIFBConfirm component = panel.GetComponent<UIFBConfirm>();

        string message = System.String.Empty;

        StringBuilder sb = new StringBuilder();
        sb.AppendLine(Localizable.parse("MSG_ALREADY_CONNECTED_DATA"));
        sb.AppendLine(Localizable.parse("MSG_CONNECTED_PLAYER_NAME"));
        sb.AppendLine(Localizable.parse("MSG_CONNECTED_PLAYER_LEVEL"));
        sb.AppendLine(Localizable.parse("MSG_CONFIRM_DATA_TRANSFER"));

        message = sb.ToString();

        // The localized lines hold <name> and <level> placeholders, replaced here with the
        // player's name and level.
        message = message.Replace("<name>", playerName);
        message = message.Replace("<level>", level.ToString());

        component.messageLabel.text = message;

        return component;
    }

    public void close()
    {
        Destroy(this.gameObject);
    }

    public void onCancelLinkage()
    {
        this.close();
        SceneSystem.facebookSystem.logout();
    }

    /// <summary>
    /// Sends the current Facebook user ID to fbConnected with true, leaving the panel open.
    /// </summary>
    public void onForceLinkage()
    {
        SceneSystem.DATA.fbConnected(FB.UserId, true);
    }

    public void onChangePlayer()
    {
        LoginSystem.instance.fbLogin(FB.UserId);
    }
}
