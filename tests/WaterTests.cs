/*
 * Tests WaterManager's water quality, which follows the time since the last change; that date is
 * saved in PlayerPrefs as DateTime.ToBinary. The text and dirt objects refresh only every ten
 * seconds, and only in states that allow it. For example, 3.5 of 7 days gives 50% and 5 dirt
 * objects, while 8 days gives 0%, 10 dirt objects and the DIE state.
 */
using System;
using UnityEngine;
using Xunit;
using STATE = AppManager.STATE;

public class WaterTests
{
	static WaterManager Water => Game.Find<WaterManager>();
	static AppManager App => Game.Find<AppManager>();
	static string Quality => Water.waterText.text;
	/// <summary>
	/// Dirt objects are counted by the name of their instances.
	/// </summary>
	static int Dirt => Game.Count("Sit(Clone)");

	static void SetChangedDaysAgo(double days) =>
		PlayerPrefs.SetString("lastWaterChangeDate", DateTime.Now.AddDays(-days).ToBinary().ToString());

	[Fact]
	public void QualityAndDirtFollowTheLastChangeEveryTenSeconds()
	{
		Game.Start();
		Game.Run(10.1f);
		Assert.Equal("100%", Quality);
		Assert.Equal(0, Dirt);

		Game.Start(() => SetChangedDaysAgo(3.5));
		Game.Run(9.8f);
		// Before the first ten-second refresh the quality text is still empty.
		Assert.Equal("", Quality);
		Game.Run(0.3f);
		Assert.Equal("50%", Quality);
		Assert.Equal(5, Dirt);
		Assert.Equal(STATE.PLAYING, App.state);

		Water.SetWaterCleen();
		Engine.Step(Game.Frame);
		Assert.Equal("100%", Quality);
		Assert.Equal(0, Dirt);
	}

	[Fact]
	public void ZeroKillsAndBlockingStatesHoldTheRefreshBack()
	{
		Game.Start(() => SetChangedDaysAgo(8));
		Game.Run(10.1f);
		Assert.Equal("0%", Quality);
		Assert.Equal(10, Dirt);
		Assert.Equal(STATE.DIE, App.state);

		// None of these states lets the refresh run. Setting WATER_CHANGE_END lets it run on the
		// next frame.
		foreach (STATE state in new[] { STATE.CANT_UPDATE_WAITING, STATE.DIE, STATE.RESET })
		{
			Game.Start(() => SetChangedDaysAgo(3.5));
			App.state = state;
			Game.Run(12f);
			Assert.Equal("", Quality);
			App.state = STATE.WATER_CHANGE_END;
			Engine.Step(Game.Frame);
			Assert.Equal("50%", Quality);
		}
	}

	[Fact]
	public void SecondsLeftCountFromTheSavedDate()
	{
		Game.Start(() => SetChangedDaysAgo(3.5));
		Assert.True(Water.isAlive());
		Assert.InRange(Water.getHalfWaterQualitySeconds(), -5, 0);
		// 604800 s is one week. After 3.5 days, half quality is now, and near death is 0.35 week
		// (211680 s) away.
		Assert.InRange(Water.getNearDeathWaterQualitySeconds(), 0.35 * 604800 - 5, 0.35 * 604800);
		Water.reset();
		// reset sets the date to now, so half quality is half a week (302400 s) away.
		Assert.InRange(Water.getHalfWaterQualitySeconds(), 302400 - 5, 302400);

		Game.Start(() => SetChangedDaysAgo(7.01));
		// Just past seven days the pet is no longer alive.
		Assert.False(Water.isAlive());
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ChangeWaterFadesToBlackResetsTheDateAndFadesBack(bool bgm)
	{
		Game.Start(() =>
		{
			PlayerPrefs.SetInt("bgmAvailable", bgm ? 1 : 0);
			SetChangedDaysAgo(3.5);
		});
		CameraFade fade = Game.Find<CameraFade>();
		Water.changeWater();
		Assert.Equal(bgm, Game.Log.ToString().Contains("PlayOneShot: shine3 pitch 1 volume 1"));
		// At 0.45 s the overlay is nearly opaque black, and the date has not been reset yet.
		Game.Run(0.45f);
		Assert.True(fade.overlayColor.a > 0.85f && fade.overlayColor.r == 0f);
		Assert.Equal("", Quality);
		Game.Run(0.1f);
		Assert.Equal("100%", Quality);
		Assert.InRange(Water.getHalfWaterQualitySeconds(), 302400 - 5, 302400);
		// The state reaches WATER_CHANGE_END between 1.75 s and 1.95 s after changeWater, as the
		// fade back runs.
		Game.Run(1.2f);
		Assert.NotEqual(STATE.WATER_CHANGE_END, App.state);
		Game.Run(0.2f);
		Assert.Equal(STATE.WATER_CHANGE_END, App.state);
		Game.Run(1.2f);
		Assert.Equal(Color.clear, fade.overlayColor);
	}
}
