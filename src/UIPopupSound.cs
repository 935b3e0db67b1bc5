/*
 * Plays one sound once the object has been enabled for 0.1 seconds and another when it is disabled
 * after that, so a popup that is shown only briefly plays neither.
 */
using UnityEngine;

public class UIPopupSound : MonoBehaviour
{
    private bool isEnabled;
    private float time;

    private void OnDisable()
    {
        if (SceneSystem.WORLD != null)
        {
            if (!this.isEnabled)
            {
                return;
            }
            SoundSystem.playSE(34, 0.5f);
            // Resetting the timer makes the next enable wait the full 0.1 seconds again.
            this.time = 0f;
            this.isEnabled = false;
        }
    }

    private void Update()
    {
        if (!this.isEnabled)
        {
            if (this.time < 0.1f)
            {
                this.time += Time.deltaTime;
                this.isEnabled = false;
            }
            else if (this.time >= 0.1f)
            {
                SoundSystem.playSE(33, 0.5f);
                this.isEnabled = true;
            }
        }
    }
}
