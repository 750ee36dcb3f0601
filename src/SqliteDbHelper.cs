using System.Data;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

/// <summary>
/// Opens the game's copy of a database in StreamingAssets, read only.
/// </summary>
public class SqliteDbHelper
{
    protected SqliteConnection mConnection;

    public SqliteDbHelper(string dbName)
    {
        mConnection = new SqliteConnection("Data Source=" + Path.Combine(Application.streamingAssetsPath, dbName) + ";Mode=ReadOnly");
        mConnection.Open();
    }

    // The connection closes with the reader.
    public SqliteDataReader ExecuteQuery(string sql)
    {
        var command = mConnection.CreateCommand();
        command.CommandText = sql;
        return command.ExecuteReader(CommandBehavior.CloseConnection);
    }
}
