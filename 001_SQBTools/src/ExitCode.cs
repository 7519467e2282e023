using System;

/// <summary>
/// Process exit codes of the command-line tools; 0 (success) is never set, so each value is
/// non-zero. ProcessExitCode keeps the first one set.
/// </summary>
internal enum ExitCode
{
    InternalError = 1,
    InvalidCommandLine = 2,
    OutputFileError = 3,
    InvalidMetaDefinition = 4,
    InvalidEnumReference = 5,
    InvalidEnumDefault = 6,
    InvalidArgumentRelationship = 7,
    UnusableArgument = 8,
    DuplicateArgument = 9,
    InvalidOverride = 10,
    InvalidRangeDefinition = 11,
    InvalidDefaultValue = 12,
    InvalidSwitchDefinition = 13,
    RangeNotAllowed = 14,
    ValueOutOfRange = 15,
    ValueTooLarge = 16,
    InvalidValueFormat = 17,
    FatalV2ConfigProblem = 18
}
