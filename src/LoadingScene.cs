using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The loading scene's script: loads the level LevelManager recorded, by name when one was given.
/// </summary>
public class LoadingScene : MonoBehaviour
{
    void Start()
    {
        LevelManager levels = Manager<LevelManager>.GetInstance();
        if (!string.IsNullOrEmpty(levels.levelName))
        {
            SceneManager.LoadScene(levels.levelName);
        }
        else
        {
            SceneManager.LoadScene(levels.levelIndex);
        }
    }
}
