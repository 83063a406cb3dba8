namespace SoundCheckMono.Common
{
	
	/// <summary>
	/// Warning category based on noise warning.
	/// </summary>
	public enum NoiseLevelWarning
	{
		/// <summary>
		/// Ordered from least to most urgent risk.
		/// </summary>
		Normal,
		RiskOfEventualDamage,
		RiskOfDamageIn4Hours,
		RiskOfDamageIn2Hours,
		RiskOfDamageIn30Minutes,
		RiskOfDamageIn15Minutes,
		RiskOfImmediateDamage
	}
}
