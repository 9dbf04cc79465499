/*
 * Shows a team deathmatch scoreboard of up to five red and five blue rows plus the two team
 * scores. Initialize collects the rows and must run before the page opens. Open subscribes to the
 * match manager's scoreboard and room-score events and Close unsubscribes from them, so the two
 * calls must be paired. While the page is open, each event redraws the rows or scores, but only
 * when the mode captured at Open is TDM.
 */
using UnityEngine;
using System.Collections.Generic;
using OneShotMP;

public class ScoreBoardPage : Page
{
    
    // TDM
    public Transform redPlayerHolder;
    public Transform bluePlayerHolder;
    public GameObject tdm_scoreBoard;
    public UnityEngine.UI.Text redScore;
    public UnityEngine.UI.Text blueScore;
    
    
    /// <summary>
    /// Rows for each team, filled by Initialize from the first five children of each holder.
    /// </summary>
    private List<PlayerBoard> redPlayers;
    private List<PlayerBoard> bluePlayers;

    private GameMode gameMode;




    public override void Initialize()
    {
        //init list
        redPlayers = new List<PlayerBoard>();
        bluePlayers = new List<PlayerBoard>();

        // Each holder needs at least five children carrying a PlayerBoard, since GetChild throws
        // on a missing index.
        for (int i = 0; i < 5; ++i)
        {
            redPlayers.Add(redPlayerHolder.GetChild(i).GetComponent<PlayerBoard>());

            bluePlayers.Add(bluePlayerHolder.GetChild(i).GetComponent<PlayerBoard>());
        }
    }

    public override void Open(int index = 0)
    {
        base.Open(index);
		
		MatchNetworkManager.GetInstance().UpdateScoreBoard += UpdateScoreBoard;
        MatchNetworkManager.GetInstance().UpdateRoomScore += UpdateGameScore;

        // The mode is read once here, so a change while the page is open is not seen until the
        // next Open.
        gameMode = MatchNetworkManager.GetInstance().gameMode;
		
        // Only index 1 draws the current values and shows the TDM panel at once; other indexes
        // wait for the next event.
        if (index == 1)
        {
            UpdateScoreBoard();
            UpdateGameScore();
            tdm_scoreBoard.SetActive(true);
        }

        gameObject.SetActive(true);
    }

    public override void Close()
    {
        base.Close();
		
		MatchNetworkManager.GetInstance().UpdateScoreBoard -= UpdateScoreBoard;
        MatchNetworkManager.GetInstance().UpdateRoomScore -= UpdateGameScore;

        gameObject.SetActive(false);
    }
	
    private void UpdateScoreBoard()
    {
        if (gameMode == GameMode.TDM)
        {
            UpdateTDM();
        }
    }

    private void UpdateGameScore()
    {
        if (gameMode == GameMode.TDM)
        {
            int rScore = MatchNetworkManager.GetInstance().RedScore;
            int bScore = MatchNetworkManager.GetInstance().BlueScore;

            redScore.text = rScore.ToString();
            blueScore.text = bScore.ToString();
        }
    }
    /// <summary>
    /// Returns to the gameplay menu page through the menu manager.
    /// </summary>
    public void Exit()
    {
        Manager<GameMenu>.GetInstance().OpenPage(GameMenuSpace.Pages.GamePlayMenu, 0);
    }
		
    //TDM
    private void UpdateTDM()
    {
        // Slot i shows the i-th player of that team. With three red players, slots 0 to 2 are
        // filled and slots 3 and 4 are hidden, and any players past the fifth are not shown.
        List<PhotonPlayer> rPlayers = MatchNetworkManager.GetInstance().getPlayerScore(Team.Red);
        List<PhotonPlayer> bPlayers = MatchNetworkManager.GetInstance().getPlayerScore(Team.Blue);

        for (int i = 0; i < 5; ++i)
        {
            if (rPlayers.Count > i)
            {
                // The unboxing cast needs each Kills and Deaths property to hold a byte; any other
                // stored type throws.
                int kill = (byte)rPlayers[i].CustomProperties["Kills"];
                int death = (byte)rPlayers[i].CustomProperties["Deaths"];
                string pName = rPlayers[i].NickName;
                redPlayers[i].UpdateBoard(pName, kill, death, rPlayers[i].IsLocal);
            }
            else
                redPlayers[i].DisableBoard();

            if (bPlayers.Count > i)
            {
                int kill = (byte)bPlayers[i].CustomProperties["Kills"];
                int death = (byte)bPlayers[i].CustomProperties["Deaths"];
                string pName = bPlayers[i].NickName;
                bluePlayers[i].UpdateBoard(pName, kill, death, bPlayers[i].IsLocal);
            }
            else
                bluePlayers[i].DisableBoard();
        }
    }

   
}
