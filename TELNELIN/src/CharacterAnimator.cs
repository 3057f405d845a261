using System;
using UnityEngine;

/// <summary>
/// Plays named skeleton animations on one character. Anyone can ask a character for an animation
/// by its ID through SendAnimationMessage ("PLAYER" reaches the player's character). A one-shot
/// animation returns to the looping one after playOnceDuration seconds.
/// </summary>
[RequireComponent(typeof(SkeletonAnimation))]
public class CharacterAnimator : MonoBehaviour
{
	public enum PlayFlag
	{
		Play_Once,
		Loop,
	}

	private const string kAnimationMessage = "Character Animation";

	public float playOnceDuration = 2.0f;

	private SkeletonAnimation m_Skeleton;
	private string m_LoopAnimation;
	private bool m_PlayingOnce;
	private Action onPlayAnimation;

	public static void SendAnimationMessage(string _characterID, string _animation, PlayFlag _flag)
	{
		Message message = new Message(kAnimationMessage);
		message.AddParameter("CharacterID", _characterID);
		message.AddParameter("Animation", _animation);
		message.AddParameter("Flag", _flag);
		MessageCenter.PushMessage(message);
	}

	void Awake()
	{
		m_Skeleton = GetComponent<SkeletonAnimation>();
	}

	void OnEnable()
	{
		MessageCenter.AddListener(kAnimationMessage, OnAnimationMessage);
	}

	void OnDisable()
	{
		MessageCenter.RemoveListener(kAnimationMessage, OnAnimationMessage);
	}

	void OnAnimationMessage(Message _message)
	{
		if (IsCharacter(_message.GetParameter<string>("CharacterID")))
		{
			Play(_message.GetParameter<string>("Animation"), _message.GetParameter<PlayFlag>("Flag"));
		}
	}

	bool IsCharacter(string _characterID)
	{
		CharacterBase character = GetComponent<CharacterBase>();
		string id = character != null ? character.characterID : string.Empty;
		if (_characterID == CharacterBase.kPlayerID)
		{
			return id == CharacterBase.kPlayerID || id == CharacterComposite.genericMaleData || id == CharacterComposite.genericFemaleData;
		}
		return id == _characterID;
	}

	public void Play(string _animation, PlayFlag _flag)
	{
		if (string.IsNullOrEmpty(_animation))
		{
			return;
		}

		CancelInvoke("EndPlayOnce");
		// A one-shot started during another one-shot still returns to the loop that ran before both.
		if (_flag == PlayFlag.Loop)
		{
			m_LoopAnimation = _animation;
		}
		else if (!m_PlayingOnce)
		{
			m_LoopAnimation = m_Skeleton.AnimationName;
		}

		m_PlayingOnce = _flag == PlayFlag.Play_Once;
		SetAnimation(_animation);

		if (m_PlayingOnce)
		{
			Invoke("EndPlayOnce", playOnceDuration);
		}
	}

	void EndPlayOnce()
	{
		m_PlayingOnce = false;
		SetAnimation(m_LoopAnimation);
	}

	void SetAnimation(string _animation)
	{
		m_Skeleton.AnimationName = _animation;
		// A new animation can bring back attachments the outfit hides, so listeners reapply them.
		if (onPlayAnimation != null)
		{
			onPlayAnimation();
		}
	}

	public void RegisterOnPlayAnimation(Action _callback)
	{
		onPlayAnimation += _callback;
	}

	public void DeregisterOnPlayAnimation(Action _callback)
	{
		onPlayAnimation -= _callback;
	}
}
