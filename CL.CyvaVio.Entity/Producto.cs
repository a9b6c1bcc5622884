/*
 * Plain settable data holder with no behaviour or validation.
 */
namespace CL.CyvaVio.Entity
{
    public class Producto
    {
        public int Id { get; set; }
        public string IdGlpar { get; set; }
        /// <summary>
        /// A string here, unlike the int Anio in ArchivoLocal, so comparing the two needs a
        /// conversion.
        /// </summary>
        public string Anio { get; set; }
        public string Descripcion { get; set; }
        public string NombreCorto { get; set; }
        public string ExeNombreFiltro { get; set;}
        public short Estado { get; set; }
        public bool Activo { get; set; }
        public bool ProductoRed { get; set; }

    }
}
