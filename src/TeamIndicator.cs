using UnityEngine;

/// <summary>
/// Marker over a remote player: teammateGO over a teammate, enemyGO over an enemy. Shown once the
/// local player is in the game, never over the local player itself.
/// </summary>
public class TeamIndicator : MonoBehaviour
{
    public GameObject teammateGO;
    public GameObject enemyGO;
    // Metres above the target's feet.
    public float height = 2.2f;

    private bool isTeammate;
    private Transform target;

    public void Init(bool teammate, Transform _target)
    {
        isTeammate = teammate;
        target = _target;
    }

    void LateUpdate()
    {
        Transform localPlayer = Manager<bl_IndicatorManager>.GetInstance().LocalPlayer;
        bool show = target != null && localPlayer != null && target != localPlayer && target.gameObject.activeInHierarchy;
        Show(teammateGO, show && isTeammate);
        Show(enemyGO, show && !isTeammate);
        if (!show)
            return;
        transform.position = target.position + Vector3.up * height;
        if (Camera.main != null)
            transform.rotation = Camera.main.transform.rotation;
    }

    private static void Show(GameObject marker, bool show)
    {
        if (marker.activeSelf != show)
            marker.SetActive(show);
    }
}
