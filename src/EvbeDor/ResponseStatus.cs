/*
 * Status block of a server response: its code, message and server time. The parameterless
 * constructor starts the code at UNKNOWN.
 */
namespace EvbeDor { 
	public class ResponseStatus
    {
        public StatusCode status_no;
        public string status_message;
        public double time;

        public ResponseStatus()
        {
            status_no = StatusCode.UNKNOWN;
        }

        public ResponseStatus(StatusCode code, string msg)
        {
            status_no = code;
            status_message = msg;
        }
    }
}
