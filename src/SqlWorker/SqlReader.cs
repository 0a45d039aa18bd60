/*
 * Reads one row by key into a NameValueCollection. The whole table is loaded over SqlConn's shared
 * connection, and indexColumn becomes the in-memory primary key. Each column of the row whose key
 * equals indexValue is added with its name and text value.
 */
using System.Collections.Specialized;

using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace Spider.SqlWorker
{
    public class SqlReader
    {
        public SqlReader()
        {
        }

        /// <summary>
        /// items is null for an empty table or an unmatched key; a DBNull column is added as an
        /// empty string.
        /// </summary>
        public static void ReadARecord(string tableName, string indexColumn, string indexValue, out NameValueCollection items)
        {

            NameValueCollection itemsResult = new NameValueCollection();

            DataSet thisDataSet = new DataSet();

            string comSem = "select * from " + new SqlCommandBuilder().QuoteIdentifier(tableName);

            SqlDataAdapter thisAdapter = new SqlDataAdapter(comSem, Spider.SqlWorker.SqlConn.sqlConn);

            thisAdapter.Fill(thisDataSet, tableName);

            DataTable thisDataTable = thisDataSet.Tables[tableName];

            if (thisDataTable.Rows.Count != 0)
            {
                DataColumn[] keyColumn = new DataColumn[1];

                keyColumn[0] = thisDataSet.Tables[tableName].Columns[indexColumn];

                // Setting the key throws when indexColumn holds duplicates or nulls, so the lookup
                // needs a column with unique, non-null values.
                thisDataSet.Tables[tableName].PrimaryKey = keyColumn;

                DataRow thisRow = thisDataTable.Rows.Find(indexValue);

                if (thisRow != null)
                {
                    for (int i = 0; i < thisDataTable.Columns.Count; i++)
                    {
                        string column = thisDataTable.Columns[i].ColumnName;
                        string value = thisRow[column].ToString();
                        itemsResult.Add(column, value);
                    }

                    items = itemsResult;
                }
                else
                {
                    items = null;
                }
            }
            else
            {
                items = null;
            }
        }
    }
}
