using System.Collections.Generic;
using System.IO;
using SQLite;
using UnityEngine;

/// <summary>
/// The game's SQLite database in persistentDataPath, with the IVSession and IVShotLog tables.
/// Calls may come from worker threads; one runs at a time.
/// </summary>
public class IVDatabaseManager : SingletonMonoBehaviour<IVDatabaseManager>
{
    #region Fields
    private const string DATABASE_FILE_NAME = "IVDatabase.db";

    private readonly object _lock = new object();
    private SQLiteConnection _connection;
    #endregion

    #region Unity Methods
    protected override void OnAwake()
    {
        base.OnAwake();
        _connection = new SQLiteConnection(Path.Combine(Application.persistentDataPath, DATABASE_FILE_NAME));
        _connection.CreateTable<IVSession>();
        _connection.CreateTable<IVShotLog>();
    }

    private void OnDestroy()
    {
        lock (_lock)
        {
            _connection?.Close();
            _connection = null;
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Runs the SQL and maps each row to a T; values go in as parameters ('?' in the SQL).
    /// </summary>
    public List<T> Query<T>(string sql, params object[] args) where T : new()
    {
        lock (_lock)
        {
            return _connection.Query<T>(sql, args);
        }
    }

    /// <summary>
    /// Inserts the row; an auto-increment key is set on the object.
    /// </summary>
    public int Insert(object row)
    {
        lock (_lock)
        {
            return _connection.Insert(row);
        }
    }

    /// <summary>
    /// Updates the row with the object's primary key.
    /// </summary>
    public int Update(object row)
    {
        lock (_lock)
        {
            return _connection.Update(row);
        }
    }
    #endregion
}
