/*
 * Reads update-tool data from local Access databases through ADO (ADODB), using the Jet OLE DB
 * provider. OpenBaseDatos maps a short database name to a file under Util.RutaInstalacionHR, opens
 * a connection and records the outcome in estadoDB. Each query method then opens its own
 * connection, runs one query, copies rows into model objects by column position and closes the
 * connection on both the success and the failure path. Queries that take text from callers send it
 * as ADO parameters through EjecutarConsultaParametrizada, while integer years are concatenated
 * into the SQL. Errors are caught rather than thrown, so callers see them only as empty, partial
 * or null results.
 */
using System;
using System.Collections.Generic;

namespace WindowsFormsApp
{
    public class AccessDal
    {
        /// <summary>
        /// Outcome of the last OpenBaseDatos call: "OK" after a successful open, "Fail" after an
        /// exception, and an empty string when the name matched no case and nothing was opened.
        /// </summary>
        public string estadoDB;

        /// <summary>
        /// Always assigns a new Connection to connectionBase, even when the open fails, so callers
        /// can pass it to CloseBaseDatos. The name is upper-cased first, so "glpar" and "GLPAR"
        /// pick the same database. An unknown name leaves the connection closed without raising an
        /// error, and the caller's next Execute then fails inside its own try block.
        /// </summary>
        public void OpenBaseDatos(string baseDatoNombre, out ADODB.Connection connectionBase)
        {
            connectionBase = new ADODB.Connection();
            baseDatoNombre = baseDatoNombre.ToUpper();
            estadoDB = string.Empty;

            try
            {
                switch (baseDatoNombre)
                {
                    case "HRACTUALIZACIONES":
                        // A freshly created ADO Connection starts closed (State 0), so this guard
                        // passes on every call.
                        if (connectionBase.State == 0)
                        {
                            // The database file name is built from the upper-cased name, so this
                            // case opens HRACTUALIZACIONES.mdb inside the HRACTUALIZACIONES\BD
                            // folder.
                            string rutaHR = Util.RutaInstalacionHR + "HRACTUALIZACIONES\\BD\\" + baseDatoNombre + ".mdb";
                            connectionBase.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + rutaHR + ";Jet OLEDB:Database Password=<HRACTUALIZACIONES_DB_PASSWORD>;";
                            connectionBase.Open();
                            estadoDB = "OK";
                        }
                        break;
                    case "GLPAR":
                        if (connectionBase.State == 0)
                        {
                            connectionBase.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Util.RutaInstalacionHR + "PAR\\GLPAR.mdb;Jet OLEDB:Database Password=<GLPAR_DB_PASSWORD>;";
                            connectionBase.Open();
                            estadoDB = "OK";
                        }
                        break;
                }
            }
            catch (Exception)
            {
                estadoDB = "Fail";
                // If Open itself threw, the connection is still closed and CloseBaseDatos does
                // nothing; the call only matters when a later step fails on an open connection.
                CloseBaseDatos(connectionBase);
            }
        }

        /// <summary>
        /// Closes only when ADO reports the connection open (State 1), so it can be called on a
        /// closed or never-opened connection without error.
        /// </summary>
        public void CloseBaseDatos(ADODB.Connection connectionBase)
        {
            if (connectionBase.State == 1)
                connectionBase.Close();
        }

        /// <summary>
        /// Each value becomes a positional adVarWChar input parameter with a size of 255, appended
        /// in order to fill the "?" placeholders in consulta, so the number and order of values
        /// must match the placeholders. The parameters are already held in the Command's
        /// collection, so Type.Missing is passed to Execute in place of a parameter array.
        /// </summary>
        private ADODB.Recordset EjecutarConsultaParametrizada(ADODB.Connection connectionBase, string consulta, params string[] valores)
        {
            ADODB.Command comando = new ADODB.Command();
            comando.ActiveConnection = connectionBase;
            comando.CommandText = consulta;
            foreach (string valor in valores)
                comando.Parameters.Append(comando.CreateParameter(string.Empty, ADODB.DataTypeEnum.adVarWChar, ADODB.ParameterDirectionEnum.adParamInput, 255, valor));
            object registros;
            object parametros = Type.Missing;
            return comando.Execute(out registros, ref parametros, -1);
        }

        /// <summary>
        /// Lists the tasks whose operation date is on or after fechaDesde. Unlike the other
        /// readers, it returns null on any failure, so callers can tell a failed read from an empty
        /// result.
        /// </summary>
        public List<WorkerTask> ObtenerEstadoWorkerHRProductos(string fechaDesde)
        {
            ADODB.Connection connectionBase = null;
            List<WorkerTask> itemResultado = new List<WorkerTask>();
            try
            {
                OpenBaseDatos("HRACTUALIZACIONES", out connectionBase);
                // CDate on both sides makes Jet compare the values as dates instead of as text, so
                // fechaDesde must be a string Jet can convert to a date.
                string consulta = "select HRNombreCorto,HREstadoWorker,HRFechaOperacion from HRWorkerTask where CDate(HRFechaOperacion) >= CDate(?) order by HRNombreCorto asc";
                ADODB.Recordset oRec = EjecutarConsultaParametrizada(connectionBase, consulta, fechaDesde);

                // On an empty recordset both EOF and BOF are true, so the loop body never runs;
                // otherwise it stops once MoveNext passes the last row.
                while (!(oRec.EOF || oRec.BOF))
                {
                    itemResultado.Add(new WorkerTask
                    {
                        NombreCorto = oRec.Fields[0].Value.ToString(),
                        EstadoWorker = oRec.Fields[1].Value == DBNull.Value ? 0 : (int)oRec.Fields[1].Value,
                        FechaOperacion = oRec.Fields[2].Value.ToString()
                    });
                    oRec.MoveNext();
                }
                oRec = null;
                CloseBaseDatos(connectionBase);
            }
            catch (Exception)
            {
                itemResultado = null; //sin lectura no se sabe si hay trabajos en curso
                CloseBaseDatos(connectionBase);
            }
            return itemResultado;
        }

        /// <summary>
        /// Overload by year: returns tasks joined to their product description, filtered to the
        /// listed module and worker state codes. On failure the rows already read are returned, so
        /// the list may be partial.
        /// </summary>
        public List<WorkerTask> ObtenerEstadoWorkerHRProductos(int itemAnio)
        {
            ADODB.Connection connectionBase = null;
            List<WorkerTask> itemResultado = new List<WorkerTask>();
            try
            {
                OpenBaseDatos("HRACTUALIZACIONES", out connectionBase);
                // itemAnio is an int, so formatting it into the SQL yields only digits. The inner
                // join drops tasks whose short name has no HRProductos row. Ordering by name and
                // then date keeps each module's operations together, earliest first.
                string consulta = string.Format(@"select t1.HRNombreCorto,t2.HRNombre,t1.HRVersionDisponible,t1.HREstadoModulo,t1.HREstadoWorker,t1.HRFechaOperacion,t1.HRAnio 
                                            from HRWorkerTask t1 inner
                                            join HRProductos t2 on t1.HRNombreCorto = t2.HRNombreCorto
                                            where
                                            t1.HREstadoModulo in (1, 3, 4)
                                            and t1.HREstadoWorker in (3, 6)
                                            and t1.HRAnio = {0}
                                            order by t1.HRNombreCorto, t1.HRFechaOperacion asc", itemAnio);
                object registros;
                ADODB.Recordset oRec = connectionBase.Execute(consulta, out registros, -1);

                while (!(oRec.EOF || oRec.BOF))
                {
                    itemResultado.Add(new WorkerTask
                    {
                        NombreCorto = oRec.Fields[0].Value.ToString(),
                        NombreDescripcion = oRec.Fields[1].Value.ToString(),
                        VersionDisponible = oRec.Fields[2].Value.ToString(),
                        EstadoModulo = (int)oRec.Fields[3].Value,
                        EstadoWorker = (int)oRec.Fields[4].Value,
                        FechaOperacion = oRec.Fields[5].Value.ToString(),
                        Anio = oRec.Fields[6].Value.ToString()
                    });
                    oRec.MoveNext();
                }
                oRec = null;
                CloseBaseDatos(connectionBase);
            }
            catch (Exception)
            {
                CloseBaseDatos(connectionBase);
            }
            return itemResultado;
        }

        /// <summary>
        /// Reads the product catalog from whichever database name the caller passes.
        /// </summary>
        public List<Producto> ObtenerProducto(string baseDatosNombre)
        {
            ADODB.Connection connectionBase = null;
            List<Producto> lstResultado = new List<Producto>();
            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                // "select *" is read by column index 0 to 6, so the list depends on the table's
                // column order.
                string consulta = "select * from HRProductos";
                object registros;
                ADODB.Recordset oRec = connectionBase.Execute(consulta, out registros, -1);

                while (!(oRec.EOF || oRec.BOF))
                {
                    lstResultado.Add(new Producto
                    {
                        Id = (int)oRec.Fields[0].Value,
                        IdGlpar = oRec.Fields[1].Value.ToString(),
                        Descripcion = oRec.Fields[2].Value.ToString(),
                        NombreCorto = oRec.Fields[3].Value.ToString(),
                        ExeNombreFiltro = oRec.Fields[4].Value.ToString(),
                        Activo = (bool)oRec.Fields[5].Value,
                        ProductoRed = (bool)oRec.Fields[6].Value
                    });
                    oRec.MoveNext();
                }
                oRec = null;
                CloseBaseDatos(connectionBase);
            }
            catch (Exception)
            {
                lstResultado.Clear(); //sin catalogo parcial: el llamador usa el catalogo predeterminado
                CloseBaseDatos(connectionBase);
            }
            return lstResultado;
        }

        /// <summary>
        /// Returns the HRPlusEnterprise rows for one year. A failure partway through returns the
        /// rows added before it.
        /// </summary>
        public List<PlusEnterprise> ObtenerPlusEnterprise(string baseDatosNombre, int itemAnio)
        {
            ADODB.Connection connectionBase = null;
            List<PlusEnterprise> lstResultado = new List<PlusEnterprise>();
            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                string consulta = "select HRAnio,HRNombreCorto,HRTipo,HRTipoDescripcion from HRPlusEnterprise where HRAnio = " + itemAnio.ToString();
                object registros;
                ADODB.Recordset oRec = connectionBase.Execute(consulta, out registros, -1);

                while (!(oRec.EOF || oRec.BOF))
                {
                    lstResultado.Add(new PlusEnterprise
                    {
                        HRAnio = (int)oRec.Fields[0].Value,
                        HRNombreCorto = oRec.Fields[1].Value.ToString(),
                        HRTipo = oRec.Fields[2].Value.ToString(),
                        HRTipoDescripcion = oRec.Fields[3].Value.ToString()
                    });
                    oRec.MoveNext();
                }
                oRec = null;
                CloseBaseDatos(connectionBase);
            }
            catch (Exception)
            {
                CloseBaseDatos(connectionBase);
            }
            return lstResultado;
        }

        /// <summary>
        /// Returns the local-file records for one year. Any exception ends the read, and the rows
        /// collected up to that point are returned.
        /// </summary>
        public List<ArchivoLocal> ObtenerArchivoLocal(int itemAnio)
        {
            ADODB.Connection connectionBase = null;
            List<ArchivoLocal> lstResultado = new List<ArchivoLocal>();
            try
            {
                OpenBaseDatos("HRACTUALIZACIONES", out connectionBase);
                string consulta = "select HRAnio,HRNombreProducto,HRNombreExe,HRNombreCorto,HRTamanio,HRVersion,HRVersionHomologada,HRUbicacion,HRFechaModificacion,HRActivo from HRArchivosLocal where HRAnio = " + itemAnio.ToString();
                object registros;
                ADODB.Recordset oRec = connectionBase.Execute(consulta, out registros, -1);

                while (!(oRec.EOF || oRec.BOF))
                {
                    lstResultado.Add(new ArchivoLocal
                    {
                        Anio = (int)oRec.Fields[0].Value,
                        NombreProducto = oRec.Fields[1].Value.ToString(),
                        NombreTecnico = oRec.Fields[2].Value.ToString(),
                        NombreCorto = oRec.Fields[3].Value.ToString(),
                        Tamanio = oRec.Fields[4].Value == DBNull.Value ? 0 : long.Parse(oRec.Fields[4].Value.ToString()),
                        Version = oRec.Fields[5].Value.ToString(),
                        VersionHomologada = oRec.Fields[6].Value.ToString(),
                        Ubicacion = oRec.Fields[7].Value.ToString(),
                        FechaModificacion = oRec.Fields[8].Value.ToString(),
                        Activo = (bool)oRec.Fields[9].Value
                    });
                    oRec.MoveNext();
                }
                oRec = null;
                CloseBaseDatos(connectionBase);
            }
            catch (Exception)
            {
                CloseBaseDatos(connectionBase);
            }
            return lstResultado;
        }

        /// <summary>
        /// Returns every HRWorkerTask row for one year and module short name; the name is passed as
        /// a parameter, while the year is concatenated into the SQL.
        /// </summary>
        public List<WorkerTask> ObtenerWorker(int itemAnio, string moduloNombreCorto)
        {
            ADODB.Connection connectionBase = null;
            List<WorkerTask> itemResultado = new List<WorkerTask>();
            try
            {
                OpenBaseDatos("HRACTUALIZACIONES", out connectionBase);
                string consulta = "select HRId,HRAnio,HRNombreCorto,HRVersionInstalada,HRVersionDisponible,HRNroDescarga,HRTipoActualizacion,HREstadoModulo,HREstadoWorker,HRFechaOperacion from HRWorkerTask where HRAnio = " + itemAnio.ToString() + " and HRNombreCorto = ?";
                ADODB.Recordset oRec = EjecutarConsultaParametrizada(connectionBase, consulta, moduloNombreCorto);

                while (!(oRec.EOF || oRec.BOF))
                {
                    itemResultado.Add(new WorkerTask
                    {
                        Id = (int)oRec.Fields[0].Value,
                        Anio = oRec.Fields[1].Value.ToString(),
                        NombreCorto = oRec.Fields[2].Value.ToString(),
                        VersionInstalada = oRec.Fields[3].Value.ToString(),
                        VersionDisponible = oRec.Fields[4].Value.ToString(),
                        NroDescarga = oRec.Fields[5].Value == DBNull.Value ? 0 : (int)oRec.Fields[5].Value,
                        TipoActualizacion = oRec.Fields[6].Value.ToString(),
                        EstadoModulo = oRec.Fields[7].Value == DBNull.Value ? 0 : (int)oRec.Fields[7].Value,
                        EstadoWorker = oRec.Fields[8].Value == DBNull.Value ? 0 : (int)oRec.Fields[8].Value,
                        FechaOperacion = oRec.Fields[9].Value.ToString()
                    });
                    oRec.MoveNext();
                }
                oRec = null;
                CloseBaseDatos(connectionBase);
            }
            catch (Exception)
            {
                CloseBaseDatos(connectionBase);
            }
            return itemResultado;
        }

        /// <summary>
        /// Returns the HRRutCli value of an HRRegClave row for the given year with HRClvEstado = 1,
        /// or null when there is no such row or the read fails. itemAnio is a string here and is
        /// sent as a text parameter.
        /// </summary>
        public string ObtenerRutConsulta(string baseDatosNombre, string itemAnio)
        {
            ADODB.Connection connectionBase = null;
            string resultadoRut = null;
            try
            {
                OpenBaseDatos(baseDatosNombre, out connectionBase);
                string consulta = "select HRRutCli from HRRegClave where HRClvAno = ? and HRClvEstado = 1";
                ADODB.Recordset oRec = EjecutarConsultaParametrizada(connectionBase, consulta, itemAnio);

                while (!(oRec.EOF || oRec.BOF))
                {
                    // Each row overwrites the previous one, so when several rows match, the last
                    // one read is returned.
                    resultadoRut = oRec.Fields[0].Value.ToString();
                    oRec.MoveNext();
                }
                oRec = null;
                CloseBaseDatos(connectionBase);
            }
            catch (Exception)
            {
                CloseBaseDatos(connectionBase);
            }
            return resultadoRut;
        }
    }
}
