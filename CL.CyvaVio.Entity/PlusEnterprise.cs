/*
 * Plain settable data holder with no logic; HRAnio is its only numeric field.
 */
namespace CL.CyvaVio.Entity
{
    public class PlusEnterprise
    {
        public int HRAnio { get; set; }
        public string HRNombreCorto { get; set; }
        public string HRTipo { get; set; }
        public string HRTipoDescripcion { get; set; }

    }
}
