/*
 * Builds a small scene in code for the stub engine and plays it from console input. Main calls
 * Begin, which registers Layout as the scene "default" and loads it. Each line read then runs
 * through Play as a batch of fixed-length frames, and Show prints the taxi, camera, waiting
 * passengers and display texts after that batch. The loop stops when input ends or
 * Application.Quit has been called. Layout stores the taxi, camera, building, metro, station and
 * score table in static fields, which Show and the tests read.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Does the engine's part: lays out the scene "default" and plays it from typed input.
public static class Game {

	/// <summary>
	/// Length of every frame in seconds; an "esc" word also counts as one such step.
	/// </summary>
	const float Step = 0.02f;
	public static GameObject taxi, view, building, metro, station;
	public static ScoreTable table;

	public static void Main() {
		Begin();
		// Show is the loop's iterator, so it prints after every played line, and the quit flag is
		// checked before the next read.
		for (string line; !Application.quitCalled && (line = Console.ReadLine()) != null; Show())
			Play(line);
	}

	public static void Begin() {
		SceneManager.scenes["default"] = Layout;
		Engine.Load("default");
	}

	public static void Layout() {
		// Prefab takes each template out of Engine.objects, so templates get no Start, Update or
		// trigger calls and Waiting does not find them.
		var part = Engine.Prefab(new GameObject("floor"));
		part.AddComponent<MeshRenderer>().bounds.size = new Vector3(2, 1, 2);
		// Passenger template, tagged Person with a 0.5 by 0.5 trigger box; its live copies are
		// what Waiting counts.
		var guy = Engine.Prefab(Place("passenger", "Person", default, 0.5f));
		var outGuy = Engine.Prefab(new GameObject("delivered passenger"));
		outGuy.transform.rotation = Quaternion.Euler(-90, 0, 0);
		outGuy.AddComponent<MoveExit>();
		var blood = Engine.Prefab(new GameObject("blood"));
		blood.AddComponent<ParticleSystem>().duration = 1;
		blood.AddComponent<ParticleAutoDestroy>();

		view = new GameObject("camera");
		var display = new GameObject("display");
		table = display.AddComponent<ScoreTable>();
		table.fuelText = display.AddComponent<Text>();
		table.cashText = display.AddComponent<Text>();
		table.scoreText = display.AddComponent<Text>();
		var message = Child(display, "message");
		message.AddComponent<RectTransform>();
		message.SetActive(false);
		table.msgText = message.AddComponent<Text>();

		// The taxi box is not a trigger, but the engine fires trigger events when either box of a
		// pair is one.
		taxi = new GameObject("taxi");
		taxi.AddComponent<AudioSource>();
		taxi.AddComponent<BoxCollider>().size = new Vector3(1.2f, 1, 2);
		Child(taxi, "soundplayer").AddComponent<AudioSource>();
		Child(taxi, "taxisign");
		Child(taxi, "taxisign_dim").SetActive(false);
		var car = taxi.AddComponent<PlayerCar>();
		car.FrontLeftWheel = Child(taxi, "FrontLeftWheel");
		car.FrontRightWheel = Child(taxi, "FrontRightWheel");
		car.outGuy = outGuy;
		car.bloodSpatter = blood;
		car.display = display;
		taxi.AddComponent<CameraFollow>().followCamera = view;

		building = new GameObject("building");
		building.transform.position = new Vector3(0, 0, -6);
		building.transform.rotation = Quaternion.Euler(-90, 0, 0);
		var b = building.AddComponent<BuildingScript>();
		b.buildingBase = b.buildingMiddle = b.buildingRoof = part;
		b.clientGuy = guy;
		b.floors = 3;
		b.spawnDelay = 9;
		metro = Place("metro", "Metro", new Vector3(0, 0, 6), 3);
		station = Place("fuel station", "FuelStation", new Vector3(5, 0, 0), 3);
	}

	static GameObject Child(GameObject parent, string name) {
		var c = new GameObject(name);
		c.transform.SetParent(parent.transform);
		return c;
	}

	static GameObject Place(string name, string tag, Vector3 position, float size) {
		var g = new GameObject(name) { tag = tag };
		g.transform.position = position;
		var box = g.AddComponent<BoxCollider>();
		box.size = new Vector3(size, 1, size);
		box.isTrigger = true;
		return g;
	}

	public static void Play(string line) {
		// Keys and touch are set once per line and stay held for all its frames; only "seconds x
		// y" gives a touch, and "esc" alone holds Escape for one step.
		Input.keysHeld = line == "esc" ? [KeyCode.Escape] : [];
		var n = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => w == "esc" ? Step : float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
		Input.touches = n.Length > 2 ? [new Touch { position = new Vector2(n[1], n[2]) }] : [];
		// Rounds the frame count: "1" gives 1/0.02, about 50, and the loop runs 50 frames since it
		// stops below 0.5; an empty line runs none.
		for (var i = n.FirstOrDefault() / Step; i > 0.5f; i--)
			Engine.Frame(Step);
	}

	public static GameObject[] Waiting() => Engine.objects.Where(g => g.tag == "Person").ToArray();

	static void Show() {
		var t = taxi.transform;
		var message = table.msgText.gameObject.activeSelf ? table.msgText.text : "";
		Console.WriteLine($"taxi {t.position} heading {t.rotation.eulerAngles.y:F0}, camera {view.transform.position}");
		Console.WriteLine("waiting: " + string.Join(" ", Waiting().Select(g => g.transform.position)));
		Console.WriteLine($"{table.fuelText.text}  {table.cashText.text}  {table.scoreText.text}  {message}");
	}
}
