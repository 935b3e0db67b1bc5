/*
 * Component whose Close destroys its object, then raises postProcess for listeners.
 */
using UnityEngine;
using System;

public class UIClosable : MonoBehaviour {
    public event Action postProcess;
    public void Close() {
        Destroy(gameObject);
        if (postProcess != null) {
            postProcess();
        }
    }
}
