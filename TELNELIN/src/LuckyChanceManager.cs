/*
 * Toggles the lucky chance panel, opening it when its m_IsOpen flag is false and closing it
 * otherwise.
 */
using UnityEngine;

public class LuckyChanceManager : MonoBehaviour {
    public LuckyChancePanel LuckyChancePanel;

    public void Start() {

    }

    public void Update() {

    }

    public void ActivateLuckyChance() {
        if(!LuckyChancePanel.m_IsOpen) {
            LuckyChancePanel.Open();
        } else {
            LuckyChancePanel.Close();
        }
    }
}
