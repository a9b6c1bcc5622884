/*
 * Runs the update cycle for each year and catalog module as chained BackgroundWorker jobs: check
 * against versiones.csv, download a zip, extract it, then install by copying files. Each step is
 * recorded through InsertarWorker and mirrored on formMainInstancia. Jobs are keyed
 * anio_nombreCorto_accion in Util.Util.WorkerParams.WorkerPool, so a repeated start with the same
 * key is ignored until Thread_TR_Worker_Completed removes it. Steps pass strings of the form
 * anio;nombreCorto;versionDisponible;nroDescarga;tipoActualizacion;urlBase;anioLicenciado.
 * Failures go to TR_Worker_Error with a leading code 1, 2, 3 or 5 naming the step that failed.
 * mainNegocio is shared with the form, so both read the same catalogs and year list.
 */
#region --LIBRERIAS USADAS--

using CL.CyvaVio.Bussiness;
using CL.CyvaVio.Data.Enums;
using CL.CyvaVio.Entity;
using CL.CyvaVio.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
#endregion

namespace CL.CyvaVio.Win.TR_worker.Workers
{
    /// <summary>
    /// CLASE TR_WORKER_MAIN (IMPLEMENTA INTERFAZ TR_WORKER)
    /// </summary>
    public class TR_Worker_Main : TR_Worker
    {
        /// <summary>
        /// Business object created in the constructor. Every worker method here reaches catalogs,
        /// local files, license flags and module states through it.
        /// </summary>
        MainBLL mainNegocio;

        /// <summary>
        /// CONSTRUCTOR TR_WORKER MAIN
        /// </summary>
        public TR_Worker_Main() : base()
        {
            mainNegocio = new MainBLL();
            // The same instance is handed to the form, so lists loaded through it here, such as
            // productosAnioCatalogo, are the ones the form's own calls see.
            formMainInstancia.mainNegocio = mainNegocio;

            // Called after mainNegocio is wired to the form. Every WorkerPool entry added later in
            // this class stores workerJobName as its value.
            SetWorkerJobName();
        }

        #region -- TR WORKER METHODS --

        /// <summary>
        /// TR WORKER MAIN
        /// </summary>
        public void TR_Worker_TMain()
        {
            // Automatic pass over every year in aniosRangoCompletoList and every catalog product
            // of that year. It only starts background jobs and returns; the work itself finishes
            // on worker threads. Only ThreadAbortException is caught here, so any other exception
            // leaves the method.
            try
            {
                //asegura que la carpeta esta vacia
                string originTempFolderTR = Path.GetTempPath() + "HRACTUALIZACIONESTemp";
                // The temporary extraction folder (system temp path plus HRACTUALIZACIONESTemp) is
                // deleted only when a local environment is installed. TR_Worker_Descargado later
                // copies extracted content out of this folder.
                if (Util.Util.ExisteAmbienteLocalInstalado()) Util.Util.BorrarCarpeta(originTempFolderTR);

                // Reconciles the Instalado records with the files found locally before the
                // per-module states are read below.
                ActualizarVersionInstalada();
                // Refreshes the per-year product catalog that the loop below, and later the manual
                // checks, filter by year.
                mainNegocio.productosAnioCatalogo = mainNegocio.ObtenerProductosPorAnio();

                foreach (int itemAnio in mainNegocio.aniosRangoCompletoList)
                {
                    // Local files and the license flag are fetched once per year and reused for
                    // every product of that year.
                    List<ArchivoLocal> archivoLocalList = mainNegocio.ObtenerArchivoLocal(itemAnio);
                    bool anioLicenciado = mainNegocio.ObtenerEstadoLicenciado(itemAnio);

                    // Products are matched to the year by parsing their Anio string. A non-numeric
                    // Anio throws, and because it is not a ThreadAbortException the exception
                    // leaves this method.
                    foreach (Producto itemProducto in mainNegocio.productosAnioCatalogo.Where(o => int.Parse(o.Anio) == itemAnio).ToList())
                    {
                        // A product with no local file gets null here, which InitWork_Comprobando
                        // treats as a module that is not installed.
                        ArchivoLocal archivoLocal = archivoLocalList.Where(o => o.NombreCorto == itemProducto.NombreCorto).FirstOrDefault();
                        short estadoModulo = mainNegocio.ObtenerProductoEstado(itemAnio, itemProducto.Descripcion, anioLicenciado);

                        int estadoWorker = ObtenerWorkerEstado(itemAnio, itemProducto.NombreCorto);
                        // The current worker state is mapped to an action code, which becomes the
                        // last part of the job key. Example: year 2023, module MOD in state 3
                        // gives action 5 and the key 2023_MOD_5.
                        int siguienteAccion = DeterminaSiguienteAccion(itemAnio, itemProducto.NombreCorto, estadoWorker);
                        string workerID = $"{itemAnio}_{itemProducto.NombreCorto}_{siguienteAccion}";

                        // States 0, 1, 2 and 6 start a new check. States 3 and 5 resume
                        // installation without parameters, so InitWork_Instalando rebuilds them
                        // from the last Descargado record. State 4 and any other value match no
                        // case, so nothing starts for that module on this pass.
                        switch (estadoWorker)
                        {
                            case 0: TR_Worker_Comprobando(workerID, itemAnio, itemProducto.NombreCorto, archivoLocal, estadoModulo, anioLicenciado); break; //PRISTINO
                            case 1: TR_Worker_Comprobando(workerID, itemAnio, itemProducto.NombreCorto, archivoLocal, estadoModulo, anioLicenciado); break; //Comprobando
                            case 2: TR_Worker_Comprobando(workerID, itemAnio, itemProducto.NombreCorto, archivoLocal, estadoModulo, anioLicenciado); break; //Descargando
                            case 3: TR_Worker_Instalando(workerID); break; //Descargado                            
                            case 5: TR_Worker_Instalando(workerID); break; //Instalando
                            case 6: TR_Worker_Comprobando(workerID, itemAnio, itemProducto.NombreCorto, archivoLocal, estadoModulo, anioLicenciado); break; //Instalado
                        }
                    }
                }
            }
            catch (ThreadAbortException) { }
        }

        /// <summary>
        /// TR WORKER ERROR
        /// </summary>
        /// <param name="paramsCollection"></param>
        public void TR_Worker_Error(string paramsCollection)
        {
            // Central failure handler. The first field of paramsCollection selects the step that
            // failed, which decides the Error record inserted, the files removed and the UI reset.
            // Each case ends with a message box that closes itself after 7000 ms.
            try
            {
                //PARAMSCOLLECTION: error_accion;anio;moduloNC;estadoModulo
                //PARAMSCOLLECTION: error_descargando;itemAnio;moduloNC;versionDisponible;TipoActualizacion
                //PARAMSCOLLECTION: error_instalando;itemAnio;moduloNC;TipoActualizacion;actualizacionVersionDisponible;actualizacionNroDescarga

                string[] paramsArray = paramsCollection.Split(";");

                // A non-numeric code throws at int.Parse, and a nombreCorto absent from
                // productosFullCatalogo throws at First(). Either one lands in the outer catch,
                // which shows only the generic message and records nothing.
                int accionID = int.Parse(paramsArray[0]);
                Producto itemProducto = mainNegocio.productosFullCatalogo.Where(o => o.NombreCorto == paramsArray[2]).First();

                // Codes other than 1, 2, 3 and 5 match no case: the product lookup still runs, but
                // nothing is recorded or shown.
                switch (accionID)
                {
                    // Code 1 (check failed) has the layout 1;anio;nombreCorto;estadoModulo, as
                    // built in the catch of InitWork_Comprobando. Only the progress bar and the
                    // end-of-process message are reset; the check step writes no files, so nothing
                    // is deleted.
                    case 1:
                        InsertarWorker("HRACTUALIZACIONES", new WorkerTask() { Anio = paramsArray[1], NombreCorto = paramsArray[2], EstadoModulo = int.Parse(paramsArray[3]), EstadoWorker = (int)Util.Util.WorkerEstado.Error, FechaOperacion = DateTime.Now.ToString("dd/MM/yyy HH:mm:ss") });

                        formMainInstancia.SetearBarraProgresoVisible(int.Parse(paramsArray[1]), paramsArray[2], false);
                        formMainInstancia.SetearMensajesUIFinProceso(int.Parse(paramsArray[1]), paramsArray[2], accionID, true, true);
                        AutoClosingMessageBox.Show("Error en proceso [Comprobando] producto: " + itemProducto.Descripcion + ", intente nuevamente. Si el problema persiste contacte a mesa de ayuda!", "Error (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Error);
                        break;

                    // Code 2 (download failed) has the layout
                    // 2;anio;nombreCorto;versionDisponible;tipoActualizacion. The button goes back
                    // to Comprobar and the module combo is re-enabled.
                    case 2:
                        InsertarWorker("HRACTUALIZACIONES", new WorkerTask() { Anio = paramsArray[1], NombreCorto = paramsArray[2], TipoActualizacion = paramsArray[4], EstadoWorker = (int)Util.Util.WorkerEstado.Error, FechaOperacion = DateTime.Now.ToString("dd/MM/yyy HH:mm:ss") });

                        char tipoActualizacion = char.Parse(paramsArray[4]);
                        // Type M uses the installers folder and every other type uses the updates
                        // folder. This is the same choice the download and extraction steps made,
                        // so cleanup looks in the same place.
                        string carpetaRuta = tipoActualizacion == 'M' ? carpetaInstaladores : carpetaActualizaciones;
                        string nombreArchivo = $"{paramsArray[1]}_{paramsArray[2]}_{paramsArray[3]}";

                        // Example: 2;2023;MOD;2.1;A passes the base name 2023_MOD_2.1 to
                        // BorrarArchivos for carpetaActualizaciones.
                        Util.Util.BorrarArchivos(carpetaRuta, nombreArchivo);

                        formMainInstancia.SetearLabelVersion(paramsArray[1], paramsArray[2], "", "Version disponible:  -.-");
                        formMainInstancia.SetearBotonAccionFormato(paramsArray[1], paramsArray[2], (short)EstadoBoton.Comprobar);
                        formMainInstancia.SetearBarraProgresoVisible(int.Parse(paramsArray[1]), paramsArray[2], false);
                        formMainInstancia.SetearComboPlusEnterpriseEnabled(paramsArray[1], paramsArray[2], true);

                        AutoClosingMessageBox.Show("Error en proceso [Descargando] producto: " + itemProducto.Descripcion + ", intente nuevamente. Si el problema persiste contacte a mesa de ayuda!", "Error (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Error);
                        break;

                    // Code 3 (downloaded package unusable, sent from TR_Worker_Descargado) uses
                    // the same layout and cleanup as code 2. It differs only in leaving the module
                    // combo disabled and naming the Descargado step in the message.
                    case 3:
                        InsertarWorker("HRACTUALIZACIONES", new WorkerTask() { Anio = paramsArray[1], NombreCorto = paramsArray[2], TipoActualizacion = paramsArray[4], EstadoWorker = (int)Util.Util.WorkerEstado.Error, FechaOperacion = DateTime.Now.ToString("dd/MM/yyy HH:mm:ss") });

                        char tipoActualizacion2 = char.Parse(paramsArray[4]);
                        string carpetaRuta2 = tipoActualizacion2 == 'M' ? carpetaInstaladores : carpetaActualizaciones;
                        string nombreArchivo2 = $"{paramsArray[1]}_{paramsArray[2]}_{paramsArray[3]}";

                        Util.Util.BorrarArchivos(carpetaRuta2, nombreArchivo2);

                        formMainInstancia.SetearLabelVersion(paramsArray[1], paramsArray[2], "", "Version disponible:  -.-");
                        formMainInstancia.SetearBotonAccionFormato(paramsArray[1], paramsArray[2], (short)EstadoBoton.Comprobar);
                        formMainInstancia.SetearBarraProgresoVisible(int.Parse(paramsArray[1]), paramsArray[2], false);
                        formMainInstancia.SetearComboPlusEnterpriseEnabled(paramsArray[1], paramsArray[2], false);

                        AutoClosingMessageBox.Show("Error en proceso archivo [Descargado] producto: " + itemProducto.Descripcion + ", intente nuevamente. Si el problema persiste contacte a mesa de ayuda!", "Error (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Error);
                        break;

                    // Code 5 (install failed) has the layout
                    // 5;anio;nombreCorto;tipoActualizacion;versionDisponible;nroDescarga, so here
                    // the type sits at index 3, not 4. No files are deleted, and the button is set
                    // to Instalar.
                    case 5:
                        InsertarWorker("HRACTUALIZACIONES", new WorkerTask() { Anio = paramsArray[1], NombreCorto = paramsArray[2], TipoActualizacion = paramsArray[3], VersionDisponible = paramsArray[4], NroDescarga = int.Parse(paramsArray[5]), EstadoWorker = (int)Util.Util.WorkerEstado.Error, FechaOperacion = DateTime.Now.ToString("dd/MM/yyy HH:mm:ss") });

                        formMainInstancia.SetearLabelVersion(paramsArray[1], paramsArray[2], "", "Version disponible:  -.-");
                        formMainInstancia.SetearBotonAccionFormato(paramsArray[1], paramsArray[2], (short)EstadoBoton.Instalar);

                        AutoClosingMessageBox.Show("Error en proceso [Instalando] producto: " + itemProducto.Descripcion + ", intente nuevamente. Si el problema persiste contacte a mesa de ayuda!", "Error (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Error);
                        break;
                }
            }
            catch (Exception) { AutoClosingMessageBox.Show("Error en proceso, si el problema persiste contacte a mesa de ayuda!", "Error (mensaje se cerrara: 5 segundos...)", 7000, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// TR NO ACCION
        /// </summary>
        public void TR_Worker_NoAccion(string paramsCollection)
        {
            //PARAMSCOLLECTION: itemAnio;moduloNombreCorto;anioLicenciado

            string[] paramsArray = paramsCollection.Split(";");

            bool anioLicenciado;
            // paramsCollection arrives in two layouts. The seven-field params_info from the check
            // step holds anioLicenciado at index 6. The short anio;nombreCorto;anioLicenciado form
            // has no index 6, so the access throws and the catch reads index 2 instead.
            try { anioLicenciado = bool.Parse(paramsArray[6]); }
            catch (Exception) { anioLicenciado = bool.Parse(paramsArray[2]); }

            // The module state is recomputed here rather than passed in. It is stored with
            // EstadoWorker NoAccion as the record of a check that ended without starting a
            // download.
            short estadoModulo = mainNegocio.ObtenerProductoEstado_ByNombreCorto(int.Parse(paramsArray[0]), paramsArray[1], anioLicenciado);
            InsertarWorker("HRACTUALIZACIONES", new WorkerTask() { Anio = paramsArray[0], NombreCorto = paramsArray[1], EstadoWorker = (int)Util.Util.WorkerEstado.NoAccion, EstadoModulo = estadoModulo, FechaOperacion = DateTime.Now.ToString("dd/MM/yyy HH:mm:ss") });
        }

        /// <summary>
        /// TR WORKER COMPROBANDO
        /// </summary>
        /// <param name="itemAnio"></param>
        public void TR_Worker_Comprobando(string workerID, int itemAnio, string nombreCorto, ArchivoLocal archivoLocal, int estadoModulo, bool anioLicenciado, bool comprobacionManual = false)
        {
            try
            {
                // The ContainsKey test before Add means that, while a job with this key is
                // pending, further calls with the same workerID do nothing. The key is released by
                // Thread_TR_Worker_Completed.
                if (!Util.Util.WorkerParams.WorkerPool.ContainsKey(workerID))
                {
                    Util.Util.WorkerParams.WorkerPool.Add(workerID, workerJobName);
                    // InitWork_Comprobando reads these slots back by position, from 0 (workerID)
                    // to 6 (comprobacionManual), so the order must match there. estadoModulo is
                    // boxed as int and unboxed with an (int) cast, so it has to stay an int;
                    // unboxing a boxed short as int throws InvalidCastException.
                    object[] job_parameters = { workerID, itemAnio, nombreCorto, archivoLocal, estadoModulo, anioLicenciado, comprobacionManual };

                    BackgroundWorker bw = new BackgroundWorker() { WorkerSupportsCancellation = true };
                    bw.DoWork += new DoWorkEventHandler(InitWork_Comprobando);
                    // The lambda captures workerID so the completion handler removes exactly this
                    // pool entry.
                    bw.RunWorkerCompleted += (o, e) => Thread_TR_Worker_Completed(o, e, workerID);
                    bw.RunWorkerAsync(job_parameters);
                }
            }
            catch (ThreadAbortException) { throw; }
        }

        /// <summary>
        /// TR WORKER COMPROBANDO
        /// </summary>
        /// <param name="itemAnio"></param>
        public void TR_Worker_Comprobando(int itemAnio, bool anioLicenciado)
        {
            // Manual check of every product of one year. The file table and the Instalado records
            // are refreshed, and the grid is redrawn, before local files are read, so the
            // comparison uses what is on disk now.
            mainNegocio.ActualizaTablaArchivo();
            ActualizarVersionInstalada(itemAnio);
            formMainInstancia.ActualizarRegistrosGrilla(itemAnio);

            List<ArchivoLocal> archivoLocalList = mainNegocio.ObtenerArchivoLocal(itemAnio);

            foreach (Producto itemProducto in mainNegocio.productosAnioCatalogo.Where(o => int.Parse(o.Anio) == itemAnio).ToList())
            {
                ArchivoLocal archivoLocal = archivoLocalList.Where(o => o.NombreCorto == itemProducto.NombreCorto).FirstOrDefault();
                short estadoModulo = mainNegocio.ObtenerProductoEstado(itemAnio, itemProducto.Descripcion, anioLicenciado);
                // The key suffix is forced to 1 and comprobacionManual is true, whatever the
                // module's recorded state. If a check with the same key is still pending, the call
                // does nothing.
                string workerID = $"{itemAnio}_{itemProducto.NombreCorto}_1";
                TR_Worker_Comprobando(workerID, itemAnio, itemProducto.NombreCorto, archivoLocal, estadoModulo, anioLicenciado, true);
            }
        }

        /// <summary>
        /// TR WORKER COMPROBANDO
        /// </summary>
        /// <param name="itemAnio"></param>
        public void TR_Worker_Comprobando(int itemAnio, string moduloNombreCorto, bool anioLicenciado)
        {
            // Same as the per-year manual check but limited to moduloNombreCorto. Here the module
            // state is looked up by short name rather than by product description.
            mainNegocio.ActualizaTablaArchivo();
            ActualizarVersionInstalada(itemAnio, moduloNombreCorto);

            ArchivoLocal archivoLocal = mainNegocio.ObtenerArchivoLocal(itemAnio).Where(o => o.NombreCorto == moduloNombreCorto).FirstOrDefault();
            short estadoModulo = mainNegocio.ObtenerProductoEstado_ByNombreCorto(itemAnio, moduloNombreCorto, anioLicenciado);
            string workerID = $"{itemAnio}_{moduloNombreCorto}_1";
            TR_Worker_Comprobando(workerID, itemAnio, moduloNombreCorto, archivoLocal, estadoModulo, anioLicenciado, true);
        }

        /// <summary>
        /// TR WORKER DESCARGANDO
        /// </summary>
        /// <param name="paramsCollection"></param>
        public void TR_Worker_Descargando(string workerID, string paramsCollection)
        {
            try
            {
                // Starts the download job under the _2 key. InitWork_Descargando returns as soon
                // as the asynchronous WebClient download has been started, so this pool entry is
                // removed before the file has arrived.
                if (!Util.Util.WorkerParams.WorkerPool.ContainsKey(workerID))
                {
                    Util.Util.WorkerParams.WorkerPool.Add(workerID, workerJobName);
                    // The array is handed unchanged to DescargarDesdeURL, which uses index 0 as
                    // the workerID and index 1 as the seven-field params_info.
                    object[] job_parameters = { workerID, paramsCollection };
                    BackgroundWorker bw = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
                    bw.DoWork += new DoWorkEventHandler(InitWork_Descargando);
                    bw.RunWorkerCompleted += (o, e) => Thread_TR_Worker_Completed(o, e, workerID);
                    bw.RunWorkerAsync(job_parameters);
                }
            }
            catch (ThreadAbortException) { throw; }
        }

        /// <summary>
        /// TR WORKER DESCARGADO
        /// </summary>
        /// <param name="paramsCollection"></param>
        public void TR_Worker_Descargado(string workerID, string paramsCollection)
        {
            // Called from the download-completed callback with the same params_info. It validates
            // and extracts the zip, records Descargado, updates the UI, runs any .bat files and
            // hands over to the install job. The split happens before the try so the catch can
            // reuse the fields.
            string[] paramsArray = paramsCollection.Split(";");

            try
            {
                //PARAMS WORKER_ERROR
                string paramsWorkerError = $"{3};{paramsArray[0]};{paramsArray[1]};{paramsArray[2]};{paramsArray[4]}";

                char tipoActualizacion = char.Parse(paramsArray[4]);
                string nombreArchivo = $"{paramsArray[0]}_{paramsArray[1]}_{paramsArray[2]}";
                // Example: 2023;MOD;2.1;3;M;… gives nombreArchivo 2023_MOD_2.1 in
                // carpetaInstaladores; type A or N would use carpetaActualizaciones instead. No
                // separator is inserted between the folder and the name.
                string carpetaRuta = tipoActualizacion == 'M' ? carpetaInstaladores : carpetaActualizaciones;

                List<FileInfo> archivosDescargados = Util.Util.ObtieneArchivosLocal(carpetaRuta, nombreArchivo, false, "zip");
                // Zip files are listed and then narrowed to names containing the base name.
                // Exactly one match is required, because both zero and several matches go to the
                // error handler.
                archivosDescargados = archivosDescargados.FindAll(o => o.Name.Contains(nombreArchivo));
                string rutaDescompresionZip = $"{carpetaRuta}{nombreArchivo}";
                // A module with no local file record gets state 1 without a lookup. Otherwise the
                // state is read with the license flag passed as true, whatever the year's real
                // license state.
                short estadoModulo = mainNegocio.ObtenerArchivoLocal(int.Parse(paramsArray[0]), paramsArray[1]) == null ? (short)1 : mainNegocio.ObtenerProductoEstado_ByNombreCorto(int.Parse(paramsArray[0]), paramsArray[1], true);

                if (archivosDescargados.Count > 1)
                {
                    //Error en descargas: hay mas de una descarga del mismo archivo
                    TR_Worker_Error(paramsWorkerError);
                }
                else if (archivosDescargados.Count == 1)
                {
                    bool error;

                    //Retorna si se extrajo correctamente el .zip
                    bool resultado = Util.Util.DescomprimirArchivo(archivosDescargados.First().FullName, rutaDescompresionZip, out error);

                    if (!error)
                    {
                        //Se extrajo correctamente el .zip (ahora viene la instalacion)
                        if (resultado)
                        {
                            bool tempFolderExists = Directory.Exists(Path.GetTempPath() + "HRACTUALIZACIONESTemp");

                            // The extracted folder is copied into Util.Util.RutaInstalacionHR only
                            // when a local environment is installed, the temp folder exists and
                            // the working folder path contains Temp. The destination replaces the
                            // temp prefix with the install path:
                            // tempPath\HRACTUALIZACIONESTemp\X\2023_MOD_2.1 becomes
                            // RutaInstalacionHR plus X\2023_MOD_2.1.
                            if (Util.Util.ExisteAmbienteLocalInstalado() & tempFolderExists & carpetaRuta.Contains("Temp"))
                            {
                                string destination = rutaDescompresionZip.Replace(Path.GetTempPath() + "HRACTUALIZACIONESTemp" + @"\", Util.Util.RutaInstalacionHR);
                                Util.Util.CopiarArchivos(rutaDescompresionZip, destination, true, true);
                            }

                            // The Descargado record is inserted before the checks below, which
                            // read this module's records through ObtenerWorker.
                            InsertarWorker("HRACTUALIZACIONES", new WorkerTask() { Anio = paramsArray[0], NombreCorto = paramsArray[1], VersionDisponible = paramsArray[2], NroDescarga = int.Parse(paramsArray[3]), TipoActualizacion = paramsArray[4], EstadoModulo = estadoModulo, EstadoWorker = (int)Util.Util.WorkerEstado.Descargado, FechaOperacion = DateTime.Now.ToString("dd/MM/yyy HH:mm:ss") });

                            // Any module state other than 4 leads to the UI update and the install
                            // hand-off. State 4 only disables the button, hides the bar and
                            // re-enables the combo, and no install job is started.
                            if (estadoModulo != 4) //outdated
                            {
                                short estadoAccion;

                                if (estadoModulo == 3) //masterUpdated
                                {
                                    var tieneMasterPeriodoActual = TieneMasterParaInstalarEnModuloDesactualizado(int.Parse(paramsArray[0]), paramsArray[1]);
                                    var tieneActualizacionPeriodoActual = TieneActualizacionParaInstalarEnModuloDesactualizado(int.Parse(paramsArray[0]), paramsArray[1]);

                                    // For state 3 the button depends on the records. A downloaded
                                    // master newer than the installed version gives Instalar.
                                    // Otherwise a newer downloaded type A update gives Actualizar,
                                    // and failing both the button is disabled. Every other state
                                    // except 4 gets Instalar.
                                    estadoAccion = tieneMasterPeriodoActual ? (short)EstadoBoton.Instalar : tieneActualizacionPeriodoActual ? (short)EstadoBoton.Actualizar : (short)EstadoBoton.Desactivado;
                                }
                                else
                                {
                                    estadoAccion = (short)EstadoBoton.Instalar;
                                }

                                // Example: version 2.1 with download number 3 shows "Version
                                // disponible: 2.1 s3".
                                string versionDisponible = "Version disponible: " + paramsArray[2] + " s" + paramsArray[3];
                                formMainInstancia.SetearLabelVersion(paramsArray[0], paramsArray[1], "", versionDisponible);
                                formMainInstancia.SetearModuloEstado(paramsArray[0], paramsArray[1], estadoModulo);
                                formMainInstancia.SetearBotonAccionFormato(paramsArray[0], paramsArray[1], estadoAccion);
                                formMainInstancia.SetearBarraProgresoVisible(int.Parse(paramsArray[0]), paramsArray[1], false);
                                formMainInstancia.SetearComboPlusEnterpriseEnabled(paramsArray[0], paramsArray[1], true);

                                var batFiles = Directory.GetFiles(rutaDescompresionZip, "*.bat", SearchOption.AllDirectories);
                                // Every .bat file anywhere under the extracted folder is run, in
                                // the order Directory.GetFiles returns them, before the install
                                // job starts.
                                foreach (string itemBatFile in batFiles) Util.Util.EjecutarBat(itemBatFile);

                                formMainInstancia.SetearMensajesUIFinProceso(int.Parse(paramsArray[0]), paramsArray[1], (int)TareaWorker.DescargaBeta, true, true);

                                var workerID_newValue = $"{paramsArray[0]}_{paramsArray[1]}_5"; //estado instalando
                                // The install job gets the _5 key and the full params_info, so
                                // InitWork_Instalando takes its values from here instead of
                                // looking up the last Descargado record.
                                TR_Worker_Instalando(workerID_newValue, paramsCollection);
                            }
                            else
                            {
                                formMainInstancia.SetearBotonAccionFormato(paramsArray[0], paramsArray[1], (short)EstadoBoton.Desactivado);
                                formMainInstancia.SetearBarraProgresoVisible(int.Parse(paramsArray[0]), paramsArray[1], false);
                                formMainInstancia.SetearComboPlusEnterpriseEnabled(paramsArray[0], paramsArray[1], true);
                            }
                        }
                        else
                        {
                            //Error en extraccion del paquete descargado
                            TR_Worker_Error(paramsWorkerError);
                        }
                    }
                    else
                    {
                        //Error al abrir o extraer el paquete descargado
                        TR_Worker_Error(paramsWorkerError);
                    }
                }
                else
                {
                    //Error en descargas: no se encuentra el archivo descargado
                    TR_Worker_Error(paramsWorkerError);
                }
            }
            catch (Exception)
            {
                // The catch rebuilds the same code 3 string from the fields split before the try.
                string paramsWorkerError = $"{3};{paramsArray[0]};{paramsArray[1]};{paramsArray[2]};{paramsArray[4]}";
                TR_Worker_Error(paramsWorkerError);
            }
        }

        /// <summary>
        /// TR WORKER INSTALANDO
        /// </summary>
        /// <param name="paramsCollection"></param>
        public void TR_Worker_Instalando(string workerID, string paramsCollection = null)
        {
            try
            {
                // paramsCollection is null when TR_Worker_TMain resumes states 3 and 5, and is the
                // full params_info after a download. The same WorkerPool guard applies, keyed by
                // the _5 key.
                if (!Util.Util.WorkerParams.WorkerPool.ContainsKey(workerID))
                {
                    Util.Util.WorkerParams.WorkerPool.Add(workerID, workerJobName);
                    //params array -> jobID/paramsCollection
                    object[] job_parameters = { workerID, paramsCollection };
                    BackgroundWorker bw = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
                    bw.DoWork += new DoWorkEventHandler(InitWork_Instalando);
                    bw.RunWorkerCompleted += (o, e) => Thread_TR_Worker_Completed(o, e, workerID);
                    bw.ProgressChanged += new ProgressChangedEventHandler(Thread_TR_Worker_ProgressChanged);
                    bw.RunWorkerAsync(job_parameters);
                }
            }
            catch (ThreadAbortException) { throw; }
        }

        /// <summary>
        /// TR WORKER INSTALADO
        /// </summary>
        /// <param name="paramsCollection"></param>
        public void TR_Worker_Instalado(string paramsCollection)
        {
            string[] paramsArray = paramsCollection.Split(";");

            // Final step of a successful install. The record stores EstadoModulo 4 and the same
            // version in both VersionInstalada and VersionDisponible, so a later versiones.csv row
            // with the same version and download number compares equal and leads to NoAccion.
            InsertarWorker("HRACTUALIZACIONES", new WorkerTask() { Anio = paramsArray[0], NombreCorto = paramsArray[1], EstadoWorker = (int)Util.Util.WorkerEstado.Instalado, EstadoModulo = 4, TipoActualizacion = paramsArray[4], VersionInstalada = paramsArray[2], VersionDisponible = paramsArray[2], NroDescarga = int.Parse(paramsArray[3]), FechaOperacion = DateTime.Now.ToString("dd/MM/yyy HH:mm:ss") });

            char tipoActualizacion = char.Parse(paramsArray[4]);
            string carpetaRuta = tipoActualizacion == 'M' ? carpetaInstaladores : carpetaActualizaciones;
            string nombreArchivo = $"{paramsArray[0]}_{paramsArray[1]}_{paramsArray[2]}";

            short estadoModulo = 4;
            // Only the enterprise variants RAB-ENT and RAD-ENT also update their version through
            // ActualizaVersionPlusEnterprise.
            if (paramsArray[1] == "RAB-ENT" || paramsArray[1] == "RAD-ENT")
            {
                mainNegocio.ActualizaVersionPlusEnterprise(int.Parse(paramsArray[0]), paramsArray[1], paramsArray[2], paramsArray[2]);
            }

            // The downloaded files are deleted by the base name anio_nombreCorto_version, in the
            // folder chosen by type. These are the name and folder that the download and
            // extraction used.
            Util.Util.BorrarArchivos(carpetaRuta, nombreArchivo);

            string versionInstalada = "Version instalada: " + paramsArray[2] + " s" + paramsArray[3];
            string versionDisponible = "Version disponible: " + paramsArray[2] + " s" + paramsArray[3];
            formMainInstancia.SetearLabelVersion(paramsArray[0], paramsArray[1], versionInstalada, versionDisponible);
            formMainInstancia.SetearModuloEstado(paramsArray[0], paramsArray[1], estadoModulo);
            formMainInstancia.SetearBotonAccionFormato(paramsArray[0], paramsArray[1], (short)EstadoBoton.Desactivado);
            formMainInstancia.MostrarRutaInstalacion();
        }

        #endregion

        #region -- WORKER METHODS --

        /// <summary>
        /// INIT WORK (COMPROBANDO)
        /// </summary>
        private void InitWork_Comprobando(object sender = null, DoWorkEventArgs e = null)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;

            object[] parameters = e.Argument as object[];
            // Runs on a worker thread. e.Result carries the same parameter array back to the
            // completion side.
            e.Result = parameters;

            if (worker.CancellationPending) { e.Cancel = true; }

            try
            {
                // The key is split on _ into anio, nombreCorto and action. Only the first two
                // parts are reused below, to build the _2 download keys.
                string[] workerID = parameters[0].ToString().Split("_");
                int itemAnio = (int)parameters[1];
                string nombreCorto = parameters[2].ToString();
                ArchivoLocal moduloLocal = (ArchivoLocal)parameters[3];
                int estadoModulo = (int)parameters[4];
                bool anioLicenciado = (bool)parameters[5];
                bool comprobacionManual = (bool)parameters[6];
                bool continuaDescarga = false;
                // ultimoAnio is true only for the last year in aniosRangoCompletoList. An empty
                // list makes Last() throw, which the catch turns into a code 1 error.
                bool ultimoAnio = mainNegocio.aniosRangoCompletoList.Last() == itemAnio;

                //-- INSERTA AL INICIO --
                InsertarWorker("HRACTUALIZACIONES", new WorkerTask() { Anio = itemAnio.ToString(), NombreCorto = nombreCorto, VersionInstalada = moduloLocal != null ? moduloLocal.VersionHomologada : string.Empty, EstadoModulo = estadoModulo, EstadoWorker = (int)Util.Util.WorkerEstado.Comprobando, FechaOperacion = DateTime.Now.ToString("dd/MM/yyy HH:mm:ss") });

                string rutaArchivoVersiones = Util.Util.RutaInstalacionHR + "HRACTUALIZACIONES\\DOCS\\versiones.csv";
                // Versions come from versiones.csv under the install path. If that file is
                // missing, no row is compared, continuaDescarga stays false and the method ends in
                // the NoAccion path below.
                if (File.Exists(rutaArchivoVersiones))
                {
                    // Each row is read by position: year, short name (upper-cased before
                    // comparison), version, download number, update type and base URL. A
                    // non-numeric year or number, or a type that is not exactly one character,
                    // throws and ends the whole check with code 1.
                    var versionesList = Util.Util.ObtenerArchivoVersiones(rutaArchivoVersiones, ";");
                    foreach (var itemArchivoVersion in versionesList)
                    {
                        int itemAnioArchivo = int.Parse(itemArchivoVersion[0]);
                        string nombreCortoArchivo = itemArchivoVersion[1].ToUpper();
                        string versionDisponible = itemArchivoVersion[2];
                        int nroDescarga = int.Parse(itemArchivoVersion[3]);
                        char tipoActualizacion = char.Parse(itemArchivoVersion[4]);
                        string urlBase = itemArchivoVersion[5];
                        // params_info fixes the field order that every later step reads. Example:
                        // the row 2023;mod;2.1;3;M;base for a licensed year gives
                        // 2023;MOD;2.1;3;M;base;True.
                        string params_info = $"{itemAnioArchivo};{nombreCortoArchivo};{versionDisponible};{nroDescarga};{tipoActualizacion};{urlBase};{anioLicenciado}";

                        // Only rows for this year and module are acted on. If several rows match,
                        // each one can start a download or record NoAccion.
                        if (itemAnioArchivo == itemAnio && nombreCortoArchivo == nombreCorto)
                        {
                            List<WorkerTask> workerList = ObtenerWorker(itemAnio, nombreCorto);
                            WorkerTask workerInstalado = workerList.Where(o => o.EstadoWorker == (int)Util.Util.WorkerEstado.Instalado).LastOrDefault();
                            // The latest Instalado and latest Descargado records are picked with
                            // LastOrDefault, so the order in which ObtenerWorker returns records
                            // decides which one counts as latest.
                            WorkerTask workerDescargado = workerList.Where(o => o.EstadoWorker == (int)Util.Util.WorkerEstado.Descargado).LastOrDefault();

                            // First branch: the module has no local file and there is at least one
                            // reason to consider it (manual check, licensed year, last year, or a
                            // master row). Since && binds tighter than ||, each term is its own
                            // condition paired with moduloLocal == null.
                            if (comprobacionManual && moduloLocal == null || anioLicenciado && moduloLocal == null || ultimoAnio && moduloLocal == null || tipoActualizacion == 'M' && moduloLocal == null)
                            {
                                if (tipoActualizacion == 'M')
                                {
                                    //-- MASTER

                                    if (workerDescargado == null)
                                    {
                                        continuaDescarga = true;
                                        string workerID_newValue = $"{workerID[0]}_{workerID[1]}_2"; //estado: descargando
                                        TR_Worker_Descargando(workerID_newValue, params_info);
                                    }
                                    else
                                    {
                                        // A master row is compared with the last Descargado
                                        // record. A download starts when there is no such record,
                                        // when the row has a higher version, or when the version
                                        // is equal and the row has a higher download number.
                                        // Example: recorded 2.1 s3 against row 2.1 s4 gives
                                        // resultVersion 0 and resultDescarga negative, so it
                                        // downloads. If the recorded version is higher, nothing
                                        // happens in this branch.
                                        int resultVersion = Util.Util.CompareVersionStrings(workerDescargado.VersionDisponible, versionDisponible);
                                        int resultDescarga = workerDescargado.NroDescarga.Value.CompareTo(nroDescarga);

                                        if (resultVersion < 0)
                                        {
                                            //Hay una master nueva
                                            continuaDescarga = true;

                                            string workerID_newValue = $"{workerID[0]}_{workerID[1]}_2"; //estado: descargando
                                            TR_Worker_Descargando(workerID_newValue, params_info);
                                        }
                                        else if (resultVersion == 0)
                                        {
                                            if (resultDescarga < 0)
                                            {
                                                continuaDescarga = true;
                                                string workerID_newValue = $"{workerID[0]}_{workerID[1]}_2"; //estado: descargando
                                                TR_Worker_Descargando(workerID_newValue, params_info);
                                            }
                                            else
                                            {
                                                //Esta toda la informacion al dia (no se realiza la accion)
                                                formMainInstancia.ActualizarRegistrosGrilla(itemAnio, nombreCorto);
                                                TR_Worker_NoAccion(params_info);
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    // A non-master row for a module with no local file records
                                    // NoAccion instead of downloading.
                                    TR_Worker_NoAccion(params_info); //estado: pristino
                                }

                            }
                            else if ((comprobacionManual && moduloLocal != null) || tipoActualizacion == 'M')
                            {
                                //-- MASTER & ACTUALIZACION (TipoActualizacion. Por motivo COMPROBACION_MANUAL) --
                                int resultVersion = Util.Util.CompareVersionStrings(workerInstalado.VersionInstalada, versionDisponible);
                                int resultDescarga = workerInstalado.NroDescarga.Value.CompareTo(nroDescarga);

                                if (resultVersion < 0)
                                {
                                    //Hay una actualizacion nueva
                                    continuaDescarga = true;

                                    string workerID_newValue = $"{workerID[0]}_{workerID[1]}_2"; //estado: descargando
                                    TR_Worker_Descargando(workerID_newValue, params_info);
                                }
                                else if (resultVersion == 0)
                                {
                                    if (resultDescarga < 0)
                                    {
                                        continuaDescarga = true;
                                        string workerID_newValue = $"{workerID[0]}_{workerID[1]}_2"; //estado: descargando
                                        TR_Worker_Descargando(workerID_newValue, params_info);
                                    }
                                    else
                                    {
                                        //Esta toda la informacion al dia (no se realiza la accion)
                                        TR_Worker_NoAccion(params_info);
                                    }
                                }
                            }
                            else
                            {
                                // Every other combination records NoAccion. Example: an automatic
                                // check of a type A row for a module that is installed locally.
                                TR_Worker_NoAccion(params_info); //estado: pristino
                            }
                        }
                    }
                }

                // When no row started a download, the UI is closed off for the check and NoAccion
                // is recorded again with the short three-field layout. This happens even if rows
                // above already recorded NoAccion.
                if (!continuaDescarga)
                {
                    //informacion al dia, pristino
                    //Aca NO se debe mandar al error, ya que el executable no fue inicializado (Primera ves que se lee)                    
                    //Worker PARCHE (actualizar UI)
                    formMainInstancia.SetearMensajesUIFinProceso(itemAnio, nombreCorto, (int)TareaWorker.Comprobando, true, true);

                    //Si se inicio por comprobacion pristino y el modulo no fue considerado: no hay version instalada, se buscaba uno que tenga version instalada (es contrario a eso), y no existe uno. Por eso confunde pristino con desactualizado
                    string params_noAccion = $"{itemAnio};{nombreCorto};{anioLicenciado}";
                    TR_Worker_NoAccion(params_noAccion);
                }
            }
            catch (Exception)
            {
                // Error code 1 is built from the raw parameter slots for year, short name and
                // module state. Example: 1;2023;MOD;2.
                string paramsWorkerError = $"{1};{parameters[1]};{parameters[2]};{parameters[4]}";
                TR_Worker_Error(paramsWorkerError);
            }
        }

        /// <summary>
        /// INIT WORK (DESCARGANDO)
        /// </summary>
        private void InitWork_Descargando(object sender = null, DoWorkEventArgs e = null)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;

            object[] parameters = e.Argument as object[];
            e.Result = parameters;

            if (worker.CancellationPending) { e.Cancel = true; }

            try
            {
                string[] paramsArray = parameters[1].ToString().Split(";");

                // The license flag and module state are read again when the download starts,
                // rather than taken from the check step.
                bool anioLicenciado = mainNegocio.ObtenerEstadoLicenciado(int.Parse(paramsArray[0]));
                short estadoModulo = mainNegocio.ObtenerProductoEstado_ByNombreCorto(int.Parse(paramsArray[0]), paramsArray[1], anioLicenciado);

                // The Descargando record carries the version, download number and update type from
                // params_info.
                InsertarWorker("HRACTUALIZACIONES", new WorkerTask() { Anio = paramsArray[0], NombreCorto = paramsArray[1], EstadoWorker = (int)Util.Util.WorkerEstado.Descargando, EstadoModulo = estadoModulo, TipoActualizacion = paramsArray[4], VersionDisponible = paramsArray[2], NroDescarga = int.Parse(paramsArray[3]), FechaOperacion = DateTime.Now.ToString("dd/MM/yyy HH:mm:ss") });

                string versionDisponible = "Version disponible: " + paramsArray[2] + " s" + paramsArray[3];
                formMainInstancia.SetearModuloEstado(paramsArray[0], paramsArray[1], estadoModulo);
                formMainInstancia.SetearLabelVersion(paramsArray[0], paramsArray[1], "", versionDisponible);
                // The UI switches into download mode: the progress bar is shown and the module
                // combo is disabled.
                formMainInstancia.SetearMensajesUIFinProceso(int.Parse(paramsArray[0]), paramsArray[1], (int)TareaWorker.Descargando, false, true);
                formMainInstancia.SetearBarraProgresoVisible(int.Parse(paramsArray[0]), paramsArray[1], true);
                formMainInstancia.SetearComboPlusEnterpriseEnabled(paramsArray[0], paramsArray[1], false);

                char tipoActualizacion = char.Parse(paramsArray[4]);
                string carpetaRuta = tipoActualizacion == 'M' ? carpetaInstaladores : carpetaActualizaciones;

                // The whole array (workerID and params_info) is passed on. The call only starts
                // the download and returns, so this job completes before the file arrives.
                DescargarDesdeURL(carpetaRuta, parameters, false); //estado: descargado
            }
            catch (Exception)
            {
                string[] paramsArray = parameters[1].ToString().Split(";");
                // Code 2 layout, with the version at index 3 and the type at index 4.
                string paramsWorkerError = $"{2};{paramsArray[0]};{paramsArray[1]};{paramsArray[2]};{paramsArray[4]}";
                TR_Worker_Error(paramsWorkerError);
            }
        }

        /// <summary>
        /// INIT WORK (INSTALANDO)
        /// </summary>
        private void InitWork_Instalando(object sender = null, DoWorkEventArgs e = null)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;

            object[] parameters = e.Argument as object[];
            e.Result = parameters;

            //Cuando no llega de TR_Instalando(paramsCollection en null), llega de InitWork_Descargando al no poder moverlo de lugar
            string[] paramsArray = new string[50];

            if (worker.CancellationPending) { e.Cancel = true; }

            try
            {
                List<WorkerTask> workerList = new List<WorkerTask>();
                WorkerTask workerInstalado = null;
                WorkerTask workerDescargado = null;

                // When parameters[1] is present, the values come straight from the params_info of
                // this run's download.
                if (parameters[1] != null)
                {
                    //paramsArray CON INFORMACION COMPLETA, SE HABIA DESCARGADO EN ESTA EJECUCION (no proviene de replica)
                    paramsArray = parameters[1].ToString().Split(";");

                    workerList = ObtenerWorker(int.Parse(paramsArray[0]), paramsArray[1]);

                    workerInstalado = workerList.Where(o => o.EstadoWorker == (int)Util.Util.WorkerEstado.Instalado).LastOrDefault();
                    workerDescargado = workerList.Where(o => o.EstadoWorker == (int)Util.Util.WorkerEstado.Descargado).LastOrDefault();
                }
                else
                {
                    // Without params, anio and nombreCorto are taken from the key, with either ;
                    // or _ accepted as separator. Version, download number and type then come from
                    // the last Descargado record. If no such record exists, reading it throws and
                    // the catch reports code 5 with those fields still empty.
                    if (parameters[0].ToString().Contains(";"))
                    {
                        paramsArray[0] = parameters[0].ToString().Split(";")[0];
                        paramsArray[1] = parameters[0].ToString().Split(";")[1];
                    }
                    else
                    {
                        paramsArray[0] = parameters[0].ToString().Split("_")[0];
                        paramsArray[1] = parameters[0].ToString().Split("_")[1];
                    }

                    workerList = ObtenerWorker(int.Parse(paramsArray[0]), paramsArray[1]);
                    workerInstalado = workerList.Where(o => o.EstadoWorker == (int)Util.Util.WorkerEstado.Instalado).LastOrDefault();
                    workerDescargado = workerList.Where(o => o.EstadoWorker == (int)Util.Util.WorkerEstado.Descargado).LastOrDefault();

                    paramsArray[2] = workerDescargado.VersionDisponible;
                    paramsArray[3] = workerDescargado.NroDescarga.ToString();
                    paramsArray[4] = workerDescargado.TipoActualizacion;
                }

                //Validacion de instalacion de archivos externos
                bool instalado = false;

                // The module's local file, if any, supplies NombreTecnico and is one of the
                // conditions for copying below.
                ArchivoLocal archivoLocal = mainNegocio.ObtenerArchivoLocal(int.Parse(paramsArray[0])).Where(o => o.NombreCorto == paramsArray[1]).FirstOrDefault();

                char tipoActualizacion = char.Parse(paramsArray[4]);
                string nombreArchivo = $"{paramsArray[0]}_{paramsArray[1]}_{paramsArray[2]}";
                string carpetaRuta = tipoActualizacion == 'M' ? carpetaInstaladores : carpetaActualizaciones;
                // rutaArchivo is the extraction folder produced by TR_Worker_Descargado. Example:
                // carpetaActualizaciones plus 2023_MOD_2.1.
                string rutaArchivo = $"{carpetaRuta}{nombreArchivo}";

                bool anioLicenciado = mainNegocio.ObtenerEstadoLicenciado(int.Parse(paramsArray[0]));
                short estadoModulo = mainNegocio.ObtenerProductoEstado_ByNombreCorto(int.Parse(paramsArray[0]), paramsArray[1], anioLicenciado);
                // Code 5 puts the type before the version and download number. Example:
                // 5;2023;MOD;A;2.1;3.
                string paramsWorkerError = $"{5};{paramsArray[0]};{paramsArray[1]};{paramsArray[4]};{paramsArray[2]};{paramsArray[3]}";
                // paramsInstalado holds indexes 0 to 4 in params_info order, which are all that
                // TR_Worker_Instalado reads.
                string paramsInstalado = string.Join(";", paramsArray);

                // The Instalando record keeps the previously installed version, or null when there
                // is no Instalado record.
                InsertarWorker("HRACTUALIZACIONES", new WorkerTask() { Anio = paramsArray[0], NombreCorto = paramsArray[1], EstadoWorker = (int)Util.Util.WorkerEstado.Instalando, EstadoModulo = estadoModulo, TipoActualizacion = paramsArray[4], VersionInstalada = workerInstalado != null ? workerInstalado.VersionInstalada : null, VersionDisponible = paramsArray[2], NroDescarga = int.Parse(paramsArray[3]), FechaOperacion = DateTime.Now.ToString("dd/MM/yyy HH:mm:ss") });

                // Only non-master types are copied here. For type M, this method inserts the
                // Instalando record and does nothing more.
                if (tipoActualizacion != 'M') // (o, es diferente a masters... o,) INDIVIDUAL = (tipoActualizacion == 'A' || tipoActualizacion == 'N')
                {
                    // The copy runs only when the module already has a local file, the year is
                    // licensed, and the program named by NombreTecnico (upper-cased, without .EXE)
                    // is not open. If any condition fails, only the end-of-process UI message
                    // follows.
                    if (archivoLocal != null && anioLicenciado && !Util.Util.EstaAppExternaAbierta(archivoLocal.NombreTecnico.ToUpper().Replace(".EXE", string.Empty)))
                    {
                        if (Directory.Exists(rutaArchivo))
                        {
                            // The whole extracted folder is copied over the install path. A
                            // successful copy records Instalado; a failed copy or a missing folder
                            // goes to code 5.
                            if (Util.Util.CopiarArchivos(rutaArchivo, Util.Util.RutaInstalacionHR, true, true))
                            {
                                instalado = true;
                                TR_Worker_Instalado(paramsInstalado);
                            }
                            else
                            {
                                //(Copiando Archivos)
                                TR_Worker_Error(paramsWorkerError);
                            }
                        }
                        else
                        {
                            //(Instalacion Archivos no existe en descargas)
                            TR_Worker_Error(paramsWorkerError);
                        }
                    }

                    // Every path that did not install, including the error paths above, resets the
                    // UI message for the Instalando step.
                    if (!instalado)
                    {
                        //Worker PARCHE (actualizar UI)
                        formMainInstancia.SetearMensajesUIFinProceso(int.Parse(paramsArray[0]), paramsArray[1], (int)TareaWorker.Instalando, true, true);
                    }
                }
            }
            catch (Exception)
            {
                // Code 5 is rebuilt from whatever slots were filled before the failure; unfilled
                // slots come out empty.
                string paramsWorkerError = $"{5};{paramsArray[0]};{paramsArray[1]};{paramsArray[4]};{paramsArray[2]};{paramsArray[3]}";
                TR_Worker_Error(paramsWorkerError);
            }
        }

        /// <summary>
        /// TIENE MASTER INSTALAR EN MODULO DESACTUALIZADO
        /// </summary>
        public bool TieneMasterParaInstalarEnModuloDesactualizado(int itemAnio, string moduloNombreCorto)
        {
            // Returns true when the last downloaded master (type M) is newer than the last
            // Instalado record, either by a higher version or by an equal version with a higher
            // download number. It is false when the module has no records, no Instalado record or
            // no downloaded master. Example: installed 2.0 s5 against a master download 2.1 s1
            // gives true, because the version is compared before the download number.
            bool eval = false;
            List<WorkerTask> workerList = ObtenerWorker(itemAnio, moduloNombreCorto);

            if (workerList.Count > 0)
            {
                WorkerTask workerInstalado =
                           workerList.Where(o => o.EstadoWorker == (int)Util.Util.WorkerEstado.Instalado)
                                     .LastOrDefault();

                WorkerTask workerDescargado =
                           workerList.Where(o => o.TipoActualizacion == "M"
                                              && o.EstadoWorker == (int)Util.Util.WorkerEstado.Descargado)
                                     .LastOrDefault();

                if (workerInstalado != null && workerDescargado != null)
                {
                    int resultVersion = Util.Util.CompareVersionStrings(workerInstalado.VersionInstalada, workerDescargado.VersionDisponible);
                    int resultDescarga = workerInstalado.NroDescarga.Value.CompareTo(workerDescargado.NroDescarga);

                    if (resultVersion < 0)
                    {
                        //Hay una actualizacion nueva
                        eval = true;
                    }
                    else if (resultVersion == 0 && resultDescarga < 0)
                    {
                        eval = true;
                    }
                }
            }

            return eval;
        }

        /// <summary>
        /// TIENE ACTUALIZACION PERIODO ACTUAL PARA INSTALAR
        /// </summary>
        public bool TieneActualizacionParaInstalarEnModuloDesactualizado(int itemAnio, string moduloNombreCorto)
        {
            // Same rule as TieneMasterParaInstalarEnModuloDesactualizado, except that only type A
            // downloads are considered.
            bool eval = false;
            List<WorkerTask> workerList = ObtenerWorker(itemAnio, moduloNombreCorto);

            if (workerList.Count > 0)
            {
                WorkerTask workerInstalado =
                    workerList.Where(o => o.EstadoWorker == (int)Util.Util.WorkerEstado.Instalado)
                    .LastOrDefault();

                WorkerTask workerDescargado =
                    workerList.Where(o => o.TipoActualizacion == "A"
                                          && o.EstadoWorker == (int)Util.Util.WorkerEstado.Descargado)
                    .LastOrDefault();

                if (workerInstalado != null && workerDescargado != null)
                {
                    int resultVersion = Util.Util.CompareVersionStrings(workerInstalado.VersionInstalada, workerDescargado.VersionDisponible);
                    int resultDescarga = workerInstalado.NroDescarga.Value.CompareTo(workerDescargado.NroDescarga);

                    if (resultVersion < 0)
                    {
                        //Hay una actualizacion nueva
                        eval = true;
                    }
                    else if (resultVersion == 0 && resultDescarga < 0)
                    {
                        eval = true;
                    }
                }
            }

            return eval;
        }

        /// <summary>
        /// ACTUALIZAR VERSION INSTALADA
        /// </summary>
        private bool ActualizarVersionInstalada(ArchivoLocal archivoLocal, WorkerTask worker, Producto itemProducto = null)
        {
            // Aligns one module's latest Instalado record with its local file. If both exist with
            // different versions, the record takes the local version. A local file with no record
            // gets a new record. A record with no local file is deleted. Returns the result of the
            // write, or false when both are null or the versions are equal.
            bool result = false;

            if (archivoLocal != null && worker != null)
            {
                if (Util.Util.CompareVersionStrings(archivoLocal.VersionHomologada, worker.VersionInstalada) != 0)
                {
                    worker.VersionInstalada = archivoLocal.VersionHomologada;
                    // The download number is reset to 1. Example: local 2.1 against record 2.0 s4
                    // becomes record 2.1 s1, so a later versiones.csv row 2.1 s2 counts as newer.
                    worker.NroDescarga = 1;
                    worker.FechaOperacion = DateTime.Now.ToString("dd/MM/yyy HH:mm:ss");
                    result = ActualizarWorker("HRACTUALIZACIONES", worker);
                }
            }
            else if (archivoLocal != null && worker == null)
            {
                // A module found on disk with no record is recorded as Instalado with type M and
                // download number 1.
                WorkerTask newWorker = new WorkerTask() { Anio = archivoLocal.Anio.ToString(), NombreCorto = archivoLocal.NombreCorto, VersionInstalada = archivoLocal.VersionHomologada, EstadoWorker = (int)Util.Util.WorkerEstado.Instalado, NroDescarga = 1, TipoActualizacion = "M", FechaOperacion = DateTime.Now.ToString("dd/MM/yyy HH:mm:ss") };
                result = InsertarWorker("HRACTUALIZACIONES", newWorker);
            }
            else if (archivoLocal == null && worker != null)
            {
                // Once the record is deleted, later checks find no Instalado record for this
                // module.
                result = BorrarWorker("HRACTUALIZACIONES", worker);
            }

            return result;
        }

        /// <summary>
        /// ACTUALIZAR VERSION INSTALADA
        /// </summary>
        public void ActualizarVersionInstalada()
        {
            // Runs the alignment for every year and every catalog product of that year, reading
            // productosAnioCatalogo as it stands at the time of the call.
            foreach (int itemAnio in mainNegocio.aniosRangoCompletoList)
            {
                List<ArchivoLocal> archivoLocalList = mainNegocio.ObtenerArchivoLocal(itemAnio);
                List<WorkerTask> workerList = ObtenerWorker(itemAnio);

                foreach (Producto itemProducto in mainNegocio.productosAnioCatalogo.Where(o => int.Parse(o.Anio) == itemAnio).ToList())
                {
                    ArchivoLocal archivoLocal = archivoLocalList.Where(o => o.NombreCorto == itemProducto.NombreCorto).FirstOrDefault();
                    WorkerTask worker = workerList.Where(o => o.NombreCorto == itemProducto.NombreCorto
                                                              && o.EstadoWorker == (int)Util.Util.WorkerEstado.Instalado).LastOrDefault();

                    ActualizarVersionInstalada(archivoLocal, worker, itemProducto);
                }
            }
        }

        /// <summary>
        /// ACTUALIZAR VERSION INSTALADA
        /// </summary>
        private void ActualizarVersionInstalada(int itemAnio)
        {
            // Same alignment limited to one year, used by the per-year manual check.
            List<ArchivoLocal> archivoLocalList = mainNegocio.ObtenerArchivoLocal(itemAnio);
            List<WorkerTask> workerList = ObtenerWorker(itemAnio);

            foreach (Producto itemProducto in mainNegocio.productosAnioCatalogo.Where(o => int.Parse(o.Anio) == itemAnio).ToList())
            {
                ArchivoLocal archivoLocal = archivoLocalList.Where(o => o.NombreCorto == itemProducto.NombreCorto).FirstOrDefault();
                WorkerTask worker = workerList.Where(o => o.NombreCorto == itemProducto.NombreCorto &&
                                                          o.EstadoWorker == (int)Util.Util.WorkerEstado.Instalado).LastOrDefault();

                ActualizarVersionInstalada(archivoLocal, worker, itemProducto);
            }
        }

        /// <summary>
        /// ACTUALIZAR VERSION INSTALADA PRODUCTO [años: local anualizado]
        /// </summary>
        private void ActualizarVersionInstalada(int itemAnio, string moduloNombreCorto)
        {
            List<ArchivoLocal> archivoLocalList = mainNegocio.ObtenerArchivoLocal(itemAnio);
            List<WorkerTask> workerList = ObtenerWorker(itemAnio);

            // A module missing from productosAnioCatalogo for that year is skipped and nothing
            // changes.
            Producto itemProducto = mainNegocio.productosAnioCatalogo.Where(o => int.Parse(o.Anio) == itemAnio && o.NombreCorto == moduloNombreCorto).FirstOrDefault();

            if (itemProducto != null)
            {
                ArchivoLocal archivoLocal = archivoLocalList.Where(o => o.NombreCorto == itemProducto.NombreCorto).FirstOrDefault();
                WorkerTask worker = workerList.Where(o => o.NombreCorto == itemProducto.NombreCorto &&
                                                          o.EstadoWorker == (int)Util.Util.WorkerEstado.Instalado).LastOrDefault();

                ActualizarVersionInstalada(archivoLocal, worker, itemProducto);
            }
        }

        /// <summary>
        /// DESCARGAR DESDE URL
        /// </summary>
        public override void DescargarDesdeURL(string carpetaRuta, object[] parameters, bool invocaDesdeModuloRed = false)
        {

            try
            {
                //usa: itemAnio;moduloNombreCorto;versionDisponible;nroDescarga;tipoActualizacion;urlBase

                string[] paramsArray = parameters[1].ToString().Split(";");
                // The URL is urlBase plus / plus the value ObtenerRutConsulta returns for the
                // year.
                string rut = mainNegocio.ObtenerRutConsulta(paramsArray[0]);
                string archivoUrl = paramsArray[5] + "/" + rut;
                // Example: 2023;MOD;2.1;3;A;base saves to carpetaActualizaciones plus
                // 2023_MOD_2.1.zip, the name that TR_Worker_Descargado later searches for.
                string downloadableFileName = paramsArray[0] + "_" + paramsArray[1].ToUpper() + "_" + paramsArray[2] + ".zip";

                using (WebClient client = new WebClient())
                {
                    // Every request sends the bearer token held in Util.Util.token.
                    client.Headers.Add("Authorization", "Bearer " + Util.Util.token);

                    // invocaDesdeModuloRed selects the handler pair. The module-red pair drives a
                    // single form-level bar and message. The normal pair drives the module's own
                    // bar and continues into TR_Worker_Descargado.
                    if (invocaDesdeModuloRed)
                    {
                        client.DownloadProgressChanged += (sender, e) => DescargaProgresoModuloRed(sender, e, $"{paramsArray[0]};{paramsArray[1].ToUpper()}");
                        client.DownloadFileCompleted += (sender, e) => DescargaCompletadaModuloRed(sender, e, parameters[1].ToString());
                    }
                    else
                    {
                        client.DownloadProgressChanged += (sender, e) => DescargaProgreso(sender, e, $"{paramsArray[0]};{paramsArray[1].ToUpper()}");
                        // The lambda captures the workerID and params_info so the next step
                        // receives them after the asynchronous download.
                        client.DownloadFileCompleted += (sender, e) => DescargaCompletada(sender, e, parameters[0].ToString(), parameters[1].ToString());
                    }
                    // DownloadFileAsync returns at once. Failures during the transfer arrive later
                    // as e.Error in the completion handler, while exceptions thrown while starting
                    // it reach the catches below.
                    client.DownloadFileAsync(new Uri(archivoUrl), carpetaRuta + downloadableFileName);
                }
            }
            catch (WebException)
            {
                //Ejecuta DescargaErrorModuloRed o TR_Worker_Error de acuerdo al proceso que se esta ejecutando
                if (invocaDesdeModuloRed)
                {
                    DescargaErrorModuloRed();
                }                    
                else
                {
                    // Outside module-red mode, a failure to start the download is reported as code
                    // 2, with the version at index 3 and the type at index 4.
                    string[] paramsArray = parameters[1].ToString().Split(";");
                    string paramsWorkerError = $"{2};{paramsArray[0]};{paramsArray[1]};{paramsArray[2]};{paramsArray[4]}";
                    TR_Worker_Error(paramsWorkerError);
                }
            }
            catch (Exception)
            {
                //Ejecuta DescargaErrorModuloRed o TR_Worker_Error de acuerdo al proceso que se esta ejecutando
                if (invocaDesdeModuloRed)
                {
                    DescargaErrorModuloRed();
                }
                else
                {
                    string[] paramsArray = parameters[1].ToString().Split(";");
                    string paramsWorkerError = $"{2};{paramsArray[0]};{paramsArray[1]};{paramsArray[2]};{paramsArray[4]}";
                    TR_Worker_Error(paramsWorkerError); //en worker descargando init
                }
            }
        }

        /// <summary>
        /// DESCARGA PROGRESO
        /// </summary>
        public override void DescargaProgreso(object sender, DownloadProgressChangedEventArgs e, string parameters)
        {
            string[] paramsArray = parameters.Split(";");

            // parameters is anio;NOMBRECORTO as built in DescargarDesdeURL, and the percentage
            // goes to that module's bar.
            formMainInstancia.SetearBarraProgresoValor(paramsArray[0], paramsArray[1], e.ProgressPercentage);
        }

        /// <summary>
        /// DESCARGA PROGRESO MODULO RED
        /// </summary>
        public override void DescargaProgresoModuloRed(object sender, DownloadProgressChangedEventArgs e, string parameters)
        {
            // In module-red mode a single form-level bar shows the percentage, so parameters is
            // not read.
            formMainInstancia.SetearBarraProgresoModuloRedValor(e.ProgressPercentage);
        }

        /// <summary>
        /// DESCARGA COMPLETADA
        /// </summary>
        public override void DescargaCompletada(object sender, AsyncCompletedEventArgs e, string workerID, string paramsCollection)
        {
            string[] paramsArray = paramsCollection.Split(";");
            // A transfer error is reported as code 2. Otherwise validation and extraction start in
            // TR_Worker_Descargado, on the thread where WebClient raises the event.
            if (e.Error != null) TR_Worker_Error($"{2};{paramsArray[0]};{paramsArray[1]};{paramsArray[2]};{paramsArray[4]}");
            else TR_Worker_Descargado(workerID, paramsCollection);
        }

        /// <summary>
        /// DESCARGA COMPLETADA MODULO RED
        /// </summary>
        public override void DescargaCompletadaModuloRed(object sender, AsyncCompletedEventArgs e, string paramsCollection)
        {
            // Module-red downloads end with only a form message. There is no extraction, record or
            // install step.
            if (e.Error != null) DescargaErrorModuloRed();
            else formMainInstancia.SetearMensajeFinDescargaModuloRed();
        }

        /// <summary>
        /// DESCARGA ERROR MODULO RED
        /// </summary>
        public void DescargaErrorModuloRed()
        {
            formMainInstancia.SetearMensajeErrorDescargaModuloRed();
        }

        /// <summary>
        /// APP EXTERNA CERRADA EVENT (Cuando se cierra la app excutable externo - instalador msi de un atom/carpeta temp)
        /// </summary>
        public void AppExternaCerrada_Event(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// DETERMINA SIGUIENTE ACCION
        /// </summary>
        public int DeterminaSiguienteAccion(int itemAnio, string nombreCorto, int estadoWorker)
        {
            // Maps a worker state to the action code used as the key suffix: states 0, 1, 2 and 6
            // give 1, and states 3 and 5 give 5. Any state not listed gives 0.
            int eval = 0;

            switch (estadoWorker)
            {
                case 0: //EstadoWorker Pristino
                    eval = 1; //insert = EstadoWorker Comprobando
                    break;

                case 1: //EstadoWorker Comprobando
                    eval = 1; //insert = EstadoWorker Comprobando
                    break;

                case 2: //EstadoWorker Descargando
                    eval = 1; //insert = EstadoWorker Comprobando
                    break;

                case 3: //EstadoWorker Descargado
                    eval = 5; //insert = EstadoWorker Instalando
                    break;

                case 4: //EstadoWorker Error
                    // For state 4 (Error) the code repeats the latest state that is neither
                    // NoAccion nor Error. Example: records Descargando(2) then Error(4) give 2.
                    // With no such record the result is 1.
                    var lastWorker = ObtenerWorker(itemAnio, nombreCorto).Where(o => o.EstadoWorker != (int)Util.Util.WorkerEstado.NoAccion && o.EstadoWorker != (int)Util.Util.WorkerEstado.Error).LastOrDefault();

                    if (lastWorker != null)
                    {
                        eval = (int)lastWorker.EstadoWorker; //insert = EstadoWorker (lastWorkerStatus)
                    }
                    else
                    {
                        eval = 1; //asumimos efecto secundario sera worker de Comprobando
                    }
                    break;

                case 5: //EstadoWorker Instalando
                    eval = 5; //insert = EstadoWorker Instalando
                    break;

                case 6: //EstadoWorker Instalado
                    eval = 1; //insert = EstadoWorker Comprobando
                    break;
            }

            return eval;
        }

        /// <summary>
        /// ACTUALIZACIONES_DISPONIBLES?
        /// </summary>
        public bool ActualizacionesDisponibles()
        {
            // Only licensed years and the last year are inspected. For a module with a local file,
            // the result is true when the last Descargado record is newer than the last Instalado
            // one, by version or by download number at an equal version. For a module with no
            // local file, any Descargado record is enough.
            bool eval = false;

            foreach (int itemAnio in mainNegocio.aniosRangoCompletoList)
            {
                bool anioLicenciado = mainNegocio.ObtenerEstadoLicenciado(itemAnio);
                bool ultimoAnio = mainNegocio.aniosRangoCompletoList.Last() == itemAnio;

                if (anioLicenciado || ultimoAnio)
                {
                    foreach (Producto itemProducto in mainNegocio.productosAnioCatalogo.Where(o => int.Parse(o.Anio) == itemAnio).ToList())
                    {
                        ArchivoLocal archivoLocal = mainNegocio.ObtenerArchivoLocal(itemAnio, itemProducto.NombreCorto);
                        List<WorkerTask> workerList = ObtenerWorker(itemAnio, itemProducto.NombreCorto);

                        if (archivoLocal != null)
                        {
                            // Installed modules with no records, no Instalado record or no
                            // Descargado record are skipped.
                            if (workerList.Count <= 0) continue;

                            WorkerTask workerInstalado = workerList.Where(o => o.EstadoWorker == (int)Util.Util.WorkerEstado.Instalado).LastOrDefault();
                            if (workerInstalado == null) continue;

                            WorkerTask workerDescargado = workerList.Where(o => o.EstadoWorker == (int)Util.Util.WorkerEstado.Descargado).LastOrDefault();
                            if (workerDescargado == null) continue;

                            int resultVersion = Util.Util.CompareVersionStrings(workerInstalado.VersionInstalada, workerDescargado.VersionDisponible);
                            int resultDescarga = workerInstalado.NroDescarga.Value.CompareTo(workerDescargado.NroDescarga);

                            if (resultVersion < 0)
                            {
                                //Hay una actualizacion nueva
                                eval = true;
                                // break leaves only the product loop. The remaining years are
                                // still scanned, but eval is never reset to false.
                                break;
                            }
                            else if (resultVersion == 0 && resultDescarga < 0)
                            {
                                eval = true;
                                break;
                            }
                        }
                        else //desistalado
                        {
                            if (workerList.Count > 0 && workerList.Where(o => o.EstadoWorker == (int)Util.Util.WorkerEstado.Descargado).LastOrDefault() != null)
                            {
                                //Se descargo una actualizacion y se proceso el modulo por hrupdater.rdp, worker listo para instalar
                                eval = true;
                                break;
                            }
                        }
                    }
                }
            }

            return eval;
        }

        #endregion       

        private void Thread_TR_Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            WebClient worker = (WebClient)sender;
            string jobID = worker.Headers.GetValues(0)[0];

            string[] workerID = jobID.Split(";");
        }

        // This event handler deals with the results of the background operation.
        public static void Thread_TR_Worker_Completed(object sender, RunWorkerCompletedEventArgs e, String jobID)
        {
            // First, handle the case where an exception was thrown.                        
            BackgroundWorker bw = (BackgroundWorker)sender;
            // When DoWork threw, the worker is asked to cancel.
            if (e.Error != null)
            {
                bw.CancelAsync();
            }

            // The pool entry is removed whether or not there was an error, so the same key can
            // start a new job. Removing a key that is already gone does not throw.
            Util.Util.WorkerParams.WorkerPool.Remove(jobID);
        }

    }
}
