// Does the host's part and no more: Example <idc database> <system GUID> <collector data directory>
// fills the task's options from the arguments and runs the task once.
using System.Collections.Generic;
using AnalyzerTask;
using Intel.DCA.PhatAnalyzer;
using Intel.SUR.Common;

class Program
{
    static void Main(string[] args)
    {
        AnalyzerTaskExecutionOptions options = new AnalyzerTaskExecutionOptions();
        options.IdcDatabaseFilename = args[0];
        options.SystemGuid = args[1];
        options.CollectorDataLocation = args[2];
        options.Logger = new SvcLogger();
        new PhatAnalyzerTask(new List<string>()).Execute(options);
    }
}
