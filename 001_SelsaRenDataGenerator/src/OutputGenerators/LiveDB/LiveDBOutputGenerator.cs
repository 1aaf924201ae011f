/*
 * Fills a SQL Server table from a set of column generators, pulling values in blocks and handing
 * each block to a bulk writer. GenerateOutput opens a connection and, in update mode, first
 * deletes the rows matching UpdateCondition and sets every generator's Count to the number
 * deleted. It then runs the optional before script, creates a LiveDBBulkDataWriter, lets
 * internalRead fill and write the table, and runs the optional after script. internalRead keeps
 * one enumerator and one measured run time per generator. On each pass it regroups the generators
 * so parallel workers get similar loads, and writes as many rows as the shortest filled column
 * holds. It stops when a pass yields no rows, or when the writer's static counters show enough
 * rows inserted while it continues past SQL exceptions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.OutputGenerators.LiveDB
{
    public sealed class LiveDBOutputGenerator : BaseOutputGenerator
    {
        /// <summary>
        /// Passed unchanged to every Write call on the bulk writer.
        /// </summary>
        public EventHandler<DataGeneratorProject.OutputProgressEventArgs> ProgresssListener { get; set; }

        private readonly string m_connectionString;
        private readonly string m_table;

        private readonly string[] m_columnName;

        /// <summary>
        /// Read by internalWrite's loop condition; reset to false before the count-based pass.
        /// </summary>
        private bool dataGenerationFinished = false;
        private DataGeneratorProjectSettings projectSettings;
        /// <summary>
        /// Created only on the count-based path and signalled when the read or write loop ends.
        /// </summary>
        private AutoResetEvent autoEvent;
        private Generators.IGenerator[] generatorsArray;
        /// <summary>
        /// Starts at one; the static constructor adds the cores WMI reports for each processor, so
        /// one processor with 4 cores gives 5. Where WMI throws NotImplementedException,
        /// Environment.ProcessorCount is added instead.
        /// </summary>
        private static readonly int CORE_COUNT = 1;
        static LiveDBOutputGenerator()
        {
            try
            {
                foreach (ManagementObject o in new ManagementObjectSearcher("Select * from Win32_Processor").Get())
                {
                    CORE_COUNT += int.Parse(o["NumberOfCores"].ToString());
                }
            }
            catch (NotImplementedException)
            {
                // no WMI on Mono
                CORE_COUNT += Environment.ProcessorCount;
            }
        }

        public ChangeType DataChangeType { get; set; }
        public string UpdateCondition { get; set; }
        public string BeforeScript { get; set; }
        public string AfterScript { get; set; }

        private Generators.DbTableGenerator.TableGenerationCountType generationType;
        private int m_batchSize;

        public LiveDBOutputGenerator(IEnumerable<Generators.IGenerator> generators, string connectionString, string table, Generators.DbTableGenerator.TableGenerationCountType type, string[] columnName, int batchSizes)
           : base(generators)
        {
            this.m_connectionString = connectionString;
            this.m_table = table;
            this.m_columnName = columnName;

            // Copied to an array so internalRead can index it: generator i fills column i of every
            // block.
            this.generatorsArray = new List<Generators.IGenerator>(generators).ToArray();

            generationType = type;
            m_batchSize = batchSizes;
        }

        public override void GenerateOutput(DataGeneratorProjectSettings projectSettings)
        {
            this.projectSettings = projectSettings;
            using (var conn = new SqlConnection(m_connectionString))
            using (var cmd = conn.CreateCommand())
            {
                conn.Open();

                // The delete runs before the before script, and each generator's Count becomes the
                // deleted row count, so 250 deleted rows means 250 to regenerate. The table name
                // and condition go into the SQL text as given.
                if (DataChangeType == ChangeType.Update && !string.IsNullOrEmpty(UpdateCondition))
                {
                    cmd.CommandText = string.Format("DELETE FROM {0} WHERE {1}", m_table, UpdateCondition);
                    int affectedRows = cmd.ExecuteNonQuery();
                    foreach (Generators.IGenerator gen in m_generators)
                    {
                        gen.Count = affectedRows;
                    }
                }
                if (!string.IsNullOrEmpty(BeforeScript))
                {
                    cmd.CommandText = BeforeScript;
                    cmd.ExecuteScalar();
                }

                if (generationType == Generators.DbTableGenerator.TableGenerationCountType.GENERATE_BY_TIME)
                {
                    // Must be set before internalRead, which casts DataWriter to
                    // LiveDBBulkDataWriter and writes through it.
                    this.DataWriter = new LiveDBBulkDataWriter(m_connectionString, m_table, null, m_columnName,m_batchSize);

                    
                    internalRead();
                }
                else
                {
                    dataGenerationFinished = false;
                    autoEvent = new AutoResetEvent(false);
                    this.DataWriter = new LiveDBBulkDataWriter(m_connectionString, m_table, null, m_columnName, m_batchSize);

                    
                    internalRead();

                }
                if (!string.IsNullOrEmpty(AfterScript))
                {
                    cmd.CommandText = AfterScript;
                    cmd.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Readers queued here are taken one at a time by internalWrite; the token lets a blocked
        /// Take be interrupted.
        /// </summary>
        private BlockingCollection<LiveDBBulkDataReader> dataQueue = new BlockingCollection<LiveDBBulkDataReader>();
        private CancellationTokenSource cancel = new CancellationTokenSource();

        /// <summary>
        /// Loops until generation is flagged finished and the queue is empty, writing each taken
        /// reader; exceptions from Take or Write are caught and the loop goes on.
        /// </summary>
        private void internalWrite()
        {
            while (!dataGenerationFinished || dataQueue.Count > 0)
            {
                try
                {

                    LiveDBBulkDataReader item = dataQueue.Take(cancel.Token);
                    (this.DataWriter as LiveDBBulkDataWriter).Write(projectSettings, ProgresssListener, item);

                }
                catch (OperationCanceledException) { }
                catch { }
            }
            if (autoEvent != null)
            {
                autoEvent.Set();
            }
        }

        /// <summary>
        /// Links a generator index to its last measured run time in milliseconds.
        /// </summary>
        private struct TimeIdx
        {
            public int idx;
            public long time;
        }

        /// <summary>
        /// Guards maxSize, which all parallel workers lower.
        /// </summary>
        private object maxValueLockObject = new object();
        private void internalRead()
        {
            int N = generatorsArray.Length;


            var datas = new System.Collections.IEnumerator[N];
            TimeIdx[] times = new TimeIdx[N];

            int cores = 4;
            int cache = CORE_COUNT;

            // Workers run in parallel only when the first generator's Count exceeds 100, then
            // CORE_COUNT of them, capped at N: with CORE_COUNT 5 and 3 generators, 3 workers.
            // Needs at least one generator.
            cores = (generatorsArray[0].Count > 100) ? cache : 1;
            if (cores > N)
            {
                cores = N;
            }

            List<TimeIdx>[] threadsTasks = new List<TimeIdx>[cores];
            for (int i = 0; i < cores; i++)
            {
                threadsTasks[i] = new List<TimeIdx>();
            }

            // Enumerators are created once and reused, so each pass continues where the last one
            // stopped; the first timing is the cost of GetGeneratedData.
            for (int i = 0; i < N; i++)
            {
                DateTime startTime = DateTime.Now;
                datas[i] = generatorsArray[i].GetGeneratedData(-1);
                times[i].time = (long)(DateTime.Now - startTime).TotalMilliseconds;
                times[i].idx = i;
            }

            // A one-element array so the parallel lambda can lower a shared minimum.
            int[] maxSize = new int[1];
            do
            {

                // New buffers every pass: one array of CacheSize slots per generator.
                var result = new List<object[]>(N);
                int rows = DataGeneratorProject.CacheSize;
                for (int i = 0; i < N; i++)
                {
                    result.Add(new object[rows]);
                }

                // Starts at a full block; workers lower it to the shortest column they filled.
                maxSize[0] = rows;

                // Target load per worker is the total time divided by workers, rounded up: times
                // 10, 20, 30, 40 on 2 workers give 50.
                long table_coreRunTime = (long)Math.Ceiling((decimal)(times.Sum(v => v.time) / (decimal)cores));
                List<TimeIdx> orderedMSEC = times.OrderBy(v => v.time).ToList();

                // add the biggest and smallest numbers in each operation, while their values do not exceed the average value table_coreRunTime.
                for (int i = 0; i < cores; i++)
                {
                    threadsTasks[i].Clear();
                    long msec = 0;
                    // Greedily adds the slowest remaining generator, then the fastest, while the
                    // sum stays below the target. With 10, 20, 30, 40 and target 50, worker 0 gets
                    // {40} and worker 1 gets {30, 10}, leaving 20.
                    while ((msec + orderedMSEC[orderedMSEC.Count - 1].time) < (table_coreRunTime))
                    {
                        threadsTasks[i].Add(orderedMSEC[orderedMSEC.Count - 1]);
                        msec += orderedMSEC[orderedMSEC.Count - 1].time;
                        orderedMSEC.RemoveAt(orderedMSEC.Count - 1);
                    }

                    while ((msec + orderedMSEC[0].time) < (table_coreRunTime))
                    {
                        threadsTasks[i].Add(orderedMSEC[0]);
                        msec += orderedMSEC[0].time;
                        orderedMSEC.RemoveAt(0);
                    }

                }

                //add an operations that were not added.
                for (int i = orderedMSEC.Count; i > 0; i--)
                {
                    // Leftovers go to the worker with the fewest entries; the stable second sort
                    // keeps ties in order of summed time. Above, 20 goes to worker 0. When every
                    // time is 0 the target is 0, so all generators are placed here.
                    threadsTasks.OrderBy(c => c.Sum(s => s.time)).OrderBy(c => c.Count).ToList()[0].Add(orderedMSEC[i - 1]);
                    orderedMSEC.RemoveAt(i - 1);
                }

                // Ranges of size one, so range.Item1 is a single worker index.
                Parallel.ForEach(Partitioner.Create(0, cores, 1), (range, loopState) =>
                 {
                     for (int j = 0; j < threadsTasks[range.Item1].Count; j++)
                     {
                         int i = threadsTasks[range.Item1][j].idx;
                         System.Collections.IEnumerator data = datas[i];
                         int k = 0;

                         DateTime startTime = DateTime.Now;
                         // Reads up to rows values; WrappedBytes are unwrapped to their byte
                         // array.
                         while (k < rows && data.MoveNext())
                         {
                             var item = data.Current;
                             if (item is Generators.WrappedBytes)
                             {
                                 result[i][k++] = ((Generators.WrappedBytes)item).Bytes;
                             }
                             else
                             {
                                 result[i][k++] = item;
                             }
                         }
                         // Re-measured on each pass so the next split reflects current cost.
                         times[i].time = (long)(DateTime.Now - startTime).TotalMilliseconds;
                         lock (maxValueLockObject)
                         {
                             // The shortest column decides the row count, so one exhausted
                             // generator ends the table.
                             maxSize[0] = Math.Min(maxSize[0], k);
                         }
                     }
                 });

                if (maxSize[0] > 0)
                {
                    LiveDBBulkDataReader idr = new LiveDBBulkDataReader(result, maxSize[0], m_columnName);
                    (this.DataWriter as LiveDBBulkDataWriter).Write(projectSettings, ProgresssListener, idr);

                    // Early stop based on the writer's static counters, read after this block is
                    // written.
                    if (LiveDBBulkDataWriter.TotalContinueOnSqlException && (LiveDBBulkDataWriter.ActualNumberOfInsertedRows >= LiveDBBulkDataWriter.TotalCountToGenerate))
                    {
                        break;
                    }
                }

            } while (maxSize[0] > 0);

            if (autoEvent != null)
            {
                autoEvent.Set();
            }

            // Drops the enumerator references once generation ends.
            Array.Clear(datas, 0, datas.Length);
        }
    }
}
