using Xunit;

// the engine stand-in and the game's managers are static: the tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]
