// Stands in for the Facebook SDK's FB class: a sign-in service on which nobody is signed in.
public sealed class FB
{
	public static bool IsLoggedIn
	{
		get { return UserId.Length > 0; }
	}

	// The signed-in user's id; empty while nobody is signed in, which is always here.
	public static string UserId
	{
		get { return ""; }
	}
}
