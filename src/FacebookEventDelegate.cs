/*
 * Callback type taking an event number, a success flag and a data string.
 */
namespace Soldat
{
	public delegate void FacebookEventDelegate(int nEvent, bool bSuccess, string sData);
}
