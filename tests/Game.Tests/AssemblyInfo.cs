using Xunit;

// The engine stand-in keeps one frame loop and one object registry per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
