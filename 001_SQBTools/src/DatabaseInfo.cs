    internal partial class DatabaseInfo
    {
        private string databaseName;
        private DatabaseStatus status;

        /// <summary>
        /// Both values pass through the public setters, so construction and later updates store
        /// them the same way; neither setter checks its value.
        /// </summary>
        public DatabaseInfo(string databaseName, DatabaseStatus status)
        {
            SetDatabaseName(databaseName);
            SetStatus(status);
        }

        public string GetDatabaseName()
        {
            return databaseName;
        }

        public void SetDatabaseName(string value)
        {
            databaseName = value;
        }

        public DatabaseStatus GetStatus()
        {
            return status;
        }

        public void SetStatus(DatabaseStatus value)
        {
            status = value;
        }
    }
