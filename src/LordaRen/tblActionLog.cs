/*
 * Maps each row of dbo.tblActionLog to a LINQ to SQL entity with 31 column properties: 16 int, 9
 * DateTime and 6 string. Each property wraps a private field that its Column attribute names as
 * Storage, so the DataContext reads and writes rows through the fields while application code goes
 * through the setters. Every setter runs the same sequence: compare with the stored value, raise
 * PropertyChanging, assign, then raise PropertyChanged with the property's name. That sequence
 * lets the DataContext's change tracker record the original state before the first edit and
 * include changed entities in SubmitChanges.
 */
using System;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
namespace LordaRen
{
    /// <summary>
    /// Maps one row of dbo.tblActionLog. Every column is NOT NULL, so DateTime fields default to
    /// DateTime.MinValue and strings to null until set; the six VarChar columns marked CanBeNull =
    /// false must hold a value before SubmitChanges.
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute(Name = "dbo.tblActionLog")]
    public class tblActionLog : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by every instance and every setter, so raising PropertyChanging allocates
        /// nothing; its empty property name tells a listener only that some property of this entity
        /// is about to change, not which one.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        /// <summary>
        /// Because the Column attribute names this field as Storage, LINQ to SQL loads query
        /// results into it directly and bypasses the setter, so reading a row from the database
        /// raises no change events.
        /// </summary>
        private int _fldlngUniqueID;

        private int _fldlngBranchUniqueID;

        private int _fldlngCustomerID;

        private int _fldlngJobID;

        private int _fldlngContactID;

        private string _fldtxtPropAction;

        private System.DateTime _flddatePropActionDate;

        private string _fldtxtJobAction;

        private System.DateTime _flddateJobActionDate;

        private int _fldintCompleted;

        private int _fldlngCompletedBy;

        private int _fldintSystemAction;

        private System.DateTime _flddateCompletedDate;

        private int _fldlngRecordEmployeeID;

        private System.DateTime _flddateRecordCreatedDate;

        private System.DateTime _flddateRecordChanged;

        private System.DateTime _flddateRecordExported;

        private System.DateTime _flddateRecordImported;

        private string _fldtxtRecordSource;

        private System.DateTime _flddateRecordArchivedDate;

        private System.DateTime _flddateRecordDeletedDate;

        private int _fldlngCreatedBy;

        private int _fldlngModifiedBy;

        private int _fldlngArchivedBy;

        private int _fldlngDeletedBy;

        private int _fldintArchived;

        private int _fldlngImportID;

        private string _fldtxtExportedBy;

        private string _fldtxtImportedBy;

        private int _fldintDeleted;

        private string _fldtxtInternalDescription;

        /// <summary>
        /// Leaves every field at its default: each int is 0, each DateTime is DateTime.MinValue and
        /// each string null, so a row inserted without further assignments stores 0 in all fifteen
        /// non-identity int columns.
        /// </summary>
        public tblActionLog()
        {
        }

        /// <summary>
        /// IsDbGenerated keeps this column out of the INSERT, and AutoSync.OnInsert copies the new
        /// identity value back into the field after SubmitChanges; for example, a new entity shows
        /// 0 here until the insert completes, then shows the value SQL Server assigned.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldlngUniqueID", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int fldlngUniqueID
        {
            get
            {
                return this._fldlngUniqueID;
            }
            set
            {
                // Assigning the value already held returns without raising either event, so
                // listeners see nothing and the change tracker is not told of a change.
                if ((this._fldlngUniqueID != value))
                {
                    // PropertyChanging has to come before the assignment: the change tracker
                    // copies the entity's original values on this notification, and raising it
                    // afterwards would record the new value as the original, leaving the column
                    // out of the UPDATE.
                    this.SendPropertyChanging();
                    this._fldlngUniqueID = value;
                    // The literal must match the property name exactly; the compiler does not
                    // check it, so renaming the property without editing this string sends
                    // listeners a name that matches no property.
                    this.SendPropertyChanged("fldlngUniqueID");
                }
            }
        }

        /// <summary>
        /// Like the other plain Int NOT NULL columns, this maps to a non-nullable int, so the
        /// database never returns null here and "not set" can only be shown by some agreed value
        /// such as 0.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldlngBranchUniqueID", DbType = "Int NOT NULL")]
        public int fldlngBranchUniqueID
        {
            get
            {
                return this._fldlngBranchUniqueID;
            }
            set
            {
                if ((this._fldlngBranchUniqueID != value))
                {
                    this.SendPropertyChanging();
                    this._fldlngBranchUniqueID = value;
                    this.SendPropertyChanged("fldlngBranchUniqueID");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldlngCustomerID", DbType = "Int NOT NULL")]
        public int fldlngCustomerID
        {
            get
            {
                return this._fldlngCustomerID;
            }
            set
            {
                if ((this._fldlngCustomerID != value))
                {
                    this.SendPropertyChanging();
                    this._fldlngCustomerID = value;
                    this.SendPropertyChanged("fldlngCustomerID");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldlngJobID", DbType = "Int NOT NULL")]
        public int fldlngJobID
        {
            get
            {
                return this._fldlngJobID;
            }
            set
            {
                if ((this._fldlngJobID != value))
                {
                    this.SendPropertyChanging();
                    this._fldlngJobID = value;
                    this.SendPropertyChanged("fldlngJobID");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldlngContactID", DbType = "Int NOT NULL")]
        public int fldlngContactID
        {
            get
            {
                return this._fldlngContactID;
            }
            set
            {
                if ((this._fldlngContactID != value))
                {
                    this.SendPropertyChanging();
                    this._fldlngContactID = value;
                    this.SendPropertyChanged("fldlngContactID");
                }
            }
        }

        /// <summary>
        /// VarChar(400) bounds the column, but the setter accepts a string of any length, so a
        /// value over 400 characters passes here unchecked and reaches the database as it is.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldtxtPropAction", DbType = "VarChar(400) NOT NULL", CanBeNull = false)]
        public string fldtxtPropAction
        {
            get
            {
                return this._fldtxtPropAction;
            }
            set
            {
                // The != here is string value equality, ordinal and case-sensitive: assigning an
                // equal string from another source raises nothing, while changing "Open" to "open"
                // raises both events. Null and an empty string count as different.
                if ((this._fldtxtPropAction != value))
                {
                    this.SendPropertyChanging();
                    this._fldtxtPropAction = value;
                    this.SendPropertyChanged("fldtxtPropAction");
                }
            }
        }

        /// <summary>
        /// SQL Server datetime cannot hold DateTime.MinValue, because its range begins many
        /// centuries later, so this and every other DateTime property must be given a storable
        /// value before an insert, or SubmitChanges fails converting it.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_flddatePropActionDate", DbType = "DateTime NOT NULL")]
        public System.DateTime flddatePropActionDate
        {
            get
            {
                return this._flddatePropActionDate;
            }
            set
            {
                // DateTime != compares Ticks alone and ignores Kind: replacing 10:00 Local with
                // 10:00 Utc counts as equal, raises no events and leaves the field holding the
                // Local value, even though the two name different instants.
                if ((this._flddatePropActionDate != value))
                {
                    this.SendPropertyChanging();
                    this._flddatePropActionDate = value;
                    this.SendPropertyChanged("flddatePropActionDate");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldtxtJobAction", DbType = "VarChar(400) NOT NULL", CanBeNull = false)]
        public string fldtxtJobAction
        {
            get
            {
                return this._fldtxtJobAction;
            }
            set
            {
                if ((this._fldtxtJobAction != value))
                {
                    this.SendPropertyChanging();
                    this._fldtxtJobAction = value;
                    this.SendPropertyChanged("fldtxtJobAction");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_flddateJobActionDate", DbType = "DateTime NOT NULL")]
        public System.DateTime flddateJobActionDate
        {
            get
            {
                return this._flddateJobActionDate;
            }
            set
            {
                if ((this._flddateJobActionDate != value))
                {
                    this.SendPropertyChanging();
                    this._flddateJobActionDate = value;
                    this.SendPropertyChanged("flddateJobActionDate");
                }
            }
        }

        /// <summary>
        /// Any int is accepted; nothing here limits fldintCompleted to particular values or ties it
        /// to fldlngCompletedBy or flddateCompletedDate, so callers set all three themselves.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldintCompleted", DbType = "Int NOT NULL")]
        public int fldintCompleted
        {
            get
            {
                return this._fldintCompleted;
            }
            set
            {
                if ((this._fldintCompleted != value))
                {
                    this.SendPropertyChanging();
                    this._fldintCompleted = value;
                    this.SendPropertyChanged("fldintCompleted");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldlngCompletedBy", DbType = "Int NOT NULL")]
        public int fldlngCompletedBy
        {
            get
            {
                return this._fldlngCompletedBy;
            }
            set
            {
                if ((this._fldlngCompletedBy != value))
                {
                    this.SendPropertyChanging();
                    this._fldlngCompletedBy = value;
                    this.SendPropertyChanged("fldlngCompletedBy");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldintSystemAction", DbType = "Int NOT NULL")]
        public int fldintSystemAction
        {
            get
            {
                return this._fldintSystemAction;
            }
            set
            {
                if ((this._fldintSystemAction != value))
                {
                    this.SendPropertyChanging();
                    this._fldintSystemAction = value;
                    this.SendPropertyChanged("fldintSystemAction");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_flddateCompletedDate", DbType = "DateTime NOT NULL")]
        public System.DateTime flddateCompletedDate
        {
            get
            {
                return this._flddateCompletedDate;
            }
            set
            {
                if ((this._flddateCompletedDate != value))
                {
                    this.SendPropertyChanging();
                    this._flddateCompletedDate = value;
                    this.SendPropertyChanged("flddateCompletedDate");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldlngRecordEmployeeID", DbType = "Int NOT NULL")]
        public int fldlngRecordEmployeeID
        {
            get
            {
                return this._fldlngRecordEmployeeID;
            }
            set
            {
                if ((this._fldlngRecordEmployeeID != value))
                {
                    this.SendPropertyChanging();
                    this._fldlngRecordEmployeeID = value;
                    this.SendPropertyChanged("fldlngRecordEmployeeID");
                }
            }
        }

        /// <summary>
        /// No code in the entity stamps flddateRecordCreatedDate or flddateRecordChanged; both stay
        /// DateTime.MinValue until the caller assigns them, and editing another column does not
        /// refresh flddateRecordChanged.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_flddateRecordCreatedDate", DbType = "DateTime NOT NULL")]
        public System.DateTime flddateRecordCreatedDate
        {
            get
            {
                return this._flddateRecordCreatedDate;
            }
            set
            {
                if ((this._flddateRecordCreatedDate != value))
                {
                    this.SendPropertyChanging();
                    this._flddateRecordCreatedDate = value;
                    this.SendPropertyChanged("flddateRecordCreatedDate");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_flddateRecordChanged", DbType = "DateTime NOT NULL")]
        public System.DateTime flddateRecordChanged
        {
            get
            {
                return this._flddateRecordChanged;
            }
            set
            {
                if ((this._flddateRecordChanged != value))
                {
                    this.SendPropertyChanging();
                    this._flddateRecordChanged = value;
                    this.SendPropertyChanged("flddateRecordChanged");
                }
            }
        }

        /// <summary>
        /// flddateRecordExported and flddateRecordImported are NOT NULL as well, so a row never
        /// exported or imported still needs a storable date in each; the class supplies none.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_flddateRecordExported", DbType = "DateTime NOT NULL")]
        public System.DateTime flddateRecordExported
        {
            get
            {
                return this._flddateRecordExported;
            }
            set
            {
                if ((this._flddateRecordExported != value))
                {
                    this.SendPropertyChanging();
                    this._flddateRecordExported = value;
                    this.SendPropertyChanged("flddateRecordExported");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_flddateRecordImported", DbType = "DateTime NOT NULL")]
        public System.DateTime flddateRecordImported
        {
            get
            {
                return this._flddateRecordImported;
            }
            set
            {
                if ((this._flddateRecordImported != value))
                {
                    this.SendPropertyChanging();
                    this._flddateRecordImported = value;
                    this.SendPropertyChanged("flddateRecordImported");
                }
            }
        }

        /// <summary>
        /// This column is VarChar(50), an eighth of the 400 used by the other text columns; the
        /// setter checks no length, so a 60-character source string, for example, passes here and
        /// reaches the database unchanged.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldtxtRecordSource", DbType = "VarChar(50) NOT NULL", CanBeNull = false)]
        public string fldtxtRecordSource
        {
            get
            {
                return this._fldtxtRecordSource;
            }
            set
            {
                if ((this._fldtxtRecordSource != value))
                {
                    this.SendPropertyChanging();
                    this._fldtxtRecordSource = value;
                    this.SendPropertyChanged("fldtxtRecordSource");
                }
            }
        }

        /// <summary>
        /// Archiving state spreads over fldintArchived, flddateRecordArchivedDate and
        /// fldlngArchivedBy, and deletion over fldintDeleted, flddateRecordDeletedDate and
        /// fldlngDeletedBy; the entity keeps no link between them, and setting these fields only
        /// updates columns and never removes the row.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_flddateRecordArchivedDate", DbType = "DateTime NOT NULL")]
        public System.DateTime flddateRecordArchivedDate
        {
            get
            {
                return this._flddateRecordArchivedDate;
            }
            set
            {
                if ((this._flddateRecordArchivedDate != value))
                {
                    this.SendPropertyChanging();
                    this._flddateRecordArchivedDate = value;
                    this.SendPropertyChanged("flddateRecordArchivedDate");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_flddateRecordDeletedDate", DbType = "DateTime NOT NULL")]
        public System.DateTime flddateRecordDeletedDate
        {
            get
            {
                return this._flddateRecordDeletedDate;
            }
            set
            {
                if ((this._flddateRecordDeletedDate != value))
                {
                    this.SendPropertyChanging();
                    this._flddateRecordDeletedDate = value;
                    this.SendPropertyChanged("flddateRecordDeletedDate");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldlngCreatedBy", DbType = "Int NOT NULL")]
        public int fldlngCreatedBy
        {
            get
            {
                return this._fldlngCreatedBy;
            }
            set
            {
                if ((this._fldlngCreatedBy != value))
                {
                    this.SendPropertyChanging();
                    this._fldlngCreatedBy = value;
                    this.SendPropertyChanged("fldlngCreatedBy");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldlngModifiedBy", DbType = "Int NOT NULL")]
        public int fldlngModifiedBy
        {
            get
            {
                return this._fldlngModifiedBy;
            }
            set
            {
                if ((this._fldlngModifiedBy != value))
                {
                    this.SendPropertyChanging();
                    this._fldlngModifiedBy = value;
                    this.SendPropertyChanged("fldlngModifiedBy");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldlngArchivedBy", DbType = "Int NOT NULL")]
        public int fldlngArchivedBy
        {
            get
            {
                return this._fldlngArchivedBy;
            }
            set
            {
                if ((this._fldlngArchivedBy != value))
                {
                    this.SendPropertyChanging();
                    this._fldlngArchivedBy = value;
                    this.SendPropertyChanged("fldlngArchivedBy");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldlngDeletedBy", DbType = "Int NOT NULL")]
        public int fldlngDeletedBy
        {
            get
            {
                return this._fldlngDeletedBy;
            }
            set
            {
                if ((this._fldlngDeletedBy != value))
                {
                    this.SendPropertyChanging();
                    this._fldlngDeletedBy = value;
                    this.SendPropertyChanged("fldlngDeletedBy");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldintArchived", DbType = "Int NOT NULL")]
        public int fldintArchived
        {
            get
            {
                return this._fldintArchived;
            }
            set
            {
                if ((this._fldintArchived != value))
                {
                    this.SendPropertyChanging();
                    this._fldintArchived = value;
                    this.SendPropertyChanged("fldintArchived");
                }
            }
        }

        /// <summary>
        /// fldlngImportID is an ordinary Int NOT NULL column with no Association attribute, so LINQ
        /// to SQL builds no navigation property or join from it; the same holds for the other lng
        /// id columns in this class.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldlngImportID", DbType = "Int NOT NULL")]
        public int fldlngImportID
        {
            get
            {
                return this._fldlngImportID;
            }
            set
            {
                if ((this._fldlngImportID != value))
                {
                    this.SendPropertyChanging();
                    this._fldlngImportID = value;
                    this.SendPropertyChanged("fldlngImportID");
                }
            }
        }

        /// <summary>
        /// Unlike the int "By" columns such as fldlngCreatedBy, this one and fldtxtImportedBy are
        /// VarChar(400) text, so code filling them cannot assign the same int values without
        /// converting them first.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldtxtExportedBy", DbType = "VarChar(400) NOT NULL", CanBeNull = false)]
        public string fldtxtExportedBy
        {
            get
            {
                return this._fldtxtExportedBy;
            }
            set
            {
                if ((this._fldtxtExportedBy != value))
                {
                    this.SendPropertyChanging();
                    this._fldtxtExportedBy = value;
                    this.SendPropertyChanged("fldtxtExportedBy");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldtxtImportedBy", DbType = "VarChar(400) NOT NULL", CanBeNull = false)]
        public string fldtxtImportedBy
        {
            get
            {
                return this._fldtxtImportedBy;
            }
            set
            {
                if ((this._fldtxtImportedBy != value))
                {
                    this.SendPropertyChanging();
                    this._fldtxtImportedBy = value;
                    this.SendPropertyChanged("fldtxtImportedBy");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldintDeleted", DbType = "Int NOT NULL")]
        public int fldintDeleted
        {
            get
            {
                return this._fldintDeleted;
            }
            set
            {
                if ((this._fldintDeleted != value))
                {
                    this.SendPropertyChanging();
                    this._fldintDeleted = value;
                    this.SendPropertyChanged("fldintDeleted");
                }
            }
        }

        /// <summary>
        /// This is the last mapped column; adding a column means a new field, a Column attribute
        /// naming it as Storage, and a setter in the same compare, notify, assign, notify pattern.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_fldtxtInternalDescription", DbType = "VarChar(400) NOT NULL", CanBeNull = false)]
        public string fldtxtInternalDescription
        {
            get
            {
                return this._fldtxtInternalDescription;
            }
            set
            {
                if ((this._fldtxtInternalDescription != value))
                {
                    this.SendPropertyChanging();
                    this._fldtxtInternalDescription = value;
                    this.SendPropertyChanged("fldtxtInternalDescription");
                }
            }
        }

        /// <summary>
        /// The DataContext subscribes to this event when it starts tracking an instance; every
        /// listener receives the same shared args with the empty name.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Raised after each actual change with the property's name, for listeners such as data
        /// binding.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual so a subclass can add behaviour around the notification; an override that skips
        /// this base call stops the change tracker from capturing original values.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            // With no subscriber, for example on an entity never attached to a DataContext, this
            // check turns the call into a no-op.
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                // Unlike SendPropertyChanging, this allocates fresh args on each call because each
                // one carries a different property name.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
#pragma warning restore 1591
