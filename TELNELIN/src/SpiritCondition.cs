/// <summary>
/// Tests Wallet.instance.Spirit against Requirement using HowToCompare, reading the live value on
/// each Compare call, so the result follows Spirit as it changes.
/// </summary>
[System.Serializable]
public class SpiritCondition : Conditional
{
	[UnityEngine.SerializeField]
	public int Requirement;

	/// <summary>
	/// With the defaults, the condition passes only while Spirit is exactly 0.
	/// </summary>
	public SpiritCondition(int _requirement = 0, Comparison _howToCompare = Comparison.Equal)
	{
		Requirement = _requirement;
		HowToCompare = _howToCompare;
	}

	/// <summary>
	/// Less and Greater include equality, as in LevelCondition.
	/// </summary>
	public override bool Compare()
	{
		switch (HowToCompare)
		{
		case Comparison.Equal:
			return Wallet.instance.Spirit == Requirement;
		case Comparison.Less:
			return Wallet.instance.Spirit <= Requirement;
		case Comparison.Greater:
			return Wallet.instance.Spirit >= Requirement;
		default:
			// Any other Comparison value never passes.
			return false;
		}
	}
}
