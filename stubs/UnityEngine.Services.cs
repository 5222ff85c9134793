// Stand-in for the Unity engine's services and plain components: PlayerPrefs, Resources and the assets it loads,
// Application, WWW, Input, Camera, Physics2D, Animator, SpriteRenderer and AudioSource. Nothing is drawn or heard:
// Animator, SpriteRenderer and AudioSource only keep or log what they are told.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>Kept in memory, written to Engine.prefsPath by Save.</summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> prefs;

		static Dictionary<string, object> Prefs => prefs ??= !File.Exists(Engine.prefsPath) ? new Dictionary<string, object>()
			: JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Engine.prefsPath)).ToDictionary(p => p.Key,
				p => p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetInt32() : p.Value.GetString());

		public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) => Prefs[key] = value;
		public static void SetString(string key, string value) => Prefs[key] = value;
		public static void Save() => File.WriteAllText(Engine.prefsPath, JsonSerializer.Serialize(Prefs));
	}

	/// <summary>Loads the files of the Resources folder copied beside the program, by path without extension.</summary>
	public static class Resources
	{
		public static Object Load(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string name = Path.GetFileName(path);
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
			switch (file == null ? null : Path.GetExtension(file))
			{
				case null: return null;
				case ".prefab": return new GameObject(name, File.ReadAllText(file));
				case ".wav": return new AudioClip { name = name };
				case ".ttf": return new Font { name = name };
				default: return new TextAsset { name = name, text = File.ReadAllText(file) };
			}
		}

		public static T Load<T>(string path) where T : Object => Load(path) as T;
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class Font : Object { }

	public class AudioClip : Object { }

	public class Texture : Object { }

	/// <summary>Keeps the downloaded bytes; images are not decoded.</summary>
	public class Texture2D : Texture
	{
		internal byte[] data;
	}

	public enum SystemLanguage { English, Japanese, Korean, Chinese, ChineseSimplified, ChineseTraditional, Unknown }

	public static class Application
	{
		/// <summary>From the LANG setting, such as ja_JP.UTF-8.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
				if (lang.StartsWith("ja")) return SystemLanguage.Japanese;
				if (lang.StartsWith("ko")) return SystemLanguage.Korean;
				if (lang.StartsWith("zh_CN") || lang.StartsWith("zh_SG")) return SystemLanguage.ChineseSimplified;
				if (lang.StartsWith("zh_TW") || lang.StartsWith("zh_HK")) return SystemLanguage.ChineseTraditional;
				if (lang.StartsWith("zh")) return SystemLanguage.Chinese;
				return lang.StartsWith("en") ? SystemLanguage.English : SystemLanguage.Unknown;
			}
		}

		/// <summary>Loads the scene at the end of this frame.</summary>
		public static void LoadLevel(string name) => Engine.nextScene = name;

		/// <summary>No browser here: the address is logged.</summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
	}

	/// <summary>A real HTTP GET; a coroutine that yields it waits until it is done.</summary>
	public class WWW
	{
		static readonly HttpClient http = new HttpClient();
		volatile bool done;
		byte[] bytes = Array.Empty<byte>();

		public WWW(string url)
		{
			Task.Run(async () =>
			{
				try
				{
					using HttpResponseMessage response = await http.GetAsync(url);
					bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (Exception e)
				{
					error = e.Message;
				}
				done = true;
			});
		}

		public bool isDone => done;
		public string error { get; private set; }
		public string text => Encoding.UTF8.GetString(bytes);
		public Texture2D texture => bytes.Length == 0 ? null : new Texture2D { data = bytes };
		public Texture2D textureNonReadable => texture;
	}

	/// <summary>A tap is a press and release within one frame (Engine.Click); no button is held across frames.</summary>
	public static class Input
	{
		internal static bool up;
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetMouseButton(int button) => false;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;
	}

	/// <summary>An orthographic camera over a screen of pixelWidth x pixelHeight.</summary>
	public class Camera : Component
	{
		public float orthographicSize = 5f;
		public int pixelWidth = 640;
		public int pixelHeight = 1136;

		public static Camera main => Object.FindObjectOfType<Camera>();

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = 2f * orthographicSize / pixelHeight;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - pixelWidth / 2f) * unit, c.y + (p.y - pixelHeight / 2f) * unit, c.z + p.z);
		}
	}

	public class Collider2D : Component { }

	/// <summary>A box of size around the object's position, scaled with it.</summary>
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);

		internal bool OverlapPoint(Vector2 p)
		{
			Vector3 c = transform.position, s = transform.lossyScale;
			return Math.Abs(p.x - c.x) <= Math.Abs(size.x * s.x) / 2f && Math.Abs(p.y - c.y) <= Math.Abs(size.y * s.y) / 2f;
		}
	}

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point) => Object.FindObjectsOfType<BoxCollider2D>().FirstOrDefault(c => c.OverlapPoint(point));
	}

	public class SpriteRenderer : Component { }

	/// <summary>Keeps the last trigger set.</summary>
	public class Animator : Component
	{
		public string lastTrigger { get; private set; }
		public void SetTrigger(string name) => lastTrigger = name;
	}

	/// <summary>Logs what it plays.</summary>
	public class AudioSource : Component
	{
		public float pitch = 1f;
		public void PlayOneShot(AudioClip clip, float volumeScale) =>
			Debug.Log("AudioSource.PlayOneShot: " + (clip ? clip.name : "Null") + " pitch " + pitch + " volume " + volumeScale);
	}
}
