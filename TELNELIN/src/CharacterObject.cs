using UnityEngine;

/// <summary>
/// Root of a spawned character prefab; gives the spawner its behaviour and its clothing
/// composite, wherever they sit in the prefab.
/// </summary>
public class CharacterObject : MonoBehaviour
{
	public CharacterBase characterBase;
	public CharacterComposite characterComposite;

	void Awake()
	{
		if (characterBase == null)
		{
			characterBase = GetComponentInChildren<CharacterBase>();
		}

		if (characterComposite == null)
		{
			characterComposite = GetComponentInChildren<CharacterComposite>();
		}
	}
}
