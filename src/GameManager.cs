using UnityEngine;

/// <summary>
/// Its object also holds the managers the game scene reads (WeaponManager, CharacterManager,
/// UserManager, SoundManager, MecanimHashHandler, LevelManager), so it outlives the menu scene;
/// Manager.Awake drops the copies a reloaded menu scene brings.
/// </summary>
public class GameManager : Manager<GameManager>
{
    public bool isMultiplayer = true;

    protected override void ManagerAwake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
