namespace QUADATO.Harness.Common.Interfaces
{
    /// <summary>
    /// ERP and PDM configuration of the integration.
    /// </summary>
    public interface IErpPdmConfig
    {
    }
}
