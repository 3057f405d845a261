/*
 * Adds an animation test GUI to the first character this spawn point creates.
 */
using UnityEngine;

public class CharacterSpawn_AnimTest : CharacterSpawn {
	// Use this for initialization
	public void Awake () {
        onSpawn += AddAnimMenu;
	}
	
	private void AddAnimMenu(GameObject obj)
    {
        obj.AddComponent<CharacterAnimationGUI>();
    }
}
