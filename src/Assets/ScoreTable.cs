/*
 * Holds the fuel, money and score that other scripts change, redraws them as whole numbers each
 * frame, and shows a floating message.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ScoreTable : MonoBehaviour {

	public Text fuelText;
	public Text cashText;
	public Text scoreText;
	public Text msgText;
	public float fuel = 100f;
	public float money = 100f;
	public int score;
	private RectTransform rtrans;
	private Vector3 origp;

	void Start () {
		rtrans = msgText.gameObject.GetComponent<RectTransform> ();
		origp = rtrans.position;
	}

	IEnumerator HideMessage()
	{
		// Execute the loop body at subsequent intervals.
		for(int i=0;i<50;i++) 
		{      // Wait a short interval.
			// Fifty steps of 0.5 units, at least 0.015 seconds apart, lift the message 25 units
			// before it is hidden.
			yield return new WaitForSeconds (0.015f);
			rtrans.Translate(new Vector3(0,0.5f,0));
		}
		msgText.gameObject.SetActive (false);
		rtrans.position = origp;
	}

	public void CreateMessage(string msg)
	{
		// Cancels any running float so a new message restarts from the original position.
		StopAllCoroutines ();
		rtrans.position = origp;
		msgText.text = msg;
		msgText.gameObject.SetActive (true);
		StartCoroutine (HideMessage ());
	}
	
	// Update is called once per frame
	void Update () {
		fuelText.text = "Fuel: "+(int)(fuel);
		cashText.text = "Money: "+(int)(money)+"$";
		scoreText.text = "Score: "+score;
	}
}
