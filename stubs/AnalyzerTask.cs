// Stand-in for the host's analyzer framework: the base class of a task and the options it is run with.
using System.Collections.Generic;
using Intel.SUR.Common;

namespace AnalyzerTask
{
    public abstract class AnalyzerTaskBase
    {
        protected AnalyzerTaskBase(string id, List<string> dependencies, string paramString)
        {
            Id = id;
            Dependencies = dependencies;
            ParamString = paramString;
        }

        public string Id { get; }
        public List<string> Dependencies { get; }
        public string ParamString { get; }

        public abstract void Execute(AnalyzerTaskExecutionOptions options);
    }

    public class AnalyzerTaskExecutionOptions
    {
        public string IdcDatabaseFilename { get; set; }
        public string SystemGuid { get; set; }
        public string CollectorDataLocation { get; set; }
        public SvcLogger Logger { get; set; }
    }
}
