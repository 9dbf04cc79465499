/*
 * Holds a friend's name, online flag and room. A friend counts as in a room only when online with
 * a non-empty room, and the text label reads offline, on master or playing.
 */
using System;
using UnityEngine;


public class FriendInfo
{
	public string Name { get; protected internal set; }
	public bool IsOnline { get; protected internal set; }
	public string Room { get; protected internal set; }
	public bool IsInRoom
	{
		get { return IsOnline && !String.IsNullOrEmpty(this.Room); }
	}
	public override string ToString()
	{
		return string.Format("{0}\t is: {1}", this.Name, this.IsOnline ? (IsInRoom ? "playing" : "on master") : "offline");
	}
}
