/*
 * Small helpers for HRESULT status codes: a status succeeds when it is not negative, and its
 * message comes from the matching .NET exception.
 */
namespace Cyvator.QUARC.UX
{
    class HResult
    {
        public static bool Succeeded(int status) {
            return status >= 0;
        }

        public static string ErrorMessage(int status) {
            return System.Runtime.InteropServices.Marshal.GetExceptionForHR(status).Message;
        }

        public const int UserCancelled = 1223;
        public const int NoAssociation = 1155;
    }
}
