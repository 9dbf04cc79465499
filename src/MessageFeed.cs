/*
 * Keeps two short on-screen feeds, kills and chat, fed by match network events while enabled. New
 * entries go to the front of each list and entry i is always drawn by widget i, so each insert
 * sets a refresh flag that makes the next Update redraw every row. Update counts each timer down,
 * uses the remaining seconds as the row's alpha, and hides and drops an entry once its time runs
 * out. A list longer than maxMessage loses its oldest entry at insert time.
 */
using UnityEngine;
using System.Collections.Generic;
using OneShotMP;

public class MessageFeed : MonoBehaviour {


	public Color redColor;
	public Color blueColor;
	public int maxMessage = 2;
	public float killFeedTime = 10f;



	public List<KillFeedMessage> m_KillFeed = new List<KillFeedMessage>();
	public List<KillFeedWidget> killFeedUI;

	public List<KillFeedMessage> m_chatFeed = new List<KillFeedMessage>();
	public List<KillFeedWidget> chatFeedUI;

	private bool k_Refresh = false;
	private bool c_Refresh = false;

	// Use this for initialization
	public void Init () {

		// Hides the first five rows of both feeds, so each widget list must hold at least five
		// entries or this throws.
		for(int i = 0; i < 5; i++)
		{
			chatFeedUI[i].gameObject.SetActive(false);
			killFeedUI[i].gameObject.SetActive(false);
		}
	}

	void OnEnable()
	{
		MatchNetworkManager.OnKillFeed += OnKillFeed;
		MatchNetworkManager.OnChat += OnChat;
	}


	void OnDisable()
	{
		MatchNetworkManager.OnKillFeed -= OnKillFeed;
		MatchNetworkManager.OnChat -= OnChat;
	}

	/// <summary>
	/// Blue and Red map to their set colors, and any other team shows white.
	/// </summary>
	private Color getColor(Team pTeam)
	{

		if(pTeam == Team.Blue)
			return blueColor;
		else if(pTeam == OneShotMP.Team.Red)
			return redColor;
		else
			return Color.white;
	}
	public void Update()
	{
		UpdateKillFeed();

		UpdateChatFeed();
	}



	private void UpdateKillFeed()
	{

		// Walking backwards lets RemoveAt drop expired entries without skipping the next index.
		for(int i = m_KillFeed.Count - 1; i >= 0; i--)
		{
			if(m_KillFeed[i].m_Timer > 0 || k_Refresh)
			{
				m_KillFeed[i].m_Timer -= Time.deltaTime;
				// Alpha tracks the remaining seconds, so with killFeedTime 10 the row stays opaque
				// until its last second and then fades.
				killFeedUI[i].getCanvas().alpha = m_KillFeed[i].m_Timer;
				
				if(m_KillFeed[i].m_Timer > 0)
				{
					
					// A refresh redraws rows that are already visible, because the insert shifted
					// which entry each widget index shows.
					if(!killFeedUI[i].GetGameObject().activeInHierarchy || k_Refresh)
					{
						killFeedUI[i].GetGameObject().SetActive(true);
						killFeedUI[i].Display(m_KillFeed[i].m_Killer, m_KillFeed[i].m_Killed, m_KillFeed[i].m_killerColor, m_KillFeed[i].m_KilledColor);
					}
				}
				else
				{
					
					if(killFeedUI[i].GetGameObject().activeInHierarchy)
					{
						killFeedUI[i].GetGameObject().SetActive(false);
					}
					
					m_KillFeed.RemoveAt(i);
				}
			}
		}
		// The flag covers a single pass, so rows are redrawn only on the frame after an insert.
		if(k_Refresh)
			k_Refresh = false;
	}

	private void UpdateChatFeed()
	{
		for(int i = m_chatFeed.Count - 1; i >= 0; i--)
		{
			
			if(m_chatFeed[i].m_Timer > 0 || c_Refresh)
			{
				m_chatFeed[i].m_Timer -= Time.deltaTime;
				chatFeedUI[i].getCanvas().alpha = m_chatFeed[i].m_Timer;
				
				if(m_chatFeed[i].m_Timer > 0)
				{
					
					if(!chatFeedUI[i].GetGameObject().activeInHierarchy || c_Refresh)
					{
						chatFeedUI[i].GetGameObject().SetActive(true);
						chatFeedUI[i].Display(m_chatFeed[i].m_Killer, m_chatFeed[i].message, m_chatFeed[i].m_killerColor);
					}
				}
				else
				{
					
					if(chatFeedUI[i].GetGameObject().activeInHierarchy)
					{
						chatFeedUI[i].GetGameObject().SetActive(false);
					}
					
					m_chatFeed.RemoveAt(i);
				}
			}
		}

		if(c_Refresh)
			c_Refresh = false;
	}
	
	public void OnKillFeed(string killerName, string deadPlayerName, Team killerTeam, int wep)
	{
		// Only TDM adds an entry. The victim's team is taken as the opposite of the killer's, so
		// any killer team other than Blue makes the victim Blue.
		if(MatchNetworkManager.GetInstance().gameMode == GameMode.TDM)
		{
			Team deadPlayerTeam = killerTeam == Team.Blue ? Team.Red : Team.Blue;
			m_KillFeed.Insert(0, new KillFeedMessage(killerName, deadPlayerName, getColor(killerTeam), getColor(deadPlayerTeam), killFeedTime));
		}
		
		k_Refresh = true;
		
		// With maxMessage 2, a third entry makes Count 3, so widget 2 is hidden and entry 2, the
		// oldest, is removed.
		if(m_KillFeed.Count > maxMessage)
		{
			killFeedUI[m_KillFeed.Count - 1].GetGameObject().SetActive(false);
			m_KillFeed.RemoveAt(m_KillFeed.Count - 1);
		}
	}

	public void OnChat(string pName, string pMessage, Team pteam)
	{
		if(MatchNetworkManager.GetInstance().gameMode == GameMode.TDM)
		{
			// Chat lines use killFeedTime as their display time too.
			m_chatFeed.Insert(0, new KillFeedMessage(pName, pMessage, getColor(pteam), killFeedTime));
		}
		
		c_Refresh = true;
		
		if(m_chatFeed.Count > maxMessage)
		{
			chatFeedUI[m_chatFeed.Count - 1].GetGameObject().SetActive(false);
			m_chatFeed.RemoveAt(m_chatFeed.Count - 1);
		}
	}
	
}
