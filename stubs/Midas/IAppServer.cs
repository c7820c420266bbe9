// Stand-in for MIDAS's IAppServer from Borland's midas.dll type library, which no registry serves:
// the interface that a MIDAS client asks of the application server, with the members KNmTucac implements.
using System.Runtime.InteropServices;

namespace Midas
{
    /// <summary>
    /// MIDAS's provider interface; the GUID is the IID that MIDAS clients ask for.
    /// </summary>
    [Guid("1AEFCC20-7A24-11D2-98B0-C69BEB4B5B6D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAppServer
    {
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData);
        object AS_DataRequest(string ProviderName, object Data);
        object AS_GetProviderNames();
        object AS_GetParams(string ProviderName, ref object OwnerData);
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
    }
}
