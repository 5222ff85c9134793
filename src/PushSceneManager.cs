/*
 * Waits 0.1 seconds after this scene starts, then loads the scene named default.
 */
using UnityEngine;
using System.Collections;
using System;

public class PushSceneManager : MonoBehaviour {

	void Start () {
        StartCoroutine(delay(() =>
        {
            Application.LoadLevel("default");
        }));
	}

    IEnumerator delay(Action callback)
    {
        yield return new WaitForSeconds(0.1f);
        callback();
    }
}
