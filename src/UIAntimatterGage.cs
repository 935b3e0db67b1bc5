/*
 * Tracks one antimatter pool for the selected capital ship and shows it as a label and a fill bar.
 * Awake sets the pool to the capital level's energy and stores itself in the static instance,
 * which useMatter and addMatter use. After each successful spend or refund, registered buttons are
 * enabled or greyed out by comparing the pool to their cost labels.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAntimatterGage : MonoBehaviour
{
    public static UIAntimatterGage instance = null;
    public const int DESTRUCTION_BONUS = 1;

    public GameObject capital;

    /// <summary>
    /// Awake overwrites this default.
    /// </summary>
    public SafeFloat currentAntimatter = 20;
    public float maxAntimatter = 20;

    public List<GameObject> antimatterReliantUI = new List<GameObject>();

    private UILabel label;
	private UISprite bar;

    void Awake()
    {
        instance = this;
		currentAntimatter = maxAntimatter = StructureMap.getLevel(ShipSelectable.SELECTED_CAPITAL, SceneSystem.DATA.getCapitalLevel(ShipSelectable.SELECTED_CAPITAL)).energy;
        label = GameObject.Find("Label (antimatter)").GetComponent<UILabel>();
		bar = GameObject.Find("Sprite (antimatterBar)").GetComponent<UISprite>();
        label.text = "" + currentAntimatter;
    }

	void Update() {
		// Clamps the pool to 0..max every frame.
		if (currentAntimatter > maxAntimatter)
			currentAntimatter = maxAntimatter;

		if (currentAntimatter < 0)
			currentAntimatter = 0;

		float val = currentAntimatter / maxAntimatter;

		// Maps the 0..1 ratio into a sub-range of the fill, e.g. a half-full pool gives 0.5.
		bar.fillAmount = Mathf.Lerp(0.19444445f, 0.8055556f, val);

        label.text = "" + Mathf.Floor(currentAntimatter);
	}

    public static bool useMatter(float amt)
    {
        if (instance == null)
            return false;
        // A spend that would go below zero changes nothing and returns false.
        if (instance.currentAntimatter - amt >= 0)
        {
            instance.currentAntimatter -= amt;
            // Buttons refresh only here and in addMatter, not in Update.
            instance.updateAntimatterReliantUI();
            return true;
        }
        return false;
    }

    public static bool addMatter(float amt)
    {
        if (instance == null)
            return false;
        // Over-max refunds are refused, not capped: 18 of 20 plus 5 returns false.
        if (instance.currentAntimatter + amt <= instance.maxAntimatter)
        {
            instance.currentAntimatter += amt;
            instance.updateAntimatterReliantUI();
            return true;
        }
        return false;
    }

    private void updateAntimatterReliantUI()
    {
        for (int i = 0; i < antimatterReliantUI.Count; i++)
        {
            UIButton button = antimatterReliantUI[i].GetComponent<UIButton>();
            UILabel costLabel = antimatterReliantUI[i].transform.FindChild("Label (cost)").GetComponent<UILabel>();
            // The cost label must hold integer text, or int.Parse throws.
            int cost = int.Parse(costLabel.text);
            if (currentAntimatter >= cost)
            {
                button.enabled = true;

                antimatterReliantUI[i].transform.FindChild<UISprite>("Sprite (background)").color = Color.white;
            }
            else
            {
                button.enabled = false;
                antimatterReliantUI[i].transform.FindChild<UISprite>("Sprite (background)").color = Color.grey;
            }
        }
    }

    public void registerButton(GameObject button)
    {
        antimatterReliantUI.Add(button);
    }
}
