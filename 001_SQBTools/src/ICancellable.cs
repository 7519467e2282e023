using System;

internal interface ICancellable
{
    /// <summary>
    /// Asks the object to stop; returns whether the request was taken.
    /// </summary>
    bool CancelOperation();
}
