/// <summary>
/// Peer role; NetworkOff is an alias of None, both equal to 0.
/// </summary>
public enum NetworkBehavior
{
	None = 0,
	Server,
	Client,
	NetworkOff = None
}
