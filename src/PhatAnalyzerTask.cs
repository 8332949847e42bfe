/*
 * Execute opens the database named in the options through DBQueryEngine and reads a header row for
 * the system GUID. It then passes that header as the prefix, together with a PHAT query and output
 * location settings, to LogQueryResults. Any exception is logged rather than thrown, and the
 * engine is disposed in the finally block whether the run succeeds, returns early or fails.
 */
using System;
using System.Collections.Generic;
using Intel.SUR.Common;
using AnalyzerTask;


namespace Intel.DCA.PhatAnalyzer
{
    public class PhatAnalyzerTask : AnalyzerTaskBase
    {
        /// <summary>
        /// Passed to the base constructor as the task identifier.
        /// </summary>
        public const string ID = "PhatAnalyzerTask";


        /// <summary>
        /// Both the dependency list and the optional parameter string are forwarded unchanged to
        /// the base class.
        /// </summary>
        public PhatAnalyzerTask(List<string> dependencies, string paramString = null)
            : base(ID, dependencies, paramString)
        {
        }


        public override void Execute(AnalyzerTaskExecutionOptions options)
        {
            // The query unions numeric and string counter rows, joining each to INPUTS on both
            // ID_INPUT and SESSION_ID. It then groups by session, and each max(case ...) pulls one
            // PHAT input into its own column, so every session gives one row. Missing inputs fall
            // back to 0 or ''. If a session repeats an input, max keeps the largest value.
            // Sessions whose collection timestamp stays 0 are dropped, so a session with only hash
            // and filename rows produces no output.
            string query = @"select * from
                            (
                                select 
	                                max(case when INPUT_DESCRIPTION = 'HW:FW:ACPI:PHAT_COLLTIMESTAMP::' then value else 0 end) as timestamp,
	                                max(case when INPUT_DESCRIPTION = 'HW:FW:ACPI:PHAT_BOOTTIMESTAMP::' then value else 0 end) as boot_timestamp,
	                                max(case when INPUT_DESCRIPTION = 'HW:FW:ACPI:PHAT_HASH::' then value else '' end) as hash,
	                                max(case when INPUT_DESCRIPTION = 'HW:FW:ACPI:PHAT_FILENAME::' then value else '' end) as file_name
                                from
                                (
	                                select 
		                                INPUT_DESCRIPTION,
		                                VALUE,
                                        SESSION_ID
	                                from 
	                                (
		                                select 
			                                b.INPUT_DESCRIPTION,
			                                a.VALUE,
                                            a.SESSION_ID
		                                from 
			                                COUNTERS_ULL_TIME_DATA as a 
		                                inner join 
			                                INPUTS as b
		                                on 
			                                a.ID_INPUT = b. ID_INPUT 
		                                and 
		                                	a.SESSION_ID = b.SESSION_ID
		
		                                union all 
		
		                                select 
			                                b.INPUT_DESCRIPTION,
			                                a.VALUE,
                                            a.SESSION_ID
		                                from 
			                                COUNTERS_STRING_TIME_DATA as a 
		                                inner join 
			                                INPUTS as b
		                                on 
			                                a.ID_INPUT = b. ID_INPUT 
		                                and 
		                                	a.SESSION_ID = b.SESSION_ID
	                                )
                                )
                                group by 
	                                SESSION_ID
                            )
                            where timestamp <> 0;";


            DBQueryEngine db = null;

            try
            {
                db = new DBQueryEngine();
                // The connection must be initialized before the header lookup or the query can
                // run.
                db.InitDBConnection(options.IdcDatabaseFilename, options.Logger);

                // Get the header and use it as the prefix
                string Prefix;
                db.GetV8RowHeader(options.SystemGuid, out Prefix, '\u0001');

                // Without a header there is no prefix for the output rows, so the task logs an
                // error and stops before running the query. The finally block still disposes the
                // engine.
                if (Prefix == null)
                {
                    options.Logger.Log(SvcLogger.LogLevel.Error, "PHAT: Empty/Null V8Header");
                    return;
                }

                LogQueryResultsConfig config = new LogQueryResultsConfig();
                config.Prefix = Prefix;
                config.DirectoryPath = options.CollectorDataLocation;
                // The output file name prefix is fixed, so every run uses the same name prefix in
                // the collector data directory.
                config.FilenamePrefix = "V8_1_PHAT";
                config.Query = query;
                db.LogQueryResults(config);
            }
            catch (System.Exception ex)
            {
                // The exception is logged and not rethrown, so callers see Execute return normally
                // even when it fails.
                options.Logger.Log(SvcLogger.LogLevel.Error,
                    "Exception while running PHAT analyzer task: " + ex.ToString());
            }
            finally
            {
                // db stays null if the constructor throws, hence the check before disposing.
                if (db != null)
                    db.Dispose();
            }
        }
    }
}
