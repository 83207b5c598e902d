/*
 * Collects the row elements of a query reply, matched case-insensitively, both as raw XML nodes
 * and as a DataTable; a string column is added the first time any row uses a child element name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Data;

namespace Smp2Commands
{
    public class ReplyQuery : ReplyResult
    {
        protected const string ROW_LABEL = "row";

        protected List<XmlNode> _rows_in_xml;
        protected DataTable _table;

        public List<XmlNode> rows_in_xml { get { return _rows_in_xml; } }
        public int num_rows { get { return _rows_in_xml.Count; } }
        public DataTable result_table { get { return _table; } }

        internal ReplyQuery(XmlReply xml_reply): base(xml_reply)
        {
            _rows_in_xml = new List<XmlNode>();
            _table = new DataTable();

            if (is_result_reply  && XmlMatchesReplyType(my_xml_doc, GetType()))
            {
                foreach (XmlNode node in my_xml_data_nodes)
                {
                    if (string.Compare(node.Name, ROW_LABEL, true) == 0)
                    {
                        _rows_in_xml.Add(node);
                        AddRowToDataTable(_table, node);
                    }
                }
            }
        }


        /// <summary>
        /// Appends one row and writes each child's InnerXml into the column named after that child.
        /// If row 1 has a and b and row 2 has b and c, the table ends with columns a, b and c, with
        /// row 1's c and row 2's a holding DBNull.
        /// </summary>
        private void AddRowToDataTable(DataTable table, XmlNode data)
        {
            int row = table.Rows.Count;

            //  add a new row...
            table.Rows.Add();

            foreach (XmlNode node in data.ChildNodes)
            {
                //  make sure the data list contains an entry for this column
                if (!table.Columns.Contains(node.Name))
                {
                    table.Columns.Add(node.Name, typeof(string));
                }

                //  find the index of the column we're added to and make sure it's valid
                int col = table.Columns.IndexOf(node.Name);
                // IndexOf returns -1 for an unknown name; after the add above, the column exists.
                if (col >= 0 && col < table.Columns.Count)
                {
                    table.Rows[row][col] = node.InnerXml;
                }
            }
        }
    }
}
