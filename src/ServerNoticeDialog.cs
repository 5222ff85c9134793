/*
 * Shows one server notice in a dialog loaded from Resources/Prefab/ServerNoticeDialog: the static
 * Show instantiates the prefab, fills it with SetData and plays a forward scale tween. The text
 * goes into one of two labels depending on whether an image URL is set, and the image is
 * downloaded in the background. Any button closes the dialog; the one named ok also opens the
 * notice's link first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ServerNoticeDialog : MonoBehaviour {
    public RawImage rawImage;
    public Text bodyTextWithImage;
	public Text bodyTextOnly;

    private serverNoticeData data;

    public uTools.uTweenScale utScale;

    public static void Show(serverNoticeData _data) {
		GameObject prefab = (GameObject)Resources.Load ("Prefab/ServerNoticeDialog");
		GameObject dialog = Instantiate (prefab);
		ServerNoticeDialog dialogScript = dialog.GetComponent<ServerNoticeDialog> ();
		dialogScript.SetData (_data);
		dialogScript.Show ();
	}

    public void SetData(serverNoticeData _data)
    {
        data = _data;
        // 画像が指定されている場合は画像付きのテキストを表示し、テキストのみの表示は隠す
        if (!string.IsNullOrEmpty (data.image_url)) {
            bodyTextWithImage.text = data.text;
            bodyTextWithImage.gameObject.SetActive (true);
            bodyTextOnly.gameObject.SetActive (false);

            StartCoroutine (SetImage (data.image_url));
        }
        else {
            bodyTextOnly.text = data.text;
            bodyTextOnly.gameObject.SetActive (true);
            bodyTextWithImage.gameObject.SetActive (false);
            rawImage.gameObject.SetActive (false);
        }
    }

    public void Show(){
		utScale.Play (uTools.PlayDirection.Forward);
	}

	public void OnButtonClick(string buttonName)
	{
        if (buttonName == "ok") {
            // Only the button named ok opens link_url; every button name destroys the dialog.
            Application.OpenURL (data.link_url);
        }
        Destroy (gameObject);
    }

    IEnumerator SetImage(string imageUrl)
    {
        if( imageUrl != null )
        {
            WWW www = new WWW(imageUrl);
            yield return www;
            // A failed download leaves whatever texture the RawImage already had.
            Texture2D texture = www.error == null ? www.textureNonReadable : null;
            if( texture != null )
            {
                rawImage.texture = texture;
            }
        }
    }
}
