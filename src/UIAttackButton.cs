/*
 * In Titan Assault scenes, each time the button is enabled, its label is centred and its cost and
 * icon are hidden.
 */
using UnityEngine;

public class UIAttackButton : MonoBehaviour {

    [SerializeField]
    private Transform label;
    [SerializeField]
    private GameObject cost;
    [SerializeField]
    private GameObject icon;

    private void OnEnable()
    {
        if (SceneSystem.isTitanAssault)
        {
            label.localPosition = Vector3.zero;
            cost.SetActive(false);
            icon.SetActive(false);
        }
    }
}
