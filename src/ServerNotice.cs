/*
 * Fetches a JSON list of notices from a server URL tagged with the current language and shows the
 * first notice whose id has not been shown before. CheckServerNotice starts the GetJson coroutine,
 * and its callback walks the list and skips entries without an id. For the first unseen entry it
 * opens ServerNoticeDialog, records the id in PlayerPrefs so that notice is not shown again, and
 * reports true, or reports false when nothing new was found. The component creates itself on first
 * access of Instance and survives scene loads.
 */
using System;
using System.Collections;
using LitJson;
using UnityEngine;

/// <summary>
/// サーバからの告知を取得する.
/// </summary>
public class ServerNotice : MonoBehaviour {

	private static ServerNotice _instance;

	/// <summary>
	/// The first read creates a new GameObject carrying this component and marks it
	/// DontDestroyOnLoad; later reads return that same component.
	/// </summary>
	public static ServerNotice Instance {
		get {
			if (_instance == null) {
				_instance = new GameObject ("ServerNotice").AddComponent<ServerNotice> ();
				DontDestroyOnLoad (_instance.gameObject);
			}
			return _instance;
		}
	}

	public void CheckServerNotice(Action< bool > callback)
	{
		Debug.Log ("CheckServerNotice");
		StartCoroutine (
			GetJson( ( serverNoticeData[] dataList ) => {
				Debug.Log(dataList.ToString());
				foreach(serverNoticeData data in dataList)
				{
					Debug.Log(data.text);
					if( data.id == null )
					{
						continue;
					}
					bool result = GetServerNoticeResult(data);
					if( !result )
					{
						DispServerNotice(data);
						// At most one notice is shown per check; the return leaves the lambda so
						// callback is not also called with false.
						callback(true);
						return;
					}
				}
				callback(false);
				return;
			} )
		);
	}

	/// <summary>
	/// サーバからの告知を表示する.
	/// </summary>
	private void DispServerNotice(serverNoticeData data)
	{
		ServerNoticeDialog.Show (data);
		SetServerNoticeResult (data);
	}

	/// <summary>
	/// サーバからの告知を既に表示済みかを取得する.
	/// </summary>
	private bool GetServerNoticeResult(serverNoticeData data)
	{
		return PlayerPrefs.GetInt (GetServerNoticeResultSaveKey (data), 0) == 1;
	}

	/// <summary>
	/// サーバからの告知を既に表示したかを設定する.
	/// </summary>
	private void SetServerNoticeResult(serverNoticeData data)
	{
		PlayerPrefs.SetInt (GetServerNoticeResultSaveKey (data), 1);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// サーバからの告知を既に表示したかを設定取得用のセーブキーを取得する.
	/// </summary>
	private string GetServerNoticeResultSaveKey(serverNoticeData data)
	{
		// Seen-state is stored per notice id, e.g. id 7 is kept under serverNoticeResult_7 with
		// value 1 once shown.
		return "serverNoticeResult_" + data.id;
	}

	//Jsonから共通データを取得
	private IEnumerator GetJson(Action< serverNoticeData[] > callback)
	{
		// The language code from StringMasterManager, such as ja or en, is appended as a lang
		// query parameter to the configured URL.
		string serverNoticeUrl = Define.SERVER_NOTICE_URL + "&lang=" + StringMasterManager.Instance.GetCurrentLangName();
		WWW www = new WWW(serverNoticeUrl);
		yield return www;

		// On a network error or a body that is not a JSON list of notices, the callback gets an
		// empty array, so CheckServerNotice reports false.
		if (www.error == null && IsJson(www.text) ) 
		{
			serverNoticeData[] dataList;
			try
			{
				dataList = JsonMapper.ToObject<serverNoticeData[]>(www.text);
			}
			catch (Exception e)
			{
				Debug.Log(e.Message);
				dataList = new serverNoticeData[ 0 ];
			}
			callback(dataList);
		}
		else
		{
			Debug.Log(www.error);
			serverNoticeData[] emptyDataList = new serverNoticeData[ 0 ];
			callback(emptyDataList);
		}
	}

	/// <summary>
	/// 文字列がJSONがどうかの判定
	/// </summary>
	private bool IsJson(string input)
	{
		// A shape test only: the trimmed body must start and end with matching braces or brackets;
		// the content is not checked here.
		input = input.Trim();
		return input.StartsWith("{") && input.EndsWith("}") 
            || input.StartsWith("[") && input.EndsWith("]");
	}
}

/// <summary>
/// Field names match the JSON keys; link_url is opened by the dialog's ok button, and a non-empty
/// image_url selects the image layout.
/// </summary>
[Serializable]
public class serverNoticeData
{
	public string id;
	public string text;
    public string link_url;
    public string image_url;
}
