namespace BelmeZa
{
    /// <summary>
    /// Run-time state of the content: where it is served from and which census version is live.
    /// </summary>
    public class GameStatusData
    {
        public int LatestCensusVersion { get; set; }

        public string ContentHostUrl { get; set; }

        public bool IsTemplateReset { get; set; }
    }
}
