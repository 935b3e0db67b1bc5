/*
 * Switches one tab between a selected and an unselected look and sets its label text;
 * UITabController calls on and off on each tab it manages.
 */
using UnityEngine;

public class UITab : MonoBehaviour
{
    [SerializeField]
    private UISprite mainSprite;
    [SerializeField]
    private UILabel label;
    [SerializeField]
    private GameObject arrow;

    [SerializeField]
    private string onSpriteName;

    [SerializeField]
    private string offSpriteName;

    [SerializeField]
    private UIButton button;

    private int no;

    /// <summary>
    /// Selected look is the on-sprite, a visible arrow and a white label; off reverses all three,
    /// so either call leaves a consistent state.
    /// </summary>
    public void on()
    {
        mainSprite.spriteName = onSpriteName;
        arrow.SetActive(true);
        label.color = Color.white;
    }

    public void off()
    {
        mainSprite.spriteName = offSpriteName;
        arrow.SetActive(false);
        label.color = Color.gray;
    }

    public void setText(string text)
    {
        label.text = text;
    }
}
