/*
 * Shows the end-of-match panel. An index of 1 shows winnerGO[0], 0 shows winnerGO[1], and any
 * other value shows winnerGO[2].
 */
using UnityEngine;

public class GameOverPage : Page
{
    public GameObject[] winnerGO;

    public override void Open(int index)
    {
        bool won = index == 1;
        bool lost = index == 0;

        winnerGO[0].SetActive(won); // victory
        winnerGO[2].SetActive(!won && !lost); // draw
        winnerGO[1].SetActive(lost); // loss
        gameObject.SetActive(true);
    }
    public override void Close()
    {
        gameObject.SetActive(false);
    }
}
