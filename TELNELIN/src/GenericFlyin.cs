/*
 * Plays open and close animations on an Animator by trigger and lets listeners hear when each one
 * finishes. PlayOpen and PlayClose only set the trigger. The finished callbacks fire only when
 * something calls OnPlayOpenFinished or OnPlayCloseFinished.
 */
using System;
using UnityEngine;


public class GenericFlyin : MonoBehaviour
{
	private Action				 onPlayOpenFinished;
	private Action				 onPlayCloseFinished;
	[SerializeField]
	private Animator			 m_animator				= null;
	[SerializeField]
	private string				 m_openTriggerName		= "Open";
	[SerializeField]
	private string				 m_closeTriggerName		= "Close";

	public void PlayOpen()
	{
		m_animator.SetTrigger( m_openTriggerName );
	}

	public void OnPlayOpenFinished()
	{
		if( onPlayOpenFinished != null )
		{
			// The callback fires only when a listener is registered; otherwise nothing happens.
			onPlayOpenFinished.Invoke();
		}
	}

	public void PlayClose()
	{
		m_animator.SetTrigger( m_closeTriggerName );
	}

	public void OnPlayCloseFinished()
	{
		if( onPlayCloseFinished != null )
		{
			onPlayCloseFinished.Invoke();
		}
	}

	public void RegisterForOnPlayOpenFinished( Action callback )
	{
		onPlayOpenFinished += callback;
	}

	public void DeregisterForOnPlayOpenFinished( Action callback )
	{
		onPlayOpenFinished -= callback;
	}

	public void RegisterForOnPlayCloseFinished( Action callback )
	{
		onPlayCloseFinished += callback;
	}

	public void DeregisterForOnPlayCloseFinished( Action callback )
	{
		onPlayCloseFinished -= callback;
	}
}
