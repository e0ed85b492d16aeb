/*
 * Drives the scene through Game.Play and checks driving, building and passenger spawning, pick-up
 * and fares, running over, refuelling, righting, an empty tank, quitting and the display. xUnit
 * builds a new instance per test, so the constructor reloads the "default" scene each time, and
 * Load ends the previous scene's objects first. Put moves the taxi straight onto a target instead
 * of driving it there.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests {

	Transform taxi => Game.taxi.transform;
	ScoreTable table => Game.table;

	public GameTests() => Game.Begin();

	static void Play(string line) => Game.Play(line);
	/// <summary>
	/// Single throws unless exactly one live object carries a T.
	/// </summary>
	static GameObject With<T>() => Engine.objects.Single(g => g.GetComponent<T>() != null);
	bool Lit(string sign) => taxi.Find(sign).gameObject.activeSelf;
	void Put(GameObject g, float dz = 0) => taxi.position = g.transform.position + Vector3.forward * dz;

	[Fact]
	public void Driving() {
		// Fifty frames with a touch held at (760, 270).
		Play("1 760 270");
		Assert.InRange(taxi.rotation.eulerAngles.y, 30, 180);
		Assert.True(taxi.position.x < 0 && taxi.position.z < 0);
		Assert.Equal(15, taxi.Find("FrontLeftWheel").localRotation.eulerAngles.y, 2);
		Assert.Equal(15, taxi.Find("FrontRightWheel").localRotation.eulerAngles.y, 2);
		Assert.InRange(table.fuel, 98, 99);
		Assert.Equal(taxi.position + new Vector3(7, 10, -7), Game.view.transform.position);
	}

	[Fact]
	public void Building() {
		Play("15");
		// Adding 0.5 before the int cast rounds each child's height to the nearest whole number.
		var floors = Enumerable.Range(0, 5).Select(i => (int)(Game.building.transform.GetChild(i).position.y + 0.5f));
		Assert.Equal([0, 0, 1, 2, 2], floors);
		Assert.All(Game.Waiting(), p => Assert.Equal(-5.1f, p.transform.position.z, 3));
		Assert.Equal(3, Game.Waiting().Length);
		Object.Destroy(Game.Waiting()[0]);
		Play("3.1");
		Assert.Equal(3, Game.Waiting().Length);
	}

	[Fact]
	public void PickUpAndDelivery() {
		Play("6.5");
		var waiting = Game.Waiting();
		Put(Game.metro);
		Play("0.02");
		Put(waiting[0]);
		Play("0.02");
		var (pickedAt, pickedWhen) = (taxi.position, Time.timeSinceLevelLoad);
		Assert.True(!waiting[0] && Lit("taxisign_dim") && !Lit("taxisign"));
		Put(waiting[1]);
		Play("0.02");
		Assert.True(waiting[1]);
		Put(Game.metro);
		Play("0.02");
		// Expected fare: for example, 10 units covered in 2 seconds gives 150 + 2 * (int)(100 / 2)
		// = 250.
		var fare = 150 + 2 * (int)(Mathf.Pow(Vector3.Distance(pickedAt, taxi.position), 2) / (Time.timeSinceLevelLoad - pickedWhen));
		Assert.Equal(fare, table.money);
		Assert.True(Lit("taxisign") && !Lit("taxisign_dim"));
		var walker = With<MoveExit>();
		Play("1");
		Assert.NotEqual(taxi.position, walker.transform.position);
		Play("1.1");
		Assert.False(walker);
		Put(waiting[1]);
		Play("0.02");
		// Four units past the metro; the money must stay at the first fare after this drive.
		Put(Game.metro, 4);
		Play("1.2 600 270");
		Assert.Equal(fare, table.money);
	}

	[Fact]
	public void RunningOver() {
		Play("3.1");
		var victim = Game.Waiting().Single();
		// Places the taxi 2.5 units beyond the victim along z before driving with a touch.
		Put(victim, 2.5f);
		Play("1.5 600 270");
		Assert.True(!victim && !Lit("taxisign_dim") && table.money == 0);
		var blood = With<ParticleAutoDestroy>();
		Play("1.1");
		Assert.False(blood);
	}

	[Fact]
	public void Refuelling() {
		table.fuel = 50;
		Put(Game.station);
		Play("1");
		Assert.Equal(59.8f, table.fuel, 1);
		Assert.Equal(60, table.money, 1);
		table.money = 0;
		Play("1");
		Assert.True(table.fuel < 59.7f && table.money == 0);
	}

	[Fact]
	public void Righting() {
		// Rolled 90 degrees; after 0.1 s the up vector must be straight up again, so its dot with
		// down is -1.
		taxi.rotation = Quaternion.Euler(0, 30, 90);
		Play("0.1");
		Assert.Equal(-1, Vector3.Dot(taxi.rotation * Vector3.up, Vector3.down), 3);
		Assert.Equal(0, table.money);
	}

	[Fact]
	public void EmptyTank() {
		var old = table;
		old.fuel = 0.1f;
		Play("0.1 600 270");
		Play("4.9");
		// The old table still exists with an empty tank; after 0.1 s more it has been ended, and
		// the newly loaded scene's table starts near full.
		Assert.True(old && old.fuel == 0);
		Play("0.1");
		Assert.True(!old && table.fuel > 99);
	}

	[Fact]
	public void Escape() {
		Play("esc");
		Assert.True(Application.quitCalled);
	}

	[Fact]
	public void Hud() {
		// The cash text drops the fraction, so 42.7 shows as 42$.
		table.money = 42.7f;
		Play("0.1");
		Assert.Equal("Fuel: 99 Money: 42$", table.fuelText.text + " " + table.cashText.text);
		var message = table.msgText.transform;
		var y = message.position.y;
		table.CreateMessage("+7$");
		Assert.True(message.gameObject.activeSelf && table.msgText.text == "+7$");
		Play("0.5");
		Assert.True(message.position.y > y);
		table.CreateMessage("-5$");
		Play("0.6");
		Assert.True(message.gameObject.activeSelf);
		Play("0.6");
		Assert.False(message.gameObject.activeSelf);
		Assert.Equal(y, message.position.y);
	}
}
