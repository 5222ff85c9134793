/*
 * Tracks water quality as a percentage that falls in a straight line from 100 to 0 over one week
 * since the last water change, stored in PlayerPrefs as a DateTime binary value. Every 10 seconds
 * Update refreshes the percentage label and adds or removes randomly placed sitPrefab copies, one
 * per 10 points lost, unless AppManager is waiting, dead or resetting. Reaching 0 sets AppManager
 * to DIE. changeWater plays a fade sequence, resets the timestamp midway and finally sets
 * WATER_CHANGE_END.
 */
using UnityEngine;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class WaterManager : MonoBehaviour {

    private AppManager appManager;

    private string lastWaterChangeDateSaveKey = "lastWaterChangeDate";

	public GameObject bg;
	public Text waterText;
	public GameObject sitPrefab;

    private float UPDATE_INTERVAL_SEC = 10; // 更新周期

	private List<GameObject> sitList = new List<GameObject> ();

    private float updateIntervalCount = 0;

	void Start(){
        appManager = GameObject.FindObjectOfType<AppManager>();
    }

    void Update()
    {
        updateIntervalCount += Time.deltaTime;

        // The counter is not reset while in a blocked state, so the refresh runs on the first
        // frame after that state clears.
        if (updateIntervalCount > UPDATE_INTERVAL_SEC)
        {
            if (appManager.state == AppManager.STATE.CANT_UPDATE_WAITING
                || appManager.state == AppManager.STATE.DIE
                || appManager.state == AppManager.STATE.RESET)
            {
                return;
            }

            updateIntervalCount = 0;
            _updateWaterColor();
        }
    }

    public bool isAlive()
    {
        int quality = _getWaterQuality();
        return quality > 0;
    }

    public void updateWaterColor()
    {
        _updateWaterColor();
    }

    private void _updateWaterColor()
    {
        int quality = _getWaterQuality();
        waterText.text = quality.ToString () + "%";

        // One copy per full 10 points lost: quality 100 down to 91 gives 0 copies, 73 gives 2, and
        // 0 gives 10.
        int sitValue = (100 - quality)/10;

        if( sitValue > sitList.Count )
        {
            int count = sitValue - sitList.Count;
            for( int i =0 ; i < count ; i ++ )
            {
                // Each copy gets a random position, a random spin of up to 180 degrees either way,
                // and up to 0.25 added to or taken from each scale axis.
                Vector2 pos = new Vector2( UnityEngine.Random.Range( -3.0f, 3.0f ), UnityEngine.Random.Range( -4.0f, 2.0f ) );
				GameObject obj = Instantiate (sitPrefab, pos, transform.rotation);
                //サイズ調整
                obj.transform.eulerAngles += new Vector3(0, 0, UnityEngine.Random.Range(-180.0f, 180.0f));
                obj.transform.localScale += new Vector3(UnityEngine.Random.Range(-0.25f, 0.25f), UnityEngine.Random.Range(-0.25f, 0.25f));
                
                sitList.Add(obj);
			}
        }
        else if( sitList.Count > sitValue )
        {
			// Extra copies are removed oldest first.
			while( sitList.Count > 0 && sitList.Count > sitValue )
            {
                Destroy(sitList[0].gameObject);
                sitList.RemoveAt(0);
			}
        }
        // Death is detected only during a refresh, so through Update it can lag up to 10 seconds
        // behind quality reaching 0.
        if(quality <= 0)
        {
            appManager.state = AppManager.STATE.DIE;
        }
    }

    public void changeWater(){
		// Started by method name, so only StopCoroutine with the same string can stop it.
		StartCoroutine("_execChangeWater");
	}

	/// <summary>
	/// Resets the timestamp at once, without the fade, and refreshes the display immediately.
	/// </summary>
	public void SetWaterCleen(){
        _updateLastWaterChangeDateString();
        _updateWaterColor();
	}

    /// <summary>
    /// 水換えの演出
    /// </summary>
	private IEnumerator _execChangeWater(){

        if(GameObject.FindObjectOfType<BgmManager>().IsBgmAbailable())
        {
            // 水を流す音を鳴らす.
            AudioManager.Instance.PlaySe("shine3", 1f, 1f);
        }

        // 水を換える演出をライブラリに任せる.
        CameraFade cameraFade = GameObject.FindObjectOfType<CameraFade>();
        cameraFade.StartFade( Color.black, 0.5f );

        // Timeline: fade to black over 0.5 s, reset the timestamp and the copies while the screen
        // is dark, fade to a pale cyan tint, then clear over 2 s; the final state change comes
        // about 1.9 s after the start.
        yield return new WaitForSeconds(0.5f);


        _updateLastWaterChangeDateString();
        _updateWaterColor();

        Color fadeColor = new Color(0.9f, 1f, 1f, 1f);

        cameraFade.StartFade(fadeColor, 0.5f);

        yield return new WaitForSeconds(0.4f);

        cameraFade.StartFade(Color.clear, 2f);
		yield return new WaitForSeconds(1f);

		appManager.state = AppManager.STATE.WATER_CHANGE_END;
	}

    /// <summary>
    /// 「最後に水を交換した時刻」を更新する.
    /// </summary>
    private void _updateLastWaterChangeDateString()
    {
        DateTime lastWaterChangeDate = DateTime.Now;
        // ToBinary keeps the DateTimeKind, so FromBinary restores a local time that can be
        // compared with DateTime.Now.
        PlayerPrefs.SetString(lastWaterChangeDateSaveKey, lastWaterChangeDate.ToBinary().ToString());
    }


    /// <summary>
    /// 「最後に水を交換した時刻」の経過時間を取得する.
    /// </summary>
    /// <returns>秒数</returns>
    private double _getPassedSecFromLastWaterChangeDate() {
		DateTime now = DateTime.Now;
        string lastDateStr = _getLastWaterChangeDateString();

		DateTime lastWaterChangeDate = DateTime.FromBinary(Convert.ToInt64(lastDateStr));

        TimeSpan span = now - lastWaterChangeDate;
        return span.TotalSeconds;
	}

    /// <summary>
    /// 「最後に水を交換した時刻」
    /// </summary>
    private string _getLastWaterChangeDateString()
    {
        string dateStr = PlayerPrefs.GetString(lastWaterChangeDateSaveKey);
        // First use stores the current time, and the recursive call then reads that value, so a
        // fresh install starts at 100%.
        if(string.IsNullOrEmpty(dateStr)){
			this._updateLastWaterChangeDateString();
			return this._getLastWaterChangeDateString();
        }
		return dateStr;
    }

    // 「水の状態」を取得する. 0〜100.
	private int _getWaterQuality () {
		double passedSecFromLastWaterChangeDate = _getPassedSecFromLastWaterChangeDate ();

		// E.g. 3.5 days (302400 s) is half of 604800, giving 100 - 50 = 50; the int cast truncates
		// toward zero, and anything past a week is clamped to 0.
		int quality = 100 - (int)(passedSecFromLastWaterChangeDate / this._getDeathWaterQualitySeconds () * 100d);
        quality = Mathf.Max (quality, 0);
        return quality;
	}

	private double _getDeathWaterQualitySeconds () {
        double _SECONDS_1_WEEK = 604800; // 86400 * 7
		return _SECONDS_1_WEEK;
	}


    // 水の状態が半分になるまでの残り秒数を取得する
    public double getHalfWaterQualitySeconds()
    {
        // Turns negative once the halfway point of 3.5 days has passed.
        return _getDeathWaterQualitySeconds() * 0.5 - _getPassedSecFromLastWaterChangeDate();

    }

    // 水の状態が15%になるまでの残り秒数を取得する
    public double getNearDeathWaterQualitySeconds()
    {
        // 0.85 of a week, about 5.95 days, leaves 15% quality; the result is negative after that.
        return _getDeathWaterQualitySeconds() * 0.85 - _getPassedSecFromLastWaterChangeDate();
    }

    /// <summary>
    /// Restarts the one-week countdown without refreshing the label or copies; they change on the
    /// next 10-second tick or an explicit updateWaterColor call.
    /// </summary>
    public void reset()
    {
        _updateLastWaterChangeDateString();
    }

}
