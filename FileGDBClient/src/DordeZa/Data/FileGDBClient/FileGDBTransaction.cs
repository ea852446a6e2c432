/*
 * Implements IDbTransaction as a holder that returns the connection and isolation level it was
 * built with. It performs no transactional work, because both Commit and Rollback throw. Only code
 * in this assembly can create instances.
 */
using System;
using System.Data;
using System.Data.Common;
namespace DordeZa.Data.FileGDBClient
{
    public class FileGDBTransaction  : MarshalByRefObject, System.Data.IDbTransaction
    {

        IsolationLevel m_isolationLevel;

        IDbConnection m_pConn;

        private void ReleaseManaged()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseManaged();
            }
        }

        
        #region IDbTransaction 成员

        public virtual System.Data.IDbConnection Connection
        {
            get { return m_pConn; }
        }

        public virtual IsolationLevel IsolationLevel
        {
            get { return m_isolationLevel; }
        }
        #endregion
        /// <summary>
        /// Throws on every call, so no changes can be undone through this object.
        /// </summary>
        public void Rollback()
        {
            throw new Exception("Not supported");
        }
        public void Commit()
        {
            throw new Exception("Not supported");
        }
        #region IDisposable 成员

        /// <summary>
        /// Runs the managed-release path and then skips finalization for this object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion


        /// <summary>
        /// Neither argument is checked, so a null connection is stored and later returned by
        /// Connection.
        /// </summary>
        internal FileGDBTransaction(IDbConnection pConn, IsolationLevel isolationLevel)
        {
            m_isolationLevel = isolationLevel;
            m_pConn = pConn;
            
        }

    }
}
