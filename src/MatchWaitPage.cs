/*
 * Page that only shows itself on Open and hides itself on Close.
 */
using UnityEngine;
using OneShotMP;
public class MatchWaitPage : Page {

	 public override void Open(int index = 0)
    {
        gameObject.SetActive(true);
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }
}
