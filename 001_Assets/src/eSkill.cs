// Index into Skills.skills[10].
public enum eSkill
{
	/// <summary>
	/// Values run from 0 here to 9 for stealth, one per array slot.
	/// </summary>
	ammoPrice,
	repairPrice,
	upgradePrice,
	shipPrice,
	plasmaDamage,
	jobReward,
	criticalStrike,
	lowerSpread,
	fuelConsumption,
	stealth
}
