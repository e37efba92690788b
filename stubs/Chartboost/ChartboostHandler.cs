// Stand-in for the ad SDK behind ChartboostHandler: the ad service is not rebuilt, so there is never an ad to show.
public class ChartboostHandler
{
	// Nothing in the game creates the handler, so one is always there.
	public static ChartboostHandler instance = new ChartboostHandler();

	public int firstAdCacheTimeSeconds;
	public int firstAdDisplayTimeSeconds;

	public void Configure(int firstAdCacheTimeSeconds, int firstAdDisplayTimeSeconds)
	{
		this.firstAdCacheTimeSeconds = firstAdCacheTimeSeconds;
		this.firstAdDisplayTimeSeconds = firstAdDisplayTimeSeconds;
	}

	// No ad: returns false and never calls onClosed.
	public bool TryShowInterstitial(System.Action onClosed)
	{
		return false;
	}
}
