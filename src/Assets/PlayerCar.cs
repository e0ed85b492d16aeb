/*
 * Drives the taxi from touch input, burns and refills fuel, and runs the pick-up and drop-off
 * loop. Fuel and money live in the ScoreTable found on display, which this script changes every
 * frame and on trigger contacts. A person touched slowly while the taxi is empty is picked up, and
 * one entered at ramming speed is run over. A passenger carried until the taxi is nearly stopped
 * in a Metro trigger pays a distance and time bonus.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class PlayerCar : MonoBehaviour {

	public GameObject FrontLeftWheel, FrontRightWheel;

	public GameObject outGuy, bloodSpatter, display;

	private Quaternion flrot, frrot;

	private float speed;

	private bool carryingPassanger;

	private float rammingSpeed, fuelEfficiency;

	private ScoreTable stable;

	private float pickupTime;
	private Vector3 pickupLocation;

	private AudioSource audi;
	private AudioSource sndPlayer;
	private AudioClip ouchSnd, pickupSnd, dropSnd, fuelSnd;

	GameObject taxisignDim, taxisignBright;

	private Vector2 touchOrigin;
	// Use this for initialization
	void Start () {
		flrot = FrontLeftWheel.transform.localRotation;
		frrot = FrontRightWheel.transform.localRotation;
		speed = 0;
		carryingPassanger = false;
		rammingSpeed = 2;
		fuelEfficiency = 0.2f;
		stable = display.GetComponent<ScoreTable>();
		audi = this.gameObject.GetComponent<AudioSource> ();
		sndPlayer = this.gameObject.transform.Find("soundplayer").gameObject.GetComponent<AudioSource>();
		ouchSnd = (AudioClip)Resources.Load("Audio/ouch");
		pickupSnd = (AudioClip)Resources.Load("Audio/Randomize74");
		dropSnd = (AudioClip)Resources.Load("Audio/Pickup_Coin11");
		fuelSnd = (AudioClip)Resources.Load("Audio/gas");

		taxisignBright = this.gameObject.transform.Find("taxisign").gameObject;
		taxisignDim = this.gameObject.transform.Find("taxisign_dim").gameObject;

		touchOrigin = Vector2.zero;
	}

	IEnumerator ReloadGame()
	{
		// Wait for 5 seconds
		yield return new WaitForSeconds(5);
		SceneManager.LoadScene("default");
	}

	// Update is called once per frame
	void Update () {

		float distanceMoved = 0;
		float turnFactor = 0;

		//touch
		if (Input.touchCount > 0) {
			var touch = Input.touches[0];
			// Steering reads the horizontal offset from 75% of screen width over 20% of the width,
			// clamped to ±1 then scaled to ±15 degrees: width 1000 and x 850 give 7.5.
			turnFactor = touch.position.x - Screen.width*0.75f;
			distanceMoved = touch.position.y - Screen.height*0.25f;
			turnFactor /= Screen.width*0.2f;
			distanceMoved /= Screen.height *0.2f;
			if (turnFactor > 1.0f) turnFactor = 1.0f;
			if (turnFactor < -1.0f) turnFactor = -1.0f;
			turnFactor *= 15.0f;
			if (distanceMoved > 1.0f) distanceMoved = 1.0f;
			if (distanceMoved < -1.0f) distanceMoved = -1.0f;
		}
		// This is -1 when upright and +1 upside down; control needs it below -0.1.
		float upsideFacingFactor = Vector3.Dot(this.gameObject.transform.rotation * Vector3.up,Vector3.down);

		// Throttle burns 1.5 fuel per second at full input, plus a 0.2 per second idle drain while
		// fuel remains.
		stable.fuel -= Mathf.Abs(distanceMoved*1.5f)*Time.deltaTime;
		if (stable.fuel > 0)
			stable.fuel -=Time.deltaTime*fuelEfficiency;
		if (stable.fuel < 0) {
			stable.fuel = 0;
			audi.volume = 0;
			// Started on each frame fuel falls below zero; the scene reloads five seconds later.
			StartCoroutine(ReloadGame());
			
		}
		FrontLeftWheel.transform.localRotation = flrot * Quaternion.AngleAxis (turnFactor, Vector3.up);
		FrontRightWheel.transform.localRotation = frrot * Quaternion.AngleAxis (turnFactor, Vector3.up);

		if (upsideFacingFactor < -0.1f && stable.fuel > 0) {
			speed += distanceMoved * 5 * Time.deltaTime;
			if (speed > 5)
					speed = 5;
			if (speed < -2)
					speed = -2;
			// Turn rate grows with speed but is capped at 10 degrees per second per steering
			// degree: speed 5 and steer 15 give 300, capped to 150.
			float turnRate = speed * turnFactor * 4;
			float maxTurnRate = turnFactor * 10;
			if (Mathf.Abs(turnRate) > Mathf.Abs(maxTurnRate))
				turnRate = maxTurnRate;

			this.gameObject.transform.Rotate (0, turnRate * Time.deltaTime, 0);
		}
		// Damping runs every frame even when stalled, so the car coasts to a halt.
		speed /= (1+1*Time.deltaTime);
		this.gameObject.transform.position += this.gameObject.transform.rotation * Vector3.back * speed * Time.deltaTime;
		Quaternion rot = this.gameObject.transform.rotation;
		Vector3 pos = this.gameObject.transform.position;
		Debug.DrawRay (pos, (Vector3.up * 1), Color.white);
		Debug.DrawRay (pos, (rot * Vector3.up * 1), Color.red);
		// An overturned, nearly stopped car is set upright keeping its heading, at a cost of 100.
		if (upsideFacingFactor >= -0.1f && Mathf.Abs(speed) < 0.1f) 
		{
			this.gameObject.transform.rotation = Quaternion.Euler (0f, rot.eulerAngles.y, 0f);
			stable.money-=100;
			stable.CreateMessage("-"+100+"$");
		}


		// Engine pitch rises from 0.5 at rest to 2 at top speed 5.
		audi.pitch = 0.5f + 1.5f * Mathf.Abs (speed) / 5;
		if (Input.GetKey(KeyCode.Escape))
		{
			Application.Quit();
		}
	}

	void OnCollisionEnter(Collision collision)
	{
	}

	void OnTriggerEnter(Collider other) {
		// Hitting a person at speed 2 or more destroys them and costs 100.
		if (other.tag == "Person" && Mathf.Abs (speed) >= rammingSpeed) {
			GameObject i = Instantiate(bloodSpatter);
			i.transform.position = other.transform.position;
			Destroy (other.gameObject);
			stable.money-=100;
			stable.CreateMessage("-"+100+"$");
			sndPlayer.PlayOneShot(ouchSnd);
		}
	}
	void OnTriggerStay(Collider other) {
		if (other.tag == "Person" && !(carryingPassanger) && Mathf.Abs (speed) < rammingSpeed) {
			Destroy (other.gameObject);
			pickupTime = Time.timeSinceLevelLoad;
			pickupLocation = this.gameObject.transform.position;
			carryingPassanger = true;
			sndPlayer.PlayOneShot(pickupSnd);
			taxisignDim.SetActive(true);
			taxisignBright.SetActive(false);
		}
		
		if (other.tag == "Metro" && carryingPassanger && Mathf.Abs (speed) < 0.5f) {
			carryingPassanger = false;
			GameObject g = Instantiate(outGuy);
			g.GetComponent<MoveExit>().direction = other.transform.rotation.eulerAngles.z;
			g.transform.position = this.gameObject.transform.position;
			stable.money+=50;
			// Bonus is twice the truncated squared distance over ride time: 10 units in 20 seconds
			// gives 5, bonus 10, message +60$.
			int coolbonus = (int)((Mathf.Pow(Vector3.Distance(pickupLocation,this.gameObject.transform.position),2))/(Time.timeSinceLevelLoad-pickupTime));
			coolbonus*=2;
			Debug.Log(coolbonus);
			Debug.Log(Vector3.Distance(pickupLocation,this.gameObject.transform.position));
			stable.money+=coolbonus;
			stable.CreateMessage("+"+(50+coolbonus)+"$");
			sndPlayer.PlayOneShot(dropSnd);

			taxisignDim.SetActive(false);
			taxisignBright.SetActive(true);
		}

		// Refuels 10 units a second at 40 money a second; the sound plays each time the
		// whole-number fuel changes.
		if (other.tag == "FuelStation" && stable.fuel <= 100 && stable.money > 0) {
			int old = (int)stable.fuel;
			stable.fuel+=10*Time.deltaTime;
			stable.money-=40*Time.deltaTime;
			if (old != (int)stable.fuel)
				sndPlayer.PlayOneShot(fuelSnd);
		}
	}
}
