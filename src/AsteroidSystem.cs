using UnityEngine;
using System.Collections;

public class AsteroidSystem : MonoBehaviour {

	private GameObject asteroidContainer;

	//Add min and max scale and speed variables for more control over what goes on in the scene.
	public float minScale = 0.5f;
	public float maxScale = 1.5f;
	public float minSpin  = -1.5f;
	public float maxSpin  = 1.5f;
	public float minSpeed = -0.05f;
	public float maxSpeed = 0.05f;

	// Use this for initialization
	void Start () {
		StartCoroutine("initTimer");
	}

	IEnumerator initTimer(){
		// The short wait gives other objects time to start, so SceneSystem.WORLD exists before it
		// is used as the parent.
		yield return new WaitForSeconds (0.1f);

		// An existing container is reused by name so repeated starts keep all asteroids under one
		// parent.
		asteroidContainer = GameObject.Find ("GameObject (asteroidContainer)");
		if(asteroidContainer == null) {
			asteroidContainer = new GameObject ();
			asteroidContainer.transform.parent = SceneSystem.WORLD.transform;
			asteroidContainer.transform.localPosition = Vector3.zero;
			asteroidContainer.name = "GameObject (asteroidContainer)";
		}
		for(var i = 0; i < 50; ++i){
			// Shortened the syntax here by assigning the asteroid to a blank or empty GameObject
			GameObject asteroid = Instantiate(Resources.Load("Prefabs/misc/GameObject (asteroid)")) as GameObject;
			// Scale variable for use below
			float scale = Random.Range (minScale, maxScale);
			
			//Optional code to help organize your assets
			asteroid.transform.parent = asteroidContainer.transform;
			// The int overloads of Random.Range exclude the upper bound, so positions are whole
			// numbers from -200 to 199 horizontally and -20 to 19 vertically.
			asteroid.transform.localPosition = new Vector3(Random.Range(-200, 200), Random.Range(-20, 20), Random.Range(-200, 200));
			asteroid.transform.localScale = new Vector3(scale, scale, scale);
			asteroid.name = "GameObject (asteroid)";

			//Create a new Asteroid for each newly instantiated asteroid
			var asteroidScript = asteroid.AddComponent<Asteroid>();
			//Turns turn speed on each axis to a random value between the set min and max
			asteroidScript.rotationX = Random.Range (minSpin, maxSpin);
			asteroidScript.rotationY = Random.Range (minSpin, maxSpin);
			asteroidScript.rotationZ = Random.Range (minSpin, maxSpin);
			
			//Moves speed on each axis to a random value between the set min and max
			asteroidScript.moveSpeedX = Random.Range (minSpeed, maxSpeed);
			asteroidScript.moveSpeedY = Random.Range (minSpeed, maxSpeed);
			asteroidScript.moveSpeedZ = Random.Range (minSpeed, maxSpeed);
			// Every asteroid gets distance checking turned on.
			asteroidScript.checkDistance = true;
		}

	}
}
