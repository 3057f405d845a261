/// <summary>
/// Checks the player wallet's level against Requirement using HowToCompare. Less and Greater
/// include equality, so with Requirement 5 a level of 5 passes all three modes.
/// </summary>
[System.Serializable]
public class LevelCondition : Conditional
{
	[UnityEngine.SerializeField]
	public int Requirement;

	public LevelCondition(int _requirement = 0, Comparison _howToCompare = Comparison.Equal)
	{
		Requirement = _requirement;
		HowToCompare = _howToCompare;
	}

	public override bool Compare()
	{
		switch (HowToCompare)
		{
		case Comparison.Equal:
			return Wallet.instance.Level == Requirement;
		case Comparison.Less:
			return Wallet.instance.Level <= Requirement;
		case Comparison.Greater:
			return Wallet.instance.Level >= Requirement;
		// Any other comparison value fails.
		default:
			return false;
		}
	}
}
