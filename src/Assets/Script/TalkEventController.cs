/*
 * Keeps a singleton registry of EventConductors and a single talk slot. Apply grants the slot and
 * returns true, while down and RemoveEventConductor release it only for the conductor that holds
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 会話の受付
/// 同時に会話できるのは一つのEventConductorだけ、優先度が高ければ横取りできる
/// transformは会話ウィンドウの初期の親
/// </summary>
public class TalkEventController : MonoBehaviour
{
	public static TalkEventController instance;

	//登録されているconductor
	List<EventConductor> conductors = new List<EventConductor>();

	//今会話を受け付けているconductorとその優先度
	EventConductor current;
	int currentPriority;

	void Awake()
	{
		instance = this;
	}

	public bool IsContainConductor(EventConductor conductor)
	{
		return conductors.Contains(conductor);
	}

	public void RegistEventConductor(EventConductor conductor)
	{
		if(!conductors.Contains(conductor))
		{
			conductors.Add(conductor);
		}
	}

	public void RemoveEventConductor(EventConductor conductor)
	{
		conductors.Remove(conductor);
		down(conductor);
	}

	//会話起動可否判定
	public bool Apply(EventConductor conductor , int priority)
	{
		// The slot goes to a caller when it is free, when the caller already holds it, or when the
		// caller asks with a strictly higher priority. With A holding at 5, B at 5 is refused and
		// B at 6 takes over, and A gets no notice.
		if(current == null || current == conductor || priority > currentPriority)
		{
			current = conductor;
			currentPriority = priority;
			return true;
		}
		return false;
	}

	//会話発生受付を解除する
	public void down(EventConductor conductor)
	{
		if(current == conductor)
		{
			current = null;
		}
	}
}
