using System;
using System.Threading;

/// <summary>
/// Choosing the backup set and opening the connection on it.
/// </summary>
internal sealed partial class BackupConnection2
{
    /// <summary>
    /// The set Open reads; without one, the last set of the files is read.
    /// </summary>
    public void UseBackupSet(BackupSet backupSet)
    {
        if (this.connectionState == BackupConnectionState.Open)
        {
            throw new InvalidOperationException("Cannot change the backup set of an open connection");
        }
        this.currentBackupSet = backupSet;
    }

    /// <summary>
    /// Loads the backup set's pages and its catalog: all system tables, or with
    /// metaInformationOnly only the database properties.
    /// </summary>
    private void OpenConnection(bool metaInformationOnly)
    {
        SqlCollationCatalog.VerifyAssemblyKey(this.GetAssembly());
        if (this.connectionState < BackupConnectionState.SettingConnectionString)
        {
            throw new InvalidOperationException("Connection string must be set before opening the connection");
        }
        if (this.connectionState == BackupConnectionState.Open)
        {
            return;
        }
        this.isOpening = true;
        this.isCancelled = false;
        try
        {
            // pages cached for an earlier session are of no use to this one
            ThreadPool.QueueUserWorkItem(ClearPageCache);
            LoadBackupSession();
            ProgressReporter tracker = new ProgressReporter(this.Status);
            this.backupSession.LoadCatalog(metaInformationOnly, tracker);
            this.connectionState = BackupConnectionState.Open;
        }
        catch (Exception)
        {
            if (this.backupSession != null)
            {
                this.backupSession.Dispose();
                this.backupSession = null;
            }
            throw;
        }
        finally
        {
            this.isOpening = false;
        }
    }
}
