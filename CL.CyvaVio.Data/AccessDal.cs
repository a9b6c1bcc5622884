/*
 * Reads and writes several local Access databases through classic ADO. Each database is picked by
 * a short name that OpenBaseDatos maps to a password-protected .mdb file under
 * Util.Util.RutaInstalacionHR. Every data method follows the same cycle: open a fresh connection,
 * run SQL built by string concatenation with text values passed through Escapar, walk or ignore
 * the recordset, then close the connection both on success and in the catch. No connection is kept
 * between calls; the only state shared across methods is the estadoDB field, which each open
 * overwrites. CreaTablaAmbienteLocal has no catch, so an error from its DDL reaches the caller.
 */
using ADODB;
using System;
using System.Collections.Generic;
using System.IO;
using ADOX;
using CL.CyvaVio.Entity;
using CL.CyvaVio.Data.Properties;
using CL.CyvaVio.Util;
using System.Data;

namespace CL.CyvaVio.Data
{
    /*
    * 
    * Aqui residen todos los métodos de acceso a las bases de datos locales.
    * 
    * También residen todos los métodos de Query.
    *  
    */

    public class AccessDal
    {
        /// <summary>
        /// Holds the result of the last OpenBaseDatos call: "OK" after a successful open, "Fail"
        /// after an exception, and empty when the name matched none of the known databases. Every
        /// method of the instance writes it through OpenBaseDatos, so a later open overwrites the
        /// value left by an earlier one.
        /// </summary>
        public string estadoDB;
        public AccessDal()
        {
        }

        #region Manejo de Conexiones

        /// <summary>
        /// Esta toma el nombre de la BD a la que se quiere abrir la conexión y realiza la conexión.
        /// </summary>
        /// <param name="baseDatoNombre"> Nombre de la base de datos en minuscula</param>
        /// <param name="connectionBase"></param>
        public void OpenBaseDatos(string baseDatoNombre, out Connection connectionBase)
        {
            // A new, closed Connection is made on every call and stored in the out parameter
            // before the name is processed. If ToUpper then throws on a null name, the caller's
            // variable is already set.
            connectionBase = new Connection();
            // Upper-casing first makes the match case-insensitive. A null name throws here,
            // outside the try, so that call leaves estadoDB unchanged.
            baseDatoNombre = baseDatoNombre.ToUpper();
            // Cleared before each attempt so a stale "OK" from an earlier call cannot survive. An
            // unknown name such as "glpar2" falls through every branch, leaving the field empty
            // and the connection closed.
            estadoDB = string.Empty;
            try
            {
                if (baseDatoNombre == "HRACTUALIZACIONES")
                {
                    // The connection was created just above, so its State is 0 (adStateClosed) and
                    // this branch is always entered; the same holds for the three branches below.
                    if (connectionBase.State == 0)
                    {
                        // Only this database lives under HRACTUALIZACIONES\BD, and its file name
                        // comes from the upper-cased input. For example, "hractualizaciones"
                        // becomes HRACTUALIZACIONES\BD\HRACTUALIZACIONES.mdb under the
                        // installation path; CrearBaseDatos creates files in this same folder.
                        String fullpath = Util.Util.RutaInstalacionHR + "HRACTUALIZACIONES\\BD\\" + baseDatoNombre + ".mdb";
                         connectionBase.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + fullpath + ";Jet OLEDB:Database Password=<HRACTUALIZACIONES_DB_PASSWORD>;";
                        // Empty user id and password strings defer to the credentials in the
                        // connection string. Options -1 (unspecified) opens synchronously, so the
                        // connection is usable when the call returns.
                        connectionBase.Open("","","",-1);
                        estadoDB = "OK";
                    }
                }
                else if (baseDatoNombre == "GLPAR")
                {
                    if (connectionBase.State == 0)
                    {
                        // The three remaining databases sit in the PAR folder under the
                        // installation path and have fixed file names, unlike HRACTUALIZACIONES,
                        // whose name comes from the input.
                        connectionBase.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Util.Util.RutaInstalacionHR + "PAR\\GLPAR.mdb;Jet OLEDB:Database Password=<GLPAR_DB_PASSWORD>;";
                        connectionBase.Open("", "", "", -1);
                        estadoDB = "OK";
                    }
                }
                else if (baseDatoNombre == "BDHRADMIN")
                {
                    if (connectionBase.State == 0)
                    {
                        connectionBase.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Util.Util.RutaInstalacionHR + "PAR\\BD_HR_ADMIN.mdb;Jet OLEDB:Database Password=<BDHRADMIN_DB_PASSWORD>;";
                        connectionBase.Open("", "", "", -1);
                        estadoDB = "OK";
                    }
                }
                else if (baseDatoNombre == "CERT")
                {
                    if (connectionBase.State == 0)
                    {
                        connectionBase.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Util.Util.RutaInstalacionHR + "PAR\\info_cert.mdb;Jet OLEDB:Database Password=<CERT_DB_PASSWORD>;";
                        connectionBase.Open("", "", "", -1);
                        estadoDB = "OK";
                    }
                }
            }
            catch
            {
                // A failure while opening, such as a missing file, is swallowed here and reported
                // only through estadoDB. Callers that ignore the field find out only when their
                // own Execute fails inside their catch.
                estadoDB = "Fail";
                // Closes only if the failure came after Open had succeeded; otherwise
                // CloseBaseDatos sees state 0 and does nothing.
                CloseBaseDatos(connectionBase);
            }
        }

        /// <summary>
        /// Cierra la conexión abierta con la BD respectiva
        /// </summary>
        /// <param name="connectionBase"></param>
        public void CloseBaseDatos(Connection connectionBase)
        {
            // Closes only when State is 1 (adStateOpen), so calling it on a connection that never
            // opened, or was already closed, does nothing. A null argument throws
            // NullReferenceException, which is why every caller gets its connection from
            // OpenBaseDatos first.
            if (connectionBase.State == 1)
                connectionBase.Close();
        }

        /// <summary>
        /// Crear una nueva base de datos dado un nombre
        /// </summary>
        /// <param name="nombreBaseDatos"></param>
        public bool CrearBaseDatos(string nombreBaseDatos)
        {
            // ADOX Catalog.Create makes a new empty Jet file and leaves a connection open on it,
            // which is closed below.
            var catalog = new Catalog();
            ADODB.Connection cnn;
            try
            {
                // Uses the same folder and naming as the HRACTUALIZACIONES branch of
                // OpenBaseDatos, but without upper-casing. Windows paths ignore case, so
                // "hractualizaciones" still names the file OpenBaseDatos later opens.
                string fullpath = Util.Util.RutaInstalacionHR + "HRACTUALIZACIONES\\BD\\" + nombreBaseDatos + ".mdb";
                // An existing file is never overwritten. The method returns false both when the
                // file is already there and when creation fails, so false alone does not mean an
                // error occurred.
                if (!File.Exists(fullpath))
                {
                    catalog.Create("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + fullpath + "; Jet OLEDB:Database Password=<HRACTUALIZACIONES_DB_PASSWORD>;");
                    // Create leaves the catalog's ActiveConnection open on the new file; closing
                    // it here ends that connection before the method returns true.
                    cnn = catalog.ActiveConnection as ADODB.Connection;
                    if (cnn != null)
                        cnn.Close();
                    return true; 
                }
                return false;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Dropping the reference only lets the COM wrapper be collected later; it does not
                // close anything by itself.
                catalog = null;
            }
        }

        /// <summary>
        /// Duplica las comillas simples de un valor que va entre comillas en una sentencia SQL.
        /// </summary>
        /// <param name="valor"></param>
        private static string Escapar(string valor)
        {
            // Doubles each single quote so the value stays inside its quoted SQL literal; for
            // example, d'Agua becomes d''Agua. A null input returns null, and concatenating null
            // in C# adds nothing, so a null property is written as the empty literal ''. Numbers
            // and booleans placed bare in statements do not pass through here.
            return valor == null ? null : valor.Replace("'", "''");
        }

        #endregion

        #region GLPAR

        /// <summary>
        /// Reads the distinct years in HRRegClave from GLPAR, smallest first; GROUP BY on a single
        /// column acts as DISTINCT. Returns an empty list when GLPAR cannot be opened.
        /// </summary>
        public List<int> ObtenerGlparAniosInstalados()
        {
            Connection connectionBase = null;
            List<int> itemAnioList = new List<int>();
            try
            {
                OpenBaseDatos("GLPAR", out connectionBase);
                ADODB.Recordset rs;
                object recordsAffected;
                rs = connectionBase.Execute(@"select HRClvAno from HRRegClave group by HRClvAno order by HRClvAno asc", out recordsAffected);
                // An empty recordset has both BOF and EOF true, so the loop does not run;
                // otherwise MoveNext walks forward until EOF. The readers in this class use this
                // same loop.
                while (!rs.EOF && !rs.BOF)
                {
                    // Each value is converted through its text form. A Null becomes "", so
                    // int.Parse throws and control goes to the catch, with the years read so far
                    // left in the list.
                    itemAnioList.Add(int.Parse(rs.Fields[0].Value.ToString()));
                    rs.MoveNext();
                }
                // Drops the reference without calling Close on the recordset; closing the
                // connection next also closes the recordsets opened on it.
                rs = null;
                CloseBaseDatos(connectionBase);
            }
            catch
            {
                // The error is not reported, so the caller cannot tell a failed read from a
                // database with no years except by checking estadoDB.
                CloseBaseDatos(connectionBase);
            }
            return itemAnioList;
        }

        /// <summary>
        /// Returns every HRClvEstado value stored for one year, in no requested order, from
        /// whichever database the caller names rather than always GLPAR.
        /// </summary>
        public List<int> ObtenerEstadoLicenciado(string baseDatosNombre, int itemAnio)
        {
            Connection connectionBase = null;
            List<int> itemAnioList = new List<int>();
            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                ADODB.Recordset rs;
                object recordsAffected;
                // The year is sent as a quoted literal, e.g. itemAnio 7 produces where HRClvAno =
                // '7'. ObtenerRutConsulta also quotes it, while the HRArchivosLocal queries
                // compare HRAnio as a bare number.
                rs = connectionBase.Execute(@"select HRClvEstado from HRRegClave where HRClvAno = '" + itemAnio.ToString() + "'", out recordsAffected);
                while (!rs.EOF && !rs.BOF)
                {
                    itemAnioList.Add(int.Parse(rs.Fields[0].Value.ToString()));
                    rs.MoveNext();
                }
                rs = null;
                CloseBaseDatos(connectionBase);
            }
            catch
            {
                CloseBaseDatos(connectionBase);
            }
            return itemAnioList;
        }

        /// <summary>
        /// Looks up HRRutCli for a year whose HRClvEstado is 1. Returns null when no row matches,
        /// when the database is not recognized, or when the read fails.
        /// </summary>
        public string ObtenerRutConsulta(string baseDatosNombre, string itemAnio)
        {
            Connection connectionBase = null;
            string rut = null;
            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                ADODB.Recordset rs;
                object recordsAffected;
                rs = connectionBase.Execute(@"select HRRutCli from HRRegClave where HRClvAno = '" + Escapar(itemAnio) + "' and HRClvEstado = 1", out recordsAffected);
                // The loop keeps overwriting rut, so with several matching rows the last one wins:
                // for rows A then B, the result is B's value.
                while (!rs.EOF && !rs.BOF)
                {
                    rut = rs.Fields[0].Value.ToString();
                    rs.MoveNext();
                }
                rs = null;
                CloseBaseDatos(connectionBase);
            }
            catch
            {
                CloseBaseDatos(connectionBase);
            }
            return rut;
        }

        /// <summary>
        /// Lists each distinct combination of year, product id and state in HRProdCli from GLPAR,
        /// ordered by year and then product id. Only Anio, IdGlpar and Estado are filled on each
        /// Producto.
        /// </summary>
        public List<Producto> ObtenerGlparHRProdCli_ProductosAnio()
        {
            Connection connectionBase = null;
            List<Producto> productoAnioList = new List<Producto>();

            try
            {
                OpenBaseDatos("GLPAR", out connectionBase);
                ADODB.Recordset rs;
                object recordsAffected;
                rs = connectionBase.Execute(@"select HRAno,HRProdid,HREstado from HRProdCli group by HRAno,HRProdid,HREstado order by HRAno,HRProdid asc", out recordsAffected);
                while (!rs.EOF && !rs.BOF)
                {
                    // Estado is parsed as short, so a Null or non-numeric state stops the read and
                    // returns the rows gathered so far.
                    productoAnioList.Add(new Producto()
                    {
                        Anio = rs.Fields[0].Value.ToString(),
                        IdGlpar = rs.Fields[1].Value.ToString(),
                        Estado = short.Parse(rs.Fields[2].Value.ToString())
                    });
                    rs.MoveNext();
                }
                rs = null;
                CloseBaseDatos(connectionBase);
            }
            catch
            {
                CloseBaseDatos(connectionBase);
            }
            return productoAnioList;
        }

        #endregion

        #region Métodos propios de HRActualizaciones BD

        #region Archivo Local

        /// <summary>
        /// This is the first of three overloads that read HRArchivosLocal with the same column list
        /// and mapping. This one filters by year and short name, the next by year only, and the
        /// third returns every row.
        /// </summary>
        public List<ArchivoLocal> ObtenerArchivoLocal(int _itemAnio,string nombreCorto)
        {
            Connection connectionBase = null;
            List<ArchivoLocal> archivoLocalList = new List<ArchivoLocal>();
            try
            {
                OpenBaseDatos("HRACTUALIZACIONES", out connectionBase);
                ADODB.Recordset rs;
                object recordsAffected;
                // HRAnio is compared as a bare number here, while the short name goes through
                // Escapar inside quotes.
                rs = connectionBase.Execute(@"select HRAnio,HRNombreProducto,HRNombreExe,HRNombreCorto,HRTamanio,HRVersion,HRVersionHomologada,HRUbicacion,HRFechaModificacion,HRActivo from HRArchivosLocal where HRAnio = " + _itemAnio.ToString() + " and HRNombreCorto = '" + Escapar(nombreCorto) + "'", out recordsAffected);
                while (!rs.EOF && !rs.BOF)
                {
                    // Column positions in the SELECT decide the mapping, so HRNombreExe fills
                    // NombreTecnico. Only Tamanio tolerates a Null, mapped to 0. A Null in HRAnio
                    // or HRActivo fails the direct cast and ends the read with a partial list.
                    archivoLocalList.Add(new ArchivoLocal()
                    {
                        Anio = (int)rs.Fields[0].Value,
                        NombreProducto = rs.Fields[1].Value.ToString(),
                        NombreTecnico = rs.Fields[2].Value.ToString(),
                        NombreCorto = rs.Fields[3].Value.ToString(),
                        Tamanio = rs.Fields[4].Value == DBNull.Value ? 0 : long.Parse(rs.Fields[4].Value.ToString()),
                        Version = rs.Fields[5].Value.ToString(),
                        VersionHomologada = rs.Fields[6].Value.ToString(),
                        Ubicacion = rs.Fields[7].Value.ToString(),
                        FechaModificacion = rs.Fields[8].Value.ToString(),
                        Activo = (bool)rs.Fields[9].Value
                    });
                    rs.MoveNext();
                }
                rs = null;
                CloseBaseDatos(connectionBase);
            }
            catch
            {
                CloseBaseDatos(connectionBase);
            }
            return archivoLocalList;
        }

        /// <summary>
        /// Uses the same mapping as the overload above, filtered by year only; a year with no rows
        /// yields an empty list.
        /// </summary>
        public List<ArchivoLocal> ObtenerArchivoLocal(int _itemAnio)
        {
            Connection connectionBase = null;
            List<ArchivoLocal> archivoLocalList = new List<ArchivoLocal>();
            try
            {
                OpenBaseDatos("HRACTUALIZACIONES", out connectionBase);
                ADODB.Recordset rs;
                object recordsAffected;
                rs = connectionBase.Execute(@"select HRAnio,HRNombreProducto,HRNombreExe,HRNombreCorto,HRTamanio,HRVersion,HRVersionHomologada,HRUbicacion,HRFechaModificacion,HRActivo from HRArchivosLocal where HRAnio = " + _itemAnio.ToString(), out recordsAffected);
                while (!rs.EOF && !rs.BOF)
                {
                    archivoLocalList.Add(new ArchivoLocal()
                    {
                        Anio = (int)rs.Fields[0].Value,
                        NombreProducto = rs.Fields[1].Value.ToString(),
                        NombreTecnico = rs.Fields[2].Value.ToString(),
                        NombreCorto = rs.Fields[3].Value.ToString(),
                        Tamanio = rs.Fields[4].Value == DBNull.Value ? 0 : long.Parse(rs.Fields[4].Value.ToString()),
                        Version = rs.Fields[5].Value.ToString(),
                        VersionHomologada = rs.Fields[6].Value.ToString(),
                        Ubicacion = rs.Fields[7].Value.ToString(),
                        FechaModificacion = rs.Fields[8].Value.ToString(),
                        Activo = (bool)rs.Fields[9].Value
                    });
                    rs.MoveNext();
                }
                rs = null;
                CloseBaseDatos(connectionBase);
            }
            catch
            {
                CloseBaseDatos(connectionBase);
            }
            return archivoLocalList;
        }

        /// <summary>
        /// Reads the whole HRArchivosLocal table. The list overload of InsertaTablaArchivo is its
        /// counterpart for rewriting the whole table.
        /// </summary>
        public List<ArchivoLocal> ObtenerArchivoLocal()
        {
            Connection connectionBase = null;
            List<ArchivoLocal> archivoLocalList = new List<ArchivoLocal>();
            try
            {
                OpenBaseDatos("HRACTUALIZACIONES", out connectionBase);
                ADODB.Recordset rs;
                object recordsAffected;
                rs = connectionBase.Execute(@"select HRAnio,HRNombreProducto,HRNombreExe,HRNombreCorto,HRTamanio,HRVersion,HRVersionHomologada,HRUbicacion,HRFechaModificacion,HRActivo from HRArchivosLocal", out recordsAffected);
                while (!rs.EOF && !rs.BOF)
                {
                    archivoLocalList.Add(new ArchivoLocal()
                    {
                        Anio = (int)rs.Fields[0].Value,
                        NombreProducto = rs.Fields[1].Value.ToString(),
                        NombreTecnico = rs.Fields[2].Value.ToString(),
                        NombreCorto = rs.Fields[3].Value.ToString(),
                        Tamanio = rs.Fields[4].Value == DBNull.Value ? 0 : long.Parse(rs.Fields[4].Value.ToString()),
                        Version = rs.Fields[5].Value.ToString(),
                        VersionHomologada = rs.Fields[6].Value.ToString(),
                        Ubicacion = rs.Fields[7].Value.ToString(),
                        FechaModificacion = rs.Fields[8].Value.ToString(),
                        Activo = (bool)rs.Fields[9].Value
                    });
                    rs.MoveNext();
                }
                rs = null;
                CloseBaseDatos(connectionBase);
            }
            catch
            {
                CloseBaseDatos(connectionBase);
            }
            return archivoLocalList;
        }

        /// <summary>
        /// Replaces one file record by deleting rows with the same year and short name, then
        /// inserting the new values, so repeated calls leave one row per key. Returns false on any
        /// failure, including an unrecognized database name, because Execute then runs on a closed
        /// connection.
        /// </summary>
        public bool InsertaTablaArchivo(string baseDatosNombre,ArchivoLocal archivoLocal)
        {
            Connection connectionBase = null;

            object recordAffected;
            object recordAffectedInsert;

            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);

                // The delete and insert are separate statements with no transaction. If the insert
                // fails after the delete, the earlier row is already gone and the method returns
                // false.
                connectionBase.Execute(@"delete * from HRArchivosLocal where HRAnio = '" + archivoLocal.Anio + "' and HRNombreCorto = '" + Escapar(archivoLocal.NombreCorto) + "'", out recordAffected);

                // Numbers and booleans are written bare: Tamanio as digits, and Activo through
                // bool.ToString as True or False, which Jet SQL reads as boolean values. All text
                // fields pass through Escapar.
                connectionBase.Execute("insert into HRArchivosLocal (HRAnio,HRNombreProducto,HRNombreExe,HRNombreCorto,HRTamanio,HRVersion,HRVersionHomologada,HRUbicacion,HRFechaModificacion,HRActivo) " +
                    " values (" + archivoLocal.Anio + ", '" + Escapar(archivoLocal.NombreProducto) + "' , '" + Escapar(archivoLocal.NombreTecnico) + "', '" + Escapar(archivoLocal.NombreCorto) +
                    "'," + archivoLocal.Tamanio.ToString() + ",'" + Escapar(archivoLocal.Version) + "','" + Escapar(archivoLocal.VersionHomologada) + "', '" + Escapar(archivoLocal.Ubicacion) +
                    "', '" + Escapar(archivoLocal.FechaModificacion) + "', " + archivoLocal.Activo + ")  ", out recordAffectedInsert);

                CloseBaseDatos(connectionBase);

                return true;
            }
            catch
            {
                CloseBaseDatos(connectionBase);
                return false;
            }
        }

        /// <summary>
        /// Rewrites HRArchivosLocal as a whole: all rows are deleted, then each list item is
        /// inserted over the same connection. An empty list leaves the table empty and still
        /// returns true.
        /// </summary>
        public bool InsertaTablaArchivo(string baseDatosNombre, List<ArchivoLocal> archivoLocalList)
        {
            Connection connectionBase = null;

            object recordAffected;
            object recordAffectedInsert;

            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);

                connectionBase.Execute(@"delete * from HRArchivosLocal", out recordAffected);

                // If one insert fails, the items before it stay inserted and the rest are skipped,
                // so the table can end up holding only part of the list while false is returned.
                foreach (ArchivoLocal archivoLocal in archivoLocalList)
                {
                    connectionBase.Execute("insert into HRArchivosLocal (HRAnio,HRNombreProducto,HRNombreExe,HRNombreCorto,HRTamanio,HRVersion,HRVersionHomologada,HRUbicacion,HRFechaModificacion,HRActivo) " +
                " values (" + archivoLocal.Anio + ", '" + Escapar(archivoLocal.NombreProducto) + "' , '" + Escapar(archivoLocal.NombreTecnico) + "', '" + Escapar(archivoLocal.NombreCorto) +
                "'," + archivoLocal.Tamanio.ToString() + ",'" + Escapar(archivoLocal.Version) + "','" + Escapar(archivoLocal.VersionHomologada) + "', '" + Escapar(archivoLocal.Ubicacion) +
                "', '" + Escapar(archivoLocal.FechaModificacion) + "', " + archivoLocal.Activo + ")  ", out recordAffectedInsert);
                }
                CloseBaseDatos(connectionBase);

                return true;
            }
            catch
            {
                CloseBaseDatos(connectionBase);
                return false;
            }
        }

        #endregion

        #region TablaManager

        /// <summary>
        /// Creates a table only when TablaExiste reports it missing, running the DDL stored in the
        /// project resources under the table's name. Returns true only when a second TablaExiste
        /// check then finds the table; an existing table returns false with no change.
        /// </summary>
        public bool CreaTablaAmbienteLocal(string baseDatosNombre, string tablaNombre)
        {
            Connection connectionBase = null;
            bool creada = false;

            if (!TablaExiste(baseDatosNombre, tablaNombre))
            {
                // OpenBaseDatos is called outside any try, and the block below has only a finally.
                // An error from the DDL therefore closes the connection and then propagates to the
                // caller instead of returning false.
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                try
                {
                    object recordAffected;
                    // The resource key is the table name itself, so every table that can be
                    // created needs a resource entry with exactly that name.
                    connectionBase.Execute(Resources.ResourceManager.GetString(tablaNombre), out recordAffected);
                    // Checks again over a separate connection, since TablaExiste opens and closes
                    // its own.
                    if (TablaExiste(baseDatosNombre, tablaNombre))
                    {
                        creada = true;
                    }
                }
                finally
                {
                    CloseBaseDatos(connectionBase);
                }
            }

            return creada;
        }

        /// <summary>
        /// Decides existence from the query held in Resources.TablaExiste, with the table name
        /// formatted in as {0}. An open recordset (State above 0) means true; any exception,
        /// including a failed open, means false.
        /// </summary>
        public bool TablaExiste(string baseDatosNombre, string tablaNombre) 
        {
            Connection connectionBase = null;
            bool flag = false;

            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                object recordAffected;
                if (connectionBase.Execute(string.Format(Resources.TablaExiste, tablaNombre), out recordAffected) .State > 0)
                {
                    flag = true;
                }
                CloseBaseDatos(connectionBase);   
            }
            catch
            {
                flag = false;
                CloseBaseDatos(connectionBase);
            }

            return flag;
        }

        /// <summary>
        /// Starts from true and becomes false only when the first field of the TablaExiste query's
        /// first row is not null. When the query returns no rows, or fails, the result stays true.
        /// </summary>
        public bool TablaVacia(string baseDatosNombre, string tablaNombre)
        {
            Connection connectionBase = null;
            bool flag = true;

            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                ADODB.Recordset rs;
                object recordsAffected;
                rs = connectionBase.Execute(string.Format(Resources.TablaExiste, tablaNombre), out recordsAffected);
                while (!rs.EOF && !rs.BOF)
                {
                    if (rs.Fields[0].Value != null)
                    {
                        flag = false;
                        break;
                    }
                }

                rs = null;
                CloseBaseDatos(connectionBase);
            }
            catch
            { 
                CloseBaseDatos(connectionBase); 
            }

            return flag;
        }

        public bool BorrarTabla(string baseDatosNombre, string tablaNombre) 
        {
            Connection connectionBase = null;

            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                object recordAffected;
                // The table name goes into DROP TABLE as is, without brackets or escaping. True
                // means the statement ran; false covers both a missing table and a database that
                // did not open.
                connectionBase.Execute(string.Format(@"DROP TABLE {0}", tablaNombre), out recordAffected);
                CloseBaseDatos(connectionBase);
                return true;
            }
            catch
            {
                CloseBaseDatos(connectionBase);
                return false;
            }
        }

        #endregion

        #region Tabla WorkerTask

        /// <summary>
        /// Reads HRWorkerTask rows for one year and module short name. The overload below drops the
        /// name filter; both use the same column order and mapping.
        /// </summary>
        public List<WorkerTask> ObtenerWorker(int _itemAnio, string _moduloNombreCorto) 
        {
            Connection connectionBase = null;
            List<WorkerTask> workerList = new List<WorkerTask>();

            try
            {
                OpenBaseDatos("HRACTUALIZACIONES", out connectionBase);
                
                ADODB.Recordset rs;
                object recordsAffected;
                rs = connectionBase.Execute(@"select HRId,HRAnio,HRNombreCorto,HRVersionInstalada,HRVersionDisponible,HRNroDescarga,HRTipoActualizacion,HREstadoModulo,HREstadoWorker,HRFechaOperacion from HRWorkerTask where HRAnio = " + _itemAnio.ToString() + " and HRNombreCorto = '" + Escapar(_moduloNombreCorto) + "'", out recordsAffected);
                while (!rs.EOF && !rs.BOF)
                {
                    // HRNroDescarga, HREstadoModulo and HREstadoWorker map a Null to 0. HRId is
                    // cast directly, and HRAnio is turned into text, so WorkerTask.Anio is a
                    // string.
                    workerList.Add(new WorkerTask(){
                        Id = (int)rs.Fields[0].Value,
                        Anio = rs.Fields[1].Value.ToString(),
                        NombreCorto = rs.Fields[2].Value.ToString(),
                        VersionInstalada = rs.Fields[3].Value.ToString(),
                        VersionDisponible = rs.Fields[4].Value.ToString(),
                        NroDescarga = (rs.Fields[5].Value == DBNull.Value) ? 0 : (int)rs.Fields[5].Value,
                        TipoActualizacion = rs.Fields[6].Value.ToString(),
                        EstadoModulo = (rs.Fields[7].Value == DBNull.Value) ? 0 : (int)rs.Fields[7].Value,
                        EstadoWorker = (rs.Fields[8].Value == DBNull.Value) ? 0 : (int)rs.Fields[8].Value,
                        FechaOperacion = rs.Fields[9].Value.ToString()
                    });
                    rs.MoveNext();
                }
                rs = null;
                CloseBaseDatos(connectionBase);
            }
            catch
            {
                CloseBaseDatos(connectionBase);
            }
            return workerList;
        }

        /// <summary>
        /// Uses the same query and mapping as the overload above, limited by year only.
        /// </summary>
        public List<WorkerTask> ObtenerWorker(int _itemAnio)
        {
            Connection connectionBase = null;
            List<WorkerTask> workerList = new List<WorkerTask>();

            try
            {
                OpenBaseDatos("HRACTUALIZACIONES", out connectionBase);

                ADODB.Recordset rs;
                object recordsAffected;
                rs = connectionBase.Execute(@"select HRId,HRAnio,HRNombreCorto,HRVersionInstalada,HRVersionDisponible,HRNroDescarga,HRTipoActualizacion,HREstadoModulo,HREstadoWorker,HRFechaOperacion from HRWorkerTask where HRAnio = " + _itemAnio.ToString(), out recordsAffected);
                while (!rs.EOF && !rs.BOF)
                {
                    workerList.Add(new WorkerTask()
                    {
                        Id = (int)rs.Fields[0].Value,
                        Anio = rs.Fields[1].Value.ToString(),
                        NombreCorto = rs.Fields[2].Value.ToString(),
                        VersionInstalada = rs.Fields[3].Value.ToString(),
                        VersionDisponible = rs.Fields[4].Value.ToString(),
                        NroDescarga = (rs.Fields[5].Value == DBNull.Value) ? 0 : (int)rs.Fields[5].Value,
                        TipoActualizacion = rs.Fields[6].Value.ToString(),
                        EstadoModulo = (rs.Fields[7].Value == DBNull.Value) ? 0 : (int)rs.Fields[7].Value,
                        EstadoWorker = (rs.Fields[8].Value == DBNull.Value) ? 0 : (int)rs.Fields[8].Value,
                        FechaOperacion = rs.Fields[9].Value.ToString()
                    });
                    rs.MoveNext();
                }
                rs = null;
                CloseBaseDatos(connectionBase);
            }
            catch
            {
                CloseBaseDatos(connectionBase);
            }
            return workerList;
        }

        /// <summary>
        /// Adds one worker row. HRId is left out of the column list, so the table assigns it. Null
        /// counters and states are written as 0 through GetValueOrDefault.
        /// </summary>
        public bool InsertarWorker(string baseDatosNombre, WorkerTask worker) 
        {
            Connection connectionBase = null;
            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                object recordsAffected;
                // Anio is concatenated bare, so it must hold digits; an empty Anio makes the
                // statement invalid and the method returns false.
                connectionBase.Execute("insert into HRWorkerTask (HRAnio,HRNombreCorto,HRVersionInstalada,HRVersionDisponible,HRNroDescarga,HRTipoActualizacion,HREstadoModulo,HREstadoWorker,HRFechaOperacion) " +
                    " values (" + worker.Anio + ", '" + Escapar(worker.NombreCorto) + "' , '" + Escapar(worker.VersionInstalada) + "', '" + Escapar(worker.VersionDisponible) +
                    "'," + worker.NroDescarga.GetValueOrDefault().ToString() + ",'" + Escapar(worker.TipoActualizacion) + "'," + worker.EstadoModulo.GetValueOrDefault().ToString() + ", " + worker.EstadoWorker.GetValueOrDefault().ToString() +
                    ", '" + Escapar(worker.FechaOperacion) + "')", out recordsAffected);
                
                CloseBaseDatos(connectionBase);
                return true;
            }
            catch
            {
                CloseBaseDatos(connectionBase);
                return false;
            }
        }

        /// <summary>
        /// Inserts each worker over one connection with the same statement as the single-item
        /// overload, without deleting anything first. A failing item stops the loop, keeps the
        /// earlier inserts and returns false.
        /// </summary>
        public bool InsertarWorker(string baseDatosNombre, List<WorkerTask> workerList)
        {
            Connection connectionBase = null;
            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);

                foreach (WorkerTask worker in workerList)
                {
                    object recordsAffected;
                    connectionBase.Execute("insert into HRWorkerTask (HRAnio,HRNombreCorto,HRVersionInstalada,HRVersionDisponible,HRNroDescarga,HRTipoActualizacion,HREstadoModulo,HREstadoWorker,HRFechaOperacion) " +
                        " values (" + worker.Anio + ", '" + Escapar(worker.NombreCorto) + "' , '" + Escapar(worker.VersionInstalada) + "', '" + Escapar(worker.VersionDisponible) +
                        "'," + worker.NroDescarga.GetValueOrDefault().ToString() + ",'" + Escapar(worker.TipoActualizacion) + "'," + worker.EstadoModulo.GetValueOrDefault().ToString() + ", " + worker.EstadoWorker.GetValueOrDefault().ToString() +
                        ", '" + Escapar(worker.FechaOperacion) + "')", out recordsAffected);
                }
                CloseBaseDatos(connectionBase);
                return true;
            }
            catch
            {
                CloseBaseDatos(connectionBase);
                return false;
            }
        }

        /// <summary>
        /// Rewrites every column of the row whose HRId equals worker.Id. When no row has that id,
        /// nothing changes and the method still returns true.
        /// </summary>
        public bool ActualizarWorker(string baseDatosNombre, WorkerTask worker) 
        {
            Connection connectionBase = null;
            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                object recordAffected;
                // HRAnio is set as a quoted value here, while both inserts write it bare.
                connectionBase.Execute("update HRWorkerTask set HRAnio = '" + Escapar(worker.Anio) + "', HRNombreCorto = '" + Escapar(worker.NombreCorto) + "', HRVersionInstalada = '" + Escapar(worker.VersionInstalada) +
                    "', HRVersionDisponible = '" + Escapar(worker.VersionDisponible) + "', HRNroDescarga = " + worker.NroDescarga.GetValueOrDefault().ToString() + ",HRTipoActualizacion = '" + Escapar(worker.TipoActualizacion) + "',HREstadoModulo = " +
                    worker.EstadoModulo.GetValueOrDefault().ToString() + ", HREstadoWorker = " + worker.EstadoWorker.GetValueOrDefault().ToString() + ", HRFechaOperacion = '" + Escapar(worker.FechaOperacion) + "' where HRId = " + worker.Id.ToString(), out recordAffected);

                CloseBaseDatos(connectionBase);
                return true;
            }
            catch
            {
                CloseBaseDatos(connectionBase);
                return false;
            }
        }

        /// <summary>
        /// Deletes by year and short name, not by HRId, so every worker row of that module and year
        /// is removed, not only the one passed in.
        /// </summary>
        public bool BorrarWorker(string baseDatosNombre, WorkerTask worker) 
        {
            Connection connectionBase = null;
            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                object recordAffected;
                connectionBase.Execute(@"delete from HRWorkerTask where HRAnio = " + worker.Anio + " and HRNombreCorto = '" + Escapar(worker.NombreCorto) + "'", out recordAffected);
                CloseBaseDatos(connectionBase);

                return true;
            }
            catch
            {
                CloseBaseDatos(connectionBase);
                return false;
            }
        }

        /// <summary>
        /// Purges finished workers: rows whose HREstadoWorker equals the Complete or Cancel value
        /// of UtilAppCliente.WorkerTaskState, and whose operation date falls on or before the
        /// cutoff.
        /// </summary>
        public bool BorrarWorkerInnecesarios(string baseDatosNombre, string fechaBorradoHasta) 
        {
            Connection connectionBase = null;
            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                object recordAffected;
                // Both the stored text and the cutoff are converted with Jet's DateValue, so
                // fechaBorradoHasta must be text DateValue can parse; otherwise the statement
                // fails and false is returned. Rows in any other state are kept, whatever their
                // date.
                connectionBase.Execute("delete from HRWorkerTask where (hrestadoworker = " + 
                     ((int)UtilAppCliente.WorkerTaskState.Complete).ToString() + " or hrestadoworker = " + ((int)UtilAppCliente.WorkerTaskState.Cancel).ToString() + 
                     ") and DateValue(hrfechaoperacion) <= DateValue('" + Escapar(fechaBorradoHasta) + "')", out recordAffected);
                
                CloseBaseDatos(connectionBase);

                return true;
            }
            catch
            {
                CloseBaseDatos(connectionBase);
                return false;
            }
        }

        #endregion

        #region Tabla Producto

        /// <summary>
        /// Appends products with explicit HRId values and does not clear the table first. Running
        /// BorrarProductos beforehand makes the pair replace the catalog.
        /// </summary>
        public bool InsertarProducto(string baseDatosNombre, List<Producto> productoList) 
        { 
            Connection connectionBase = null;
            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                foreach (Producto producto in productoList)
                {
                    object recordsAffected;
                    // IdGlpar is a string but is written bare, so it must be numeric text. Activo
                    // and ProductoRed become True or False.
                    connectionBase.Execute("insert into HRProductos (HRId,HRIdGlpar,HRNombre,HRNombreCorto,HRExeAbreviado,HRActivo,HRProductoRed) " +
                        " values (" + producto.Id + "," + producto.IdGlpar + ", '" + Escapar(producto.Descripcion) + "' , '" + Escapar(producto.NombreCorto) + "', '" + Escapar(producto.ExeNombreFiltro) +
                        "'," + producto.Activo + "," + producto.ProductoRed + ")", out recordsAffected);
                }
                CloseBaseDatos(connectionBase);
                return true;
            }
            catch
            {
                CloseBaseDatos(connectionBase);
                return false;
            }
        }

        /// <summary>
        /// Removes all HRProductos rows, returning true once the statement runs, even if the table
        /// was already empty.
        /// </summary>
        public bool BorrarProductos(string baseDatosNombre)
        {
            Connection connectionBase = null;
            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                object recordAffected;
                connectionBase.Execute(@"delete from HRProductos", out recordAffected);
                CloseBaseDatos(connectionBase);
                return true;
            }
            catch
            {
                CloseBaseDatos(connectionBase);
                return false;
            }
        }

        /// <summary>
        /// Reads HRProductos with SELECT *, so the mapping depends on physical column order.
        /// Positions 0 to 6 must be HRId, HRIdGlpar, HRNombre, HRNombreCorto, HRExeAbreviado,
        /// HRActivo and HRProductoRed, the order InsertarProducto writes. Unlike the other readers,
        /// a failure returns an empty list rather than a partial one.
        /// </summary>
        public List<Producto> ObtenerProducto(string baseDatosNombre)
        {
            Connection connectionBase = null;
            List<Producto> productoList = new List<Producto>();

            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                ADODB.Recordset rs;
                object recordsAffected;
                rs = connectionBase.Execute(@"select * from HRProductos", out recordsAffected);
                while (!rs.EOF && !rs.BOF)
                {
                    productoList.Add(new Producto()
                    {
                        Id = (int)rs.Fields[0].Value,
                        IdGlpar = rs.Fields[1].Value.ToString(),
                        Descripcion = rs.Fields[2].Value.ToString(),
                        NombreCorto = rs.Fields[3].Value.ToString(),
                        ExeNombreFiltro = rs.Fields[4].Value.ToString(),
                        Activo = (bool)rs.Fields[5].Value,
                        ProductoRed = (bool)rs.Fields[6].Value
                    });
                    rs.MoveNext();
                }
                rs = null;
                CloseBaseDatos(connectionBase);
            }
            catch
            {
                productoList.Clear(); //sin catalogo parcial: el llamador usa el catalogo predeterminado
                CloseBaseDatos(connectionBase);
            }
            return productoList;
        }

        #endregion

        #endregion

        #region Métodos Propios de Ambiente Local

        #region Métodos de Plus - Enterprise

        /// <summary>
        /// Probes for a column by running SELECT TOP 1 with it; success means true and any
        /// exception means false. A missing table or a database that did not open also reads as a
        /// missing column. Both names are inserted unquoted.
        /// </summary>
        public bool ColumnaExiste(string baseDatosNombre, string tablaNombre, string columnaNombre) 
        {
            Connection connectionBase = null;

            bool flag = true;

            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                object recordAffected;
                connectionBase.Execute("SELECT TOP 1 " + columnaNombre + " FROM " + tablaNombre, out recordAffected);
                CloseBaseDatos(connectionBase);
            }
            catch
            {
                flag = false;
                CloseBaseDatos(connectionBase);
            }

            return flag;
        }

        /// <summary>
        /// Empties HRPlusEnterprise, returning true once the delete runs, whatever the row count.
        /// </summary>
        public bool BorrarPlusEnterprise(string baseDatosNombre)
        {
            Connection connectionBase = null;
            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                object recordAffected;
                connectionBase.Execute(@"delete from HRPlusEnterprise", out recordAffected);
                CloseBaseDatos(connectionBase);

                return true;
            }
            catch
            {
                CloseBaseDatos(connectionBase);
                return false;
            }
        }

        /// <summary>
        /// Reads all HRPlusEnterprise rows. HRAnio is cast directly to int, so a Null year ends the
        /// read with a partial list.
        /// </summary>
        public List<PlusEnterprise> ObtenerPlusEnterprise(string baseDatosNombre)
        {
            Connection connectionBase = null;
            List<PlusEnterprise> plusEnterpriseList = new List<PlusEnterprise>();

            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                ADODB.Recordset rs;
                object recordsAffected;
                rs = connectionBase.Execute(@"select HRAnio,HRNombreCorto,HRTipo,HRTipoDescripcion from HRPlusEnterprise", out recordsAffected);
                while (!rs.EOF && !rs.BOF)
                {
                    plusEnterpriseList.Add(new PlusEnterprise()
                    {
                        HRAnio = (int)rs.Fields[0].Value,
                        HRNombreCorto = rs.Fields[1].Value.ToString(),
                        HRTipo = rs.Fields[2].Value.ToString(),
                        HRTipoDescripcion = rs.Fields[3].Value.ToString(),
                    });
                    rs.MoveNext();
                }
                rs = null;
                CloseBaseDatos(connectionBase);
            }
            catch
            {
                CloseBaseDatos(connectionBase);
            }
            return plusEnterpriseList;
        }

        /// <summary>
        /// Uses the same mapping as the overload above, limited to one year compared as a bare
        /// number.
        /// </summary>
        public List<PlusEnterprise> ObtenerPlusEnterprise(string baseDatosNombre, int itemAnio)
        {
            Connection connectionBase = null;
            List<PlusEnterprise> plusEnterpriseList = new List<PlusEnterprise>();

            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                ADODB.Recordset rs;
                object recordsAffected;
                rs = connectionBase.Execute(@"select HRAnio,HRNombreCorto,HRTipo,HRTipoDescripcion from HRPlusEnterprise where HRAnio = " + itemAnio.ToString(), out recordsAffected);
                while (!rs.EOF && !rs.BOF)
                {
                    plusEnterpriseList.Add(new PlusEnterprise()
                    {
                        HRAnio = (int)rs.Fields[0].Value,
                        HRNombreCorto = rs.Fields[1].Value.ToString(),
                        HRTipo = rs.Fields[2].Value.ToString(),
                        HRTipoDescripcion = rs.Fields[3].Value.ToString(),
                    });
                    rs.MoveNext();
                }
                rs = null;
                CloseBaseDatos(connectionBase);
            }
            catch
            {
                CloseBaseDatos(connectionBase);
            }
            return plusEnterpriseList;
        }

        #endregion

        #region Insertar Plus - Enterprise

        /// <summary>
        /// Appends each item over one connection without deleting first; running
        /// BorrarPlusEnterprise beforehand rebuilds the table. A failing item keeps the earlier
        /// inserts and returns false.
        /// </summary>
        public bool InsertarPlusEnterprise(string baseDatosNombre, List<PlusEnterprise> plusEnterpriseList) 
        {
            Connection connectionBase = null;
            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                foreach (PlusEnterprise plusEnterprise in plusEnterpriseList)
                {
                    object recordsAffected;
                    connectionBase.Execute("insert into HRPlusEnterprise (HRAnio,HRNombreCorto,HRTipo,HRTipoDescripcion) " +
                        " values (" + plusEnterprise.HRAnio.ToString() + ", '" + Escapar(plusEnterprise.HRNombreCorto) + "' , '" + Escapar(plusEnterprise.HRTipo) + "' , '" + 
                        Escapar(plusEnterprise.HRTipoDescripcion) + "')", out recordsAffected);
                }
                CloseBaseDatos(connectionBase);
                return true;
            }
            catch
            {
                CloseBaseDatos(connectionBase);
                return false;
            }
        }

        /// <summary>
        /// Single-item form of the insert above. It does not check whether the same year and short
        /// name are already present.
        /// </summary>
        public bool InsertarPlusEnterprise(string baseDatosNombre, PlusEnterprise plusEnterprise) 
        {
            Connection connectionBase = null;
            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);

                object recordsAffected;
                connectionBase.Execute("insert into HRPlusEnterprise (HRAnio,HRNombreCorto,HRTipo,HRTipoDescripcion) " +
                    " values (" + plusEnterprise.HRAnio.ToString() + ", '" + Escapar(plusEnterprise.HRNombreCorto) + "' , '" + Escapar(plusEnterprise.HRTipo) + "' , '" + 
                    Escapar(plusEnterprise.HRTipoDescripcion) + "')", out recordsAffected);
                CloseBaseDatos(connectionBase);
                return true;
            }
            catch
            {
                CloseBaseDatos(connectionBase);
                return false;
            }
        }

        #endregion

        #region Actualizar

        /// <summary>
        /// Updates HRArchivosLocal, not HRPlusEnterprise, setting HRVersion and HRVersionHomologada
        /// on the rows with the given year and short name. When no row matches, nothing changes and
        /// true is still returned.
        /// </summary>
        public bool ActualizarVersionPlusEnterprise(string baseDatosNombre, int itemAnio, string nombreCorto, string version, string versionHomologada) 
        {
            Connection connectionBase = null;
            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                object recordAffected;
                connectionBase.Execute(@"update HRArchivosLocal set HRVersion = '" + Escapar(version) + "', HRVersionHomologada = '" +
                    Escapar(versionHomologada) + "'  where HRAnio = " + itemAnio.ToString() + "  and HRNombreCorto = '" + Escapar(nombreCorto) + "'", out recordAffected);
                CloseBaseDatos(connectionBase);

                return true;
            }
            catch
            {
                CloseBaseDatos(connectionBase);
                return false;
            }
        }

        /// <summary>
        /// Changes HRTipo and HRTipoDescripcion on the rows keyed by year and short name, leaving
        /// the key columns untouched. A missing row returns true with no effect.
        /// </summary>
        public bool ActualizarPlusEnterprise(string baseDatosNombre, PlusEnterprise plusEnterprise)
        {
            Connection connectionBase = null;
            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);

                object recordAffected;
                connectionBase.Execute(@"update HRPlusEnterprise set HRTipo = '" + Escapar(plusEnterprise.HRTipo) + "', HRTipoDescripcion = '" +
                    Escapar(plusEnterprise.HRTipoDescripcion) + "' where HRAnio = " + plusEnterprise.HRAnio.ToString() + " and HRNombreCorto = '" +
                    Escapar(plusEnterprise.HRNombreCorto) + "' ", out recordAffected);

                CloseBaseDatos(connectionBase);
                return true;
            }
            catch
            {
                CloseBaseDatos(connectionBase);
                return false;
            }
        }

        #endregion

        #endregion
    }
}
