// The libraries keep their state in statics (ResourceManager, LogWriter, PathManager), so the
// tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
