using Xunit;

// The stores share one data folder per run, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
