/// <summary>
/// Parameterless callback type, named for a language change.
/// </summary>
public delegate void LanguageChangedDelegate();
