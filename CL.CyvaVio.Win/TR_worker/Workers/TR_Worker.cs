#region --LIBRERIAS USADAS--

using CL.CyvaVio.Data;
using CL.CyvaVio.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
#endregion

namespace CL.CyvaVio.Win.TR_worker.Workers
{
    /// <summary>
    /// CLASE BASE TR_WORKER: carpetas de descarga, FormMain en ejecucion y tabla HRWorkerTask
    /// </summary>
    public abstract class TR_Worker
    {
        protected FormMain formMainInstancia;
        protected string workerJobName;
        public string carpetaInstaladores;
        public string carpetaActualizaciones;
        public string carpetaInstaladoresInstaRed;
        private readonly AccessDal accessDal = new AccessDal();

        /// <summary>
        /// CONSTRUCTOR TR_WORKER
        /// </summary>
        protected TR_Worker()
        {
            // Takes the most recently opened FormMain. It is null when none is open, and derived
            // constructors dereference it.
            formMainInstancia = Application.OpenForms.OfType<FormMain>().LastOrDefault();

            // Mirrors the folders EstableceAmbienteLocal creates, so RutaInstalacionHR must be set
            // before any worker is built.
            string carpetaHRActualizaciones = Util.Util.RutaInstalacionHR + "HRACTUALIZACIONES\\";
            carpetaInstaladores = carpetaHRActualizaciones + "INSTALLERS\\";
            carpetaInstaladoresInstaRed = carpetaInstaladores + "INSTARED\\";
            carpetaActualizaciones = carpetaHRActualizaciones + "UPDATES\\";
        }

        public void SetWorkerJobName()
        {
            // Type name plus time to the second, for example "TR_Worker_Main_" followed by 14
            // digits. Two workers made within the same second get the same name.
            workerJobName = GetType().Name + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        #region -- WORKERS (HRWorkerTask) --

        public bool InsertarWorker(string baseDatosNombre, WorkerTask worker)
        {
            return accessDal.InsertarWorker(baseDatosNombre, worker);
        }

        public bool ActualizarWorker(string baseDatosNombre, WorkerTask worker)
        {
            return accessDal.ActualizarWorker(baseDatosNombre, worker);
        }

        public bool BorrarWorker(string baseDatosNombre, WorkerTask worker)
        {
            return accessDal.BorrarWorker(baseDatosNombre, worker);
        }

        public List<WorkerTask> ObtenerWorker(int itemAnio, string moduloNombreCorto)
        {
            return accessDal.ObtenerWorker(itemAnio, moduloNombreCorto);
        }

        public List<WorkerTask> ObtenerWorker(int itemAnio)
        {
            return accessDal.ObtenerWorker(itemAnio);
        }

        /// <summary>
        /// ESTADO DEL ULTIMO WORKER DEL MODULO (0: sin workers)
        /// </summary>
        public int ObtenerWorkerEstado(int itemAnio, string moduloNombreCorto)
        {
            // The last row returned is taken as the current state. No rows, or a null
            // EstadoWorker, both give 0.
            WorkerTask ultimoWorker = ObtenerWorker(itemAnio, moduloNombreCorto).LastOrDefault();
            return ultimoWorker == null ? 0 : ultimoWorker.EstadoWorker.GetValueOrDefault();
        }

        /// <summary>
        /// TIENE ACTUALIZACION (DEL TIPO DADO) DESCARGADA; verificaCarpeta: su paquete sigue descomprimido en la carpeta de descargas
        /// </summary>
        public bool TieneActualizacionDescargada(int itemAnio, string moduloNombreCorto, string tipoActualizacion, bool verificaCarpeta)
        {
            // Only the latest Descargado row of the given type counts; older downloads are
            // ignored.
            WorkerTask workerDescargado = ObtenerWorker(itemAnio, moduloNombreCorto)
                .Where(o => o.TipoActualizacion == tipoActualizacion && o.EstadoWorker == (int)Util.Util.WorkerEstado.Descargado).LastOrDefault();
            if (workerDescargado == null)
                return false;

            // Type "M" lives under INSTALLERS and every other type under UPDATES. The folder is
            // year_module_version, for example "{year}_ABC_1.2".
            string carpetaRuta = tipoActualizacion == "M" ? carpetaInstaladores : carpetaActualizaciones;
            // With verificaCarpeta false the database row alone is enough.
            return !verificaCarpeta || Directory.Exists($"{carpetaRuta}{itemAnio}_{moduloNombreCorto}_{workerDescargado.VersionDisponible}");
        }

        #endregion

        #region -- DESCARGAS --

        public abstract void DescargarDesdeURL(string carpetaRuta, object[] parameters, bool invocaDesdeModuloRed = false);

        public abstract void DescargaProgreso(object sender, DownloadProgressChangedEventArgs e, string parameters);

        public abstract void DescargaProgresoModuloRed(object sender, DownloadProgressChangedEventArgs e, string parameters);

        public abstract void DescargaCompletada(object sender, AsyncCompletedEventArgs e, string workerID, string paramsCollection);

        public abstract void DescargaCompletadaModuloRed(object sender, AsyncCompletedEventArgs e, string paramsCollection);

        #endregion
    }
}
