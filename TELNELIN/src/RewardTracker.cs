using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This component allows for easy management of affiliated reward objects. Spawning, returning, cleanup ect...
/// </summary>
public class RewardTracker : MonoBehaviour
{

	public enum Size
	{
		Small,
		Medium,
		Large
	};

	private List<GameObject> _activeRewards;

	private void OnEnable()
	{
		_activeRewards = new List<GameObject>();
	}

	/// <summary>
	/// Spawns the reward.
	/// </summary>
	/// <returns>The reward.</returns>
	/// <param name="type">Type.</param>
	public GameObject SpawnReward(RewardType type)
	{

		// The pool key is the enum name as written, e.g. RewardType value Coin gives "Coin".
		GameObject reward = World.instance.poolSpawner.GetObject(type.ToString());
		_activeRewards.Add(reward);
	
		return reward;

	}

	public GameObject SpawnReward(RewardType type, RewardTracker.Size size)
	{

		// The key puts the lowercased size first, e.g. Medium with Coin gives "mediumCoin".
		GameObject reward = World.instance.poolSpawner.GetObject(size.ToString().ToLower() + type.ToString());
		_activeRewards.Add(reward);
		
		return reward;
		
	}

	/// <summary>
	/// Returns the reward.
	/// </summary>
	/// <param name="reward">Reward.</param>
	public void ReturnReward(GameObject reward)
	{

		// An object already inactive in the pool is not returned a second time.
		if (World.instance.poolSpawner.IsObjectDeactivated(reward))
			return;

			World.instance.poolSpawner.ReturnObject(reward);

	}


	/// <summary>
	/// Colects the reward.
	/// </summary>
	/// <param name="reward">Reward.</param>
	public void CollectReward(GameObject reward)
	{

		_activeRewards.Remove(reward);

	}

	/// <summary>
	/// Cleanup this instance.
	/// </summary>
	public void Cleanup()
	{

		// Iterates over a copy so that Reward.Cleanup can change _activeRewards without breaking
		// the loop.
		GameObject[] rewards = _activeRewards.ToArray();

		foreach (GameObject obj in rewards)
			obj.GetComponent<Reward>().Cleanup();

		// Clears the list afterwards, so later Cleanup calls do nothing unless new rewards spawn.
		_activeRewards.Clear();
	
	}

}
