/*
 * Plays a sequence of story lines with fades. Start shows the first line. Each Continue (wired to
 * a click) advances the index, fades out, shows the new line and fades in. Once past the last
 * line, it hands over to the base screen's Continue instead. The text group is not interactable
 * from the start of a fade-out until the following fade-in ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class StoryScreen : BasicScreen {

	[System.Serializable]
	public class StoryBit{
		public string line;
		public string audioClip;
	}

	public Text displayText;
	public AnimationCurve fadeCurve;
	public CanvasGroup textGroup;

	
	public StoryBit[] Story;
	int currentStoryBit;

	void Start () {
		ContinueStory();
	}

	//onclick
	public override void Continue()
	{
		currentStoryBit++;

		if(currentStoryBit >= Story.Length)
		{
			base.Continue();
		}
		else
		{
			StartCoroutine(FadeOut());
		}
	}

	void ContinueStory(){
		textGroup.alpha = 0;
		displayText.text = Story[currentStoryBit].line;
		if(!string.IsNullOrEmpty(Story[currentStoryBit].audioClip))
		{
		}

		StartCoroutine(FadeIn());
	}

	/*****************Fading Effect***********************/
	IEnumerator FadeOut()
	{
		textGroup.interactable = false;
		float t = 0;
		while(t < 1)
		{
			// Doubling deltaTime makes each fade take about half a second.
			t += Time.deltaTime * 2;
			textGroup.alpha = fadeCurve.Evaluate(1 - t);
			yield return null;
		}

		ContinueStory();
	}

	IEnumerator FadeIn()
	{
		float t = 0;
		while(t < 1)
		{
			t += Time.deltaTime * 2;
			textGroup.alpha = fadeCurve.Evaluate(t);
			yield return null;
		}
		textGroup.interactable = true;
	}

}
