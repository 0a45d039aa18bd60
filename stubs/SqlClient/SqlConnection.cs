// Stand-in for SQL Server's client, System.Data.SqlClient: no SQL Server can run here. It takes SQL
// Server's connection string keys and hands the work to PostgreSQL through Npgsql. Only the members
// that the project calls are here.
using System;
using System.Data.Common;
using Npgsql;

namespace System.Data.SqlClient
{
	public sealed class SqlConnectionStringBuilder : DbConnectionStringBuilder
	{
		public SqlConnectionStringBuilder()
		{
		}

		public SqlConnectionStringBuilder(string connectionString)
		{
			ConnectionString = connectionString;
		}

		/// <summary>
		/// The real class also takes synonyms such as Server, Database, UID and PWD and throws on
		/// unknown keywords. Here any keyword is kept and only these exact names are read, so
		/// synonyms give empty strings.
		/// </summary>
		public string DataSource { get { return Get("Data Source"); } set { this["Data Source"] = value; } }
		public string InitialCatalog { get { return Get("Initial Catalog"); } set { this["Initial Catalog"] = value; } }
		public string UserID { get { return Get("User ID"); } set { this["User ID"] = value; } }
		public string Password { get { return Get("Password"); } set { this["Password"] = value; } }

		private string Get(string keyword)
		{
			object value;
			return TryGetValue(keyword, out value) ? (string)value : "";
		}
	}

	public sealed class SqlConnection : IDisposable
	{
		private readonly NpgsqlConnection _connection;

		public SqlConnection(string connectionString)
		{
			SqlConnectionStringBuilder sql = new SqlConnectionStringBuilder(connectionString);
			NpgsqlConnectionStringBuilder postgres = new NpgsqlConnectionStringBuilder();
			postgres.Host = sql.DataSource;
			postgres.Database = sql.InitialCatalog;
			postgres.Username = sql.UserID;
			postgres.Password = sql.Password;
			_connection = new NpgsqlConnection(postgres.ConnectionString);
		}

		internal NpgsqlConnection Connection
		{
			get { return _connection; }
		}

		public void Open()
		{
			_connection.Open();
		}

		public void Close()
		{
			_connection.Close();
		}

		public void Dispose()
		{
			_connection.Dispose();
		}
	}

	public sealed class SqlCommand
	{
		private readonly NpgsqlCommand _command;

		public SqlCommand(string commandText, SqlConnection connection)
		{
			_command = new NpgsqlCommand(commandText, connection.Connection);
		}

		internal NpgsqlCommand Command
		{
			get { return _command; }
		}
	}

	public sealed class SqlDataAdapter
	{
		private readonly NpgsqlDataAdapter _adapter = new NpgsqlDataAdapter();
		private SqlCommand _selectCommand;

		public SqlDataAdapter()
		{
		}

		public SqlDataAdapter(string selectCommandText, SqlConnection connection)
		{
			SelectCommand = new SqlCommand(selectCommandText, connection);
		}

		internal NpgsqlDataAdapter Adapter
		{
			get { return _adapter; }
		}

		public SqlCommand SelectCommand
		{
			get { return _selectCommand; }
			set
			{
				_selectCommand = value;
				_adapter.SelectCommand = value == null ? null : value.Command;
			}
		}

		public int Fill(DataSet dataSet, string srcTable)
		{
			return _adapter.Fill(dataSet, srcTable);
		}

		/// <summary>
		/// Writes the table's changes back through the commands that a SqlCommandBuilder made.
		/// </summary>
		public int Update(DataSet dataSet, string srcTable)
		{
			return _adapter.Update(dataSet, srcTable);
		}
	}

	public sealed class SqlCommandBuilder
	{
		private readonly NpgsqlCommandBuilder _builder;

		public SqlCommandBuilder()
		{
			_builder = new NpgsqlCommandBuilder();
		}

		public SqlCommandBuilder(SqlDataAdapter adapter)
		{
			_builder = new NpgsqlCommandBuilder(adapter.Adapter);
		}

		public string QuoteIdentifier(string unquotedIdentifier)
		{
			// Quotes as PostgreSQL does, with double quotes, where the real SqlCommandBuilder uses
			// square brackets by default.
			return _builder.QuoteIdentifier(unquotedIdentifier);
		}
	}
}
