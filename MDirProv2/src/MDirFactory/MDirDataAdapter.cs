/*
 * Adapter that fills DataSets with a directory listing by running its SelectCommand, an
 * MDirCommand, through the base DbDataAdapter. Row update events are not supported: building their
 * event arguments throws, and the overridden event handlers only log.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;

namespace RENRITIA.MDirProv2
{
    public class MDirDataAdapter : DbDataAdapter
    {
        public MDirDataAdapter()
        {
            Debug.WriteLine("MDirDataAdapter.constructor", "MDirDataAdapter");
        }

        public MDirDataAdapter(MDirCommand cmd)
        {
            Debug.WriteLine("MDirDataAdapter.constructor(cmd)", "MDirDataAdapter");
            // SelectCommand is the command that Fill executes to read rows.
            SelectCommand = cmd;
        }

        public MDirDataAdapter(string strCommand, MDirConnection conn)
        {
            Debug.WriteLine("MDirDataAdapter.constructor(string, conn)", "MDirDataAdapter");
            // Same as passing new MDirCommand(strCommand, conn) to the previous constructor.
            SelectCommand = new MDirCommand(strCommand, conn);
        }

        #region Helper methods

        private void NotSupported()
        {
            throw new NotSupportedException();
        }

        private void NotImpl()
        {
            throw new NotImplementedException();
        }
        #endregion

        #region DbDataAdapter methods

        /// <summary>
        /// Throws NotSupportedException, so any update path that needs these event arguments fails
        /// here; the same holds for CreateRowUpdatingEvent below.
        /// </summary>
        protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
        {
            Debug.WriteLine("MDirDataReader.CreateRowUpdatedEvent", "MDirDataAdapter");
            NotSupported();
            return null;
        }

        protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
        {
            Debug.WriteLine("MDirDataAdapter.CreateRowUpdatingEvent", "MDirDataAdapter");
            NotSupported();
            return null;
        }

        /// <summary>
        /// Only logs and does not call the base handler; OnRowUpdating below does the same.
        /// </summary>
        protected override void OnRowUpdated(RowUpdatedEventArgs args)
        {
            Debug.WriteLine("MDirDataAdapter.OnRowUpdated", "MDirDataAdapter");
        }

        protected override void OnRowUpdating(RowUpdatingEventArgs args)
        {
            Debug.WriteLine("MDirDataAdapter.get_OnRowUpdating", "MDirDataAdapter");
        }
        #endregion
    }
}
