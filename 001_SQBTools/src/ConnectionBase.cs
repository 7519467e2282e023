using System;

/// <summary>
/// Base of the classes that hold resources. Dispose runs Dispose(true) once; an object that was
/// never disposed gets Dispose(false) from the finalizer.
/// </summary>
internal abstract class ConnectionBase : IDisposable
{
    protected bool disposed;

    ~ConnectionBase()
    {
        Dispose(false);
    }

    public bool IsDisposed
    {
        get { return disposed; }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        disposed = true;
    }

    protected void AssertObjectNotDisposed()
    {
        if (disposed)
        {
            throw new ObjectDisposedException(GetType().Name);
        }
    }
}
