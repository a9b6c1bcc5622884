/*
 * Plain data holder whose numeric fields are nullable, so an unset value stays null rather than
 * zero; it also nests the WorkerEstado enum.
 */
namespace CL.CyvaVio.Entity
{
    public class WorkerTask
    {
        public int? Id { get; set; }
        public string Anio { get; set; }
        public string NombreCorto { get; set; }
        public string NombreDescripcion { get; set; }
        public string VersionInstalada { get; set; }
        public string VersionDisponible { get; set; }
        public int? NroDescarga { get; set; }
        public string TipoActualizacion { get; set; }
        public int? EstadoModulo { get; set; }
        public int? EstadoWorker { get; set; }
        public string FechaOperacion { get; set; }

        /// <summary>
        /// Only 3 and 6 are named; any other int cast to this enum is still allowed but has no
        /// name.
        /// </summary>
        public enum WorkerEstado
        {
            DisponibleParaDescargar = 3,
            Instalado = 6
        }

    }
}
