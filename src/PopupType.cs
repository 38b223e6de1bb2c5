/// <summary>
/// Kind of popup: one OK button, or a yes/no pair.
/// </summary>
public enum PopupType
{
	Pop_Ok,
	Pop_YesNo
}
