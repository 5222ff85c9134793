using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game as the example starts it, with time driven by fixed frames and the log kept.</summary>
public static class Game
{
	public const float Frame = 1f / 30f;
	public static StringWriter Log;

	/// <summary>An empty engine and fresh PlayerPrefs (set by before), then the "default" scene and its first frame.</summary>
	public static void Start(Action before = null, string noticeUrl = "http://127.0.0.1:9/none?")
	{
		Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
		Environment.SetEnvironmentVariable("SERVER_NOTICE_URL", noticeUrl);
		Console.SetOut(Log = new StringWriter());
		UnityEngine.Random.InitState(1);
		Engine.Reset(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
		Scenes.Register();
		before?.Invoke();
		Engine.LoadScene("default");
		Engine.Step(Frame);
	}

	public static void Run(float seconds)
	{
		for (int i = 0; i < seconds / Frame; i++) Engine.Step(Frame);
	}

	/// <summary>Frames until the condition holds, up to 100 s of game time; a millisecond each, for the network.</summary>
	public static void RunUntil(Func<bool> condition)
	{
		for (int i = 0; i < 3000 && !condition(); i++)
		{
			Engine.Step(Frame);
			Thread.Sleep(1);
		}
	}

	public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
	public static int Count(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == name);
}
