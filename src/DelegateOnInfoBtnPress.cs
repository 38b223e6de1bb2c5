/// <summary>
/// Parameterless callback type for an info button press.
/// </summary>
public delegate void DelegateOnInfoBtnPress();
