/*
 * Presents one directory listing as a forward-only, read-only result set with four columns: Name,
 * Size, Type and CreationDate. MDirCommand calls GetDirectory right after construction; it takes
 * the entry array and starts an enumerator over it. Each Read advances that enumerator and the row
 * index together and copies the current entry into the shared _cols buffer, which every getter
 * reads. Column names, types and sizes come from parallel arrays of length four. Close marks the
 * reader closed and, if a connection was passed in, closes it too.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Collections;
using System.IO;

namespace RENRITIA.MDirProv2
{
    public class MDirDataReader: DbDataReader, IEnumerable
    {
        internal MDirDataReader()
        {
            Debug.WriteLine("MDirDataReader.constructor", "MDirDataReader");
        }

        /// <summary>
        /// The command text is not stored; the caller passes it again to GetDirectory.
        /// </summary>
        internal MDirDataReader(string command)
        {
            Debug.WriteLine("MDirDataReader.constructor", "MDirDataReader(cmd)");
        }

        /// <summary>
        /// Keeping conn makes Close also close the connection, which is how
        /// CommandBehavior.CloseConnection is carried out.
        /// </summary>
        internal MDirDataReader(string command, IDbConnection conn)
        {
            Debug.WriteLine("MDirDataReader.constructor", "MDirDataReader(cmd, conn)");
            _Connection = conn;
        }

        #region Helper methods

        private void NotSupported()
        {
            throw new NotSupportedException();
        }
        #endregion

        #region DbDataReader overrides

        /// <summary>
        /// Builds a new table on each call from _names, _sizes and _types, one row per column in
        /// ordinal order. Every column is read-only, non-null and not a key, and only the column
        /// named "Name" is marked unique.
        /// </summary>
        public override DataTable GetSchemaTable()
        {
            Debug.WriteLine("MDirDataReader.GetSchemaTable", "MDirDataReader");

            DataTable sdt = new DataTable();

            sdt.Columns.Add("ColumnName", typeof(string));
            sdt.Columns.Add("ColumnSize", typeof(int));
            sdt.Columns.Add("ColumnOrdinal", typeof(int));
            sdt.Columns.Add("NumericPrecision", typeof(short));
            sdt.Columns.Add("NumericScale", typeof(short));
            sdt.Columns.Add("DataType", typeof(Type));
            sdt.Columns.Add("AllowDBNull", typeof(bool));
            sdt.Columns.Add("IsReadOnly", typeof(bool));
            sdt.Columns.Add("IsUnique", typeof(bool));
            sdt.Columns.Add("IsRowVersion", typeof(bool));
            sdt.Columns.Add("IsKey", typeof(bool));
            sdt.Columns.Add("IsAutoIncrement", typeof(bool));
            sdt.Columns.Add("IsLong", typeof(bool));

            // Runs _fieldCount times (4), so rows 0 to 3 describe Name, Size, Type and
            // CreationDate.
            for (int i = 0; i < _fieldCount; i++)
            {
                DataRow dr = sdt.NewRow();
                dr["ColumnName"] = _names[i];
                dr["ColumnSize"] = _sizes[i];
                dr["ColumnOrdinal"] = i;
                dr["NumericPrecision"] = 0;
                dr["NumericScale"] = 0;
                dr["DataType"] = _types[i];
                dr["AllowDBNull"] = false;
                dr["IsReadOnly"] = true;
                dr["IsUnique"] = false;
                dr["IsRowVersion"] = false;
                dr["IsKey"] = false;
                dr["IsAutoIncrement"] = false;
                dr["IsLong"] = false;
                if (_names[i] == "Name")
                    dr["IsUnique"] = true;
                sdt.Rows.Add(dr);
            }
            return sdt;
        }

        public override void Close()
        {
            Debug.WriteLine("MDirDataReader.Close", "MDirDataReader");
            _isClosed = true;
            // When the reader came from CommandBehavior.CloseConnection, this reaches
            // MDirConnection.Close and sets its State to Closed.
            if (_Connection != null) _Connection.Close();
        }
        /// <summary>
        /// Each listing is a single result set, so there is never a next one.
        /// </summary>
        public override bool NextResult()
        {
            Debug.WriteLine("MDirDataReader.NextResult", "MDirDataReader");
            return false;
        }
        /// <summary>
        /// Returns false if GetDirectory has not run and false once every entry has been visited;
        /// e.g. a directory with three entries gives true, true, true, false.
        /// </summary>
        public override bool Read()
        {
            Debug.WriteLine("MDirDataReader.Read", "MDirDataReader");
            if (_ie != null)
            {
                bool mn = _ie.MoveNext();
                if (mn)
                {
                    // _CurrentRow starts at -1, so after this increment it equals the enumerator's
                    // position and indexes the same entry in _fsi.
                    _CurrentRow++;
                    // Anything that is not a FileInfo is cast to DirectoryInfo, the other kind
                    // that GetFileSystemInfos returns.
                    if (_fsi[_CurrentRow] is FileInfo)
                    {
                        FileInfo fi = (FileInfo)_fsi[_CurrentRow];
                        _cols[0] = fi.Name;
                        _cols[1] = fi.Length;
                        _cols[2] = "File";
                        _cols[3] = fi.CreationTime;
                    }
                    else
                    {
                        DirectoryInfo di = (DirectoryInfo)_fsi[_CurrentRow];
                        _cols[0] = di.Name;
                        // Directories report size 0 as a long, so column 1 always holds a boxed
                        // Int64 that matches _types[1].
                        _cols[1] = 0L;
                        _cols[2] = "Directory";
                        _cols[3] = di.CreationTime;
                    }
                }
                return mn;
            }
            else return false;
        }

        public override int Depth
        {
            get
            {
                Debug.WriteLine("MDirDataReader.get_Depth", "MDirDataReader");
                return _depth;
            }
        }
        public override bool IsClosed
        {
            get 
            {
                Debug.WriteLine("MDirDataReader.get_IsClosed", "MDirDataReader");
                return _isClosed;
            }
        }
        public override int RecordsAffected
        {
            get 
            {
                Debug.WriteLine("MDirDataReader.get_RecordsAffected", "MDirDataReader");
                return _RecordsAffected;
            }
        }

        /// <summary>
        /// Each typed getter unboxes the stored value, which needs the exact boxed type. For
        /// example, GetInt64(1) and GetString(0) work, but GetInt32(1) throws InvalidCastException
        /// because the size is boxed as a long.
        /// </summary>
        public override bool GetBoolean(int i)
        {
            Debug.WriteLine("MDirDataReader.GetBoolean", "MDirDataReader");
            return (bool)_cols[i];
        }

        public override byte GetByte(int i)
        {
            Debug.WriteLine("MDirDataReader.GetByte", "MDirDataReader");
            return (byte)_cols[i];
        }

        /// <summary>
        /// Streaming bytes is not offered and throws NotSupportedException; GetChars below does the
        /// same.
        /// </summary>
        public override long GetBytes(int i, long fieldoffset, byte[] buffer, int length, int bufferoffset)
        {
            Debug.WriteLine("MDirDataReader.GetBytes", "MDirDataReader");
            NotSupported();
            return 0;
        }

        public override char GetChar(int i)
        {
            Debug.WriteLine("MDirDataReader.GetChar", "MDirDataReader");
            return (char)_cols[i];
        }

        public override long GetChars(int i, long fieldoffset, char[] buffer, int length, int bufferoffset)
        {
            Debug.WriteLine("MDirDataReader.GetChars", "MDirDataReader");
            NotSupported();
            return 0;
        }

        /// <summary>
        /// Gives the full CLR type name, e.g. "System.Int64" for column 1.
        /// </summary>
        public override string GetDataTypeName(int i)
        {
            Debug.WriteLine("MDirDataReader.GetDataTypeName", "MDirDataReader");
            return _types[i].ToString();
        }

        public override DateTime GetDateTime(int i)
        {
            Debug.WriteLine("MDirDataReader.GetDateTime", "MDirDataReader");
            return (DateTime)_cols[i];
        }


        public override decimal GetDecimal(int i)
        {
            Debug.WriteLine("MDirDataReader.GetDecimal", "MDirDataReader");
            return (decimal)_cols[i];
        }

        public override double GetDouble(int i)
        {
            Debug.WriteLine("MDirDataReader.GetDouble", "MDirDataReader");
            return (double)_cols[i];
        }

        public override Type GetFieldType(int i)
        {
            Debug.WriteLine("MDirDataReader.GetFieldType", "MDirDataReader");
            return _types[i];
        }

        public override float GetFloat(int i)
        {
            Debug.WriteLine("MDirDataReader.GetFloat", "MDirDataReader");
            return (float)_cols[i];
        }

        public override Guid GetGuid(int i)
        {
            Debug.WriteLine("MDirDataReader.GetGuid", "MDirDataReader");
            return (Guid)_cols[i];
        }

        public override short GetInt16(int i)
        {
            Debug.WriteLine("MDirDataReader.GetInt16", "MDirDataReader");
            return (short)_cols[i];
        }

        public override int GetInt32(int i)
        {
            Debug.WriteLine("MDirDataReader.GetInt32", "MDirDataReader");
            return (int)_cols[i];
        }

        public override long GetInt64(int i)
        {
            Debug.WriteLine("MDirDataReader.GetInt64", "MDirDataReader");
            return (long)_cols[i];
        }

        public override string GetName(int i)
        {
            Debug.WriteLine("MDirDataReader.GetName", "MDirDataReader");
            return _names[i];
        }

        /// <summary>
        /// Case-sensitive lookup through Array.IndexOf; an unknown name returns -1 instead of
        /// throwing.
        /// </summary>
        public override int GetOrdinal(string name)
        {
            Debug.WriteLine("MDirDataReader.GetOrdinal", "MDirDataReader");
            return Array.IndexOf(_names, name);
        }

        public override string GetString(int i)
        {
            Debug.WriteLine("MDirDataReader.GetString", "MDirDataReader");
            return (string)_cols[i];
        }

        public override object GetValue(int i)
        {
            Debug.WriteLine("MDirDataReader.GetValue", "MDirDataReader");
            return _cols[i];
        }

        /// <summary>
        /// Always copies four values, so values must hold at least four elements or
        /// IndexOutOfRangeException follows; the returned count is also four.
        /// </summary>
        public override int GetValues(object[] values)
        {
            Debug.WriteLine("MDirDataReader.GetValues", "MDirDataReader");
            for (int i = 0; i < _fieldCount; i++)
                values[i] = _cols[i];
            return (_fieldCount);
        }

        /// <summary>
        /// Read never stores DBNull in a column, so this always returns false.
        /// </summary>
        public override bool IsDBNull(int i)
        {
            Debug.WriteLine("MDirDataReader.IsDBNull", "MDirDataReader");
            return false;
        }
        #endregion

        #region DbDataReader properties

        /// <summary>
        /// Uses the entry count set by GetDirectory, which Read does not change, so it stays true
        /// after the last row of a non-empty directory has been read.
        /// </summary>
        public override bool HasRows
        {
            get
            {
                Debug.WriteLine("MDirDataReader.get_HasRows", "MDirDataReader");
                return (_RecordsAffected > 0);
            }
        }

        public override int FieldCount
        {
            get
            {
                Debug.WriteLine("MDirDataReader.get_FieldCount", "MDirDataReader");
                return _fieldCount;
            }
        }

        public override object this[string name]
        {
            get
            {
                Debug.WriteLine("MDirDataReader.get_this[string]", "MDirDataReader");
                // An unknown name gives -1, and the int indexer then throws
                // IndexOutOfRangeException.
                return this[Array.IndexOf(_names, name)];
            }
        }

        public override object this[int i]
        {
            get
            {
                Debug.WriteLine("MDirDataReader.get_this[int]", "MDirDataReader");
                return _cols[i];
            }
        }
        #endregion

        #region DbDataReader methods

        /// <summary>
        /// DbEnumerator drives this reader's own Read, so enumerating consumes the same rows that
        /// direct Read calls would.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            return (new DbEnumerator(this));
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (new DbEnumerator(this));
        }
        #endregion

        #region Internal methods and fields
        /// <summary>
        /// Treats command as a directory path and lists the files and subdirectories directly
        /// inside it; a missing directory throws. It resets the row index and the enumerator, so
        /// calling it again restarts reading from the first entry of a fresh listing.
        /// </summary>
        internal void GetDirectory(string command)
        {
            _dir = new DirectoryInfo(command);
            _fsi = _dir.GetFileSystemInfos();
            _RecordsAffected = _fsi.Length;
            _CurrentRow = -1;
            _ie = _fsi.GetEnumerator();
            _isClosed = false;
        }

        internal DirectoryInfo _dir;
        internal FileSystemInfo[] _fsi;
        /// <summary>
        /// -1 before the first Read; after that, the index of the current entry in _fsi.
        /// </summary>
        internal int _CurrentRow;
        internal IEnumerator _ie;
        #endregion

        #region local data

        private int _depth = 0; // DbDataReader.Depth
        private bool _isClosed = false; // DbDataReader.IsClosed
        private int _RecordsAffected; // DbDataReader.RecordsAffected
        /// <summary>
        /// Must match the length of _names, _types, _sizes and _cols, because loops and getters
        /// index all of them up to this count.
        /// </summary>
        private int _fieldCount = 4;
        private IDbConnection _Connection = null;

        internal string[] _names = new string[] { "Name", "Size", "Type", "CreationDate" };

        internal Type[] _types = new Type[] { typeof(string), typeof(long), typeof(string), typeof(DateTime) };

        /// <summary>
        /// Row buffer that each Read overwrites; the getters return whatever the latest Read
        /// stored, and it holds nulls before the first Read.
        /// </summary>
        internal object[] _cols = new object[4];

        /// <summary>
        /// ColumnSize values reported by GetSchemaTable, in the same order as _names.
        /// </summary>
        internal int[] _sizes = new int[] { 1024, 8, 9, 8 };

        #endregion
    }
}
