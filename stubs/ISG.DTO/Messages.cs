// Stand-in for the signing gateway's data-transfer objects (ISG.DTO), which no registry serves:
// the request and answer of its notification call, as Newtonsoft.Json writes and reads them.
namespace ISG.DTO
{
    public class GeneralRequest
    {
        public string SigningToken { get; set; }
    }

    public class NotificationResponse
    {
        public bool Success { get; set; }
    }
}
