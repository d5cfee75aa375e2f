/*
 * Keeps the classic game's tables in an SQLite file under the root folder. MBCDatabase owns a
 * single connection and at most one transaction. Each MBCTable builds its commands through the
 * database's Command, so a table works only while a file is open, and its writes join any
 * transaction begun with Begin. CreateNew leaves the database closed, so Open must follow before
 * tables are made or read.
 */
using System.IO;
using Microsoft.Data.Sqlite;
using MidBossClassic;

namespace MidBoss.MBClassic
{
    /// <summary>
    /// The classic game's save: an SQLite file in the classic folder, each table a list of (key, value) rows.
    /// </summary>
    public class MBCDatabase : IDBProvider
    {
        private string root;
        private SqliteConnection connection;
        private SqliteTransaction transaction;

        public MBCDatabase(string root)
        {
            this.root = root;
            StringCompressionLimit = 1024;
        }

        public int StringCompressionLimit { get; set; }

        private string ConnectionString(string file, SqliteOpenMode mode)
        {
            // With pooling off, disposing a connection really closes the file, so Close lets
            // CreateNew delete it.
            return new SqliteConnectionStringBuilder { DataSource = Path.Combine(root, file), Mode = mode, Pooling = false }.ToString();
        }

        /// <summary>
        /// Replaces file with an empty database.
        /// </summary>
        public void CreateNew(string file)
        {
            // Closing first drops any connection and transaction that still point at the file
            // about to be replaced.
            Close();
            File.Delete(Path.Combine(root, file));
            // The connection exists only to create the empty file and is disposed at once.
            using (var created = new SqliteConnection(ConnectionString(file, SqliteOpenMode.ReadWriteCreate)))
                created.Open();
        }

        public void Open(string file)
        {
            Close();
            // ReadWrite without Create makes opening a missing file fail instead of creating an
            // empty one.
            connection = new SqliteConnection(ConnectionString(file, SqliteOpenMode.ReadWrite));
            connection.Open();
        }

        /// <summary>
        /// Closes the open file; a transaction not committed is rolled back.
        /// </summary>
        public void Close()
        {
            // The transaction is disposed before its connection; if it was not committed, its
            // writes are lost.
            if (transaction != null)
                transaction.Dispose();
            transaction = null;
            if (connection != null)
                connection.Dispose();
            connection = null;
        }

        public IDBTable CreateTable(string name)
        {
            var table = new MBCTable(this, name);
            // Because key is an INTEGER PRIMARY KEY, inserting a key that already exists fails.
            using (var command = Command("CREATE TABLE " + table.QuotedName + " (key INTEGER PRIMARY KEY, value TEXT)"))
                command.ExecuteNonQuery();
            return table;
        }

        public IDBTable GetTable(string name)
        {
            // The table's existence is not checked here; a missing table shows up as an error on
            // its first command.
            return new MBCTable(this, name);
        }

        public void Begin()
        {
            transaction = connection.BeginTransaction();
        }

        public void Commit()
        {
            // Commit needs a prior Begin; otherwise transaction is null.
            transaction.Commit();
            transaction.Dispose();
            transaction = null;
        }

        internal SqliteCommand Command(string sql)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            // While a transaction is open, every command must carry it; otherwise this is null.
            command.Transaction = transaction;
            return command;
        }
    }

    /// <summary>
    /// A table of the classic save: string values under int keys.
    /// </summary>
    public class MBCTable : IDBTable
    {
        private MBCDatabase database;

        public MBCTable(MBCDatabase database, string name)
        {
            this.database = database;
            // Embedded quotes are doubled, so the name a"b becomes "a""b".
            QuotedName = "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        public string QuotedName { get; private set; }

        private void Execute(string sql, int key, string value)
        {
            using (var command = database.Command(sql))
            {
                command.Parameters.AddWithValue("$key", key);
                command.Parameters.AddWithValue("$value", value);
                command.ExecuteNonQuery();
            }
        }

        public void Insert(int key, string value)
        {
            Execute("INSERT INTO " + QuotedName + " (key, value) VALUES ($key, $value)", key, value);
        }

        public void Set(int key, string value)
        {
            // Updating a key that has no row changes nothing and raises no error, so a row must
            // first be made with Insert.
            Execute("UPDATE " + QuotedName + " SET value = $value WHERE key = $key", key, value);
        }

        /// <summary>
        /// The value under key, or null when there is none.
        /// </summary>
        public string GetValue(int key)
        {
            using (var command = database.Command("SELECT value FROM " + QuotedName + " WHERE key = $key"))
            {
                command.Parameters.AddWithValue("$key", key);
                // No matching row, or a non-text value, gives null.
                return command.ExecuteScalar() as string;
            }
        }
    }
}
