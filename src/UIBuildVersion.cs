/*
 * Shows the bundle version in the assigned label each time the object is enabled.
 */
using UnityEngine;

public class UIBuildVersion : MonoBehaviour {

    [SerializeField]
    private UILabel label;

    void OnEnable() {
        if (label != null) {
            this.label.text = SystemInfomation.BundleVesion;
        }
    }
}
