using UnityEngine;

/// <summary>
/// ワールドのprefabのルート
/// OverScreenCanvas / PlayerScreenCanvas はここのplayerを追いかける
/// </summary>
public class SceneBase : MonoBehaviour
{
    /// <summary>
    /// The screen canvases named above follow this player.
    /// </summary>
    public Player player;
}
