// The framework's callback type: every event and callback of the game passes its values as params object[].
/// <summary>
/// A callback that receives its values as an object array, e.g. HttpTask calls it with
/// (response, tag, task) and a handler reads param[0] as HttpResponse.
/// </summary>
public delegate void GalnovoAction(params object[] args);
