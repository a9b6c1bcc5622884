// Stand-in for ADO (ADODB) and ADOX over the Jet OLE DB provider (Microsoft.Jet.OLEDB.4.0), which only
// Windows has. It holds the members HR Actualizaciones calls and hands their SQL to SQLite through
// Mono.Data.Sqlite: a ".mdb" file here is an SQLite database. The Jet forms the code sends are translated
// (delete * from, select top N, COUNTER, CDate, DateValue) and values come back typed as ADO gives them
// from Jet (Int32, Boolean, String, DBNull).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace ADODB
{
    public enum DataTypeEnum { adVarWChar = 202 }

    public enum ParameterDirectionEnum { adParamInput = 1 }

    public class Connection
    {
        internal SqliteConnection sqlite;

        public string ConnectionString { get; set; }

        public int State => sqlite == null ? 0 : 1;

        /// <summary>
        /// UserID, Password and Options are ignored here, while ADO passes them to the provider;
        /// only the Data Source of the connection string is used.
        /// </summary>
        public void Open(string ConnectionString = "", string UserID = "", string Password = "", int Options = -1)
        {
            if (!string.IsNullOrEmpty(ConnectionString))
                this.ConnectionString = ConnectionString;
            string ruta = Jet.RutaArchivo(this.ConnectionString);
            if (!File.Exists(ruta))
                throw new COMException("No se encuentra el archivo '" + ruta + "'.");
            sqlite = new SqliteConnection("Data Source=" + ruta + ";Version=3;Default Timeout=30");
            sqlite.Open();
        }

        public void Close()
        {
            sqlite.Dispose();
            sqlite = null;
        }

        public Recordset Execute(string CommandText, out object RecordsAffected, int Options = -1)
        {
            return Jet.Ejecutar(this, CommandText, new object[0], out RecordsAffected);
        }
    }

    public class Recordset
    {
        internal readonly List<object[]> filas = new List<object[]>();
        private int posicion;

        public int State { get; internal set; }

        public bool EOF => posicion >= filas.Count;

        public bool BOF => filas.Count == 0;

        /// <summary>
        /// At EOF this throws ArgumentOutOfRangeException, where ADO raises its own COM error for a
        /// missing current record.
        /// </summary>
        public Fields Fields => new Fields(filas[posicion]);

        public void MoveNext()
        {
            posicion++;
        }
    }

    public class Fields
    {
        private readonly object[] fila;

        internal Fields(object[] fila)
        {
            this.fila = fila;
        }

        /// <summary>
        /// Only a numeric index is accepted here; ADO's Fields also takes a field name.
        /// </summary>
        public Field this[int Index] => new Field { Value = fila[Index] };
    }

    public class Field
    {
        public object Value { get; set; }
    }

    public class Parameter
    {
        public object Value { get; set; }
    }

    public class Parameters : List<Parameter>
    {
        public void Append(Parameter Object)
        {
            Add(Object);
        }
    }

    public class Command
    {
        public Connection ActiveConnection { get; set; }

        public string CommandText { get; set; }

        public Parameters Parameters { get; } = new Parameters();

        /// <summary>
        /// Name, Type, Direction and Size are ignored and only the value is kept, unlike ADO.
        /// </summary>
        public Parameter CreateParameter(string Name, DataTypeEnum Type, ParameterDirectionEnum Direction, int Size, object Value)
        {
            return new Parameter { Value = Value };
        }

        /// <summary>
        /// The Parameters and Options arguments are ignored here; in ADO an array passed as
        /// Parameters overrides the values of the Parameters collection.
        /// </summary>
        public Recordset Execute(out object RecordsAffected, ref object Parameters, int Options = -1)
        {
            return Jet.Ejecutar(ActiveConnection, CommandText, this.Parameters.Select(o => o.Value).ToArray(), out RecordsAffected);
        }
    }

    internal static class Jet
    {
        static Jet()
        {
            SqliteFunction.RegisterFunction(typeof(CDate));
            SqliteFunction.RegisterFunction(typeof(DateValue));
        }

        internal static string RutaArchivo(string connectionString)
        {
            string dataSource = connectionString.Split(';').Select(o => o.Trim())
                .First(o => o.StartsWith("Data Source=", StringComparison.OrdinalIgnoreCase));
            return dataSource.Substring("Data Source=".Length).Trim().Replace('\\', '/');
        }

        internal static string Traducir(string sql)
        {
            sql = Regex.Replace(sql, @"^\s*delete\s+\*\s+from\b", "delete from", RegexOptions.IgnoreCase);
            Match top = Regex.Match(sql, @"^\s*select\s+top\s+(\d+)\s+", RegexOptions.IgnoreCase);
            if (top.Success)
                sql = "select " + sql.Substring(top.Length) + " limit " + top.Groups[1].Value;
            return Regex.Replace(sql, @"\bCOUNTER\b", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
        }

        internal static Recordset Ejecutar(Connection connection, string sql, object[] valores, out object recordsAffected)
        {
            using (var command = new SqliteCommand(Traducir(sql), connection.sqlite))
            {
                foreach (object valor in valores)
                    command.Parameters.Add(new SqliteParameter { Value = valor });
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    var recordset = new Recordset { State = reader.FieldCount > 0 ? 1 : 0 };
                    while (reader.Read())
                    {
                        var fila = new object[reader.FieldCount];
                        for (int i = 0; i < fila.Length; i++)
                            fila[i] = ValorJet(reader.GetDataTypeName(i), reader.GetValue(i));
                        recordset.filas.Add(fila);
                    }
                    recordsAffected = reader.RecordsAffected;
                    return recordset;
                }
            }
        }

        private static object ValorJet(string tipoDeclarado, object valor)
        {
            if (valor == null || valor == DBNull.Value)
                return DBNull.Value;
            string tipo = (tipoDeclarado ?? string.Empty).ToUpperInvariant();
            if (tipo.StartsWith("BIT") || tipo.StartsWith("YESNO") || tipo.StartsWith("BOOL") || tipo.StartsWith("LOGICAL"))
                return Convert.ToBoolean(valor);
            if (valor is long || valor is int || valor is short || valor is byte)
                return Convert.ToInt32(valor);
            return valor;
        }

        internal static object Fecha(object valor, bool soloDia)
        {
            DateTime fecha;
            // Text that cannot be read as a date gives NULL here, where Jet's CDate raises a
            // type-mismatch error; the result is text, not a Date value.
            if (valor == null || valor == DBNull.Value || !DateTime.TryParse(valor.ToString(), CultureInfo.CurrentCulture, DateTimeStyles.None, out fecha))
                return null;
            return (soloDia ? fecha.Date : fecha).ToString("yyyy-MM-dd HH:mm:ss");
        }
    }

    /// <summary>Jet's CDate: the text read as a date in the machine's regional settings.</summary>
    [SqliteFunction(Name = "CDate", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal class CDate : SqliteFunction
    {
        public override object Invoke(object[] args) => Jet.Fecha(args[0], false);
    }

    /// <summary>Jet's DateValue: the day of the text read as a date.</summary>
    [SqliteFunction(Name = "DateValue", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal class DateValue : SqliteFunction
    {
        public override object Invoke(object[] args) => Jet.Fecha(args[0], true);
    }
}

namespace ADOX
{
    public class Catalog
    {
        public object ActiveConnection { get; set; }

        public object Create(string ConnectString)
        {
            string ruta = ADODB.Jet.RutaArchivo(ConnectString);
            if (File.Exists(ruta))
                throw new COMException("La base de datos ya existe.");
            SqliteConnection.CreateFile(ruta);
            var connection = new ADODB.Connection();
            connection.Open(ConnectString);
            ActiveConnection = connection;
            return connection;
        }
    }
}
