// Stand-in for Unity's UI: Text and RawImage keep what they show; nothing is drawn.
namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
		public Font font;
	}

	public class RawImage : Component
	{
		public Texture texture;
	}
}
