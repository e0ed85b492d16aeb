using UnityEngine;

public class MoveExit : MonoBehaviour {

	public float direction;
	private float counter;

	// Use this for initialization
	void Start () {
		// Turn by the given angle plus 180 degrees around z.
		this.gameObject.transform.Rotate (Vector3.forward, direction + 180);
		counter = 2;
	}
	
	// Update is called once per frame
	void Update () {
	

		this.gameObject.transform.Translate (Vector3.down * 0.5f * Time.deltaTime);
		counter -= Time.deltaTime;
		// At 0.5 units per second, the passenger walks 1 unit in 2 seconds before disappearing.
		if (counter < 0) {
			Destroy(this.gameObject);
		}

	}
}
