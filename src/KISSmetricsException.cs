/// <summary>
/// Wraps a failure to build or send a KISSmetrics request.
/// </summary>
public class KISSmetricsException : System.Exception
{
	public KISSmetricsException(System.Exception inner) : base("KISSmetrics request failed", inner)
	{
	}
}
