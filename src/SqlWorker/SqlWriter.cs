/*
 * Inserts one row into a named table. It loads the table over SqlConn's shared connection and lets
 * a SqlCommandBuilder derive the INSERT. It then fills a new row from the collection's keys as
 * column names and pushes it back with Update. The adapter, builder, data set and row are static
 * fields replaced on every call, so callers on several threads need a lock, as Recorder takes.
 */
using System.Collections.Specialized;

using System.Data;
using System.Data.SqlClient;

namespace Spider.SqlWorker
{
    public class SqlWriter
    {
        static TaskInformation _taskInfo;
        static SpiderPlan _spiderPlan;
        static StartPosList _startPosList;

        static SqlCommandBuilder sqlComBuilder;
        static SqlDataAdapter sqlDataAdapter;
        static DataSet thisDataSet;
        static DataRow thisRow;

        static NameValueCollection _items;

        public SqlWriter()
        {

        }

        /// <summary>
        /// Adds one row; answers false when the row is not written, such as one whose key is taken.
        /// </summary>
        public static bool WriteItems(string tableName, NameValueCollection items)
        {
            try
            {
                thisDataSet = new DataSet();
                sqlDataAdapter = new SqlDataAdapter();

                string comSem = "Select * from " + new SqlCommandBuilder().QuoteIdentifier(tableName);

                sqlDataAdapter.SelectCommand = new SqlCommand(comSem, Spider.SqlWorker.SqlConn.sqlConn);

                sqlComBuilder = new SqlCommandBuilder(sqlDataAdapter);

                sqlDataAdapter.Fill(thisDataSet, tableName);

                thisRow = thisDataSet.Tables[tableName].NewRow();

                // A key with no matching column throws and the call returns false; columns not
                // named keep their DataTable defaults.
                for (int i = 0; i < items.Keys.Count; i++)
                {
                    string targetColumn = items.Keys[i];
                    // Get joins values added under one key with commas: url added as a and then b
                    // gives a,b.
                    string targetValue = items.Get(i);

                    thisRow[targetColumn] = targetValue;
                }

                thisDataSet.Tables[tableName].Rows.Add(thisRow);

                sqlDataAdapter.Update(thisDataSet, tableName);

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
