using Xunit;

// The jobs' worker threads share the program's single view models; the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
