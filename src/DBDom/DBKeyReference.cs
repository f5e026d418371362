namespace DatabaseAssessmentTool.DBDom
{
    /// <summary>
    /// Represents a reference between some part of the database and a primary/foreign key.
    /// This can be within a table or a column.
    /// </summary>
    public class DBKeyReference
        : DBReference
    {
        private string _name;

        /// <summary>
        /// Gets or sets the name of the key.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Name and ID are plain values filled in by whoever builds the model. Nothing here checks
        /// them against each other.
        /// </summary>
        private long _id;
        /// <summary>
        /// Gets or sets the internal database ID of the key.
        /// </summary>
        public long ID
        {
            get { return _id; }
            set { _id = value; }
        }
    }
}
