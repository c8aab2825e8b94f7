namespace Runner.Core
{
    /// <summary>
    /// What to keep of a suite; an empty or null entry keeps everything.
    /// </summary>
    public class FilterCriteria
    {
        public string FullyResolvedScope { get; set; }
        public string TargetName { get; set; }
        public string VariantName { get; set; }
        public string PlatformName { get; set; }
        public string Glob { get; set; }
    }
}
