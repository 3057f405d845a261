/*
 * Shows the won prize with its box's icon and a line built from value and type name, such as "250
 * Coins!" for a Soft prize of 250, or the item name for Clothing and Furniture. Close runs the
 * stored callback before hiding the panel; the lucky chance panel uses it to open the play-again
 * panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LuckyChanceWinPanel : MonoBehaviour {
    public RawImage IconHandle;
    public Text DescriptionTextHandle;
    private LuckyChancePrizeObject m_WonPrize;
    private Action m_OnClose;

    private string GetTypeText() {
        switch((LuckyChancePrize.Type)m_WonPrize.Prize.PrizeType) {
            case LuckyChancePrize.Type.Soft: {
                return "Coins";
            }

            case LuckyChancePrize.Type.Energy: {
                return "Energy";
            }

            case LuckyChancePrize.Type.Hard: {
                return "Magic Gems";
            }

            case LuckyChancePrize.Type.Clothing: {
                return "Clothing";
            }

            case LuckyChancePrize.Type.Furniture: {
                return "Furniture";
            }
        }

        return string.Empty;
    }

    private string GetValueText() {
        if(m_WonPrize.Prize.IsNumberValue()) {
            return m_WonPrize.Prize.Value.ToString();
        }
        else {
            return m_WonPrize.Prize.ItemName;
        }
    }

    public void Display(LuckyChancePrizeObject _wonPrizeObject, Action _onClose) {
        gameObject.SetActive(true);

        m_WonPrize = _wonPrizeObject;
        m_OnClose = _onClose;

        IconHandle.texture = m_WonPrize.IconTexture;
        DescriptionTextHandle.text = GetValueText() + " " + GetTypeText() + "!";
    }

    public void Close() {
        if(m_OnClose != null) {
            m_OnClose();
        }

        gameObject.SetActive(false);
    }
}
