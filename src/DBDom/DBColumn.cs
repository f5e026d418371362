using System;
using System.Collections.Generic;

namespace DatabaseAssessmentTool.DBDom
{
    /// <summary>
    //  Models a column within a database table.
    /// </summary>
    public class DBColumn :
        DBElement
    {
        #region Fields

        private string _name;
        private long _columnID;
        private DBTable _table;
        private DBColumnType _dataType;
        private int _size;
        private bool _isIdentity;
        private bool _isNullable;
        /// <summary>
        /// Stays null unless set, so readers must allow for columns without a foreign key.
        /// </summary>
        private DBKeyReference _foreignKey;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the DBColumn.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets the column's database ID, unique across a database instance.
        /// </summary>
        public long ID
        {
            get { return _columnID; }
            set { _columnID = value; }
        }

        /// <summary>
        /// Gets or sets the column's parent table.
        /// </summary>
        public DBTable Table
        {
            get { return _table; }
            set { _table = value; }
        }

        /// <summary>
        /// Gets or sets the type information of the column.
        /// </summary>
        public DBColumnType DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }

        /// <summary>
        /// Gets or sets the size of the data held by the column.  This is not the number of
        //  bytes, but format dependent.  String types return their maximum length, while
        //  decimal types return the precision.
        /// </summary>
        public int Size
        {
            get { return _size; }
            set { _size = value; }
        }

        /// <summary>
        /// Gets or sets whether the database backs this column with a counting generator.
        /// </summary>
        public bool IsIdentity
        {
            get { return _isIdentity; }
            set { _isIdentity = value; }
        }

        /// <summary>
        /// Gets or sets whether this column can accept DBNull values.
        /// </summary>
        public bool IsNullable
        {
            get { return _isNullable; }
            set { _isNullable = value; }
        }

        /// <summary>
        /// Gets or sets the foreign key referenced by this column.
        /// </summary>
        public DBKeyReference ForeignKey
        {
            get { return _foreignKey; }
            set { _foreignKey = value; }
        }

        /// <summary>
        /// Gets the dictionary of values extracted 
        /// </summary>
        public Dictionary<string, long> SampleValues
        {
            // The dictionary is created with the column and never replaced, so callers fill it in
            // place.
            get { return _sampleValues; }
        }

        #endregion

        #region Methods

        /// <summary>
        //  Returns a string representing the column's fully-qualified name.
        /// </summary>
        /// <returns>The fully-qualified name of the column.</returns>
        public override string ToString()
        {
            // Without a parent table only the bare, unbracketed name is returned. With one, the
            // table's own text is followed by the bracketed name, such as the table text then
            // .[Price].
            if (_table == null)
                return _name;
            return string.Format("{0}.[{1}]", _table.ToString(), _name);
        }

        /// <summary>
        /// Determines whether two DBColumnss are equal.
        /// </summary>
        /// <param name="a">The first value.</param>
        /// <param name="b">The second value.</param>
        /// <returns><b>True</b> if they are equal, <b>false</b> otherwise.</returns>
        public static bool operator ==(DBColumn a, DBColumn b)
        {
            // Two nulls compare equal, and a null and a non-null never do. The casts to object
            // keep this check from calling the operator recursively.
            if ((object)a == null || (object)b == null)
            {
                // this handle's null reference, if both are null, this matches, also true
                return ((object)a == null && (object)b == null);
            }
            // Columns match when their Table values compare equal and their names are identical,
            // case-sensitively. ID, type, size and the other settings are ignored.
            return ((a.Table == b.Table) && (a.Name == b.Name));
        }

        /// <summary>
        /// Determines whether two DBColumnSs are <b>not</b> equal.
        /// </summary>
        /// <param name="a">The left-hand side of the operator.</param>
        /// <param name="b">The right-hand side of the operator.</param>
        /// <returns><b>True</b> if they are <b>not</b> equal, <b>false</b> if they are.</returns>
        public static bool operator !=(DBColumn a, DBColumn b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Returns if another object is equal to this column.
        /// </summary>
        /// <param name="obj">The object to compare to.</param>
        /// <returns><b>True</b> if they are equal, <b>false</b> otherwise.</returns>
        public override bool Equals(object obj)
        {
            return this == (obj as DBColumn);
        }
        
        /// <summary>
        /// Calculates a hash code.
        /// </summary>
        /// <returns>A hash code for the object.</returns>
        public override int GetHashCode()
        {
            // Hashes the qualified text, built from the same Table and Name the equality test
            // uses. Changing Name or Table while the column is a key in a dictionary or set leaves
            // it unfindable.
            return ToString().GetHashCode();
        }

        #endregion

        // sample values for purposes of naming validation
        private Dictionary<string, long> _sampleValues = new Dictionary<string, long>();
    }
}
