/*
 * Shows a cash amount in a Text and animates changes by counting toward the new value over about
 * one second while a sound plays. SetToValue cancels any running count and either starts the
 * TickCash coroutine or, when the object is inactive or immediate is set, writes the value at
 * once. Every write goes through UpdateCashImmediate, which also records the shown value that the
 * next count starts from. OnDisable stops the count and snaps the text to the wallet's cash when a
 * wallet exists.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Text))]
public class TickingCurrencyBox : MonoBehaviour {

    const float kTotalTickTime = 1f;
    const int kMinCashPerFrame = 1;
    Text myText;
    int currentCashDisplay;
    AudioSource moneySpentPlayer;

	// Use this for initialization
	void Awake () {
        myText = GetComponent<Text>();
        moneySpentPlayer = GetComponent<AudioSource>();
        moneySpentPlayer.loop = true;
	}

    public void SetToValue(int target, bool immediate = false)
    {
        // Stopping by name matches the coroutine started by name below.
        StopCoroutine("TickCash");

        if (moneySpentPlayer != null)
        {
            moneySpentPlayer.Stop();
        }

        // Coroutines cannot start on an inactive object, so that case writes the value directly.
        if (gameObject.activeInHierarchy && !immediate)
        {
            StartCoroutine("TickCash", target);
        }
        else
        {
            UpdateCashImmediate(target);
        }
    }



    IEnumerator TickCash(int amount)
    {
        int totalDifference = amount - currentCashDisplay; 
        Debug.Log ("Play - " + gameObject.name);

        if (moneySpentPlayer != null)
        {
            // A change of one plays the sound once instead of looping.
            if (Mathf.Abs(totalDifference) == 1)
            {
                moneySpentPlayer.loop = false;
                moneySpentPlayer.Play();
            }
            else
            {
                moneySpentPlayer.loop = true;
                moneySpentPlayer.Play();
            }
        }
        while (currentCashDisplay != amount)
        {

            // Yielding first means the first step happens on the next frame.
            yield return null;

            // Each frame moves a share of the total by frame time, e.g. 500 × 0.016 = 8; small
            // totals round to 0 and are pushed to ±1, so 30 ticks one per frame.
            int cashToIncrement = Mathf.FloorToInt(totalDifference * (Time.deltaTime / kTotalTickTime));

            if (Mathf.Abs(cashToIncrement) < kMinCashPerFrame)
            {
                if (cashToIncrement < 0)
                {
                    cashToIncrement = -kMinCashPerFrame;
                }
                else
                {
                    cashToIncrement = kMinCashPerFrame;
                }
            }

            int resultAmount = currentCashDisplay + cashToIncrement;

            // Overshoot is clamped: at 95 toward 100, a step of 8 gives 103, which becomes 100 and
            // ends the loop.
            if ((resultAmount > amount && totalDifference > 0) || (resultAmount < amount && totalDifference < 0))
            {
                resultAmount = amount;
            }

            UpdateCashImmediate( resultAmount );

        }

        Debug.Log ("Stop - " + gameObject.name);
        if (moneySpentPlayer != null)
        {
            moneySpentPlayer.Stop();
        }
    }

    void OnDisable()
    {
        StopCoroutine("TickCash");
        if (moneySpentPlayer != null)
        {
            moneySpentPlayer.Stop();
        }
        if (Wallet.instance)
        {
            UpdateCashImmediate( Wallet.instance.Cash );
        }
    }

    void UpdateCashImmediate( int cash )
    {
        currentCashDisplay = cash;
        if (myText == null)
        {
            myText = GetComponent<Text>();
        }

        myText.text = cash.ToString();
    }

}
