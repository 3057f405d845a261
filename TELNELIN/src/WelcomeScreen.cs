/*
 * Character-creation screen: two spawners produce a female and a male composite, and the player
 * switches which one is shown, with the choice mirrored onto a separate paperdoll spawner and
 * stored through the gateway. Start attaches spawn callbacks before respawning so both composites
 * land in m_Characters, and a gender is applied only once both slots are filled. OK opens a naming
 * panel whose confirmation opens the dress-up closet, and closing it returns here. The
 * "Descendants_Start_Game" message saves the choice and fades into the game.
 */
using UnityEngine;
using TELNELIN;

public class WelcomeScreen : BasicScreen
{
    public static WelcomeScreen instance = null;

    private bool m_SwapComplete = false;

    public GameObject LoadingIcon;
    public CharacterSpawn FemaleSpawner;
    public CharacterSpawn MaleSpawner;
    public GameObject SetupScreen = null;
    public GameObject DressupRoot = null;
    public GameObject CreationParticlePrefab;
    private GameObject CreationParticles;
    private GameObject m_PaperDoll;
    private CharacterComposite[] m_Characters;

    public enum Gender
    {
        Female = 0,
        Male
    };

    public AudioClip m_buttonSelectSound;

    /// <summary>
    /// Starts at -1, meaning no gender chosen yet; SetGender skips deactivating a previous
    /// character while it is negative.
    /// </summary>
    private Gender m_Gender = (Gender)(-1);

    public GameObject m_namingPanel = null;
    public UnityEngine.UI.Image m_MaleButton = null;
    public UnityEngine.UI.Image m_FemaleButton = null;

    public Color m_SelectedColor;
    public Color m_NotSelectedColor;

    public override void Awake()
    {
        base.Awake();
        instance = this;
    }

    // Use this for initialization
    public void Start()
    {
        DressupRoot = MainUI.instance.dressUpRoot;

        m_PaperDoll = GameObject.Find("Paperdoll Spawner");

        // Spawned at a fixed world position and parented with worldPositionStays true, so this
        // screen's transform does not offset it.
        CreationParticles = (GameObject)GameObject.Instantiate(CreationParticlePrefab, new Vector3(0, -7.5f), transform.rotation);

        CreationParticles.transform.SetParent(transform, true);
        CreationParticles.GetComponent<ParticleSystem>().Play();

        GameCamera.instance.CameraLocked = true;
        // Must run before the two Respawn calls so the onSpawn handlers are attached when the
        // spawners report their characters.
        GrabComposites();

        FemaleSpawner.RespawnFemale();
        MaleSpawner.RespawnMale();

        // Covers spawners that fire onSpawn during the Respawn calls; if they report later,
        // LateSpawn makes the same choice and SetGender ignores the repeat.
        if (m_Characters[(int)Gender.Female] != null && m_Characters[(int)Gender.Male] != null)
        {
            SetGender(Gender.Female);
        }

        MainUI.instance.walletMenuRoot.SetActive(false);
        m_FemaleButton.color = m_SelectedColor;

        // Removed again in OnDestroy so the message center keeps no handler for a destroyed
        // screen.
        MessageCenter.AddListener("Descendants_Start_Game", TransitionToGame);
    }

    private void GrabComposites()
    {
        // Slot index is the Gender value: 0 female, 1 male.
        m_Characters = new CharacterComposite[2];

        FemaleSpawner.onSpawn += (GameObject gob) =>
        {
            LateSpawn(gob.GetComponentInChildren<CharacterComposite>(), Gender.Female);
        };

        MaleSpawner.onSpawn += (GameObject gob) =>
        {
            LateSpawn(gob.GetComponentInChildren<CharacterComposite>(), Gender.Male);
        };
    }

    private void LateSpawn(CharacterComposite composite, Gender gender)
    {
        m_Characters[(int)gender] = composite;
        // Each composite starts hidden; only SetGender activates one.
        InitSpawn(composite.gameObject, gender);

        if (m_Characters[(int)Gender.Female] != null && m_Characters[(int)Gender.Male] != null)
        {
            SetGender(Gender.Female);
        }
    }

    private void InitSpawn(GameObject gob, Gender gender)
    {
        gob.SetActive(false);
        gob.GetComponent<CharacterComposite>().IsVisible = false;
    }

    private void SetGender(Gender _newGender)
    {
        // Reselecting the current gender does nothing, so buttons can be pressed repeatedly and
        // Start and LateSpawn can both call this.
        if (_newGender == m_Gender) { return; }

        if ((int)m_Gender >= 0)
        {
            m_Characters[(int)m_Gender].gameObject.SetActive(false);
        }

        m_Gender = _newGender;
        m_Characters[(int)m_Gender].gameObject.SetActive(true);

        SetupPaperdoll();

        m_MaleButton.color = m_Gender == Gender.Male ? m_SelectedColor : m_NotSelectedColor;
        m_FemaleButton.color = m_Gender != Gender.Male ? m_SelectedColor : m_NotSelectedColor;

        SaveGender();
    }

    private CharacterComposite GetCharacter()
    {
        return m_Characters[(int)m_Gender];
    }

    private void SetupPaperdoll()
    {
        // SetGender already updated m_Gender, so this saves the newly selected character before
        // the paperdoll respawns.
        CharacterComposite prior = GetCharacter();
        if (prior != null)
        {
            prior.Save();
        }

        CharacterSpawn spawn = m_PaperDoll.GetComponent<CharacterSpawn>();

        if (m_Gender == Gender.Female)
        {
            spawn.RespawnFemale();
        }
        else if (m_Gender == Gender.Male)
        {
            spawn.RespawnMale();
        }

        MessageCenter.PushMessage("Descendants_ClothingUpdated");
    }

    private void ReloadCharacter()
    {
        GetCharacter().Reload();
    }

    public System.Collections.IEnumerator MessageLateUpdate(string _message, System.Collections.Hashtable _parameters)
    {
        // Delays the push until the end of the current frame; callers must run this as a
        // coroutine.
        yield return new WaitForEndOfFrame();
        Message m = new Message(_message, _parameters); ;
        MessageCenter.PushMessage(m);

    }

    public void SelectFemale()
    {
        // Unity's bool conversion is false for null or destroyed objects, so the sound is skipped
        // if either is missing.
        if ((bool)persistentPlayer && (bool)m_buttonSelectSound)
        {
            persistentPlayer.PlayOneShot(m_buttonSelectSound);
        }

        SetGender(Gender.Female);
    }

    public void SelectMale()
    {
        if ((bool)persistentPlayer && (bool)m_buttonSelectSound)
        {
            persistentPlayer.PlayOneShot(m_buttonSelectSound);
        }

        SetGender(Gender.Male);
    }

    public void OpenCloset()
    {
        MainUI.instance.ShowCanvas();
        // Unsubscribing here makes each SelectOK subscription open the closet once.
        m_namingPanel.GetComponent<NamingPanel>().onNameConfirmed -= OpenCloset;
        DressupScreen paperDollLoader = DressupRoot.GetComponent<DressupScreen>();

        // The dress-up screen receives the paperdoll spawner object found in Start.
        paperDollLoader.SetupWelcomeScreen(m_PaperDoll);
        paperDollLoader.HideStatusBanner();

        DressupRoot.SetActive(true);
        SetupScreen.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    public void CloseCloset()
    {
        gameObject.SetActive(true);
        MainUI.instance.HideCanvas();
        DressupScreen paperDollLoader = DressupRoot.GetComponent<DressupScreen>();

        paperDollLoader.ShowStatusBanner();

        DressupRoot.SetActive(false);
        if (SetupScreen != null && SetupScreen.gameObject != null)
        {
            SetupScreen.gameObject.SetActive(true);
        }

        SetVisible(true);
        ReloadCharacter();
    }

    public void SelectOK()
    {
        m_namingPanel.SetActive(true);
        m_namingPanel.GetComponent<NamingPanel>().ShowNamingPanel();

        // Opens the closet once the naming panel confirms a name.
        m_namingPanel.GetComponent<NamingPanel>().onNameConfirmed += OpenCloset;
    }
  
    private void TransitionToGame(Message m)
    {
        SaveGender(); // don't let the player back into the designer
        GetCharacter().Save(); // make sure the character is saved as they currently are
        World.instance.clothingManager.InitializeDefaults();

        GameCamera.instance.CameraLocked = false;
        // Fades to clear over half a second; the switch to game UI happens in the completion
        // callback, after the fade.
        ScreenFader.FadeScreen(Color.clear, 0.5f, () =>
        {
            Debug.Log("[WelcomeScreen::TransitionToGame] - Hiding clothing screen!");
            MainUI.instance.HideClothingStore();
            Continue();

            MainUI.instance.SetWalletUIActive(true);
        });
    }

 
    private void OnDestroy()
    {
        // The particles are stopped and destroyed explicitly here rather than left to the parent.
        MessageCenter.RemoveListener("Descendants_Start_Game", TransitionToGame);
        if (CreationParticles != null)
        {

            ParticleSystem ps = CreationParticles.GetComponent<ParticleSystem>();
            if (ps != null)
            {
                ps.Stop();
            }

            Destroy(CreationParticles);
        }
    }

    private void SaveGender()
    {
        // Any value other than Male, including none chosen, is stored as not male.
        TELNELINGateway.instance.SetPlayerIsMale( m_Gender == Gender.Male);
    }
}
