/*
 * Tests StringMasterManager's language choice and lookups, and TextStringReplacer. Each test sets
 * prefs or LANG before Game.Start loads the scene, because the language is chosen at startup. A
 * saved LANG_SAVE_KEY wins; otherwise the device locale maps to a language code, which is then
 * saved.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StringTests
{
	static StringMasterManager Strings => StringMasterManager.Instance;

	[Fact]
	public void GetGivesTheKeysTextInTheCurrentLanguage()
	{
		Game.Start(() => PlayerPrefs.SetString("LANG_SAVE_KEY", "ja"));
		Assert.Equal("ぷく", Strings.Get("DEFAULT_NAME"));
		// An unknown key gives an empty string, not an error.
		Assert.Equal("", Strings.Get("NO_SUCH_KEY"));
		// Parameters fill placeholders such as [p1]. Ints and floats give the same text as their
		// string form.
		Assert.Equal("新しいペットがやってきました！\n7日に一度は水を換えてあげてね。", Strings.Get("NEW_DIALOG", new[] { "7" }));
		Assert.Equal(Strings.Get("NEW_DIALOG", "7"), Strings.Get("NEW_DIALOG", 7));
		Assert.Contains("1.5日", Strings.Get("NEW_DIALOG", 1.5f));
		// A null parameter leaves the placeholder as it is.
		Assert.Contains("[p1]日", Strings.Get("NEW_DIALOG", (string)null));
	}

	[Theory]
	[InlineData("ja_JP.UTF-8", "ja")]
	[InlineData("ko_KR.UTF-8", "ko")]
	[InlineData("zh_CN.UTF-8", "sc")]
	[InlineData("zh_TW.UTF-8", "tc")]
	[InlineData("de_DE.UTF-8", "en")]
	public void WithNoSavedLanguageTheDevicesIsUsedAndSaved(string lang, string expected)
	{
		Game.Start(() => Environment.SetEnvironmentVariable("LANG", lang));
		Assert.Equal(expected, Strings.GetCurrentLangName());
		Assert.Equal(expected, PlayerPrefs.GetString("LANG_SAVE_KEY"));
	}

	[Fact]
	public void TheSavedLanguageWinsOverTheDevice()
	{
		Game.Start(() => { PlayerPrefs.SetString("LANG_SAVE_KEY", "ko"); Environment.SetEnvironmentVariable("LANG", "ja_JP.UTF-8"); });
		Assert.Equal("푸쿠", Strings.Get("DEFAULT_NAME"));
	}

	[Fact]
	public void ChangeCurrentLangNameCyclesAndSaves()
	{
		Game.Start();
		// Starting from en, each call moves to the next language in the order ja, ko, tc, sc, en
		// and saves it.
		foreach (string lang in new[] { "ja", "ko", "tc", "sc", "en" })
		{
			Strings.ChangeCurrentLangName();
			Assert.Equal(lang, Strings.GetCurrentLangName());
			Assert.Equal(lang, PlayerPrefs.GetString("LANG_SAVE_KEY"));
		}
		// An unknown saved code restarts the cycle at ja.
		Game.Start(() => PlayerPrefs.SetString("LANG_SAVE_KEY", "fr"));
		Strings.ChangeCurrentLangName();
		Assert.Equal("ja", Strings.GetCurrentLangName());
	}

	[Fact]
	public void ReplacerShowsItsKeyAtStartAndOnRefresh()
	{
		Game.Start();
		GameObject label = new GameObject("label");
		Text text = label.AddComponent<Text>();
		TextStringReplacer replacer = label.AddComponent<TextStringReplacer>();
		replacer.stringKey = "DEFAULT_NAME";
		// The replacer fills its Text on its first frame.
		Engine.Step(Game.Frame);
		Assert.Equal("Puku", text.text);
		Strings.ChangeCurrentLangName();
		replacer.Refresh();
		Assert.Equal("ぷく", text.text);
		text.text = "kept";
		// With an empty key, Refresh leaves the existing text untouched.
		replacer.stringKey = "";
		replacer.Refresh();
		Assert.Equal("kept", text.text);
	}
}
