// Stand-in for the ConsoliAds ad service: shows no ad, and writes one line naming the ad asked for.
public class ConsoliAds
{
    public static ConsoliAds Instance = new ConsoliAds();
    public void ShowInterstitial(int sceneIndex) => System.Console.WriteLine("Ad: interstitial " + sceneIndex);
    public void ShowRewardedVideo(int sceneIndex) => System.Console.WriteLine("Ad: rewarded video " + sceneIndex);
}
