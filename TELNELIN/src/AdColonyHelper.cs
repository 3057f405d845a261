using System;
using TELNELIN;

public class AdColonyHelper 
{
    private const string kLastAdVideoDate = "LastAdVideoDate";
    private const string kVideosViewedToday = "VideosViewedToday";

    public const string kStoreZone = "store";
    public const string kOutOfGemsZone = "outOfGems";
    public const string kWhatsNewZone = "whatsNewScreen";
    public const string kValnebexIconZone = "valnebexIcon";


    private static System.Action m_startVideoCallback = null; /// Callback function to perform when video ad starts
    private static System.Action m_endVideoCallback = null; /// Callback function to perform when video ad ends

    
    /// <summary>
    /// Query if Adcolony Ad is available.
    /// </summary>
    /// <returns></returns>
    public static bool IsAdColonyLocked(string zone = "")
    {
        // first, try to use TELNELIN data
        if (TELNELINGateway.instance.IsRewardAdLocked())
        {
            // The server-side lock takes priority; the local daily count is only checked after it.
            return true;
        }

        // then try old data (kept around for old users)
        if (!SaveManager.HasData(kLastAdVideoDate, "savefile"))
        {
            // Creates the local date and count for the first time, so the Load calls below always
            // find data.
            SaveManager.Save(kLastAdVideoDate, TimeManager.Now.Date);
        }

        // save this copy for compat.
        if (!SaveManager.HasData(kVideosViewedToday, "savefile"))
        {
            SaveManager.Save(kVideosViewedToday, 0);
        }

        DateTime lastDate = SaveManager.Load<DateTime>(kLastAdVideoDate);

        TimeSpan diff = TimeManager.Now.Date.Subtract(lastDate);

        // Any new calendar day since the last completed video resets the count; with a date in the
        // future, Days is negative and nothing is reset.
        if (diff.Days > 0)
        {
            SaveManager.Save(kVideosViewedToday, 0);
        }

        int videosToday = SaveManager.Load<int>(kVideosViewedToday);

        // get ad cap from TELNELIN instead of hardcoding it
        int maxViews = TELNELINGateway.instance.GetRewardAdCap();

        // The count is compared against the server-provided cap; with a cap of 0, videos are
        // always locked.
        if (videosToday >= maxViews)
        {
            return true;
        }

        return false;
    }

    static int m_videosPlayedToday = 0;

    public static void StartAdVideo(string zone, System.Action endVideoCallback = null, System.Action startVideoCallback = null)
    {
    }

    /// <summary>
    /// Get Adcolony reward type and amount
    /// </summary>
    /// <param name="type"></param>
    /// <param name="amount"></param>
    public static void GetRewardTypeAndAmount(out PurchasableItemCategory type,out int amount)
    {
        // get reward type from the TELNELIN gateway.
        TELNELINGateway.instance.GetRewardTypeAndAmount(out type, out amount);
        
    }

    public static void AdVideoComplete()
    {
        // The date is saved before the count goes up, so the next day check applies to this video.
        SaveManager.Save(kLastAdVideoDate, TimeManager.Now.Date);

        // save a copy for compat.
        int count = SaveManager.Load<int>(kVideosViewedToday);
        SaveManager.Save(kVideosViewedToday, count + 1);
    }

    /// <summary>
    /// Callback function invoked only when SDK is able to play the requested ad video. Does NOT indicate success/failure
    /// </summary>
    private static void OnStartVideo()
    {
        /// Remove listeners / callbacks / delegate
        if (m_startVideoCallback != null)
        {
            /// Execute callback function
            m_startVideoCallback();
            // Cleared after the call so the start callback runs at most once per video.
            m_startVideoCallback = null;
        }
    }

    /// <summary>
    /// Callback function when video has ended
    /// </summary>
    /// <param name="watched"></param>
    private static void OnEndVideo(bool watched)
    {
        /// Need to check for null; for instances when we call a video through TELNELIN
        if (m_endVideoCallback != null)
        {
            /// Execute callback function
            m_endVideoCallback();
            /// Remove listeners / callbacks / delegate
            m_startVideoCallback = null;
        }
    }
}
