using Xunit;

// the library keeps its settings in static fields (AppInfo), so tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]
