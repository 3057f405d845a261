/*
 * One selectable prize box in the lucky chance panel. Its Animator takes an IsOpen bool that
 * drives opening and closing, and the panel polls IsAnimationIdle to learn when those transitions
 * end. Assigning a prize refreshes the icon, taken from the panel's Icons table by prize type, and
 * the value text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class LuckyChancePrizeObject : MonoBehaviour {
    private LuckyChancePanel m_PanelHandle;
    private LuckyChancePrize m_PrizeData;
    private Animator m_AnimatorHandle;
    private RawImage m_PrizeIcon;
    private Text m_ValueTextHandle;
    private bool m_IsOpen;

    /// <summary>
    /// Set in the panel's Awake; it must be set before Prize is assigned, because the icon update
    /// reads its Icons.
    /// </summary>
    public LuckyChancePanel PanelHandle { get { return m_PanelHandle; } set { m_PanelHandle = value; } }
    public LuckyChancePrize Prize {
        get {
            return m_PrizeData;
        }

        set {
            m_PrizeData = value;
            UpdatePrizeIcon();
            UpdatePrizeValueText();
        }
    }
    public Texture IconTexture { get { return m_PrizeIcon.texture; } }
    public bool IsOpen {
        get {
            return m_IsOpen;
        }

        set {
            m_IsOpen = value;
            m_AnimatorHandle.SetBool("IsOpen", m_IsOpen);
        }
    }

    /// <summary>
    /// Checks the current state of layer 0 by name; only ClosedIdle and OpenIdle count as idle.
    /// </summary>
    public bool IsAnimationIdle { get { return m_AnimatorHandle.GetCurrentAnimatorStateInfo(0).IsName("ClosedIdle") || m_AnimatorHandle.GetCurrentAnimatorStateInfo(0).IsName("OpenIdle"); } }

    private void Awake() {
        m_AnimatorHandle = GetComponent<Animator>();

        FindPrizeIconHandle();
        FindValueTextHandle();
    }

    /// <summary>
    /// Looks for a direct child named PrizeIcon; if it or its RawImage is missing, an error is
    /// logged and later icon updates are skipped.
    /// </summary>
    private void FindPrizeIconHandle() {
        Transform rawIconTransform = transform.FindChild("PrizeIcon");
        if(rawIconTransform == null) {
            Debug.LogError("[LuckyChancePrizeObject]::Needs raw image child named PrizeIcon!!!");
            return;
        }

        m_PrizeIcon = rawIconTransform.gameObject.GetComponent<RawImage>();
        if(m_PrizeIcon == null) {
            Debug.LogError("[LuckyChancePrizeObject]::Child PrizeIcon didn't have a RawImage component!!!");
            return;
        }
    }

    /// <summary>
    /// Same lookup for the ValueText child; without it, value text updates are skipped.
    /// </summary>
    private void FindValueTextHandle() {
        Transform valueTextTransform = transform.FindChild("ValueText");
        if(valueTextTransform == null) {
            Debug.LogError("[LuckyChancePrizeObject]::Needs text child named ValueText!!!");
            return;
        }

        m_ValueTextHandle = valueTextTransform.gameObject.GetComponent<Text>();
        if(m_ValueTextHandle == null) {
            Debug.LogError("[LuckyChancePrizeObject]::Child ValueText didn't have a Text component!!!");
            return;
        }
    }

    private void UpdatePrizeIcon() {
        // A prize type with no matching icon leaves the previous texture in place.
        if(m_PrizeData == null || m_PrizeIcon == null || m_PrizeData.PrizeType >= PanelHandle.Icons.Length) {
            return;
        }

        m_PrizeIcon.texture = PanelHandle.Icons[m_PrizeData.PrizeType];
    }

    private void UpdatePrizeValueText() {
        if(m_PrizeData == null || m_ValueTextHandle == null) {
            return;
        }

        m_ValueTextHandle.text = m_PrizeData.Value.ToString();
    }
}
