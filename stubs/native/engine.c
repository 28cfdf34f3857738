/* Stands in for the engine's native UnitySendMessage, by which plugins message a GameObject: it hands the message to
   the handler that the engine stand-in registers (which delivers it on the next frame); with none registered it is dropped. */
typedef void (*message_handler)(const char *obj, const char *method, const char *msg);

static message_handler handler;

void UnityStandIn_SetMessageHandler(message_handler h) { handler = h; }

void UnitySendMessage(const char *obj, const char *method, const char *msg)
{
	if (handler)
		handler(obj, method, msg);
}
