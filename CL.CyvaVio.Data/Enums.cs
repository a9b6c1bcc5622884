namespace CL.CyvaVio.Data.Enums
{
    public enum TareaWorker
    {
        Comprobando = 1,
        Descargando = 2,
        DescargaBeta = 3,
        AlertaModuloVersionDesactualizada = 4,
        Instalando = 5,
        Instalado = 6
    }

    public enum TipoActualizacion
    {
        Master = 'M'
    }

    public enum EstadoBoton
    {
        Instalar = 1,
        Actualizar = 2,
        Licencia = 3,
        Comprobar = 4,
        Desactivado = 5
    }

    public enum EstadoModulo
    {
        Instalado = 1,
        LicenciaPendiente = 2,
        Actualiza = 3,
        DesactivadoGenerico = 4
    }

    /// <summary>
    /// Char literals store their character codes, 'P' as 80 and 'E' as 69, the same values as
    /// Util.TipoPlusEnterprise.
    /// </summary>
    public enum TipoProductoPlusEnterprise
    {
        PLUS = 'P',
        ENTERPRISE = 'E'
    }
}
