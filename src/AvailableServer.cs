namespace Soldat
{
	/// <summary>
	/// A game seen on the network. fLastTimeSeen is -1 when just seen, else the time of the first
	/// frame after.
	/// </summary>
	public class AvailableServer
	{
		public ServerInfo info;
		public float fLastTimeSeen;
	}
}
