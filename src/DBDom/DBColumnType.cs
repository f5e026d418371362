/*
 * Describes a SQL Server column type by its lowercase name, size and scale, and maps the name onto
 * a broad category that has a readable description. A static constructor fills the two lookup
 * tables once. GetType is the only way to build an instance: it trims and lowercases the name and
 * drops a size or scale the type does not use, so equality, hashing and GetTypeString all work on
 * the same reduced values. SetSize builds a new instance through GetType, and no member changes an
 * instance after it is constructed.
 */
using System;
using System.Collections.Generic;

namespace DatabaseAssessmentTool.DBDom
{
    /// <summary>
    /// A SQL Server column type: its name, and the size and scale of the types that take them.
    /// Two types of the same name, size and scale are equal.
    /// </summary>
    public class DBColumnType
    {
        /// <summary>
        /// TypeName maps a type name to one of these categories; Unknown covers any name missing
        /// from the table.
        /// </summary>
        public enum DBTypeName
        {
            Unknown,
            Boolean,
            Integer,
            Decimal,
            Float,
            DateTime,
            String,
            Guid,
            Binary
        }

        /// <summary>
        /// Maps each lowercase T-SQL type name to its category. TypeName falls back to Unknown for
        /// a name that is not in this table.
        /// </summary>
        private static Dictionary<string, DBTypeName> _typeNames = new Dictionary<string, DBTypeName>();
        /// <summary>
        /// Holds one description per category, Unknown included, so the lookup in FriendlyName
        /// finds every value that TypeName can return.
        /// </summary>
        private static Dictionary<DBTypeName, string> _descriptions = new Dictionary<DBTypeName, string>();

        static DBColumnType()
        {
            AddTypes(DBTypeName.Boolean, "True or false", "bit");
            AddTypes(DBTypeName.Integer, "Whole number", "tinyint", "smallint", "int", "bigint");
            AddTypes(DBTypeName.Decimal, "Decimal number", "decimal", "numeric", "money", "smallmoney");
            AddTypes(DBTypeName.Float, "Floating point number", "float", "real");
            AddTypes(DBTypeName.DateTime, "Date and time", "datetime", "smalldatetime", "date", "time", "datetime2", "datetimeoffset");
            AddTypes(DBTypeName.String, "Text", "char", "varchar", "nchar", "nvarchar", "text", "ntext");
            AddTypes(DBTypeName.Guid, "Unique identifier", "uniqueidentifier");
            AddTypes(DBTypeName.Binary, "Binary data", "binary", "varbinary", "image");
            _descriptions.Add(DBTypeName.Unknown, "Other");
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so a type name may appear in only one call and
        /// each category may be added only once.
        /// </summary>
        private static void AddTypes(DBTypeName typeName, string description, params string[] names)
        {
            _descriptions.Add(typeName, description);
            foreach (string name in names)
                _typeNames.Add(name, typeName);
        }

        private string _name;
        private int _size;
        private int _scale;

        private DBColumnType(string name, int size, int scale)
        {
            _name = name;
            _size = size;
            _scale = scale;
        }

        /// <summary>
        /// Size is the length of the character and binary types (-1 for max) and the precision of
        /// decimal and numeric, which alone keep a scale; the other types keep neither.
        /// </summary>
        public static DBColumnType GetType(string name, int size, int scale)
        {
            // Trimming and lowercasing make " NVarChar " and "nvarchar" give equal types. For
            // example, GetType("NVARCHAR", 50, 3) gives nvarchar with size 50 and scale 0.
            name = name.Trim().ToLower();
            switch (name)
            {
                case "char":
                case "varchar":
                case "nchar":
                case "nvarchar":
                case "binary":
                case "varbinary":
                    // Length types keep their size, including -1 for max, but never keep a scale.
                    return new DBColumnType(name, size, 0);
                case "decimal":
                case "numeric":
                    return new DBColumnType(name, size, scale);
                default:
                    // Any other name, known or not, keeps neither value, so int given size 10
                    // still equals plain int.
                    return new DBColumnType(name, 0, 0);
            }
        }

        public DBTypeName TypeName
        {
            // Returns Unknown for a name the table lacks, such as xml.
            get { return _typeNames.ContainsKey(_name) ? _typeNames[_name] : DBTypeName.Unknown; }
        }

        public bool IsStringType
        {
            get { return TypeName == DBTypeName.String; }
        }

        public bool IsNumericType
        {
            get { return TypeName == DBTypeName.Integer || TypeName == DBTypeName.Decimal || TypeName == DBTypeName.Float; }
        }

        public int Size
        {
            get { return _size; }
        }

        public int Scale
        {
            get { return _scale; }
        }

        /// <summary>
        /// The same type with another size; a max type already holds any length.
        /// </summary>
        public DBColumnType SetSize(int size)
        {
            // A max type comes back unchanged; for example, nvarchar(max).SetSize(50) is still
            // nvarchar(max).
            if (_size == -1)
                return this;
            // GetType zeroes the size again for types that keep none, so int.SetSize(10) still
            // prints as int.
            return GetType(_name, size, _scale);
        }

        public string DatabaseTypeName
        {
            get { return _name; }
        }

        /// <summary>
        /// The type as T-SQL writes it, e.g. nvarchar(50), nvarchar(max), decimal(18,2) or int.
        /// </summary>
        public string GetTypeString()
        {
            switch (_name)
            {
                case "char":
                case "varchar":
                case "nchar":
                case "nvarchar":
                case "binary":
                case "varbinary":
                    // Size 50 gives nvarchar(50), and size -1 gives nvarchar(max).
                    return string.Format("{0}({1})", _name, _size == -1 ? "max" : _size.ToString());
                case "decimal":
                case "numeric":
                    // Size 18 with scale 2 prints as decimal(18,2).
                    return string.Format("{0}({1},{2})", _name, _size, _scale);
                default:
                    return _name;
            }
        }

        public string FriendlyName
        {
            get { return string.Format("{0} ({1})", _descriptions[TypeName], GetTypeString()); }
        }

        public override string ToString()
        {
            return GetTypeString();
        }

        public static bool operator ==(DBColumnType a, DBColumnType b)
        {
            // The casts to object keep this operator from calling itself. Two nulls are equal; one
            // null and one instance are not.
            if ((object)a == null || (object)b == null)
                return (object)a == null && (object)b == null;
            return a._name == b._name && a._size == b._size && a._scale == b._scale;
        }

        public static bool operator !=(DBColumnType a, DBColumnType b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == (obj as DBColumnType);
        }

        public override int GetHashCode()
        {
            // Hashes the printed form, which is built only from the name, size and scale that
            // equality compares, so equal types get equal hash codes.
            return GetTypeString().GetHashCode();
        }
    }
}
