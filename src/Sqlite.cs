/*
 * Thin wrapper over one Mono.Data.Sqlite connection that builds SQL by string concatenation and
 * returns readers or row lists. OpenDB must succeed before any query. ExecuteQuery and readData
 * reuse one command slot, and Close releases the command, reader and connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using UnityEngine;
using Mono.Data.Sqlite;

public class Sqlite
{
	private SqliteConnection _connection;
	private SqliteCommand _command;
	private SqliteDataReader _reader;

	public Sqlite()
	{
	}

	public Sqlite(string path)
	{
		// Here a failed open surfaces as an exception, while OpenDB on its own returns the error
		// text.
		string openError = OpenDB(path);
		if (openError != string.Empty) {
			throw new Exception(openError);
		}
	}

	public string OpenDB(string path)
	{
		// An empty string means success; otherwise the exception text is returned.
		string openError = string.Empty;
		try 
		{
			_connection = new SqliteConnection(path);
			_connection.Open();
		}
		catch (Exception e) 
		{
			openError = e.ToString();
		}

		return openError;
	}

	public void Close()
	{
		if (_command != null) {
			_command.Dispose ();
		}
		_command = null;

		if (_reader != null) {
			_reader.Close ();
		}
		_reader = null;

		if (_connection != null) {
			_connection.Close ();
		}
		_connection = null;
	}

	public SqliteDataReader ExecuteQuery(string query)
	{
		// Only one reader lives at a time: a reader returned by an earlier call is closed when the
		// next query starts.
		if (_command != null) {
			_command.Dispose ();
		}
		if (_reader != null) {
			_reader.Close ();
		}
		_command = _connection.CreateCommand ();
		_command.CommandText = query;
		_reader = _command.ExecuteReader ();
		return _reader;
	}

	public SqliteDataReader InsertInto(string tableName, string[] values)
	{
		// Values are pasted in as SQL text, so strings must carry their own quotes; for example,
		// {"1", "'a'"} yields VALUES(1, 'a').
		string query = "INSERT INTO " + tableName + " VALUES(" + values[0];
		for (int i = 1; i < values.Length; i++) {
			query += (", " + values[i]);
		}
		query += ")";

		Debug.Log ("insert query:" + query);
		return ExecuteQuery(query);
	}

	public SqliteDataReader Update(string tableName, string[] values, string[] conditions)
	{
		string query = "UPDATE " + tableName + " SET " + values[0];
		for (int i = 1; i < values.Length; i++) {
			query += (", " + values[i]);
		}
		query += (" WHERE " + conditions[0]);
		// Update joins its conditions with and, while Delete joins them with or.
		for (int i = 1; i < conditions.Length; i++) {
			query += (" and " + conditions[i]);
		}

		Debug.Log ("update query:" + query);
		return ExecuteQuery(query);
	}

	public SqliteDataReader Delete(string tableName, string[] conditions)
	{
		string query = "DELETE FROM " + tableName + " WHERE " + conditions[0];
		for (int i = 1; i < conditions.Length; i++) {
			query += (" or " + conditions[i]);
		}

		Debug.Log ("delete query:" + query);
		return ExecuteQuery(query);
	}

	public List<Dictionary<string, string>> readData(string tableName, string condition = "")
	{
		string query = "SELECT * FROM " + tableName;
		if (condition != string.Empty) {
			query += (" where " + condition);
		}

		if (_command != null) {
			_command.Dispose ();
		}
		_command = _connection.CreateCommand ();
		_command.CommandText = query;
		SqliteDataReader reader = _command.ExecuteReader ();

		List<Dictionary<string, string>> recordGroup = new List<Dictionary<string, string>>();
		while (reader.Read()) {
			Dictionary<string, string> record = new Dictionary<string, string>();
			for (int i = 0; i < reader.FieldCount; i++) {
				// NULL fields read as DBNull, whose ToString is empty, so they become "".
				string value = reader.GetValue(i).ToString();
				// Backslash followed by n in stored text becomes a real line break.
				record.Add(reader.GetName(i), value.Replace("\\n", "\n"));
			}
			recordGroup.Add(record);
		}

		reader.Close();

		return recordGroup;
	}
}
