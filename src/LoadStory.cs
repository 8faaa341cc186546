using UnityEngine;

/// <summary>
/// シーン遷移をまたいで残るストーリー読み込み用の常駐オブジェクト（TopSceneControllerが一度だけ作る）
/// </summary>
public class LoadStory : MonoBehaviour {
}
