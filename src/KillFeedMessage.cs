/*
 * Carries one feed entry with a countdown timer in seconds. The entry is either a kill (killer,
 * victim and both colors) or a chat line (sender plus text).
 */
using UnityEngine;
using UnityEngine.Networking;



[System.Serializable]
public class KillFeedMessage
{
	public string m_Killer;
	public string m_HowKill;
	public string m_Killed;
	public Color m_killerColor;
	public Color m_KilledColor;
	public float m_Timer;

	public string message;
	
	
	public KillFeedMessage(string t_Killer, string t_Killed, Color t_killerColor, Color t_KilledColor, float t_Timer)
	{
		m_Killer = t_Killer;
		m_Killed = t_Killed;
		m_killerColor = t_killerColor;
		m_KilledColor = t_KilledColor;
		m_Timer = t_Timer;
	}

	/// <summary>
	/// Chat form: the sender gets " : " appended and only the killer color is set, so the victim
	/// fields keep their defaults.
	/// </summary>
	public KillFeedMessage(string messenger, string t_message, Color t_color, float t_Timer)
	{
		m_Killer = messenger + " : ";
		message = t_message;
		m_killerColor = t_color;
		m_Timer = t_Timer;
	}
	
}
