/// <summary>
/// The outcome of one step. The files name the same outcomes differently; each group of names
/// below is one value.
/// </summary>
public enum ResultStatus
{
    WindowsServices = 0,
    Success = 1,
    OK_CMD_EXECUTED = Success,
    Error = 2,
    EXCEPTION = Error,
    NotFound = 3,
    NOT_FOUND = NotFound,
    Exists = 4,
    Found = Exists,
    ALREADY_EXISTS = Exists,
    Created = 5,
    NEW_SITE_CREATED = Created,
    Skipped = 6,
    ERROR_DUPLICATED_SITE = Skipped,
    Invalid = 7,
    InvalidPath = Invalid,
    ERROR_PATH_SITE_NOT_FOUND = Invalid,
    Unchanged = 8,
    Pending = Unchanged,
    PENDING = Unchanged,
    Warning = 9,
    NotChanged = Warning,
    UNEXPECTED_CATCH = Warning,
    NotRun = 10,
    Unknown = NotRun,
    NOT_AVAILABLE = NotRun
}

public enum IisVersion
{
    v6,
    v7
}

public enum AttributeKind
{
    none
}
