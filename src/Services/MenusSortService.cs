/*
 * Reads and updates the Id and Url columns of two SQLite menu tables through one generic base
 * class; each concrete service only fixes the table name and row type. Every call opens its own
 * connection from the MvcEnterprise connection string and disposes it before returning, so
 * instances share nothing but their table name.
 */
using System.Collections.Generic;
using System.Configuration;
using Mono.Data.Sqlite;
using MvcEnterprise.Models.DataSet1;

namespace MvcEnterprise.Services
{
    /// <summary>
    /// 菜单表（MenusSort）的读写
    /// </summary>
    public class MenusSortService : MenusSortService<MenusSortRow>
    {
        public MenusSortService() : base("MenusSort")
        {
        }
    }

    /// <summary>
    /// 后台菜单表（AdminMenusSort）的读写
    /// </summary>
    public class AdminMenusSortService : MenusSortService<AdminMenusSortRow>
    {
        public AdminMenusSortService() : base("AdminMenusSort")
        {
        }
    }

    /// <summary>
    /// 按表名读写菜单行，连接字符串取自站点配置的 MvcEnterprise
    /// </summary>
    public abstract class MenusSortService<T> where T : MenusSortRow, new()
    {
        /// <summary>
        /// Spliced directly into the SQL text, not passed as a parameter; the two subclasses supply
        /// fixed names.
        /// </summary>
        private readonly string table;

        protected MenusSortService(string table)
        {
            this.table = table;
        }

        /// <summary>
        /// 取出全部行
        /// </summary>
        public IEnumerable<T> GetAll()
        {
            List<T> rows = new List<T>();
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = new SqliteCommand("SELECT Id, Url FROM " + table, connection))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                    rows.Add(new T { Id = reader.GetInt64(0), Url = reader.GetString(1) });
            }
            return rows;
        }

        /// <summary>
        /// 按主键保存网址
        /// </summary>
        public void Update(T row)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = new SqliteCommand("UPDATE " + table + " SET Url = @Url WHERE Id = @Id", connection))
            {
                command.Parameters.AddWithValue("@Url", row.Url);
                command.Parameters.AddWithValue("@Id", row.Id);
                // Matches by Id only; an Id with no row updates nothing and raises no error.
                command.ExecuteNonQuery();
            }
        }

        private static SqliteConnection Open()
        {
            // A missing MvcEnterprise connection string makes the indexer return null, so this
            // line throws NullReferenceException.
            SqliteConnection connection = new SqliteConnection(ConfigurationManager.ConnectionStrings["MvcEnterprise"].ConnectionString);
            connection.Open();
            return connection;
        }
    }
}
