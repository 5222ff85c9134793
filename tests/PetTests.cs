/*
 * Tests the pet in the default scene: first and later launches, idle wandering, taps, feeding and
 * naming. LaterLaunch seeds Random and saves a type and name before the scene loads, so the pet
 * starts as on a later launch. The seed fixes its starting animation. Anim reads the last trigger
 * set on the pet's Animator, and every test follows the pet's actions through it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PetTests
{
	static Player Pet => Game.Find<Player>();
	static string Anim => Pet.GetComponentInChildren<Animator>().lastTrigger;
	static Vector3 Position => Pet.transform.position;
	/// <summary>
	/// Idle triggers only; Sleep and Hikkomi are counted or checked separately.
	/// </summary>
	static readonly string[] Idle = { "Wait", "Kyoro1", "Kyoro2", "Kyoro3", "Kyoro4" };

	static void LaterLaunch(int seed = 1) => Game.Start(() =>
	{
		UnityEngine.Random.InitState(seed);
		PlayerPrefs.SetInt("playerType", 1);
		PlayerPrefs.SetString("playerName", "Mochi");
	});

	/// <summary>
	/// Clicks at the screen point, then calls the pet's tap handler directly.
	/// </summary>
	static void Tap(float x, float y)
	{
		Engine.Click(new Vector3(x, y));
		Pet.OnUserTap();
	}

	[Fact]
	public void BootLoadsTheDefaultSceneAfterATenthOfASecond()
	{
		// Game.Start has already loaded default. Loading boot replaces it, so the checks time
		// boot's own delay.
		Game.Start();
		Engine.LoadScene("boot");
		Game.Run(0.05f);
		Assert.Null(Pet);
		Game.Run(0.1f);
		Assert.NotNull(Pet);
	}

	[Fact]
	public void FirstLaunchSavesTypeAndDefaultNameAndShowsTheNewPetDialog()
	{
		Game.Start();
		Assert.Equal(1, PlayerPrefs.GetInt("playerType"));
		Assert.Equal("Puku", PlayerPrefs.GetString("playerName"));
		Assert.Equal("Puku", Pet.nameText.text);
		Game.Run(Game.Frame);
		Assert.True(GameObject.Find("NewDialog").activeInHierarchy);
		Assert.StartsWith("A new pet has come to your tank!\n", GameObject.Find("NewDialogText").GetComponent<Text>().text);
	}

	[Fact]
	public void LaterLaunchShowsTheSavedNameAndSleepsRollsOrIdles()
	{
		LaterLaunch();
		Assert.Equal("Mochi", Pet.nameText.text);
		Assert.Null(GameObject.Find("NewDialog"));
		Assert.Contains(Anim, Idle.Append("Sleep").Append("Hikkomi"));
	}

	[Fact]
	public void IdleLifeWalksMostlySidewaysFacingTheWayItGoes()
	{
		LaterLaunch();
		int walks = 0, idles = 0, mezame = 0;
		// Ten minutes of game time, one frame at a time. Each frame checks facing, bounds and the
		// Hikkomi-to-Mezame change, where the pet must not move.
		for (int i = 0; i < 600 / Game.Frame; i++)
		{
			string before = Anim;
			Vector3 from = Position;
			Engine.Step(Game.Frame);
			float dx = Position.x - from.x;
			if (Anim == "Walk" && before != "Walk") walks++;
			if (Idle.Contains(Anim) && before != Anim) idles++;
			if (Anim == "Mezame" && before == "Hikkomi")
			{
				mezame++;
				Assert.Equal(from, Position);
			}
			// Moving right must come with a negative x scale, so the sprite faces the way it
			// travels.
			if (Math.Abs(dx) > 1e-4f) Assert.Equal(dx > 0, Pet.transform.localScale.x < 0);
			Assert.InRange(Position.x, -2.8f, 2.8f);
			Assert.InRange(Position.y, -4.5f, 2.9f);
		}
		// Loose counts: more than five walks, more than five idles and at least one Mezame.
		Assert.True(walks > 5 && idles > 5 && mezame > 0, $"{walks} walks, {idles} idles, {mezame} Mezame");
	}

	[Fact]
	public void TapOnTheBodyGivesHikkomiOrAmaeAndElsewhereDashesToTheClampedPoint()
	{
		LaterLaunch();
		Game.Run(1f);
		// This screen point lands on the pet's body at its starting position.
		Tap(320f, 468f);
		Assert.Contains(Anim, new[] { "Hikkomi", "Amae" });
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Animation>());
		Game.Run(2f);
		// The tap reaction leaves the pet at its start, (0, -1, -0.1).
		Assert.Equal(new Vector3(0f, -1f, -0.1f), Position);

		LaterLaunch();
		// This screen point lies beyond the tank's top right, so the dash target is clamped near
		// (2.9, 2.9).
		Tap(620f, 1100f);
		Assert.Equal("Dash", Anim);
		// A negative x scale faces right, toward the target.
		Assert.True(Pet.transform.localScale.x < 0);
		Game.RunUntil(() => Anim != "Dash");
		Assert.True(Vector2.Distance(Position, new Vector2(2.9f, 2.9f)) <= 0.1f);
	}

	[Fact]
	public void TapMovesNothingWhileFoodExistsOrAsleepOrRolledOver()
	{
		LaterLaunch();
		// While food exists, the pet heads for the food at x = -2 and ignores the tap to the
		// right.
		Game.Find<FoodManager>().DropFood(new Vector3(-2f, -1f));
		Tap(620f, 1100f);
		Game.Run(1f);
		Assert.True(Position.x < 0f);
		// Seeds that start the pet asleep and rolled over.
		foreach ((int seed, string anim) in new[] { (14, "Sleep"), (16, "Hikkomi") })
		{
			LaterLaunch(seed);
			Assert.Equal(anim, Anim);
			Tap(620f, 1100f);
			Game.Run(1f);
			Assert.Equal(new Vector3(0f, -1f, -0.1f), Position);
			Assert.Equal(anim, Anim);
		}
	}

	[Fact]
	public void TapEffectRemovesItselfWhenItsClipEnds()
	{
		LaterLaunch();
		Tap(100f, 100f);
		Animation effect = Game.Find<Animation>();
		// Compared through ToString, so only the printed precision must match.
		Assert.Equal(new Vector3(-2.2f, -4.68f, 0f).ToString(), effect.transform.position.ToString());
		Game.Run(0.6f);
		// The effect has destroyed itself by 0.6 s, and a destroyed Unity object compares false.
		Assert.False(effect);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void FeedingEatsTheNearerFoodFirstThenTheOther(bool bgm)
	{
		// bgm decides whether the eating sounds are played and logged.
		Game.Start(() => PlayerPrefs.SetInt("bgmAvailable", bgm ? 1 : 0));
		FoodManager foodManager = Game.Find<FoodManager>();
		foodManager.DropFood(new Vector3(2.5f, 2f));
		foodManager.DropFood(new Vector3(-2f, -1.5f));
		// The first food dropped, at (2.5, 2), is farther from the pet's start than the second, so
		// it must be eaten last.
		GameObject far = foodManager.GetFoodObjList()[0];
		Game.RunUntil(() => foodManager.GetFoodObjList().Count == 1);
		Assert.Same(far, foodManager.GetFoodObjList().Single());
		Assert.Equal("Eat", Anim);
		Vector3 eatenAt = Position;
		// The pet stays still while eating. 3.5 s covers both the eat and the swallow sounds.
		Game.Run(3.5f);
		Assert.Equal(eatenAt, Position);
		Assert.Equal(bgm, Game.Log.ToString().Contains("PlayOneShot: eat pitch 1.5 volume 1"));
		Assert.Equal(bgm, Game.Log.ToString().Contains("PlayOneShot: swallowing pitch 1.5 volume 1"));
		Game.Run(0.2f);
		// After eating, the pet dashes to the remaining food.
		Assert.Equal("Dash", Anim);
		Game.RunUntil(() => !foodManager.IsFoodExist());
		Assert.Equal("Eat", Anim);
		Assert.False(far);
	}

	[Fact]
	public void NameIsSavedAndShownAndResetTypeMakesTheNextLaunchAFirstLaunch()
	{
		LaterLaunch();
		Pet.SetPlayerName("Tama");
		Assert.Equal("Tama", Pet.nameText.text);
		Pet.ResetPlayerType();
		// ResetPlayerType leaves the saved name in the prefs file, yet the next load shows the
		// default name, as on a first launch.
		Assert.Contains("\"playerName\":\"Tama\"", System.IO.File.ReadAllText(Engine.prefsPath));
		Engine.LoadScene("default");
		Engine.Step(Game.Frame);
		Assert.Equal("Puku", Pet.nameText.text);
	}
}
