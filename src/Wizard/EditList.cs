/*
 * A wizard step whose grid is bound to a BindingList of items, one row for each AddItem call. The
 * user can edit values but cannot add or remove rows. Each item keeps its starting value beside
 * its current one, so callers can compare the two afterwards.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DatabaseAssessmentTool.Wizard
{
    /// <summary>
    /// A step listing values, each editable; an item keeps the value it started with.
    /// </summary>
    public class EditList : WizardStep
    {
        public class ListItem
        {
            private string _original;
            private string _current;

            public ListItem(string value)
            {
                _original = _current = value;
            }

            public string Original
            {
                get { return _original; }
            }

            public string Current
            {
                get { return _current; }
                set { _current = value; }
            }
        }

        /// <summary>
        /// Because the grid is bound to a BindingList, items added after the grid is set up appear
        /// as rows at once. The generated columns come from ListItem's properties, and Original is
        /// read-only because it has no setter.
        /// </summary>
        private BindingList<ListItem> _items = new BindingList<ListItem>();
        private DataGridView _grid;

        public EditList()
        {
            _grid = new DataGridView();
            _grid.Dock = DockStyle.Fill;
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.RowHeadersVisible = false;
            _grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            _grid.DataSource = _items;
            Controls.Add(_grid);
        }

        public void AddItem(string value)
        {
            _items.Add(new ListItem(value));
        }

        public IList<ListItem> Items
        {
            get { return _items; }
        }

        protected override string Value
        {
            get
            {
                List<string> values = new List<string>();
                foreach (ListItem item in _items)
                    values.Add(item.Current);
                // Current values 'a' and 'b' give 'a, b'; an empty list gives an empty string.
                return string.Join(", ", values.ToArray());
            }
        }
    }
}
