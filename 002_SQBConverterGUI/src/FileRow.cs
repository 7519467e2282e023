/*
 * Holds one listed file's changeable state: its path, its converted name, whether it is encrypted,
 * its conversion status and any error message. A new row starts unencrypted and Pending, with an
 * empty converted name and message. FilesTableModel matches rows by FileName.
 */
using System;

namespace SQBConverterGUI
{
    class FileRow
    {
        bool        m_encrypted = false;
        String      m_fileName = String.Empty;
        String      m_newName = String.Empty;
        FileStatus  m_status = FileStatus.Pending;
        String      m_errorMessage = String.Empty;

        public FileRow(String fileName)
        {
            // Only the name is set here; the other fields keep their defaults until set.
            m_fileName = fileName;
        }

        public bool Encrypted {
            get { return m_encrypted; }
            set { m_encrypted = value; }
        }

        public String FileName
        {
            get { return m_fileName; }
            set { m_fileName = value; }
        }

        public String NewName {
            get { return m_newName; }
            set { m_newName = value; }
        }

        public FileStatus Status {
            get { return m_status; }
            set { m_status = value; }
        }
       
        public String ErrorMessage
        {
            get { return m_errorMessage; }
            set { m_errorMessage = value; }
        }
    }
}
