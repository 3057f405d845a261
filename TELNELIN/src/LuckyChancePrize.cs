/*
 * One prize parsed from a CSV row: its type, show and win chance tiers, and either a number or an
 * item name. TryToWin rolls against the percentage that GetWinChance maps from the win tier.
 * Reward adds the number to the matching Wallet balance for the numeric types.
 */
using System.Collections.Generic;

public class LuckyChancePrize {
    /// <summary>
    /// Positions in the row list, which starts with the type at index 0.
    /// </summary>
    private enum CSVKey {
        Type = 0,
        Value = 1,
        ShowChance = 2,
        WinChance = 3
    }

    public enum Chance {
        Always = 0,
        Common = 1,
        Uncommon = 2,
        Rare = 3,
        Legendary = 4
    }

    public enum Type {
        Soft = 0,
        Energy = 1,
        Hard = 2,
        Clothing = 3,
        Furniture = 4
    }

    private Type m_Type;
    private Chance m_ShowChance;
    private Chance m_WinChance;
    private int m_Value;
    private string m_ItemName = string.Empty;

    public int PrizeType { get { return (int)m_Type; } }
    public int Value { get { return m_Value; } }
    public string ItemName { get { return m_ItemName; } }

    public void LoadCSVInfo(string _key, List<string> _csvRow) {
        m_Type = (Type)(int)System.Enum.Parse(typeof(Type), _csvRow[(int)CSVKey.Type]);
        m_ShowChance = (Chance)(int)System.Enum.Parse(typeof(Chance), _csvRow[(int)CSVKey.ShowChance]);
        m_WinChance = (Chance)(int)System.Enum.Parse(typeof(Chance), _csvRow[(int)CSVKey.WinChance]);
        SetupValue(_csvRow[(int)CSVKey.Value]);
    }

    /// <summary>
    /// Rolls uniformly from 0 to 100 and wins below the chance; a Common prize wins about half its
    /// rolls, a Rare one about one roll in forty.
    /// </summary>
    public bool TryToWin() {
        float winChance = GetWinChance();

        float newPrize = UnityEngine.Random.Range(0.0f, 100.0f);
        return newPrize < winChance;
    }

    public float GetWinChance() {
        switch(m_WinChance) {
            case Chance.Always: {
                return 100;
            }

            case Chance.Common: {
                return 50;
            }

            case Chance.Uncommon: {
                return 15;
            }

            case Chance.Rare: {
                return 2.5f;
            }

            case Chance.Legendary: {
                return 1;
            }
        }

        // Any value not named in Chance maps to 0 and can never win.
        return 0;
    }

    /// <summary>
    /// Clothing and Furniture carry an item name; every other type carries a number.
    /// </summary>
    public bool IsNumberValue() {
        return m_Type != Type.Clothing && m_Type != Type.Furniture;
    }

    /// <summary>
    /// Soft adds m_Value to Cash, Energy to Energy and Hard to Gems.
    /// </summary>
    public void Reward() {
        switch(m_Type) {
            case Type.Soft: {
                Wallet.instance.Cash += m_Value;
            } break;

            case Type.Energy: {
                Wallet.instance.Energy += m_Value;
            } break;

            case Type.Hard: {
                Wallet.instance.Gems += m_Value;
            } break;

            case Type.Clothing: {

            } break;

            case Type.Furniture: {

            } break;
        }
    }

    /// <summary>
    /// Reads m_Type, which is why LoadCSVInfo calls it after parsing the type; Convert.ToInt32
    /// throws on text that is not a number.
    /// </summary>
    private void SetupValue(string _value) {
        if(IsNumberValue()) {
            m_Value = System.Convert.ToInt32(_value);
        } else {
            m_ItemName = _value;
        }
    }
}
