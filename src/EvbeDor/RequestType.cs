// The HTTP method of an HttpTask.
namespace EvbeDor
{
    public enum RequestType
    {
        GET,
        POST
    }
}
