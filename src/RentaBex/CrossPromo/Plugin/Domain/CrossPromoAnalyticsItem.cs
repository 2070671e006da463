/*
 * Plain property bag for one screen transition: previous and current screen names, a count,
 * actions on the previous screen, and whole seconds spent there.
 */
namespace RentaBex.CrossPromo.Plugin.Domain
{
    public class CrossPromoAnalyticsItem
    {
        public string ScreenPrevious { get; set; }
        public string ScreenCurrent { get; set; }
        public int ScreenCount { get; set; }
        public string ScreenPreviousNavAction { get; set; }
        public string ScreenPreviousOtherAction { get; set; }        
        public int TimeScreenPreviousSec { get; set; }
    }
}
