// Tutorial steps in order (Tutorial keeps the step as an int).
public enum eTutorial
{
	start,
	go_for_it,
	flying,
	enemy_near_targeting,
	find_target,
	/// <summary>
	/// finished must stay last, because Tutorial treats any step at or above it as done.
	/// </summary>
	finished
}
