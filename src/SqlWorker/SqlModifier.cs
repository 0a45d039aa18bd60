/*
 * Updates one column of one row. The whole table is loaded over SqlConn's shared connection, and
 * indexColumn becomes the in-memory primary key. The row whose key equals indexValue gets
 * targetValue, which Update writes back through a command builder. An empty table or an unmatched
 * key changes nothing; setting the key throws when indexColumn holds duplicates or nulls.
 */
using System.Collections.Specialized;

using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace Spider.SqlWorker
{
    public class SqlModifier
    {
        public SqlModifier()
        {
        }

        public static void ModifyARecord(string tableName, string indexColumn, string indexValue, string targetColumn, string targetValue)
        {
            DataSet thisDataSet = new DataSet();

            // The table name is quoted as an identifier, e.g. Page]Info becomes [Page]]Info].
            string comSem = "select * from " + new SqlCommandBuilder().QuoteIdentifier(tableName);

            SqlDataAdapter thisAdapter = new SqlDataAdapter(comSem, Spider.SqlWorker.SqlConn.sqlConn);

            thisAdapter.Fill(thisDataSet, tableName);

            DataTable thisDataTable = thisDataSet.Tables[tableName];

            if (thisDataTable.Rows.Count != 0)
            {
                DataColumn[] keyColumn = new DataColumn[1];

                keyColumn[0] = thisDataSet.Tables[tableName].Columns[indexColumn];

                thisDataSet.Tables[tableName].PrimaryKey = keyColumn;

                //Get the value to modify

                DataRow thisRow = thisDataTable.Rows.Find(indexValue);

                if (thisRow != null)
                {
                    thisRow[targetColumn] = targetValue;

                    new SqlCommandBuilder(thisAdapter);
                    thisAdapter.Update(thisDataSet, tableName);
                }
            }
        }
    }
}
