using System;

/// <summary>
/// A long-running operation: it reports progress through Status and stops when CancelOperation
/// is called.
/// </summary>
internal interface OperationBase
{
    StatusHandler Status { get; set; }

    void CancelOperation();
}
