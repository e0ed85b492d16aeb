/*
 * Builds a stack of base, middle and roof prefabs at startup, then spawns client objects at the
 * building's foot. Update counts down a randomized timer from RewindClock and, when it expires,
 * spawns one client only while fewer than floors spawned clients still exist.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BuildingScript : MonoBehaviour {

	public GameObject buildingBase, buildingMiddle, buildingRoof;
	public GameObject clientGuy;
	public int floors;
	public float spawnDelay;
	private float spawnTime;

	private GameObject bbase, bmiddle, broof;

	private List<GameObject> newGuys;
	
	private GameObject InstantiatePart(GameObject p){
		GameObject i = Instantiate (p);
		i.transform.SetParent (this.gameObject.transform);
		i.transform.position = this.gameObject.transform.position;
		i.transform.rotation = this.gameObject.transform.rotation;
		return i;
	}

	static void DestroyChildren(Transform transform)
	{
		// Destroy is deferred to frame end, so DetachChildren is what removes the old parts from
		// the hierarchy right away.
		for (var i = transform.childCount - 1; i >= 0; i--)
			Destroy(transform.GetChild(i).gameObject);
		transform.DetachChildren();
	}

	void RewindClock(){
		// Delay is spawnDelay/floors shortened by up to 20%: spawnDelay 10 and floors 5 give 1.6
		// to 2 seconds.
		spawnTime = (spawnDelay*(1f-Random.value/5f))/floors;
	}



	void Start () {
		float height = 0;
		DestroyChildren (this.gameObject.transform);
		bbase = InstantiatePart (buildingBase);
		for (int i=0; i<floors; i++) {
			bmiddle = InstantiatePart (buildingMiddle);
			bmiddle.transform.Translate(new Vector3(0, 0, height));
			height += bmiddle.GetComponent<MeshRenderer> ().bounds.size.y;
		}
		// Roof reuses the top middle's offset: three 1-unit floors give middles at 0, 1, 2 and the
		// roof at 2.
		height -= bmiddle.GetComponent<MeshRenderer> ().bounds.size.y;
		broof = InstantiatePart (buildingRoof);
		broof.transform.Translate(new Vector3(0, 0, height));
		BoxCollider theBoxCollider = this.gameObject.AddComponent<BoxCollider>();
		theBoxCollider.size = new Vector3 (1.5f, 1.5f, 2);
		theBoxCollider.center = new Vector3 (0, 0, 1);

		newGuys = new List<GameObject> ();

		RewindClock ();

	}

	void Update () {
		spawnTime -=Time.deltaTime;
		if (spawnTime < 0) {
			RewindClock();

			int n = 0;
			foreach (GameObject t in newGuys) {
				if (t != null){
					n++;
				}
			}

			newGuys = newGuys.Where (i => i!= null).ToList();

			if (n < floors){
				GameObject newGuy = Instantiate(clientGuy);
				// Set the position and rotation
				newGuy.transform.position = this.gameObject.transform.position;
				newGuy.transform.rotation = this.gameObject.transform.rotation;

				// Move it downwards (down is the negative y-axis)
				newGuy.transform.Translate(Vector3.down * 0.9f);
				newGuy.transform.Translate(Vector3.forward * 0.05f);  
				// Offset truncates to a whole step of -2..2 divided by 2.5, so it is -0.8, -0.4,
				// 0, 0.4 or 0.8.
				newGuy.transform.Translate(Vector3.left * (int)((Random.value*2-1)*2.5f)/2.5f);
				newGuys.Add(newGuy);
			}
		}
	}
}
