using System;

/// <summary>
/// Receives the status of a running step: a message, a percentage, or both. Setting Cancelled
/// makes the next report throw OperationCancelledException.
/// </summary>
internal interface IProgressTracker
{
    void SetStatus(string message);

    void SetStatus(int percentage);

    void SetStatus(string message, int percentage);

    bool Cancelled { get; set; }
}
