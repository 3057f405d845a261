/*
 * Runs a pick-a-box prize game as a state machine stepped each frame by Update. Open and Close
 * both start CloseAll, which shuts open boxes one at a time and then settles in SelectPrize or
 * Closed according to m_IsOpen. A tap through OnPrizeSelected draws the won prize and hands the
 * other boxes random distinct prizes; after a pause, OpenAll reveals them one at a time. Complete
 * waits for all box animations to go idle, pays the reward and shows the win panel, whose close
 * opens the play-again panel. Replaying costs m_GemsToPlayagain gems and goes back through
 * CloseAll.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class LuckyChancePanel : MonoBehaviour {
    private enum State {
        SelectPrize,
        OpenAllWait,
        OpenAll,
        Complete,
        CloseAll,
        Closed
    }

    private string m_LuckChancePrizeCSV = "LuckyChancePrizes";
    /// <summary>
    /// Filled from the CSV and then sorted ascending by win chance.
    /// </summary>
    private List<LuckyChancePrize> m_Prizes = new List<LuckyChancePrize>();
    private LuckyChancePanel.State m_State = LuckyChancePanel.State.Closed;
    private Animator m_AnimatorHandle;
    private bool m_PrizesLoaded;
    private LuckyChancePrizeObject[] m_PrizeObjects;
    private LuckyChancePrizeObject m_WonPrize;
    /// <summary>
    /// Next box to open or close; each resets to 0 when its pass ends.
    /// </summary>
    private int m_OpenAllIndex;
    private int m_CloseAllIndex;
    /// <summary>
    /// Seconds between the tap and the first reveal.
    /// </summary>
    private float m_OpenAllWaitDuration = 1.25f;
    private float m_OpenAllWaitTimer;
    /// <summary>
    /// Seconds between reveals in OpenAll.
    /// </summary>
    private float m_OpenWaitInterval = 0.25f;
    private float m_OpenWaitIntervalTimer;
    /// <summary>
    /// Seconds between closes in CloseAll.
    /// </summary>
    private float m_CloseWaitInterval = 0.15f;
    private float m_CloseWaitIntervalTimer;
    public int m_GemsToPlayagain;

    public Texture2D[] Icons;
    public LuckyChanceWinPanel m_WinPanel;
    public LuckyChancePlayAgainPanel m_PlayAgainPanel;
    public bool m_IsOpen;

    /// <summary>
    /// Each child box gets a back reference, which it reads for the Icons table when a prize is
    /// assigned.
    /// </summary>
    private void Awake() {
        m_AnimatorHandle = GetComponent<Animator>();
        m_PrizesLoaded = false;

        AssetManager.GetObjectAsync<TextAssetAsset>(m_LuckChancePrizeCSV, OnPrizeCSVLoaded);

        m_PrizeObjects = GetComponentsInChildren<LuckyChancePrizeObject>();
        for(int i = 0; i < m_PrizeObjects.Length; ++i) {
            m_PrizeObjects[i].PanelHandle = this;
        }
    }

    private void OnPrizeCSVLoaded(TextAssetAsset _csvAsset) {
        LoadPrizes(new CSV(_csvAsset.sourceFile.text));
    }

    private void LoadPrizes(CSV _prizeCSV) {
        int prizeIndex = 0;

        List<string> prizeList = new List<string>(_prizeCSV.GetRowKeys());
        while(prizeIndex != prizeList.Count) {
            string prizeKey = prizeList[prizeIndex];

            List<string> csvRowData = _prizeCSV.GetRowData(prizeKey);
            LuckyChancePrize newPrizeEntry = new LuckyChancePrize();
            newPrizeEntry.LoadCSVInfo(prizeKey, csvRowData);

            m_Prizes.Add(newPrizeEntry);
            ++prizeIndex;
        }

        // Ascending order makes FindWinPrize roll the rarest prizes first; List.Sort is not
        // stable, so prizes with equal chances may end up in any order.
        m_Prizes.Sort(delegate(LuckyChancePrize p1, LuckyChancePrize p2) {
            return p1.GetWinChance().CompareTo(p2.GetWinChance());
        });

        // Counts as loaded only when some prize can win, so FindWinPrize always ends.
        m_PrizesLoaded = m_Prizes.Exists(p => p.GetWinChance() > 0);
    }

    /// <summary>
    /// Each pass rolls every prize in turn and stops at the first success, and a failed pass starts
    /// over. With chances 1, 15 and 50, the 1% prize is rolled first, then the 15% one, then the
    /// 50% one.
    /// </summary>
    private LuckyChancePrize FindWinPrize() {
        LuckyChancePrize prizeWon = null;

        while(prizeWon == null) {
            foreach(LuckyChancePrize p in m_Prizes) {
                if(p.TryToWin()) {
                    prizeWon = p;
                    break;
                }
            }
        }

        return prizeWon;
    }

    /// <summary>
    /// With the other boxes closed, each unopened box takes a distinct random prize from the list
    /// minus the won one, so m_Prizes needs at least as many entries as there are boxes. The tapped
    /// box is already open and is skipped.
    /// </summary>
    private void SetupHiddenPrizes(LuckyChancePrize _prizeWon) {
        List<LuckyChancePrize> copyOfPrizes = new List<LuckyChancePrize>(m_Prizes);
        copyOfPrizes.Remove(_prizeWon);

        foreach(LuckyChancePrizeObject p in m_PrizeObjects) {
            if(p.IsOpen) {
                continue;
            }

            int prizeIndex = UnityEngine.Random.Range(0, copyOfPrizes.Count);
            p.Prize = copyOfPrizes[prizeIndex];
            copyOfPrizes.RemoveAt(prizeIndex);
        }
    }

    private void Update() {
        switch(m_State) {
            case State.SelectPrize: {
                SelectPrizeUpdate();
            } break;

            case State.OpenAllWait: {
                OpenAllWaitUpdate();
            } break;

            case State.OpenAll: {
                OpenAllUpdate();
            } break;

            case State.Complete: {
                CompleteUpdate();
            } break;

            case State.CloseAll: {
                CloseAllUpdate();
            } break;
        }
    }

    private void SelectPrizeUpdate() {

    }

    private void OpenAllWaitUpdate() {
        m_OpenAllWaitTimer += Time.deltaTime;
        if(m_OpenAllWaitTimer >= m_OpenAllWaitDuration) {
            m_OpenAllWaitTimer = 0.0f;
            m_State = State.OpenAll;
        }
    }

    /// <summary>
    /// Each interval opens the box at m_OpenAllIndex, then skips boxes already open, such as the
    /// tapped one; passing the last box moves to Complete.
    /// </summary>
    private void OpenAllUpdate() {
        m_OpenWaitIntervalTimer += Time.deltaTime;
        if(m_OpenWaitIntervalTimer >= m_OpenWaitInterval) {
            m_OpenWaitIntervalTimer = 0.0f;

            m_PrizeObjects[m_OpenAllIndex].IsOpen = true;
            do {
                m_OpenAllIndex++;
                if(m_OpenAllIndex >= m_PrizeObjects.Length) {
                    m_State = State.Complete;
                    m_OpenAllIndex = 0;
                    break;
                }
            } while(m_PrizeObjects[m_OpenAllIndex].IsOpen);
        }
    }

    private void CompleteUpdate() {
        // The won prize is let go once paid, so the reward runs only once per draw.
        if(m_WonPrize != null && AllPrizeObjectTransitionsComplete() && !m_WinPanel.gameObject.activeSelf) {
            m_WonPrize.Prize.Reward();
            m_WinPanel.Display(m_WonPrize, WinPanelCloseCallback);
            m_WonPrize = null;
        }
    }

    /// <summary>
    /// Closes the box at m_CloseAllIndex, then skips boxes already closed; at the end Open leads to
    /// SelectPrize and Close leads to Closed, through m_IsOpen.
    /// </summary>
    private void CloseAllUpdate() {
        m_CloseWaitIntervalTimer += Time.deltaTime;
        if(m_CloseWaitIntervalTimer >= m_CloseWaitInterval) {
            m_CloseWaitIntervalTimer = 0.0f;

            m_PrizeObjects[m_CloseAllIndex].IsOpen = false;
            do {
                m_CloseAllIndex++;
                if(m_CloseAllIndex >= m_PrizeObjects.Length) {
                    m_State = (m_IsOpen ? LuckyChancePanel.State.SelectPrize : LuckyChancePanel.State.Closed);
                    m_CloseAllIndex = 0;
                    break;
                }
            } while(!m_PrizeObjects[m_CloseAllIndex].IsOpen);
        }
    }

    /// <summary>
    /// Runs when the win panel closes and routes the play-again choice to PlayAgainPanelCallback.
    /// </summary>
    private void WinPanelCloseCallback() {
        m_PlayAgainPanel.Open(PlayAgainPanelCallback);
    }

    /// <summary>
    /// With too few gems the buy-gems page opens and both panels stay shown, so the player can
    /// choose again. Otherwise the gems are taken and CloseAll runs with m_IsOpen still true,
    /// ending in SelectPrize for a new round, while declining calls Close.
    /// </summary>
    private void PlayAgainPanelCallback(bool _replay) {
        if(_replay) {
            if(Wallet.instance.Gems < m_GemsToPlayagain) {
                MainUI.instance.ShowBuyGemsPage(false);
                return;
            }

            Wallet.instance.Gems -= m_GemsToPlayagain;
            m_State = State.CloseAll;
        } else {
            Close();
        }

        m_PlayAgainPanel.gameObject.SetActive(false);
        m_WinPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// True only when every box's animator is idle; holds both taps and the reward until reveal and
    /// close animations finish.
    /// </summary>
    private bool AllPrizeObjectTransitionsComplete() {
        foreach(LuckyChancePrizeObject p in m_PrizeObjects) {
            if(!p.IsAnimationIdle) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Starts CloseAll so boxes left open by an earlier round are shut before play resumes.
    /// </summary>
    public void Open() {
        m_IsOpen = true;
        m_AnimatorHandle.SetBool("IsOpen", m_IsOpen);
        m_State = State.CloseAll;
    }

    public void Close() {
        m_IsOpen = false;
        m_AnimatorHandle.SetBool("IsOpen", m_IsOpen);
        m_State = State.CloseAll;
    }

    public void OnPrizeSelected(LuckyChancePrizeObject _prize) {
        // Ignores taps outside SelectPrize, before the prizes have loaded, or while any box is still animating.
        if(m_State != LuckyChancePanel.State.SelectPrize || !m_PrizesLoaded || !AllPrizeObjectTransitionsComplete()) {
            return;
        }

        // The tapped box opens at once and receives the drawn prize, so which box is tapped does
        // not change the outcome.
        m_WonPrize = _prize;
        m_WonPrize.IsOpen = true;
        m_WonPrize.Prize = FindWinPrize();

        SetupHiddenPrizes(m_WonPrize.Prize);

        m_State = State.OpenAllWait;
    }
}
