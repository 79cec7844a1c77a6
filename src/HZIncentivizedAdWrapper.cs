/// <summary>
/// Static pass-throughs to Heyzap's incentivized ads for fetching, showing and checking
/// availability. SetDisplayListener wraps this class's listener delegate in Heyzap's own delegate,
/// passing state and tag through unchanged.
/// </summary>
public class HZIncentivizedAdWrapper
{
    public delegate void AdDisplayListener(string state, string tag);
    public static void Fetch() {
        Heyzap.HZIncentivizedAd.Fetch();
    }

    public static void Show() {
        Heyzap.HZIncentivizedAd.Show();
    }

    public static bool IsAvailable() {
        return Heyzap.HZIncentivizedAd.IsAvailable();
    }

    public static void SetDisplayListener(AdDisplayListener listener) {
        Heyzap.HZIncentivizedAd.AdDisplayListener hzListener = (state, tag) => {
            listener(state, tag);
        };

        Heyzap.HZIncentivizedAd.SetDisplayListener(hzListener);
    }
}
