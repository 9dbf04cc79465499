/*
 * Routes every level change through scene build index 1: each LoadLevel overload records the
 * target name or index, exposed through levelName or levelIndex, and then loads scene 1. Levels
 * maps MainMenu to 2 and Game to 3.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : Manager<LevelManager>
{
    private string _levelToLoad_name;
    public string levelName
    {
        get
        {
            return _levelToLoad_name;
        }
    }
    private int levelToLoad_Index;
    public int levelIndex
    {
        get
        {
            return levelToLoad_Index;
        }
    }

    public enum Levels
    {
        MainMenu = 2,
        Game = 3
    }

    public void LoadLevel(string level)
    {
        _levelToLoad_name = level;
        SceneManager.LoadScene(1);
    }

    public void LoadLevel(int level)
    {
        levelToLoad_Index = level;
        SceneManager.LoadScene(1);
    }
    public void LoadLevel(Levels level)
    {
        levelToLoad_Index = (int)level;
        SceneManager.LoadScene(1);
    }
}
