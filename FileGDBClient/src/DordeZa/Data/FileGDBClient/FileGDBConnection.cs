using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Collections;
using System.Transactions;
using System.Diagnostics;
using System.Runtime.InteropServices;
namespace DordeZa.Data.FileGDBClient
{

    [ToolboxBitmap(@"D:\BackupFromWorkstation\dotnet_stuff\Research\TorbeTo\DotNetProviders\FileGDBClient\FileGDBConnection.bmp")]
    sealed public class FileGDBConnection : DbConnection, System.ICloneable, IGeodatabase
    {

        //set the supported types
        static Dictionary<string, Type> m_types = new Dictionary<string, Type>() 
        {   {"Geometric Network", typeof(Proxies.DEGeometricNetwork) }, 
            {"Raster Catalog", typeof(Proxies.DERasterCatalog) },
            {"Representation Class", typeof(Proxies.DERepresentationClass) },
            {"Table", typeof(Proxies.DETable) },
            {"Dataset", typeof(Proxies.DEDataset) },
            {"Network Dataset", typeof(Proxies.DENetworkDataset) },
            {"Workspace", typeof(Proxies.DEWorkspace) },
            {"Feature Class", typeof(Proxies.DEFeatureClass) },
            {"Feature Dataset", typeof(Proxies.DEFeatureDataset) },
            {"Relationship Class", typeof(Proxies.DERelationshipClass) }
        };

        unsafe FileGDBAPI.Geodatabase* m_pWorkspace;

        //member variables
        int m_connectionTimeout = 0;
        string m_pDatabase;
        string m_pConnectionString;
        string m_pServerVersion;
        ConnectionState m_state;
        IContainer m_pContainer;
        string m_pDataSource;
        ISite m_pSite;
        bool m_dispose = false;

        public FileGDBConnection(string pConnection)
            : base()
        {
            m_state = ConnectionState.Closed;
            // Going through the property setter parses the string right away, so a malformed
            // connection string throws from the constructor.
            ConnectionString = pConnection;
        }

        public unsafe FileGDBConnection()
            : base()
        {
            m_pWorkspace = null;
            m_state = ConnectionState.Closed;
        }
        /// <summary>
        /// connection string is the concatenation of one or more parameter value pairs
        /// </summary>
        [DescriptionAttribute("Information used to connect to a FileGDB data source, such as 'WorkspaceType = esriLocalDatabaseWorkspace;Database=d:\\data\\checkout_output.mdb'")]
        public override string ConnectionString
        {
            get
            {
                return m_pConnectionString;
            }
            set
            {
                m_pConnectionString = value;
                ConnectionParser pParser = new ConnectionParser(m_pConnectionString);
                IEnumerator pEnum = pParser.Parse();
                if (pEnum == null)
                {
                    throw new Exception();
                }
                // A fresh ArrayList enumerator is already before the first element, so Reset only
                // restarts it and changes nothing here.
                pEnum.Reset();
                // Only DATABASE is taken from the string, matched without regard to case; other
                // keys are parsed and then ignored. When the key repeats, the last value wins.
                string[] names = { "DATABASE" };

                while (pEnum.MoveNext())
                {
                    ConnParameter pParam = (ConnParameter)pEnum.Current;
                    for (int i = 0; i < names.Length; i++)
                    {
                        if (string.Compare(pParam.m_pParam, names[i], true) == 0)
                        {
                            m_pDatabase = pParam.m_pValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// this is the same as the workspace path
        /// </summary>
        public override string DataSource
        {
            get
            {
                return m_pDataSource;
            }
        }

        /// <summary>
        /// returns the version string for the geodatabase
        /// </summary>
        public override string ServerVersion
        {
            get
            {
                return m_pServerVersion;
            }
        }

        public override int ConnectionTimeout
        {
            get
            {
                return m_connectionTimeout;
            }
        }

        /// <summary>
        /// gets the database that the current workspace points to
        /// </summary>
        public override string Database
        {
            get
            {
                return m_pDatabase;
            }
        }

        /// <summary>
        /// returns the state of the connection
        /// </summary>
        public override ConnectionState State
        {
            get
            {
                return m_state;
            }
        }

        /// <summary>
        /// creates a single value command
        /// </summary>
        /// <returns></returns>
        protected sealed override DbCommand CreateDbCommand()
        {
            return new FileGDBCommand(null, this);
        }

        /// <summary>
        /// begins a transaction with a given isolation level
        /// </summary>
        /// <param name="iso">Specifies the isolation level for the transaction.</param>
        /// <returns>Not Supported</returns>
        protected sealed override DbTransaction BeginDbTransaction(System.Data.IsolationLevel iso)
        {
            throw new Exception("Not Implemented");
        }

        /// <summary>
        /// begins a transaction with the default isolation level
        /// </summary>
        /// <returns>not supported</returns>
        public DbTransaction BeginDbTransaction()
        {
            throw new Exception("Not supported");
        }

        /// <summary>
        /// Changes the current database for an open Connection object.
        /// </summary>
        /// <param name="newdb">The name of the new database.</param>
        /// <returns>Not Supported</returns>
        public sealed override void ChangeDatabase(string newdb)
        {
            Debug.WriteLine("FileGDBConnection::ChangeDatabase");
            NotSupported();
        }

        /// <summary>
        /// Closes the current database for an open Connection object.
        /// </summary>
        public sealed override unsafe void Close()
        {
            // A second Close returns early, so CloseWorkspace is called at most once for each
            // opened workspace.
            if (m_state == ConnectionState.Closed)
            {
                //already closed!
                return;
            }
            // The state is set to Closed before the native workspace is released, so the
            // connection reads as closed even if CloseWorkspace throws.
            m_state = ConnectionState.Closed;
            if (m_pWorkspace != null)
            {
                FileGDBGlue.CloseWorkspace(m_pWorkspace);
                // The pointer is cleared so that GetWorkspacePtr no longer hands out a released
                // workspace.
                m_pWorkspace = null;
            }
            return;
        }

        /// <summary>
        /// Opens the geodatabase named by the Database key; a missing one raises FileGDBException
        /// with the API's error code.
        /// </summary>
        public sealed override unsafe void Open()
        {
            if (m_state == ConnectionState.Open)
            {
                return;
            }
            FileGDBAPI.Geodatabase* pWorkspace;
            FileGDBGlue.Check(FileGDBAPI.GeodatabaseManagement.OpenGeodatabase(m_pDatabase, out pWorkspace));
            m_pWorkspace = pWorkspace;
            m_pDataSource = m_pDatabase;
            m_state = ConnectionState.Open;
        }

        /// <summary>
        /// Creates a geodatabase at the path and returns an open connection to it.
        /// </summary>
        public static unsafe FileGDBConnection CreateGeodatabase(string path)
        {
            FileGDBAPI.Geodatabase* pWorkspace;
            FileGDBGlue.Check(FileGDBAPI.GeodatabaseManagement.CreateGeodatabase(path, out pWorkspace));
            FileGDBConnection connection = new FileGDBConnection("Database=" + path);
            connection.m_pWorkspace = pWorkspace;
            connection.m_pDataSource = path;
            connection.m_state = ConnectionState.Open;
            return connection;
        }

        public static void DeleteGeodatabase(string path)
        {
            FileGDBGlue.Check(FileGDBAPI.GeodatabaseManagement.DeleteGeodatabase(path));
        }

        /// <summary>
        /// Creates a table or feature class from its XML definition; parentPath is "" for the root
        /// or the path of a feature dataset such as "\Transit".
        /// </summary>
        public unsafe void CreateTable(string tableDefinition, string parentPath)
        {
            FileGDBAPI.Table* pTable;
            FileGDBGlue.Check(m_pWorkspace->CreateTable(tableDefinition, parentPath, out pTable));
            FileGDBGlue.ReleaseTable(m_pWorkspace, pTable);
        }

        public unsafe void CreateFeatureDataset(string featureDatasetDefinition)
        {
            FileGDBGlue.Check(m_pWorkspace->CreateFeatureDataset(featureDatasetDefinition));
        }

        public unsafe Proxies.DEDataset GetDatasetDefinition(string path, string datasetType)
        {
            string definition;
            FileGDBGlue.Check(m_pWorkspace->GetDatasetDefinition(path, datasetType, out definition));
            return (Proxies.DEDataset)GdbInterop.FromXml(definition, m_types[datasetType], "DataElement");
        }

        public unsafe void CreateDomain(Proxies.Domain domain)
        {
            FileGDBGlue.Check(m_pWorkspace->CreateDomain(GdbInterop.ToXml(domain, typeof(Proxies.Domain), "Domain")));
        }

        /// <summary>
        /// Replaces the stored definition of the domain with the whole one given.
        /// </summary>
        public unsafe void AlterDomain(Proxies.Domain domain)
        {
            FileGDBGlue.Check(m_pWorkspace->AlterDomain(GdbInterop.ToXml(domain, typeof(Proxies.Domain), "Domain")));
        }

        public unsafe void DeleteDomain(string domainName)
        {
            FileGDBGlue.Check(m_pWorkspace->DeleteDomain(domainName));
        }

        /// <summary>
        /// The stored domain as a CodedValueDomain or RangeDomain; a missing one raises
        /// FileGDBException.
        /// </summary>
        public unsafe Proxies.Domain GetDomainDefinition(string domainName)
        {
            string definition;
            FileGDBGlue.Check(m_pWorkspace->GetDomainDefinition(domainName, out definition));
            return (Proxies.Domain)GdbInterop.FromXml(definition, typeof(Proxies.Domain), "Domain");
        }

        /// <summary>
        /// used to communicate with remote services by wrapping an object reference.
        /// </summary>
        /// <param name="pType"></param>
        /// <returns></returns>
        public sealed override System.Runtime.Remoting.ObjRef CreateObjRef(System.Type pType)
        {
            return null;
        }


        public void EnlistDistributedTransaction(Transaction distributedTransaction)
        {
            throw new Exception("Not Impl");
        }
        /// <summary>
        /// clone the connection
        /// </summary>
        /// <returns>new connection object</returns>
        public object Clone()
        {
            FileGDBConnection pClone = new FileGDBConnection();
            // Setting the string through the property reparses it, so the clone gets its own
            // Database value. The native workspace pointer is not copied: a clone of an open
            // connection opens its own workspace.
            pClone.ConnectionString = this.m_pConnectionString;
            if (this.m_state == ConnectionState.Open)
            {
                pClone.Open();
            }
            pClone.m_pContainer = this.m_pContainer;
            pClone.m_pSite = this.m_pSite;
            return pClone;
        }

        /// <summary>
        /// get the unmanaged pointer from the workspace
        /// \return a pointer to the geodatabase
        /// </summary>
        public unsafe IntPtr GetWorkspacePtr()
        {
            // This returns the raw native pointer; it is IntPtr.Zero while the connection is
            // closed or has never been opened.
            return (IntPtr)m_pWorkspace;
        }

        private void NotSupported()
        {
            throw new System.NotSupportedException();
        }
        private void NotImpl()
        {
            throw new System.NotImplementedException();
        }


        /// <summary>
        /// This attribute lets corrupted-state exceptions thrown during native cleanup reach this
        /// method's finally block.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptionsAttribute()]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool b)
        {
            if (b)
            {
                //managed cleanup
                try
                {
                    // The finally block makes sure the base class is disposed even if managed
                    // cleanup throws.
                    DisposeManaged();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void DisposeManaged()
        {
            Close();
        }
    }
}
