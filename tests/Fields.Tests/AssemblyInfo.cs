// Tests share Console.In/Out and the stand-in's pads, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
