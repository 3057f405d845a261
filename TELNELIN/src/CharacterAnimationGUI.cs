/*
 * Shows a drop-down button for each animated character that lists its skeleton's animations and
 * plays the one chosen. Start waits for the skeleton data and then fills the list. A shared static
 * count gives each instance its own column along the top of the screen, and OnGUI applies the
 * selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterAnimationGUI : MonoBehaviour {
	private const float offsetX = 100;
	SkeletonAnimation characterAnimation;
	bool listExpanded = false;
	int listSelection = 0;
	string currAnim = "";
	List<GUIContent> animArray = new List<GUIContent>();
	static int count = 0;
	int index;
	
	IEnumerator Start()
	{
		characterAnimation = (SkeletonAnimation)GetComponent(typeof(SkeletonAnimation));
		animArray.Add(new GUIContent ("<None>"));
		
		// Skeleton data may not exist on the first frame, so the coroutine yields one frame at a
		// time until the animation list is available.
		while (characterAnimation.skeleton == null || 
		       characterAnimation.skeleton.Data == null ||
		       characterAnimation.skeleton.Data.Animations == null)
		{
			yield return null;
		}
		for (int i = 0;
             	i < characterAnimation.skeleton.Data.Animations.Count;
             	i++) 
		{
			// Exclude default animations
			if (
				characterAnimation.skeleton.Data.Animations[i].Name != "idle_confused" && 
				characterAnimation.skeleton.Data.Animations[i].Name != "idle_dancing" && 
				characterAnimation.skeleton.Data.Animations[i].Name != "idle_sneaky" && 
				characterAnimation.skeleton.Data.Animations[i].Name != "idle_unsure") 
			{
				string animationName = characterAnimation.skeleton.Data.Animations[i].Name;
				animArray.Add (new GUIContent (animationName));
			}
		}
		// The column is taken only after loading finishes, so instances are numbered in load
		// order. Until then index stays 0.
		++count;
		index = count - 1;
	}
	
	void OnDestroy()
	{
		--count;
		if(count < 0)
		{
			count = 0;	
		}
	}
	
	void OnGUI ()
	{
		// Each button is an eighth of the screen wide and 5% of its height, so index 2 starts a
		// quarter of Screen.width from the left.
		bool buttonPressed = OnGUIPopup.List(new Rect(index * (Screen.width * 0.125f), 0, Screen.width * 0.125f, Screen.height * 0.05f), ref listExpanded, ref listSelection, new GUIContent(gameObject.name + "\n" + currAnim), animArray.ToArray(), GUI.skin.button);
		
		if (buttonPressed)
		{
			currAnim = animArray[listSelection].text;
			// Entry 0 is the "<None>" placeholder added in Start. Choosing it clears the animation
			// name rather than passing the placeholder text.
			if (listSelection == 0)
			{
				characterAnimation.AnimationName = null;
			}
			else
			{
				characterAnimation.AnimationName = currAnim;
			}
		}
	}
}
