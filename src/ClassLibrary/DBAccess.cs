/*
 * Wraps one ADO.NET connection chosen by provider name. The constructor reads Provider and
 * ConnectionString from an INI section, callers then Open, execute and Close, and every command is
 * built on that same connection. Parameters and adapters come from the same provider factory, so
 * they match the connection type.
 */
using System.Collections;
using System.Data;
using System.Data.Common;
using System.IO;

namespace TRIAL.WELLATRA.ClassLibrary
{
	/// <summary>
	/// DBアクセスクラス：INIファイルのセクションにあるプロバイダ名（Provider）と接続文字列（ConnectionString）で接続する
	/// </summary>
	public class DBAccess
	{
		private DbProviderFactory factory;
		private DbConnection conn;

		public DBAccess(INIFile iniFile, string section)
		{
			// GetFactory throws if the provider name is not registered, for example when the key
			// is absent and GetValue returns "".
			factory = DbProviderFactories.GetFactory(iniFile.GetValue(section, "Provider"));
			conn = factory.CreateConnection();
			conn.ConnectionString = iniFile.GetValue(section, "ConnectionString");
		}

		/// <summary>
		/// SQLファイルの内容を取得する
		/// </summary>
		public static string GetSQLString(string path)
		{
			return File.ReadAllText(path);
		}

		public bool IsOpened
		{
			get { return conn.State == ConnectionState.Open; }
		}

		public void Open()
		{
			conn.Open();
		}

		public void Close()
		{
			conn.Close();
		}

		public DataTable ExecuteForDataTable(CommandType cmdType, string sql)
		{
			DbDataAdapter adapter = factory.CreateDataAdapter();
			adapter.SelectCommand = CreateCommand(cmdType, sql);
			DataTable dt = new DataTable();
			// Fill opens the connection itself if it is closed and closes it again afterwards.
			adapter.Fill(dt);
			return dt;
		}

		/// <summary>
		/// パラメータ（名前→値）付きでSQLを実行し、件数を返す
		/// </summary>
		public int ExecuteNonQuery(CommandType cmdType, string sql, Hashtable parameters)
		{
			DbCommand cmd = CreateCommand(cmdType, sql);
			// Each Hashtable key becomes the parameter name exactly as written, including the "@"
			// prefix, so keys must match the placeholders in the SQL. Hashtable order is
			// unspecified, so parameters are added in no fixed order.
			foreach (DictionaryEntry p in parameters)
			{
				DbParameter param = factory.CreateParameter();
				param.ParameterName = (string)p.Key;
				param.Value = p.Value;
				cmd.Parameters.Add(param);
			}
			// The connection must already be open. The return value is the provider's affected-row
			// count.
			return cmd.ExecuteNonQuery();
		}

		private DbCommand CreateCommand(CommandType cmdType, string sql)
		{
			DbCommand cmd = conn.CreateCommand();
			cmd.CommandType = cmdType;
			cmd.CommandText = sql;
			return cmd;
		}
	}
}
