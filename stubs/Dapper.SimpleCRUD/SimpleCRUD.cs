// Ersatz für das Paket Dapper.SimpleCRUD, das die Paketquelle nicht anbietet: nur die Methoden,
// die das Programm aufruft, nur für PostgreSQL. Das SQL führt Dapper aus.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Dapper
{
    /// <summary>
    /// CRUD-Erweiterungen auf IDbConnection. Tabelle und Spalten kommen aus den Attributen
    /// [Table] und [Column] der Modelle, sonst aus dem Namen; der Schlüssel ist die Eigenschaft Id.
    /// </summary>
    public static class SimpleCRUD
    {
        public static T Get<T>(this IDbConnection connection, object id)
        {
            if (id == null)
                return default(T);
            return connection.QueryFirstOrDefault<T>($"select {Auswahl<T>()} from {Tabelle<T>()} where id = @id", new { id });
        }

        public static IEnumerable<T> GetList<T>(this IDbConnection connection)
        {
            return GetList<T>(connection, "", null);
        }

        public static IEnumerable<T> GetList<T>(this IDbConnection connection, string conditions)
        {
            return GetList<T>(connection, conditions, null);
        }

        public static IEnumerable<T> GetList<T>(this IDbConnection connection, string conditions, object parameters)
        {
            return connection.Query<T>($"select {Auswahl<T>()} from {Tabelle<T>()} {conditions}", parameters);
        }

        public static int RecordCount<T>(this IDbConnection connection, string conditions = "", object parameters = null)
        {
            return connection.ExecuteScalar<int>($"select count(1) from {Tabelle<T>()} {conditions}", parameters);
        }

        /// <summary>
        /// Zählt die Zeilen, deren Spalten den Eigenschaften des Objekts gleichen; jede Eigenschaft
        /// nennt die Eigenschaft des Modells, deren Spalte verglichen wird.
        /// </summary>
        public static int RecordCount<T>(this IDbConnection connection, object whereConditions)
        {
            var bedingungen = whereConditions.GetType().GetProperties().Select(p =>
            {
                var eigenschaft = typeof(T).GetProperty(p.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                    ?? throw new ArgumentException($"{typeof(T).Name} hat keine Eigenschaft {p.Name}.");
                return $"{Spalte(eigenschaft)} = @{p.Name}";
            });
            return RecordCount<T>(connection, "where " + string.Join(" and ", bedingungen), whereConditions);
        }

        /// <summary>
        /// Fügt den Datensatz ohne Id ein und gibt die neue Id zurück.
        /// </summary>
        public static int? Insert<T>(this IDbConnection connection, T entity)
        {
            var eigenschaften = Eigenschaften<T>().Where(p => !IstSchluessel(p)).ToList();
            string sql = $"insert into {Tabelle<T>()} ({string.Join(", ", eigenschaften.Select(Spalte))}) "
                + $"values ({string.Join(", ", eigenschaften.Select(p => "@" + p.Name))}) returning id";
            return Convert.ToInt32(connection.ExecuteScalar(sql, entity));
        }

        public static int Update<T>(this IDbConnection connection, T entity)
        {
            var zuweisungen = Eigenschaften<T>().Where(p => !IstSchluessel(p)).Select(p => $"{Spalte(p)} = @{p.Name}");
            return connection.Execute($"update {Tabelle<T>()} set {string.Join(", ", zuweisungen)} where id = @Id", entity);
        }

        public static int Delete<T>(this IDbConnection connection, object id)
        {
            return connection.Execute($"delete from {Tabelle<T>()} where id = @id", new { id });
        }

        private static string Tabelle<T>()
        {
            var table = typeof(T).GetCustomAttribute<TableAttribute>();
            if (table == null)
                return typeof(T).Name;
            return string.IsNullOrEmpty(table.Schema) ? table.Name : table.Schema + "." + table.Name;
        }

        private static IEnumerable<PropertyInfo> Eigenschaften<T>()
        {
            return typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetCustomAttribute<NotMappedAttribute>() == null);
        }

        private static bool IstSchluessel(PropertyInfo eigenschaft)
        {
            return eigenschaft.Name == "Id";
        }

        private static string Spalte(PropertyInfo eigenschaft)
        {
            return eigenschaft.GetCustomAttribute<ColumnAttribute>()?.Name ?? eigenschaft.Name;
        }

        /// <summary>
        /// Die Spaltenliste eines select, jede Spalte unter dem Namen ihrer Eigenschaft.
        /// </summary>
        private static string Auswahl<T>()
        {
            return string.Join(", ", Eigenschaften<T>().Select(p => $"{Spalte(p)} as {p.Name}"));
        }
    }
}
