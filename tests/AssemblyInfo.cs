// The libraries keep state in statics and environment variables, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
