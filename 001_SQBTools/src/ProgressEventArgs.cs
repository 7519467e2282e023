/*
 * Event data holding a status message, a percentage, or both. An omitted message stays null and an
 * omitted percentage stays -1.
 */
using System;

/// <summary>
/// Status event args.
/// </summary>
internal class ProgressEventArgs : EventArgs
{
    private readonly string m_strMessage;
    /// <summary>
    /// -1 marks that no percentage was supplied.
    /// </summary>
    private readonly int m_nPercentage = -1;

    public ProgressEventArgs(string message)
    {
        m_strMessage = message;
    }

    public ProgressEventArgs(int percentage)
    {
        m_nPercentage = percentage;
    }

    public ProgressEventArgs(string message, int percentage)
    {
        m_nPercentage = percentage;
        m_strMessage = message;
    }

    public string Message
    {
        get { return m_strMessage; }
    }

    public int Percentage
    {
        get { return m_nPercentage; }
    }
}
