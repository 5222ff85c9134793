/*
 * Drives an on-screen pet's behaviour. Each frame Update chooses between dashing to the nearest
 * food, walking to a tapped point, wandering, or idling, steered by several boolean flags and the
 * moveTimer countdown. Moves begin in StartMoveRandom, StartMoveToFood or StartMoveToTapPos, which
 * set goalPos and turn the sprite by negating localScale.x. They end in EndMove, which restarts
 * the timer and picks an idle or roll animation. SetPlayerAnimation fires every Animator trigger
 * and keeps isSleeping and isRolling in step with it. Type and name persist in PlayerPrefs, and
 * type 0 marks a first launch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プレイヤー.
/// </summary>
public class Player : MonoBehaviour {

	public Text nameText;
	public GameObject tapEffectPrefab;
	/// <summary>
	/// isFlip is true while the pet faces right; each move start sets it from goalPos.x and keeps
	/// localScale.x negative while it is true and positive while it is false.
	/// </summary>
	[HideInInspector]
	public bool isFlip;

    /// <summary>
    /// 移動してもいい間の残時間
    /// </summary>
	private float moveTimer;

	private FoodManager foodManager;

	// 口の位置の目印.
	private GameObject mouthPosObj;

	// 目標座標.
	private Vector3 goalPos;

	// タッチ座標.
	private Vector3 tapPos;
	private Vector3 tapGoalPos;

	/// <summary>
	/// True while a walk or dash toward goalPos is running; EndMove, sleeping, rolling, eating and
	/// body taps clear it.
	/// </summary>
	private bool isMoving;
	/// <summary>
	/// Set by FoodEatEnd to hold the pet still while it eats; Update clears it once moveTimer runs
	/// out, and until then food is ignored.
	/// </summary>
	private bool isFoodEatEndWait;
	/// <summary>
	/// Reset at the top of every Update and set again only while food exists and no eating wait is
	/// active.
	/// </summary>
	private bool isMoveToFood;
	/// <summary>
	/// Set by OnUserTap for a walk to an empty spot; Update gives it priority until the pet is
	/// within 0.1 units of goalPos or food appears.
	/// </summary>
	private bool isMoveToTapPos;

    /// <summary>
    /// 寝てる時のフラグ
    /// </summary>
	private bool isSleeping;

    /// <summary>
    /// 丸く、または、仰向けのフラグ
    /// </summary>
	private bool isRolling;

	private SpriteRenderer spriteRenderer;

	private Animator anim;
	/// <summary>
	/// Name of the last trigger fired; SetPlayerAnimation uses it to skip repeat requests.
	/// </summary>
	private string currentAnimName;

	public List<GameObject> spritePrefabList = new List<GameObject> ();

	/// <summary>
	/// 速度
	/// </summary>
	private float speed = 0.3f;

	/// <summary>
	/// 餌を食べに行く速さ
	/// </summary>
	private float foodMoveSpeed = 1f;

    /// <summary>
    /// タマゴの時であるか否かのセーブキー
    /// </summary>
	private string playerTypeSaveKey = "playerType";

    /// <summary>
    /// ペットの名前のセーブキー
    /// </summary>
    private string playerNameSaveKey = "playerName";

    void Awake()
    {
        foodManager = GameObject.FindObjectOfType<FoodManager>();
        // Animator and SpriteRenderer are taken from this object or its children, so the artwork
        // can sit on a child object.
        anim = GetComponentInChildren<Animator>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    void Start()
    {
        // A stored type of 0, the default when nothing is saved, marks a first launch: the type
        // becomes 1 so this branch runs once, a localized default name is saved, and AppManager
        // shows its new-pet dialog.
        if (GetPlayerType() == 0)
        {
            SetPlayerType(1);
            string name = StringMasterManager.Instance.Get("DEFAULT_NAME");
            SetPlayerName(name);
            // Must run before any food chase, because it looks up mouthPosObj, which
            // StartMoveToFood reads.
            SetPlayerGraphic();
            EndMove();
            GameObject.FindObjectOfType<AppManager>().ShowNewDialog();
        }
        else
        {
            SetPlayerGraphic();
            UpdatePlayerNameText();
            // Integer Range(0, 20) returns 0 to 19, so a returning pet starts asleep with 1 in 20
            // odds, curled up with 1 in 20, and idle otherwise.
            int rand = UnityEngine.Random.Range(0, 20);
            if (rand == 0)
            {
                StartSleep();
            }else if(rand == 1)
            {
                StartRoll();
            }
            else
            {
                EndMove();
            }
        }
    }


    void Update()
    {
        // Rebuilt every frame, so a chase stops affecting speed as soon as the food runs out.
        isMoveToFood = false;
        if (GetPlayerType() == 0)
        {
            return;
        }

        // While food exists the target is picked again every frame, so the pet switches to a
        // closer piece as pieces appear or vanish; a food chase also cancels any tap walk.
        if (foodManager.IsFoodExist() && !isFoodEatEndWait)
        {
            StartMoveToFood();
            isMoveToFood = true;
            isMoveToTapPos = false;
        }

        // A tap walk moves at foodMoveSpeed (1 unit per second) instead of the wander speed of
        // 0.3, and goes idle once within 0.1 units.
        if (isMoveToTapPos)
        {
            transform.position = Vector2.MoveTowards(transform.position, goalPos, foodMoveSpeed * Time.deltaTime);
            if (Vector2.Distance(transform.position, goalPos) <= 0.1f)
            {
                isMoveToTapPos = false;
                EndMove();
            }
        }
        else if (isMoving && !isFoodEatEndWait)
        {
            // イカニンジンに近づいて行く.
            float speed = this.speed;
            if (isMoveToFood)
            {
                speed = foodMoveSpeed;
            }
            transform.position = Vector2.MoveTowards(transform.position, goalPos, speed * Time.deltaTime);
            // Reaching food does not end the move here; the pet keeps homing until FoodEatEnd
            // stops it, or until the food vanishes and later frames use this distance check at
            // wander speed.
            if (!isMoveToFood)
            {
                if ((transform.position - goalPos).magnitude <= 0.1f)
                {
                    EndMove();
                }
            }
        }
        else
        {
            // 移動中以外.
            moveTimer -= Time.deltaTime;
            // When the countdown ends after eating, the pet always idles; otherwise Range(0, 2)
            // returns 0 or 1, giving even odds of idling or starting a wander.
            if (moveTimer <= 0f)
            {
                if (isFoodEatEndWait)
                {
                    isFoodEatEndWait = false;
                    EndMove();
                }else
                if (UnityEngine.Random.Range(0, 2) != 0)
                {
                    EndMove();
                }
                else
                {
                    StartMoveRandom();
                }
            }
        }
    }

	/// <summary>
	/// ランダムに移動開始.
	/// </summary>
	private void StartMoveRandom()
	{
        // A curled-up pet does not walk: it plays Mezame, which clears isRolling inside
        // SetPlayerAnimation, and waits another 3 to 8 s, so the next timeout can start a real
        // walk.
        if (isRolling)
        {
            SetPlayerAnimation("Mezame");
            SetMoveTimer();
            return;
        }

		isMoving = true;

        // アニメ再生.
        SetPlayerAnimation("Walk");

		float x;
		float y;


        // 移動先決定ループ.
        int loopCount = 0;
		// Draws targets until the horizontal distance is at least the vertical one, so wandering
		// runs mostly sideways; after 101 failed draws the last one is used anyway.
		while (true) {
			// Wander bounds in world units: x from -2.8 to 2.8, y from -4.5 to 2.9.
			x = UnityEngine.Random.Range(-2.8f, 2.8f);
			y = UnityEngine.Random.Range(-4.5f, 2.9f);

			if (Mathf.Abs (x - transform.position.x) >= Mathf.Abs (y - transform.position.y)) {
				// 斜めに移動するのではなく、どちらかの軸に真っすぐ移動するようにする.
				break;
			}

			loopCount++;
			if (loopCount > 100) {
				break;
			}
		}

		goalPos = new Vector3 (x, y, -0.1f);

		// 移動方向へ向く.
		if (goalPos.x > transform.position.x) {
			isFlip = true;
		} else {
			isFlip = false;
		}

		// Each branch negates localScale.x only when its sign is wrong, so repeated calls never
		// flip the sprite back the other way.
		if (isFlip) {
			// 右向きに変更
			if (transform.localScale.x > 0) {
				transform.localScale = new Vector3 (transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
			}
		} else {
			// 左向きに変更
			if (transform.localScale.x < 0) {
				transform.localScale = new Vector3 (transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
			}
		}
	}

	/// <summary>
	/// 近くのイカニンジンへ移動開始.
	/// </summary>
	private void StartMoveToFood()
	{
		// 一番近くにあるイカニンジンへ.
		isMoving = true;

		// アニメ再生.
		SetPlayerAnimation("Dash");

		List<GameObject> list = foodManager.GetFoodObjList ();

		float length = 0;
		float tmpLength = 0;
		GameObject targetFood = list [0];

        foreach (GameObject food in list)
        {
            length = Vector2.Distance(food.transform.position, mouthPosObj.transform.position);
            // tmpLength 0 means no best piece yet, so the first piece is always taken and later
            // pieces replace it only when closer to the mouth marker.
            if (tmpLength == 0 || tmpLength > length)
            {
                tmpLength = length;
                targetFood = food;
            }
        }

        goalPos = targetFood.transform.position;

		// 目的地の方へ向く.
		if (goalPos.x > transform.position.x) {
			isFlip = true;
		} else {
			isFlip = false;
		}

		if (isFlip) {
			// 右向きに変更
			if (transform.localScale.x > 0) {
				transform.localScale = new Vector3 (transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
			}
		} else {
			// 左向きに変更
			if (transform.localScale.x < 0) {
				transform.localScale = new Vector3 (transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
			}
		}

		// 口の位置合わせ.
		float xOffset = 0;
		if (isFlip) {
			xOffset = (transform.position.x - mouthPosObj.transform.position.x);
		} else {
			xOffset = (transform.position.x - mouthPosObj.transform.position.x);
		}

		// Adding the offset from the mouth marker to the pet's origin puts the mouth, not the
		// pivot, on the food; e.g. pet x 1.0 and mouth x 0.6 give xOffset 0.4, so food at x 2.0
		// gives a goal x of 2.4.
		float yOffset = (transform.position.y - mouthPosObj.transform.position.y);

		goalPos = new Vector3 (goalPos.x + xOffset, goalPos.y + yOffset, goalPos.z);
	}

	private void StartMoveToTapPos()
	{
		goalPos = tapGoalPos;

		// 目的地の方へ向く.
		if (goalPos.x > transform.position.x) {
			isFlip = true;
		} else {
			isFlip = false;
		}

		if (isFlip) {
			// 右向きに変更
			if (transform.localScale.x > 0) {
				transform.localScale = new Vector3 (transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
			}
		} else {
			// 左向きに変更
			if (transform.localScale.x < 0) {
				transform.localScale = new Vector3 (transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
			}
		}

		// A tap within 0.1 units still turns the pet but starts no walk; isMoveToTapPos is already
		// set, so on the next frame Update's tap branch ends it through EndMove.
		if (Vector2.Distance(transform.position, goalPos) <= 0.1f)
		{
			return;
		}

        isMoving = true;

        // アニメ再生.
        SetPlayerAnimation("Dash");
	}

	/// <summary>
	/// 移動終了.
	/// </summary>
	private void EndMove()
	{
		// Every move end restarts the 3 to 8 s countdown, then with 1 in 10 odds curls up, where
		// StartRoll replaces that timer with 10 to 60 s, or else plays one of the five idle
		// animations chosen evenly.
		isMoving = false;

		SetMoveTimer ();

        int rand = UnityEngine.Random.Range(0, 10);
        if (rand == 0)
        {
            StartRoll();
            return;
        }
        string[] animList = new string[] { "Wait", "Kyoro1","Kyoro2","Kyoro3","Kyoro4" };

		int index = UnityEngine.Random.Range (0, animList.Length);

		// アニメ再生.
		SetPlayerAnimation (animList [index]);
	}

	/// <summary>
	/// ユーザーのタップを受け取る.
	/// </summary>
	public void OnUserTap()
	{
		// タップした位置を取得.
	    if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
	    {
	        // tapPos is refreshed only while the left button or touch is held or just released;
	        // otherwise the previous tap position is reused.
	        tapPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
	    }

	    // z is forced to 0 because ScreenToWorldPoint, given mousePosition's z of 0, returns a
	    // point at the camera's own depth.
	    Vector3 pos = new Vector3(tapPos.x, tapPos.y, 0);

        // 画面のタッチした位置にビヨンビヨン.
        Instantiate(tapEffectPrefab, pos, Quaternion.identity);


        //餌がある間や寝ている間などは移動できない
        if (isMoveToFood || foodManager.IsFoodExist() || isRolling || isSleeping)
        {
            // The tap effect is spawned before this check, so it still appears while the pet is
            // eating, asleep or curled up.
            return;
        }
        // A hit on this object's own 2D collider counts as touching the pet's body.
        Collider2D col= Physics2D.OverlapPoint(tapPos);

        //キャラクターのボディをタッチしたら頭突き、もしくは、甘え
        if (col && col.gameObject == gameObject)
        {
            if (isRolling)
            {
                return;
            }
            string[] animList = new string[] { "Hikkomi","Amae"};

            int index = UnityEngine.Random.Range(0, animList.Length);

            // アニメ再生.
            SetPlayerAnimation(animList[index]);
            // A body tap stops any walk where it is and restarts the idle countdown.
            isMoving = false;
            isMoveToTapPos = false;
            SetMoveTimer();
        }
        else
        {
            //タップした位置に移動
            tapGoalPos = new Vector2(Mathf.Clamp(tapPos.x, -2.9f, 2.9f), Mathf.Clamp(tapPos.y, -5.68f, 2.9f));
            // Tap targets are clamped to x from -2.9 to 2.9 and y from -5.68 to 2.9; e.g. a tap at
            // (4, -7) becomes (2.9, -5.68).
            isMoveToTapPos = true;
            // isMoveToTapPos is set first so that Update's tap branch can end the walk even when
            // StartMoveToTapPos returns early.
            StartMoveToTapPos();
        }
    }

	/// <summary>
	/// 寝る.
	/// </summary>
	private void StartSleep()
	{
		// Sleep lasts a random 10 to 60 s; when it runs out, Update either idles or wanders, and
		// the animation change on either path clears isSleeping.
		SetPlayerAnimation ("Sleep");
		isMoving = false;

		// ずっと寝てるとどうなるかわからないので、時間をランダムにする
		moveTimer = UnityEngine.Random.Range(10f, 60f);
	}

	/// <summary>
	/// 仰向けになる（ひっくり返る）
	/// </summary>
	private void StartRoll()
	{
		// Hikkomi sets isRolling, so later wander timeouts play Mezame in StartMoveRandom instead
		// of walking.
		SetPlayerAnimation("Hikkomi");
		isMoving = false;
		// ずっと寝てるとどうなるかわからないので、時間をランダムにする
		moveTimer = UnityEngine.Random.Range(10f, 60f);
	}

	/// <summary>
	/// 移動待機時間をセット 3～8秒以内に移動する
	/// </summary>
	private void SetMoveTimer()
	{
        // 移動してもいい間の残時間
        moveTimer = UnityEngine.Random.Range (3f, 8f);
	}

	/// <summary>
	/// イカニンジンを食べ終えた.
	/// </summary>
	public void FoodEatEnd()
	{
		// 食べるアニメ再生
		SetPlayerAnimation ("Eat");
		// Eating holds the pet for 3.625 s: with isMoving false, Update counts moveTimer down in
		// its idle branch and skips food until isFoodEatEndWait clears.
		isFoodEatEndWait = true;
		isMoving = false;
		moveTimer = 3.625f;

        // Sound plays only when BgmManager reports audio available; the eat sound starts after 0.1
        // s and the swallow after 3 s, both at pitch 1.5.
        if (GameObject.FindObjectOfType<BgmManager>().IsBgmAbailable())
        {
            // 食べる音を鳴らす.
            StartCoroutine(DelayPlaySe(0.1f, "eat", 1.5f));
            StartCoroutine(DelayPlaySe(3f, "swallowing", 1.5f));
        }
    }

    /// <summary>
    /// 指定時間後にSEを再生する.
    /// </summary>
    private IEnumerator DelayPlaySe(float delay, string se, float pitch = 1f)
    {
        yield return new WaitForSeconds(delay);
        AudioManager.Instance.PlaySe(se, pitch, 1f);
    }

	/// <summary>
	/// タマゴ状態であるかを取得する.
	/// </summary>
	public int GetPlayerType()
	{
		// A missing key reads as 0, the first-launch value that Start and Update test for.
		return PlayerPrefs.GetInt(playerTypeSaveKey, 0);
	}

	/// <summary>
	/// タマゴ状態かを設定する.
	/// </summary>
	public void SetPlayerType(int typeIndex)
	{
		// Save writes PlayerPrefs out at once rather than waiting for the application to quit.
		PlayerPrefs.SetInt (playerTypeSaveKey, typeIndex);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// デバッグ用タイプの設定をリセットする.
	/// </summary>
	public void ResetPlayerType()
	{
		// With type 0, Update does nothing and the next Start runs the first-launch branch.
		SetPlayerType (0);
	}

	/// <summary>
	/// ペットのグラフィックを設定する.
	/// </summary>
	public void SetPlayerGraphic()
	{
		// Only looks up the mouth marker by the scene object name mouse_pos; GameObject.Find
		// returns null if no active object has that name.
		mouthPosObj = GameObject.Find("mouse_pos");
	}

	/// <summary>
	/// ペットの名前を取得する.
	/// </summary>
	public string GetPlayerName()
	{
		return PlayerPrefs.GetString(playerNameSaveKey, string.Empty);
	}

	/// <summary>
	/// ペットの名前を設定する.
	/// </summary>
	public void SetPlayerName(string name)
	{
		PlayerPrefs.SetString(playerNameSaveKey, name);
		PlayerPrefs.Save();
		UpdatePlayerNameText();
	}


    /// <summary>
    /// ペットの名前テキストを更新する
    /// </summary>
	private void UpdatePlayerNameText()
	{
		nameText.text = GetPlayerName();
	}


    /// <summary>
    /// ペットのアニメーションをセットする
    /// </summary>
    /// <param name="animName">Animation name.</param>
    private void SetPlayerAnimation(string animName) 
    {
        Debug.Log("SetPlayerAnimation:" + animName);

        // Repeat requests are ignored, so a running animation is not retriggered and the flags
        // below keep their values.
        if (currentAnimName == animName)
        {
            return;
        }
        // Sleep sets only isSleeping; Hikkomi sets only isRolling and is skipped entirely when
        // already rolling; any other name clears both.
        if (animName == "Sleep")
        {
            isSleeping = true;
            isRolling = false;
        }else if(animName=="Hikkomi")
        {
            if (isRolling)
            {
                return;
            }
            isRolling = true;
            isSleeping = false;
        }
        else
        {
            isRolling = false;
            isSleeping = false;
        }

            currentAnimName = animName;
        // The Animator trigger names match the animation names passed in.
        anim.SetTrigger(animName);


    }

}
