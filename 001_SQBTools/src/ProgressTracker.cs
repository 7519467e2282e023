using System;

/// <summary>
/// Maps a count between Position and Maximum onto 0..100 and only raises status events when the
/// count moves by more than a step.
/// </summary>
internal sealed class ProgressTracker
{
    private int m_nToCompletionScale;

    private int m_nMax = 100;
    private int m_nMaxPercentScale = 100;

    // Current progress information.
    private int m_nCurrent;

    // The last reported percentage.
    private int m_nReportedPercent = -1;
    private int m_StepSize = 1;
    private bool m_bPercentUpdated;
    private string m_strStatus = "";

    // Subscriber that holds Status object.
    private readonly OperationBase m_Subscriber;

    public ProgressTracker()
    {
    }

    public ProgressTracker(OperationBase subscriber)
    {
        // Status may be null
        m_Subscriber = subscriber;
    }


    /// <summary>
    /// Update maximum percentage difference, plus reset step size
    /// </summary>
    private void calculateMaxPercentScale()
    {
        // Step size is one percent of the range in counts; for Position 0 and Maximum 1000 it is
        // 10, for ranges under 100 it is 0, so every change reports.
        if (Maximum != Position)
        {
            m_nMaxPercentScale = Maximum - Position;

            // Full 100 % scale is number of steps until 100 %
            m_StepSize = m_nMaxPercentScale / 100;
        }
        else
        {
            // Will always generate events :( 
            m_StepSize = 1;
            // A zero scale makes calculatePerCentCompleted report 100.
            m_nMaxPercentScale = 0;
        }
    }

    /// <summary>
    /// Minimum scale value.
    /// </summary>
    public int Position
    {
        get { return m_nToCompletionScale; }
        set
        {
            m_nToCompletionScale = value;
            calculateMaxPercentScale();
        }
    }

    /// <summary>
    /// Maximum scale value.
    /// </summary>
    public int Maximum
    {
        get { return m_nMax; }
        set
        {
            m_nMax = value;
            calculateMaxPercentScale();
        }
    }

    /// <summary>
    /// Current completion value.
    /// </summary>
    public int Count
    {
        get
        {
            // Locks on the instance itself, so outside code locking the same object shares this
            // lock.
            lock (this)
            {
                return m_nCurrent;
            }
        }
        set
        {
            lock (this)
            {
                m_nCurrent = value;
                // Sets the last reported value just below Position, so a count far enough from it
                // raises an update.
                m_nReportedPercent = Position - 1;
            }

            // Ok, we have to report - send status event.
            updateCompletionEstimate(value);
        }
    }

    //
    // Returns the current % value calculated from the number of completed steps, and the max
    //
    private int calculatePerCentCompleted(int nCompletedSteps)
    {
        int nPercent = 100;
        if (m_nMaxPercentScale > 0)
        {
            // Widened to long so 100 times a large count cannot overflow int; e.g. Position 0,
            // scale 1000, count 250 gives 25.
            nPercent = (int)(((long)100 * ((long)nCompletedSteps - (long)Position)) / m_nMaxPercentScale);
        }
        return nPercent;
    }

    /// <summary>
    /// get current value of status update: %
    /// </summary>
    public int Percentage
    {
        get { return calculatePerCentCompleted(Count); }
    }

    /// <summary>
    /// Whether the percentage was updated since the last query; reading resets it.
    /// </summary>
    public bool HasChanged
    {
        // Reading clears the flag, so two callers polling this will each see only some of the
        // changes.
        get
        {
            // reset
            bool returnVal = m_bPercentUpdated;
            m_bPercentUpdated = false;
            return returnVal;
        }
    }

    /// <summary>
    /// Operation description string.
    /// </summary>
    public string Status
    {
        get { return m_strStatus; }
        set
        {
            m_strStatus = value;
            if (m_Subscriber != null && m_Subscriber.Status != null)
            {
                signalStatus(new ProgressEventArgs(m_strStatus));
            }
        }
    }


    private bool updateCompletionEstimate(int current)
    {
        bool returnVal = false;

        lock (this)
        {
            // is new % different from last update?
            if (Math.Abs(current - m_nReportedPercent) > m_StepSize)
            {
                m_nReportedPercent = current;

                returnVal = m_bPercentUpdated = true;
            }
        }

        // Signal update
        if (returnVal && m_Subscriber != null && m_Subscriber.Status != null)
        {
            signalStatus(new ProgressEventArgs(calculatePerCentCompleted(current)));
        }

        return returnVal;
    }

    /// <summary>
    /// Increment current count by one.
    /// </summary>
    public bool Increment()
    {
        int current;
        lock (this)
        {
            m_nCurrent++;
            current = m_nCurrent;
        }
        return updateCompletionEstimate(current);
    }

    //
    // Update the % done by a certain amount
    //
    public bool Add(int aBy)
    {
        int current;
        lock (this)
        {
            m_nCurrent += aBy;
            current = m_nCurrent;
        }
        return updateCompletionEstimate(current);
    }

    //
    // Use our own thread to release the caller asap, so we dont block the main thread.
    // This only can happen if the Status event is connected.
    //
    private void signalStatus(ProgressEventArgs args)
    {
        StatusHandler status = m_Subscriber.Status;
        // Runs the handler on a thread-pool thread so the caller is not blocked; the callback
        // calls EndInvoke so the async call's resources are released and handler exceptions are
        // collected there.
        status.BeginInvoke(m_Subscriber, args, handleStatusCallback, status);
    }

    private static void handleStatusCallback(IAsyncResult ar)
    {
        var result = (StatusHandler)ar.AsyncState;
        try
        {
            result.EndInvoke(ar);
        }
        catch (Exception)
        {
            // A failing status handler must not bring down the process.
        }
    }
}
