/// <summary>
/// Four legal statuses, numbered from Normal at 0 to DontModify at 3.
/// </summary>
public enum LegalStatus {
    Normal,
    DontDestroy,
    DontDestroyOrModify,
    DontModify
}
