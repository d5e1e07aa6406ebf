/*
 * Defines the platform achievement and stat identifiers as string constants and maps the
 * Achivement enum onto them. The query and update methods make no platform calls. Each returns
 * true, and those with out parameters report false or zero, so callers see success while nothing
 * is recorded. WriteScreenshot ignores its arguments.
 */
using UnityEngine;

public class SteamIntegration : MonoBehaviour {
	#region Steam Achievements

    /// <summary>
    /// Achievement ids; AchivementAsString returns these values for the enum members of the same
    /// name.
    /// </summary>
    public const string CompleteAct1 = "Act_1_Win";
    public const string CompleteAct2_1 = "Act_2_1_Win";
    public const string CompleteAct2_2 = "Act_2_2_Win";
    public const string CompleteAct3_1 = "Act_3_1_Win";
    public const string CompleteAct3_2 = "Act_3_2_Win";
    public const string CompleteAct3_3 = "Act_3_3_Win";
    public const string CompleteAct3_4 = "Act_3_4_Win";

    public const string DiscoverAllEndings = "All_Ending_Scenes_Shown";

    public const string EconomyViewed = "Economy_Viewed_First_Time";
    public const string BManRejected = "Reject_Baguetteman_Bid";
    public const string PaintingTrashed = "Trash_Painting";
    public const string ZeroOriginality = "0_Originality_Painting";
    public const string Clear3Min = "Clear_Painting_3_Minutes";
    public const string TimeSpent15Min = "Time_Spent_15_Minutes";

    public const string Sold10Paintings = "Sold_10";
    public const string Sold50Paintings = "Sold_50";
    public const string Sold100Paintings = "Sold_100";

    public const string SprayCanUsed = "SprayCan_Used";
    public const string SteadyPenUsed = "SteadyPen_Used";
    public const string Click500SoundObjects = "Click_SoundObjects_500";
    public const string Reject20Bids = "Reject_20";
    public const string Earn9000OnPainting = "Painting_Sold_For_Over_9000";
    public const string ReachEuphoria = "Reach_Act3EndSequence";
    public const string FullColorPainting = "Painting_With_All_Colors";
    public const string EmptyPainting = "Place_Empty_Painting";

    /// <summary>
    /// Stat ids, separate from the achievements; AchivementAsString never returns them.
    /// </summary>
    public const string StatSold = "P_SOLD";
    public const string StatClicks = "SOUND_CLICKS";
    public const string StatBidRejects = "BID_REJECTIONS";

    /// <summary>
    /// Returns the constant whose name matches the member, e.g. Sold50Paintings gives "Sold_50".
    /// None and any value outside the enum fall to default and give null, so callers must handle a
    /// null id.
    /// </summary>
    public static string AchivementAsString(Achivement achievement) {
        switch (achievement) {
            case Achivement.CompleteAct1:
                return CompleteAct1;
            case Achivement.CompleteAct2_1:
                return CompleteAct2_1;
            case Achivement.CompleteAct2_2:
                return CompleteAct2_2;
            case Achivement.CompleteAct3_1:
                return CompleteAct3_1;
            case Achivement.CompleteAct3_2:
                return CompleteAct3_2;
            case Achivement.CompleteAct3_3:
                return CompleteAct3_3;
            case Achivement.CompleteAct3_4:
                return CompleteAct3_4;
            case Achivement.DiscoverAllEndings:
                return DiscoverAllEndings;
            case Achivement.EconomyViewed:
                return EconomyViewed;
            case Achivement.BManRejected:
                return BManRejected;
            case Achivement.PaintingTrashed:
                return PaintingTrashed;
            case Achivement.ZeroOriginality:
                return ZeroOriginality;
            case Achivement.Clear3Min:
                return Clear3Min;
            case Achivement.TimeSpent15Min:
                return TimeSpent15Min;
            case Achivement.Sold10Paintings:
                return Sold10Paintings;
            case Achivement.Sold50Paintings:
                return Sold50Paintings;
            case Achivement.Sold100Paintings:
                return Sold100Paintings;
            case Achivement.SprayCanUsed:
                return SprayCanUsed;
            case Achivement.SteadyPenUsed:
                return SteadyPenUsed;
            case Achivement.Click500SoundObjects:
                return Click500SoundObjects;
            case Achivement.Reject20Bids:
                return Reject20Bids;
            case Achivement.Earn9000OnPainting:
                return Earn9000OnPainting;
            case Achivement.ReachEuphoria:
                return ReachEuphoria;
            case Achivement.FullColorPainting:
                return FullColorPainting;
            case Achivement.EmptyPainting:
                return EmptyPainting;
            default:
                return null;
        }
    }

    /// <summary>
    /// None is the default value 0 and has no id. The other members take numbers in declaration
    /// order, so inserting a member shifts the numbers of every member after it.
    /// </summary>
    public enum Achivement {
        None, //NO ALIAS, is default
        
        // ReSharper disable once UnusedMember.Global
        CompleteAct1,
        CompleteAct2_1,
        CompleteAct2_2,
        CompleteAct3_1,
        CompleteAct3_2,
        CompleteAct3_3,
        CompleteAct3_4,
        DiscoverAllEndings,

        EconomyViewed,
        BManRejected,
        PaintingTrashed,
        ZeroOriginality,
        Clear3Min,
        TimeSpent15Min,

        Sold10Paintings,
        Sold50Paintings,
        Sold100Paintings,

        SprayCanUsed,
        SteadyPenUsed,
        Click500SoundObjects,
        Reject20Bids,
        Earn9000OnPainting,
        ReachEuphoria,
        FullColorPainting,
        EmptyPainting
    }

    /// <summary>
    /// Reports the state of some achievement; achievements are not tracked,
    /// so it is always reported as not achieved.
    /// </summary>
    /// <param name="achievement">The achievement to check</param>
    /// <param name="pbAchieved">The state of the achievement</param>
    public bool GetUserAchievement(Achivement achievement, out bool pbAchieved){
        pbAchieved = false;
        
        // The return value reports that the query ran, not the achievement state, which comes only
        // through pbAchieved.
        return true;
    }

    /// <summary>
    /// Accepts any member, None included, and reports success without recording anything.
    /// </summary>
    public bool SetUserAchievement(Achivement achievement) {

        return true;
    }


#endregion

    /// <summary>
    /// Reports success with a count of 0, so a caller reading the count sees no sales.
    /// </summary>
    public bool PaintingsSold(out int sold){
        sold = 0;
        return true;
    }

    /// <summary>
    /// Reports success but changes no stored count, so PaintingsSold keeps giving 0.
    /// </summary>
    public bool IncrementPaintingsSold(){

        return true;
    }

    /// <summary>
    /// Like the other increments, this reports success and stores nothing.
    /// </summary>
    public bool IncrementSoundClicks(){

        return true;
    }

    /// <summary>
    /// Accepts a texture and a flip flag but does nothing with them.
    /// </summary>
    public void WriteScreenshot(Texture2D texture, bool flip = false){ }

    /// <summary>
    /// Reports success without counting the rejection.
    /// </summary>
    public bool IncrementRejections(){
        
        return true;
    }

}
