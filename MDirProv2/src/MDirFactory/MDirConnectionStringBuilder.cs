/*
 * Connection string builder that exposes a DataSource value kept in its own field, not in the base
 * key/value store.
 */
using System.Data.Common;
using System.Collections.Generic;

namespace RENRITIA.MDirProv2
{
    public class MDirConnectionStringBuilder:DbConnectionStringBuilder
    {
        public string DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        private static readonly Dictionary<string, Keywords> _keywords;
        private string _dataSource = "";

        private enum Keywords { DataSource };
    }
}
