/*
 * Tracks the food in the tank. DropFood copies the Food prefab to a world point and lists it. Each
 * Update looks for food within 0.1 units of the mouth_pos object, then removes and destroys it and
 * calls the Player's FoodEatEnd.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 水槽の餌.
/// </summary>
public class FoodManager : MonoBehaviour {

	private List<GameObject> foodObjList = new List<GameObject> ();

	public bool IsFoodExist () {
		return foodObjList.Count > 0;
	}

	public List<GameObject> GetFoodObjList () {
		return foodObjList;
	}

	/// <summary>
	/// 餌ボタン: 指定した位置に餌を落とす.
	/// </summary>
	public void DropFood (Vector3 pos) {
		GameObject prefab = (GameObject)Resources.Load ("Prefab/Food");
		foodObjList.Add (Instantiate (prefab, pos, Quaternion.identity));
	}

	void Update () {
		// ペットの口が餌に届いたら食べ終わる.
		GameObject mouthPosObj = GameObject.Find ("mouse_pos");
		if (mouthPosObj == null) {
			return;
		}
		foreach (GameObject food in foodObjList) {
			// Only x and y count here, since the Vector3 positions become Vector2.
			if (Vector2.Distance (food.transform.position, mouthPosObj.transform.position) <= 0.1f) {
				foodObjList.Remove (food);
				Destroy (food);
				GameObject.FindObjectOfType<Player> ().FoodEatEnd ();
				// Returning right after the Remove leaves the foreach before it can touch the
				// changed list, so at most one food is eaten a frame.
				return;
			}
		}
	}
}
