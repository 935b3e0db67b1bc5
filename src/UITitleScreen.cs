/*
 * Controls the title screen: it removes the debug button when GAME_MODE is 0 and lets a loading
 * bar fill gradually toward a target set by callers, instead of jumping to it.
 */
using UnityEngine;

public class UITitleScreen : MonoBehaviour {
	[SerializeField]
	private GameObject debugButton;
	[SerializeField]
	private GameObject loading;
	[SerializeField]
	private GameObject loadingBarRoot;
	[SerializeField]
	private UISprite loadingBar;
	private float loadingBarFillTo = 0.0f;
	/// <summary>
	/// About 0.067 fill per second, so a bar going from 0 to full takes roughly 15 seconds.
	/// </summary>
	private float loadingBarFillToInc = 0.1f/1.5f;

	void Awake(){
		if(SceneSystem.GAME_MODE == 0)
			GameObject.Destroy(this.debugButton);
		this.setLoadingBarFillRealtive(0.0f);
		this.setLoadingBarVisible(false);
	}
	
	void Update(){
		if(this.loadingBarRoot.activeSelf){
			// The bar only grows, and only while its root is active. The last frame's step can
			// overshoot the target slightly.
			if(this.loadingBar.fillAmount < this.loadingBarFillTo)
				this.loadingBar.fillAmount += this.loadingBarFillToInc*Time.deltaTime;
		}
	}
	
	public void SetActive(bool flag){
		this.gameObject.SetActive(flag);
	}
	
	public void setLoadingVisible(bool flag){
		this.loading.SetActive(flag);
	}
	
	public void setLoadingBarVisible(bool flag){
		this.loadingBarRoot.SetActive(flag);
	}

	public void setLoadingBarFill(float fillAmount){
		// Sets only the target that Update moves toward. setLoadingBarFillRealtive changes the
		// fill immediately.
		loadingBarFillTo = fillAmount;
	}

	public void setLoadingBarFillRealtive(float fillAmount){
		loadingBar.fillAmount = fillAmount;
	}
	
}
