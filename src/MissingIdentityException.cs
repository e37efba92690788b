/// <summary>
/// Thrown by KISSmetricsClient when an event is sent before an identity is set.
/// </summary>
public class MissingIdentityException : System.Exception
{
	public MissingIdentityException() : base("No KISSmetrics identity set")
	{
	}
}
