/*
 * Keeps registered drone objects orbiting this object's position on a horizontal circle, evenly
 * spaced and turning together. Each frame Update drops destroyed entries, advances the shared spin
 * angle by rotationSpeed, and eases every drone toward its slot and facing. registerShip adds
 * drones and sets radius and speed. When this component is destroyed, each surviving drone takes
 * damage equal to twice its max health.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaucerDroneSystem : MonoBehaviour {

    public float spinAngle;
    public List<GameObject> saucerDroneList = new List<GameObject>();
    public float rotationSpeed = 0.05f;
    public float radius = 4f;

    void Update() {
        this.saucerDroneList.Remove(null);
        for (int i = this.saucerDroneList.Count - 1; 0 <= i; i--) {
            if (this.saucerDroneList[i] == null) {
                this.saucerDroneList.RemoveAt(i);
            }
        }
        // spinAngle is in radians; it feeds Cos and Sin directly and is converted to degrees for
        // the yaw.
        this.spinAngle += rotationSpeed * Time.deltaTime;
        for (int j = 0; j < this.saucerDroneList.Count; j++) {
            this.calculateObjectRadian(j, this.spinAngle);
        }
    }

    void OnDestroy() {
        for (int i = 0; i < this.saucerDroneList.Count; i++) {
            if (this.saucerDroneList[i] == null) {
                continue;
            }
            HealthSystem healthSystem = this.saucerDroneList[i].GetComponent<HealthSystem>();
            healthSystem.takeDamage(healthSystem.maxHealth * 2f, false);
        }
    }

    private void calculateObjectRadian(int i, float angle = 0f) {
        GameObject gameObject = this.saucerDroneList[i];
        int count = this.saucerDroneList.Count;
        // Slots are spaced 2π/count apart in reverse list order: with 4 drones, index 0 sits 3π/2
        // ahead of the spin angle and index 3 sits on it, so removing a drone re-spaces the rest.
        float num = angle + (count - 1 - i) / (float)count * 6.28318548f;
        float p = base.transform.position.x + this.radius * Mathf.Cos(num);
        float y = gameObject.transform.position.y;
        float p2 = base.transform.position.z + this.radius * Mathf.Sin(num);
        Vector3 b = new Vector3(p, y, p2);
        // Moves a fraction of the way each frame rather than snapping, so drones glide into new
        // slots; the current height is kept here and local y is eased toward zero separately.
        float t = 2f * Time.deltaTime;
        gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, b, t);
        if (0f < gameObject.transform.localPosition.y) {
            Vector3 localPosition = gameObject.transform.localPosition;
            localPosition.y = Mathf.Lerp(localPosition.y, 0f, 1f * Time.deltaTime);
            gameObject.transform.localPosition = localPosition;
        }
        // 360 / count is integer division, so with 7 drones each slot's facing steps 51 degrees.
        float y2 = 0f - (angle * 57.29578f + (float)((float)(360 / count) * (count - 1 - i)));
        gameObject.transform.eulerAngles = new Vector3(0f, y2, 0f);
    }

    public void registerShip(GameObject ship) {
        // Already registered ships are ignored, leaving radius and speed unchanged.
        if (this.saucerDroneList.IndexOf(ship) != -1) {
            return;
        }
        this.saucerDroneList.Add(ship);
        Status component = ship.GetComponent<Status>();
        this.radius = 5f;
        this.rotationSpeed = (float)component.speed / 0.02f;
    }
}
