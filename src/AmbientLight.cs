using UnityEngine;

/// <summary>
/// 周囲光設定
/// </summary>
public class AmbientLight : MonoBehaviour
{
	public Color color = Color.blue; //周囲光

	void Awake()
	{
		// Set once on Awake; later changes to color have no effect.
		RenderSettings.ambientLight = color;
	}
}
