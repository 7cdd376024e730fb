/// <summary>
/// Two-value enum exposed by ILogicNodeLiveable as a node's LifetimeType.
/// </summary>
public enum LifetimeType
{
	Lifetime,
	Anytime
}
