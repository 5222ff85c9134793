using UnityEngine;

/// <summary>
/// マスターを読み込んで提供するマネージャの基底.
/// </summary>
public class MasterManager : MonoBehaviour {
}
