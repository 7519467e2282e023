/*
 * Runs the batches of an ExecutionBlock against SQL Server over one SqlConnection. ExecuteCore
 * reads each batch by index and appends non-marker text to a buffer. It sends that buffer as one
 * command when a marker arrives or the buffer passes 32000 characters. Repeating batches are put
 * back at the start of each new buffer until a batch cancels them. Server errors are queued by
 * HandleInfoMessage, progress and messages go out through Status, and CancelOperation sets a flag
 * that is checked between steps.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;

class SqlScriptExecutor : OperationBase
{
	private bool stopWorking;
	private StatusHandler m_StatusChangeEvent;

	private void HandleProgressSQLOutput(long totalSize, ref long current, ref int lastPercent)
    {
        // Counts one batch and reports only when the whole percentage changes. For example, 3 of 7
        // batches gives 300/7, which truncates to 42.
        current++;
        if (totalSize > 0)
        {
            int percent = (int)(100L * current / totalSize);
            if (percent != lastPercent)
            {
                OnStatus(new ProgressEventArgs(percent));
                lastPercent = percent;
            }
        }
    }

	public void ExecuteBlock(ExecutionBlock execBlocks, string server, string database)
	{
		ExecuteCore(execBlocks, server, database, true, "", "");
	}
	private Queue<SqlError> m_sqlErrors;
	private void HandleSQLError(SqlError error)
	{
		if (m_sqlErrors != null)
		{
			m_sqlErrors.Enqueue(error);
			// Keeps only the latest 500 errors by dropping the oldest.
			if (m_sqlErrors.Count > 500)
				m_sqlErrors.Dequeue();
		}
	}

	/// <summary>
	/// Needs an earlier ExecuteCore call, which creates the queue. The errors are copied oldest
	/// first.
	/// </summary>
	public SqlError[] GetErrors()
	{
		SqlError[] toReturn = new SqlError[m_sqlErrors.Count];
		m_sqlErrors.CopyTo(toReturn, 0);

		return toReturn;
	}

	void HandleInfoMessage(object sender, SqlInfoMessageEventArgs e)
	{
		foreach (SqlError error in e.Errors)
		{
			HandleSQLError(error);
		}
		if (e.Message.Length != 0)
		{
			if (Status != null)
			{
				Status(sender, new ProgressEventArgs(e.Message));
			}
		}
	}

    private string m_Sql;
	public string LastCommand
	{
		get { return m_Sql; }
	}

	public void ExecuteConnection(ExecutionBlock execBlocks, ConnectionInfo connection)
	{
		ExecuteCore(execBlocks, connection.ServerName, connection.DatabaseName, connection.UseIntegratedSecurity, connection.UserName, connection.Password);
	}

	public void ExecuteCore(
		ExecutionBlock execBlocks,
		string server,
		string database,
		bool integrated,
		string username,
		string password)
	{
		long totalSize = execBlocks.StatementCount;
		long current=0;
		int lastPercent=0;
		m_sqlErrors = new Queue<SqlError>();
		
		stopWorking = false;
		OnStatus(new ProgressEventArgs("Executing SQL", 0));

		string connStr = ServerConnection.BuildConnectionString(server, database, integrated ? null :  username, password, " - SQL Tools - Executor");
		SqlConnection conn = null;
		StringBuilder strq = new StringBuilder(64000);

		SqlCommand sqlc;
        IList<String> repeatingLines = new List<string>();
		SqlBatch prevLine = null;


		try
		{
			conn = new SqlConnection(connStr);
			sqlc = new SqlCommand();
			sqlc.CommandTimeout = 6000;
			sqlc.Connection = conn;
			conn.InfoMessage += new SqlInfoMessageEventHandler(HandleInfoMessage);


			conn.Open();
			for (long i = 0; i < execBlocks.StatementCount; i++)
			{
				HandleProgressSQLOutput(totalSize, ref current, ref lastPercent);
				
				if(stopWorking)
				{
					throw new OperationCancelledException();
				}

				SqlBatch line =  execBlocks.GetStatement(i);
				if (!line.IsMarker) {
					strq.Append(line.Contents);
					prevLine = line;
				}
                else if(prevLine != null && prevLine.ExtraCRLF && strq.Length > 2)
                {
                    // If the batch before this marker was flagged ExtraCRLF, its last two
                    // characters are dropped before the buffer is sent.
                    strq.Length -= 2; // remove extra CRLF
                }

				if (line.IsRepeating) {
					repeatingLines.Add(line.Contents);
				}
			
				if (line.CancelsAllRepeating) {
					repeatingLines.Clear();
				}
			
			
				// A marker forces a send even when the buffer is small. After the send, the buffer
				// restarts with every active repeating batch, so those run at the head of each
				// later command.
				if (strq.Length > 32000 || line.IsMarker)
				{
					if (strq.Length > 0)
					{
						sqlc.CommandText = strq.ToString();
						m_Sql = sqlc.CommandText;
						sqlc.ExecuteNonQuery();
					}
					strq.Length = 0;
					if(stopWorking)
					{
						throw new OperationCancelledException();
					}
					foreach (String repeat in repeatingLines)
						strq.Append(repeat);
                    prevLine = null;
				}
			}
			// Sends whatever the loop left in the buffer, including repeating text put back after
			// the last send.
			if (strq.Length > 0)
			{
				sqlc.CommandText = strq.ToString();
				m_Sql = sqlc.CommandText;
				if(stopWorking)
				{
					throw new OperationCancelledException();
				}
				sqlc.ExecuteNonQuery();
				strq.Length  = 0;
			}

        }
		finally
		{
			if ( conn != null )
			{
				conn.Close();
			}
			// Resets the reported progress whether the run finished, failed or was cancelled.
			OnStatus(new ProgressEventArgs("", 0));
		}
	}

	public void CancelOperation()
	{
		stopWorking = true;
	}

	public StatusHandler Status
	{
		get { return m_StatusChangeEvent; }
		set { m_StatusChangeEvent = value; }
	}

	protected void OnStatus(ProgressEventArgs args)
	{
		if (m_StatusChangeEvent != null)
		{
			m_StatusChangeEvent(this, args);
		}
	}
}
