// The engine stand-in is static, as Unity's is: test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
