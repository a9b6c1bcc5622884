/*
 * Plain data holder with settable properties and no behaviour, describing one product file by
 * names, year, versions, size, location and flag.
 */
namespace CL.CyvaVio.Entity
{
    public class ArchivoLocal
    {
        public string NombreProducto { get; set; }
        public string NombreTecnico { get; set; }
        public string NombreCorto { get; set; }
        public int Anio { get; set; }
        public string Version { get; set; }
        public string VersionHomologada { get; set; }
        public long Tamanio { get; set; }
        /// <summary>
        /// Kept as a string, so no date format is checked or parsed here.
        /// </summary>
        public string FechaModificacion { get; set; }
        public string Ubicacion { get; set; }
        public bool Activo { get; set; }
    }
}
