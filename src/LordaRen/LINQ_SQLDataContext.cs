/*
 * Exposes a LINQ to SQL context for the database mapped as PELICAN11, with a typed table property
 * each for tblActionLog and tblMailAddr. Rows map through attributes on those entity types, and
 * the constructors only choose where the connection comes from.
 */
#pragma warning disable 1591

namespace LordaRen
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;

	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="PELICAN11")]
	public class LINQ_SQLDataContext : System.Data.Linq.DataContext
	{
		
		/// <summary>
		/// Shared by every instance made through a constructor that takes no mapping source; it
		/// reads the mapping from the attributes on the entity classes.
		/// </summary>
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
        
        /// <summary>
        /// Takes its connection string from the application settings value
        /// PELICAN11ConnectionString.
        /// </summary>
        public LINQ_SQLDataContext() : 
                base(global::TelreZo.Properties.Settings.Default.PELICAN11ConnectionString, mappingSource)
        {
        }
        
        public LINQ_SQLDataContext(string connection) : 
                base(connection, mappingSource)
        {
        }
        
        public LINQ_SQLDataContext(System.Data.IDbConnection connection) : 
                base(connection, mappingSource)
        {
        }
        
        public LINQ_SQLDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
                base(connection, mappingSource)
        {
        }
        
        public LINQ_SQLDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
                base(connection, mappingSource)
        {
        }

        /// <summary>
        /// GetTable returns this context's table for the entity type, so rows queued on it are sent
        /// by SubmitChanges on the same context.
        /// </summary>
        public System.Data.Linq.Table<tblActionLog> tblActionLogs
        {
            get
            {
                return this.GetTable<tblActionLog>();
            }
        }

        public System.Data.Linq.Table<tblMailAddr> tblMailAddrs
        {
            get
            {
                return this.GetTable<tblMailAddr>();
            }
        }
        
    }
}
#pragma warning restore 1591
