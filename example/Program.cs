// The engine's part of the game, as Unity would do it: the boot and "default" scenes, the frame loop in real
// time, and the user's taps and buttons read from standard input, one a line (see README.md).
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("boot", () => new GameObject("PushSceneManager").AddComponent<PushSceneManager>());
		Engine.RegisterScene("default", BuildDefault);
	}

	/// <summary>The objects of the "default" scene and the fields that the scene sets.</summary>
	static void BuildDefault()
	{
		Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
		camera.orthographicSize = 5.68f;
		camera.transform.position = new Vector3(0f, 0f, -10f);

		GameObject newDialog = new GameObject("NewDialog");
		TextStringReplacer dialogText = Child("NewDialogText", newDialog).AddComponent<TextStringReplacer>();
		dialogText.gameObject.AddComponent<Text>();
		dialogText.stringKey = "NEW_DIALOG";
		dialogText.replaceArgs = new[] { "7" };
		newDialog.SetActive(false);
		new GameObject("AppManager").AddComponent<AppManager>().newDialog = newDialog;

		new GameObject("FoodManager").AddComponent<FoodManager>();
		new GameObject("BgmManager").AddComponent<BgmManager>();
		new GameObject("CameraFade").AddComponent<CameraFade>();
		WaterManager water = new GameObject("WaterManager").AddComponent<WaterManager>();
		water.waterText = new GameObject("WaterText").AddComponent<Text>();
		water.sitPrefab = (GameObject)Resources.Load("Prefab/Sit");
		water.bg = new GameObject("bg");

		// The pet faces left at a positive x scale, its mouth on its left.
		GameObject pet = new GameObject("Player");
		pet.transform.position = new Vector3(0f, -1f, -0.1f);
		GameObject body = Child("body", pet);
		body.AddComponent<Animator>();
		body.AddComponent<SpriteRenderer>();
		Child("mouse_pos", pet).transform.localPosition = new Vector3(-0.6f, -0.1f, 0f);
		pet.AddComponent<BoxCollider2D>().size = new Vector2(1.4f, 0.8f);
		Player player = pet.AddComponent<Player>();
		player.nameText = new GameObject("NameText").AddComponent<Text>();
		player.tapEffectPrefab = (GameObject)Resources.Load("Prefab/TapEffect");
	}

	static GameObject Child(string name, GameObject parent)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}
}

/// <summary>The end of the tap effect's clip: its animation event calls OnAnimationFinish.</summary>
public class ClipEnd : MonoBehaviour
{
	public float length = 0.5f;
	float time;

	void Update()
	{
		time += Time.deltaTime;
		if (time >= length) gameObject.SendMessage("OnAnimationFinish");
	}
}

public static class Program
{
	const float Frame = 1f / 30f;

	public static void Main()
	{
		Scenes.Register();
		Engine.LoadScene("boot");
		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			for (string line; (line = System.Console.ReadLine()) != null;) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		// Half a second to boot, then one action a frame once the last wait is over; the screen after each.
		int waitFrames = 15;
		bool acted = false;
		while (true)
		{
			Engine.Step(Frame);
			if (acted) PrintScreen();
			acted = false;
			Thread.Sleep((int)(Frame * 1000));
			if (waitFrames > 0)
			{
				if (--waitFrames > 0) continue;
				PrintScreen();
			}
			if (lines.TryTake(out string line))
			{
				string[] words = line.Split(' ', 2);
				if (words[0] == "wait") waitFrames = (int)(float.Parse(words[1], CultureInfo.InvariantCulture) / Frame);
				else Do(words[0], words.Length > 1 ? words[1] : "");
				acted = words[0] != "wait";
			}
			else if (lines.IsCompleted) break;
		}
		PlayerPrefs.Save();
	}

	/// <summary>What the scene's tap area and buttons call.</summary>
	static void Do(string action, string args)
	{
		Player player = Object.FindObjectOfType<Player>();
		switch (action)
		{
			case "tap":
				Engine.Click(Point(args));
				player.OnUserTap();
				break;
			case "feed":
				Object.FindObjectOfType<FoodManager>().DropFood(Camera.main.ScreenToWorldPoint(Point(args)));
				break;
			case "water":
				Object.FindObjectOfType<WaterManager>().changeWater();
				break;
			case "lang":
				StringMasterManager.Instance.ChangeCurrentLangName();
				foreach (TextStringReplacer replacer in Object.FindObjectsOfType<TextStringReplacer>()) replacer.Refresh();
				break;
			case "name":
				player.SetPlayerName(args);
				break;
			case "reset":
				player.ResetPlayerType();
				break;
			case "ok":
			case "close":
				Object.FindObjectOfType<ServerNoticeDialog>()?.OnButtonClick(action);
				break;
			default:
				Debug.Log("Unknown action: " + action);
				break;
		}
	}

	/// <summary>"X Y" in screen pixels.</summary>
	static Vector3 Point(string args)
	{
		float[] xy = args.Split(' ').Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
		return new Vector3(xy[0], xy[1], 10f);
	}

	/// <summary>What the screen shows, as text: no renderer here.</summary>
	static void PrintScreen()
	{
		Player player = Object.FindObjectOfType<Player>();
		if (player == null) return;
		var texts = Object.FindObjectsOfType<Text>().Where(t => t.text != "").Select(t => t.gameObject.name + " \"" + t.text.Replace("\n", "\\n") + "\"");
		Debug.Log("[screen] " + string.Join(", ", texts)
			+ " | pet " + player.transform.position + " " + player.GetComponentInChildren<Animator>().lastTrigger
			+ " | food " + Object.FindObjectOfType<FoodManager>().GetFoodObjList().Count
			+ " | dirt " + Object.FindObjectsOfType<SpriteRenderer>().Count(s => s.gameObject.name == "Sit(Clone)")
			+ " | fade " + Object.FindObjectOfType<CameraFade>().overlayColor);
	}
}
