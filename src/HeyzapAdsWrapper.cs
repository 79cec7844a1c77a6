/*
 * Starts Heyzap ads with the given publisher id and FLAG_NO_OPTIONS.
 */
using Heyzap;

public class HeyzapAdsWrapper
{

    public static void Start(string publisher_id)
    {
        HeyzapAds.Start(publisher_id, HeyzapAds.FLAG_NO_OPTIONS);
    }
}
