using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using System;

public class WalletPanel : MonoBehaviour 
{
    /// <summary>
    /// Each tick moves the shown value by the full difference over about this many seconds.
    /// </summary>
    private const float kTotalTickTime = 1.0f;      // amount of time it takes the cash and gems text to add/subtract
    private int currentGemsDisplay;
    private int currentEnergyDisplay;
    private int currentCashDisplay;
    private const int kMinCashPerFrame = 1;         // minimum amount of cash to add per frame when adding cash
    /// <summary>
    /// The energy countdown is shown only at or below this energy.
    /// </summary>
    private const int kMinEnergyTimerCap = 5;       // at or below this amount, the energy timer will over take the technical representation of the energy

    public Image                      levelSlider;                        // represents the amount of xp until the next level
    public Image                      energySlider;                       // represents the amount of energy
    public Text                       levelText;                          // represents what level you are
    public Text                       energyText;                         // represents the amount of energy
    public Text                       energyTimeText;                     // represents the amount of time left until the next energy is filled
    public Text                       cashText;                           // represents the amount of cash of the user
    public Text                       gemText;				              // represents the amount of gems of the user
    public AudioSource                moneySpentPlayer;		              // sfx when money is spent
    public AudioSource                gemsSpentPlayer;		              // sfx when gems are spent
    public AudioSource                energySpentPlayer;		          // sfx when energy is spent
    public GameObject                 levelInfo;                          // the GameObject which shows when touched, which holds the text for the level
    public GameObject                 energyInfo;                         // the GameObject which shows when touched, which holds the text for the energy
    public GameObject                 cashInfo;                           // the GameObject which shows when touched, which holds the text for the cash
    public GameObject                 gemInfo;                            // the GameObject which shows when touched, which holds the text for the gems
    public VideoFreeItemObject[]      getMoreCurrencyButtons;             // The 3d buttons to open the current or gem plus closet

	// Use this for initialization
	void Start () 
    {
        Wallet.instance.OnCashUpdate += UpdateCash;	        // Add the update cash function on the cash callback
        Wallet.instance.OnEnergyUpdate += UpdateEnergy;	        // add the update energy function on the energy callback
        Wallet.instance.OnGemsUpdate += UpdateGems;		        // add the update gems function on the gems callback
        Wallet.instance.OnExperienceUpdate += UpdateExperience; // add the update xp function on the xp callback
        Wallet.instance.OnLevelUpdate += UpdateLevel;	        // add the update level function on the level up callback

        // Initializes this panel as soon as the currency values are obtained. If the currency values are already obtained, 
        // then just initialize.
        if(!Wallet.instance.initialized) 	                             // if the wallet has not yet initialized with the server
        {
            Wallet.instance.OnWalletInitialized += Initialize;           // set a callback to inialize
        } 
        else 
        {
            Initialize();                                               // else, if it already has, initialize
        }
        TimeManager.RegisterHalfTickAction(UpdateEnergyTime);           // register the update for the energy time to the time manager
        UpdateEnergyTime();                                             // update the energy time again (just in case)

        if (World.instance.FTUEComplete)
        {
            // Categories 1 to 3 map to getMoreCurrencyButtons slots 0 to 2, which is why the index
            // is category - 1.
            for (int i = 1; i <= 3; i++)
            {
                if (AdvertismentUserInterfaceManager.instance.IsAdUnitAvailableForCurrencyInLocation((PurchasableItemCategory)i, RewardAdUnitManager.AdRewardAdLocations.Hud))
                {
                    EnableWalletAdButton((PurchasableItemCategory)i);
                }
            }
        }
    }
	
    // Enables a button on the wallet panel given the currency type.
    public void EnableWalletAdButton(PurchasableItemCategory category)
    {
        if(getMoreCurrencyButtons[(int)category-1])
        {
            getMoreCurrencyButtons[(int)category-1].gameObject.SetActive(true);
            // The button is activated before its asset loads and is only initialized if the asset
            // arrives.
            AssetManager.GetObjectAsync<VideoFreeItemAsset>(AdvertismentUserInterfaceManager.instance.m_VideoFreeItemAssetNames[category], (VideoFreeItemAsset item) =>
            {
                if(item)
                {
                    getMoreCurrencyButtons[(int)category-1].Initialize(item,RewardAdUnitManager.AdRewardAdLocations.Hud);
                }
            });
        }
    }

    // Disables a button on the wallet panel given the currency type.
    public void DisableWalletAdButton(PurchasableItemCategory category)
    {
        if(getMoreCurrencyButtons[(int)category-1])
        {
            getMoreCurrencyButtons[(int)category-1].gameObject.SetActive(false);
        }
    }

    // Removes callbacks when this object is destroyed.
    void OnDestroy()
    {
        if (Wallet.instance != null)
        {
            Wallet.instance.OnCashUpdate -= UpdateCash;
            Wallet.instance.OnEnergyUpdate -= UpdateEnergy;
            Wallet.instance.OnGemsUpdate -= UpdateGems;
            Wallet.instance.OnExperienceUpdate -= UpdateExperience;
            Wallet.instance.OnLevelUpdate -= UpdateLevel;
            Wallet.instance.OnWalletInitialized -= Initialize;
        }
        TimeManager.UnregisterHalfTickAction(UpdateEnergyTime);
    }

    // Initializes the panel by setting the initial values 
    void Initialize()
    {
        // Unsubscribes so a later wallet initialization does not initialize this panel again.
        if(Wallet.instance.OnWalletInitialized != null)
        {
            Wallet.instance.OnWalletInitialized -= Initialize;                      // removes the initialize callback.
        }
        UpdateExperience(Wallet.instance.Level, Wallet.instance.LevelProgress);     // update the xp values
        UpdateEnergyImmediate(Wallet.instance.Energy, Wallet.instance.MaxEnergy);   // update the energy values
        UpdateCashImmediate(Wallet.instance.Cash);                                  // update the cash values
        UpdateGemsImmediate(Wallet.instance.Gems);                                  // update the gem values
        UpdateLevel(Wallet.instance.Level);                                         // update the level values
    }

    // Stops the ticking coroutines and stops the currency sfx players when the window deactivates.
    void OnDisable()
    {
        // Coroutines stop when the object is disabled, so the display is snapped to the real
        // values to avoid freezing mid-tick.
        StopCoroutine("TickCash");
        StopCoroutine("TickGems");
        StopCoroutine("TickEnergy");
        if(moneySpentPlayer != null)
        {
            moneySpentPlayer.Stop();
        }
        if(gemsSpentPlayer != null)
        {
            gemsSpentPlayer.Stop();
        }
        if(energySpentPlayer != null)
        {
            energySpentPlayer.Stop();
        }

        if(Wallet.instance)
        {
            UpdateCashImmediate(Wallet.instance.Cash);
            UpdateGemsImmediate(Wallet.instance.Gems);
            UpdateEnergyImmediate(Wallet.instance.Energy, Wallet.instance.MaxEnergy); 
        }
    }

    // Updates the level, along with updating the energy value.
    private void UpdateLevel(int level)
    {
        UpdateEnergy(Wallet.instance.Energy, Wallet.instance.MaxEnergy);        // make sure that the energy value is displayed correctly
        levelText.text = level.ToString();                                      // display the level text
    }

    // Updates the current experience.
    private void UpdateExperience(int level, float percent)
    {
        levelSlider.fillAmount = percent;                // update the xp bar
    }

    // Updates the timer for getting the next unit of energy.
    private void UpdateEnergyTime()
    {
        TimeSpan timeUntilEnergy = Wallet.instance.GetTimeUntilEnergy();                               // get the time from the wallet (this is complicated to compute, so we will leave it up to the wallet)
        // Only minutes and seconds are shown, so any whole hours are dropped from the text.
        energyTimeText.SetTextAndMakeDirty(string.Format("{0}:{1:D2}", timeUntilEnergy.Minutes, timeUntilEnergy.Seconds));              // format the text to display the proper string


    }

    // Helper function to retrieve the value when curOffset gets the new result.
    private int RetrieveResultValue( int totalDifference, int finalValue, int currentDisplayValue )
    {
        // compute the amount to add/subtract
        int incrementValue = Mathf.FloorToInt(totalDifference * (Time.deltaTime / kTotalTickTime));	// add/subtract from the target based on the amount of elapsed time
        
        // if the increment is 0, then we just need to increment by 1.
        if( Mathf.Abs(incrementValue) < kMinCashPerFrame )
        {
            if( incrementValue < 0 )
            {
                incrementValue = -1;
            }
            else
            {
                incrementValue = 1;
            }
        }

        // apply to the display value.
        int resultValue = currentDisplayValue + incrementValue;
        
        // again, if it is above or below (depending on the direction of the ticking) we make it the final value.
        if( (resultValue > finalValue && totalDifference > 0) || (resultValue < finalValue && totalDifference < 0))
        {
            resultValue = finalValue;
        }

        return resultValue;
    }


    // Immediately updates the energy availability.
    private void UpdateEnergyImmediate(int energy, int maxEnergy)
    {
        currentEnergyDisplay = energy;												// update the current displayed value
        energyText.SetTextAndMakeDirty(energy.ToString( ));                                     // directly set the text
        // Clamped to 0..1; a maxEnergy of 0 divides by zero in floating point.
        energySlider.fillAmount = Mathf.Clamp01((float)energy / (float)maxEnergy);	// update the amount of energy the User has

        if (energy <= kMinEnergyTimerCap)											// if there is 5 energy or less
        {
            if (energyTimeText != null)
            {
                energyTimeText.gameObject.SetActive(true);							// enable the energy timer to update
            }
        }
        else                                                                        // if there is over the amount which is shown in the text
        {
            if (energyTimeText != null)
            {
                energyTimeText.gameObject.SetActive(false);		                    // disable the energy timer
            }
        }
    }

    // Sets the energy as an event
    private void UpdateEnergy(int energy, int maxEnergy)
    {
        StopCoroutine("TickEnergy");                            // stop any current ticking operations that are happening
        // Coroutines cannot start on an inactive object, so an inactive panel sets the value at
        // once.
        if (gameObject.activeInHierarchy)                           // if the panel is active
        {
            // Target and maximum are packed in one array because StartCoroutine by name passes a
            // single argument.
            int[] energies = new int[2] { energy, maxEnergy };
            StartCoroutine("TickEnergy", energies);                // tick over to the target value
        }
        else                                                        // else, we just want to set the result
        {
            UpdateEnergyImmediate(energy, maxEnergy);              // just set the energy immediately
        }
    }

    // While energy is being ticked up or down, adds/removes appropriately.
    private IEnumerator TickEnergy(int[] energies)
    {
        // determine the difference of the energy from last time and now
        int totalDifference = energies[0] - currentEnergyDisplay;
        
        // A change of exactly 1 plays the sound once, while larger changes loop it until the tick
        // ends.
        energySpentPlayer.loop = !(Mathf.Abs(totalDifference) == 1);    // only stop looping if we are incrementing/decrementing by 1

        energySpentPlayer.Play();                                       // play the SFX sound (for spending energy)

        // until the energy matched the desired value, continually add/subtract
        while (currentEnergyDisplay != energies[0])
        {
            yield return null;                                          // wait until the next frame
            UpdateEnergyImmediate(RetrieveResultValue(totalDifference,energies[0], currentEnergyDisplay),energies[1]);
        }

        energySpentPlayer.Stop();                                       // Stop the SFX playing
    }

    // Immediately update the current cash.
    private void UpdateCashImmediate(int cash)
    {
        currentCashDisplay = cash;					    // update the current amount
        cashText.SetTextAndMakeDirty(cash.ToString( )); // set the cash text to the new amount
    }

    // Sets the cash as an event
    private void UpdateCash(int cash)
    {
        StopCoroutine("TickCash");                  // stop any current ticking operations that are happening
        if (gameObject.activeInHierarchy)                // if the panel is active
        {
            StartCoroutine("TickCash", cash);      // tick over to the target value
        }
        else                                        // else, we just want to set the result
        {
            UpdateCashImmediate(cash);              // just set the cash immediately
        }
    }
    
    // While cash is being ticked up or down, adds/removes appropriately.
    private IEnumerator TickCash(int amount)
    {

        // determine the difference of the cash from last time and now
        int totalDifference = amount - currentCashDisplay;
        moneySpentPlayer.loop = !(Mathf.Abs(totalDifference) == 1);         // only stop looping if we are incrementing/decrementing by 1

        moneySpentPlayer.Play();                                            // play the SFX sound (for spending money)

        // until the cash matched the desired value, continually add/subtract
        while (currentCashDisplay != amount)
        {
            yield return null;                                              // wait until the next frame
            UpdateCashImmediate(RetrieveResultValue(totalDifference, amount, currentCashDisplay));
        }
        
        moneySpentPlayer.Stop();                                            // Stop the SFX playing
    }

    // Immediately update the current gems.
    private void UpdateGemsImmediate(int gems)
    {
        currentGemsDisplay = gems;                  // update the current amount
        gemText.SetTextAndMakeDirty(gems.ToString( ));  // set the gem text to the new amount
    }
    
    private void UpdateGems(int gems)
    {
        StopCoroutine("TickGems");          // stop any current ticking operations that are happening
        if (gameObject.activeInHierarchy)        // if the panel is active
        {
            StartCoroutine("TickGems", gems);      // tick over to the target value
        }
        else                                    // else, we just want to set the result
        {
            UpdateGemsImmediate(gems);          // just set the gems immediately
        }
    }

    // While gems are being ticked up or down, adds/removes appropriately.
    private IEnumerator TickGems(int amount)
    {
        // determine the difference of the gems from last time and now
        int totalDifference = amount - currentGemsDisplay;
        gemsSpentPlayer.loop = !(Mathf.Abs(totalDifference) == 1);              // only stop looping if we are incrementing/decrementing by 1
        
        gemsSpentPlayer.Play();                                                 // play the SFX sound (for spending gems)

        // until the gems matched the desired value, continually add/subtract
        while (currentGemsDisplay != amount)
        {
            yield return null;                                                  // wait until the next frame
            UpdateGemsImmediate(RetrieveResultValue(totalDifference, amount, currentGemsDisplay));
        }

        gemsSpentPlayer.Stop();                                                 // Stop the SFX playing

    }

    // hides the level and energy information
    public void HideInfo()
    {
        if(levelInfo != null)
        {
            levelInfo.SetActive(false);
        }
        if(energyInfo != null)
        {
            energyInfo.SetActive(false);
        }
    }

    // shows the level and energy information
    public void ShowInfo()
    {
        if (levelInfo != null)
        {
            levelInfo.SetActive(true);
        }
        if (energyInfo != null)
        {
            energyInfo.SetActive(true);
        }
    }

    // hides all of the wallet information
    public void HideAllInfo()
    {
        if (levelInfo != null)
        {
            levelInfo.SetActive(false);
        }
        if (energyInfo != null)
        {
            energyInfo.SetActive(false);
        }
        if (cashInfo != null)
        {
            cashInfo.SetActive(false);
        }
        if (gemInfo != null)
        {
            gemInfo.SetActive(false);
        }
    }

    // shows all of the wallet information
    public void ShowAllInfo()
    {
        if (levelInfo != null)
        {
            levelInfo.SetActive(true);
        }
        if (energyInfo != null)
        {
            energyInfo.SetActive(true);
        }
        if (cashInfo != null)
        {
            cashInfo.SetActive(true);
        }
        if (gemInfo != null)
        {
            gemInfo.SetActive(true);
        }
    }
}
