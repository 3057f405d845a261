/*
 * Holds the play-again choice callback; Close forwards the choice, and the callback hides this
 * panel.
 */
using System;
using UnityEngine;

public class LuckyChancePlayAgainPanel : MonoBehaviour {
    private Action<bool> m_OnClose;

    public void Open(Action<bool> _onClose) {
        m_OnClose = _onClose;
        gameObject.SetActive(true);
    }

    public void Close(bool _replay) {
        if(m_OnClose != null) {
            m_OnClose(_replay);
        }
    }
}
