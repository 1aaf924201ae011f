/*
 * Turns a regular expression into column values of type T. Reset builds a seeded Xeger from the
 * expression, and FillValues, called in batches through CachedEnumerator, draws strings from it
 * and splices in values from referenced columns (%name%), from files or predefined resources
 * ($"path") and an optional counter suffix. It then pads, truncates and converts each string with
 * the subclass's GetValue. Uniqueness is tracked in a string set that Reset recreates, so Reset
 * must run before FillValues uses the generator or that set. The counter suffix list is built once
 * per Reset and indexed by row number across batches.
 */
using SelsaRen.Common.Scripting;
using SelsaRen.DataGenerator.Enumerators;
using SelsaRen.DataGenerator.Extensions;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Generators.DataSource.File;
using SelsaRen.DataGenerator.Generators.Predefined;
using SelsaRen.DataGenerator.Helpers;
using SelsaRen.DataGenerator.Logging;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.DataGenerator.Fare;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Subclasses choose T and override GetValue. The Xeger and the counter cache are
    /// NonSerialized, so after deserialization they are built again, by Reset and by the next
    /// FillValues.
    /// </summary>
    [Serializable]
    public abstract class BaseRegExpGenerator<T> : BaseGenerator, IRegExpGenerator
    {
        /// <summary>
        /// Owner type ids that turn on right-padding in FillValues; any other OwnerTypeId leaves
        /// values unpadded.
        /// </summary>
        private const int CharTypeId = 175;
        private const int NCharTypeId = 239;
        private const int BinaryTypeId = 173;

        /// <summary>
        /// Field delimiter passed to CsvFileParser when a $"file[n]" reference picks one column of
        /// a file.
        /// </summary>
        private char separator = ',';

        /// <summary>
        /// When set, FillValues appends the counter entry for each row that has one; when null, no
        /// suffix is added.
        /// </summary>
        public CounterData CounterData { get; set; }
        public SuffixCounter CounterType { get; set; } = SuffixCounter.None;

        /// <summary>
        /// The seed combines the hash code's first two and last characters with the first two
        /// digits of the current ticks. For example, hash 123456789 becomes "129", ticks starting
        /// "63" become 63, and the seed is 129 * 63 = 8127.
        /// </summary>
        public BaseRegExpGenerator()
            : base()
        {
            string hashCode = this.GetHashCode().ToString();
            int count = hashCode.Length - 1;
            int firstHash = int.Parse(hashCode.Remove(2, Math.Max(0, count - 2)));
            string ticks = DateTime.Now.Ticks.ToString();
            int secondHash = int.Parse(ticks.Remove(2, ticks.Length - 2));
            Seed = firstHash * secondHash;
        }

        /// <summary>
        /// Raised after each Xeger is built, by the RegExp setter and by Reset, carrying whether
        /// the syntax was rejected.
        /// </summary>
        public event EventHandler<RegexEventArgs> OnIncorrectSyntaxOccured;

        public string RegExp
        {
            get { return regExp; }
            set
            {
                if (regExp != value)
                {
                    regExp = value;
                }
                // An empty expression is stored but not checked; Reset then builds no Xeger from
                // it either.
                if (string.IsNullOrEmpty(regExp))
                    return;

                // Only the varchar subclass checks the expression here; the other types build
                // nothing until Reset.
                if (this is VarCharRegExpGenerator)
                {
                    try
                    {
                        Xeger generator = null;
                        if (RandomizeByTimeStamp)
                        {
                            // This Xeger is local and only checks syntax and samples lengths;
                            // FillValues uses the generator field that Reset builds.
                            generator = new Xeger(regExp, new Random(Timestamp), ref isIncorrectSyntax);
                        }
                        else
                        {
                            generator = new Xeger(regExp, new Random(Seed), ref isIncorrectSyntax);
                        }
                        if (OnIncorrectSyntaxOccured != null)
                        {
                            OnIncorrectSyntaxOccured(this, new RegexEventArgs(isIncorrectSyntax));
                        }
                        if (!isIncorrectSyntax)
                        {
                            // Samples ten values. The first one longer than MaxDbLength logs a
                            // single warning and stops the sampling, but the expression is kept
                            // anyway.
                            for (int j = 0; j < 10; j++)
                            {
                                if (generator.Generate().Length > (this as VarCharRegExpGenerator).MaxDbLength)
                                {
                                    Log.d("RegExp generate value bigger than Length of the column", LogLevel.Warning);
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors from Xeger or from an event handler are logged and swallowed, so
                        // assigning RegExp does not throw from this block.
                        Common.Logging.Logger.Exception(e);
                    }
                }
            }
        }

        /// <summary>
        /// The expression as the editor names it: the same one the values are generated from
        /// </summary>
        public string RegexText
        {
            get
            {
                return RegExp;
            }
            set
            {
                RegExp = value;
                // The RegExp setter raises no change notification itself, so this line is what
                // tells the editor the expression changed.
                RaisePropertyChanged("RegexText");
            }
        }

        /// <summary>
        /// Strings already emitted since the last Reset, consulted only when Unique is set; Reset
        /// replaces it with an empty set.
        /// </summary>
        private HashSet<string> check;
        /// <summary>
        /// Counter suffixes for all realCount rows, built lazily by FillValues and cleared by Reset
        /// so a changed CounterData is picked up.
        /// </summary>
        [NonSerialized]
        private List<string> counterFormattedData;
        /// <summary>
        /// Attempts per value when Unique rejects repeats. outerTry counts from 0 and the loop
        /// continues while it is at most 100, so there are at most 101 attempts.
        /// </summary>
        public const int TRY_COUNT = 100;

        /// <summary>
        /// generatedCount is the number of values handed out since Reset; realCount is the target
        /// total copied from count in Reset. FillValues stops when the two meet.
        /// </summary>
        protected int generatedCount;
        protected int realCount;
        protected bool loop;

        /// <summary>
        /// Reset rewrites any '#' in this field in place, so the placeholder is gone after the
        /// first Reset.
        /// </summary>
        protected string regExp;


        /// <summary>
        /// The generator FillValues draws from; it is null until Reset sees a non-empty expression.
        /// </summary>
        [NonSerialized]
        private Xeger generator;


        /// <summary>
        /// Passed on to file list generators, and lets FillValues fill a short batch by repeating
        /// values.
        /// </summary>
        public bool Loop
        {
            get
            {
                return loop;
            }
            set
            {
                if (loop != value)
                {
                    loop = value;
                    RaisePropertyChanged("Loop");
                }
            }
        }

        /// <summary>
        /// Set by reference by each Xeger constructor and reported through
        /// OnIncorrectSyntaxOccured.
        /// </summary>
        private bool isIncorrectSyntax;

        /// <summary>
        /// Maximum length of a produced string; a value of 0 or less means no limit. Reset also
        /// substitutes it for '#' in the expression.
        /// </summary>
        public int ColumnLength { get; set; }

        public bool IsPredefined { get; set; }

        public char Separator
        {
            get { return separator; }
            set
            {
                separator = value;
                RaisePropertyChanged("Separator");
            }
        }

        /// <summary>
        /// Read only in FillValues: with an empty expression, a non-empty value makes each row's
        /// base string empty, so the row is just the counter suffix.
        /// </summary>
        public string CounterValue { get; set; }

        /// <summary>
        /// Resets first, so each enumeration starts with a fresh Xeger, an empty uniqueness set and
        /// generatedCount at 0.
        /// </summary>
        public override IEnumerator GetGeneratedDataWithoutNulls()
        {
            Reset();
            return new CachedEnumerator<T>(FillValues, Reset);
        }

        /// <summary>
        /// Unlike GetGeneratedDataWithoutNulls, this does not call Reset before building the
        /// enumerator, so the state it starts from is whatever the last Reset left.
        /// </summary>
        public IEnumerator PrependString()
        {
            return new CachedEnumerator<T>(FillValues, Reset);
        }

        /// <summary>
        /// Writes up to values.Length converted values from index 0 and returns how many it wrote.
        /// Each call continues from generatedCount, so successive batches cover rows generatedCount
        /// onward.
        /// </summary>
        private int FillValues(T[] values)
        {
            // Example: realCount 1000, generatedCount 900 and a 256-slot buffer give 100 values.
            int count = Math.Min(values.Length, realCount - generatedCount);

            bool pad = OwnerTypeId == CharTypeId || OwnerTypeId == NCharTypeId || OwnerTypeId == BinaryTypeId;

            VarCharRegExpGenerator varCharRegExpGenerator = this as VarCharRegExpGenerator;
            VarBinaryRegExpGenerator varBinaryRegExpGenerator = this as VarBinaryRegExpGenerator;

            // Without a length from a subclass, padded values are filled with spaces to 8000
            // characters; the varchar subclass uses its MaxDbLength instead.
            int paddingLength = 8000;
            char paddingChar = ' ';

            if (varCharRegExpGenerator != null)
            {
                paddingLength = varCharRegExpGenerator.MaxDbLength;
            }

            if (varBinaryRegExpGenerator != null)
            {
                paddingLength = varBinaryRegExpGenerator.MaxDbLength * 2; // multiple maxdb length by 2 because no. of hexadecimal characters are 2 times the data length in VarBinary
                paddingChar = '0';
            }

            int shuffledIndex = 0;
            string colName = "";
            List<IEnumerator> refEnumerators = new List<IEnumerator>();
            // Each part after a '$' may start with a quoted path. For `[A-Z]{3}$"names.txt"`, part
            // 1 splits on '"' into "", "names.txt", "", and the path is element 1.
            string[] dollarSplit = regExp.Split('$');
            // Both array entries are '%', so this splits on '%' alone, and column names sit at odd
            // indexes: "ID-%Name%" gives "ID-", "Name", "".
            string[] columnSplit = regExp.Split(new[] { '%', '%' });
            string fullString = "";
            List<string> refStrings = new List<string>();
            List<IEnumerator> fileEnumerators = new List<IEnumerator>();
            List<string> fileStrings = new List<string>();
            List<string> formatedData;
            if (dollarSplit.Length > 1)
            {
                for (int i = 1; i < dollarSplit.Length; i++)
                {
                    BaseListGenerator<string> fileGenerator;
                    string[] quoteSplit = dollarSplit[i].Split(new[] { '"', '"' });
                    if (quoteSplit.Length < 2)
                        continue;
                    fullString = quoteSplit[1];
                    int columnIdx = -1;
                    // A trailing [n] selects a CSV column. For "data.csv[2]", columnIdx becomes 2
                    // and the path becomes "data.csv".
                    if (fullString.EndsWith("]") && fullString.Split(new[] { '[', ']' }).Length > 1)
                    {
                        bool isArrayPart = Int32.TryParse(fullString.Split(new char[] { '[', ']' })[1], out columnIdx);
                        fullString = fullString.Split(new char[] { '[' })[0];
                    }
                    var predefinedFilePath = PredefinedHelper.GetResourceFile(fullString);
                    // A file that exists on disk takes precedence over a predefined resource of
                    // the same name. Its list follows this generator's Loop setting, while a
                    // predefined list always loops; both are shuffled and seeded like this
                    // generator.
                    if (File.Exists(fullString))
                    {
                        fileGenerator = new BaseListGenerator<string>();
                        // columnIdx stays -1 when no [n] was given, so GetListValues reads the
                        // file as plain lines.
                        GetListValues(fullString, fileGenerator, columnIdx);
                        fileGenerator.Loop = loop;
                        fileGenerator.Shuffle = true;
                        if (randomizeByTimeStamp)
                        {
                            fileGenerator.Seed = Timestamp;
                        }
                        else
                        {
                            fileGenerator.Seed = Seed;
                        }
                        // Each source is asked for this.count values, the same total that Reset
                        // copies into realCount.
                        fileEnumerators.Add(fileGenerator.GetGeneratedData(this.count));
                        fileStrings.Add(fullString);
                    }
                    else if (!string.IsNullOrEmpty(predefinedFilePath))
                    {
                        List<string> predefValues = new List<string>();
                        BaseListGenerator<string> newPredefinedGenerator = new BaseListGenerator<string>();
                        string[] parsedFile = FileParser.ParseFile(predefinedFilePath);
                        newPredefinedGenerator.Values = new List<String>();
                        predefValues.AddRange(parsedFile);
                        newPredefinedGenerator.Loop = newPredefinedGenerator.Shuffle = true;
                        newPredefinedGenerator.Values = predefValues;
                        if (randomizeByTimeStamp)
                        {
                            newPredefinedGenerator.Seed = Timestamp;
                        }
                        else
                        {
                            newPredefinedGenerator.Seed = Seed;
                        }

                        fileEnumerators.Add(newPredefinedGenerator.GetGeneratedData(this.count));
                        fileStrings.Add(fullString);
                    }
                }
            }
            if (columnSplit.Length > 0)
            {
                // Names are matched against ToString of the columns in the current table, and
                // names with no matching column are skipped. A matched column's generator has its
                // Seed overwritten with this generator's seed.
                for (int i = 1; i < columnSplit.Length; i += 2)
                {
                    colName = columnSplit[i];
                    Column refColumn = DataGeneratorProject.CurrentTable.Generator.Columns
                        .FirstOrDefault(c => c.ToString() == colName);
                    if (refColumn != null)
                    {
                        if (randomizeByTimeStamp)
                        {
                            refColumn.Generator.Seed = Timestamp;
                        }
                        else
                        {
                            refColumn.Generator.Seed = Seed;
                        }
                        refEnumerators.Add(refColumn.Generator.GetGeneratedData(this.count));
                        refStrings.Add(refColumn.ToString());
                    }
                }
            }
            formatedData = null;
            // The suffix list is built once per Reset for all realCount rows, so later batches
            // reuse it instead of regenerating it.
            if (this.CounterData != null)
            {
                if (counterFormattedData == null)
                {
                    IEnumerator counterEnumerator = GetGeneratedSequentialData(this.CounterData, realCount);
                    counterFormattedData = getFormattedData(counterEnumerator);
                }
                formatedData = counterFormattedData;
            }
            while (shuffledIndex < count)
            {
                // A path containing "\d" is rewritten to "\/d" both in the stored expression,
                // through the RegExp setter, and in fileStrings, so the "$path" lookup below
                // searches for the same text. The rewritten path no longer contains "\d", so this
                // happens once per path.
                for (int i = 0; i < fileStrings.Count; i++)
                {
                    if (fileStrings[i].Contains("\\d"))
                    {
                        string edit = fileStrings[i].Replace("\\d", "\\/d");
                        RegExp = RegExp.Replace(fileStrings[i], edit);
                        fileStrings[i] = edit;
                    }
                }
                // Holds the previous attempt's finished candidate; the "." start means the first
                // draw counts as new.
                string check1 = ".";
                int outerTry = 0;
                int innerTry = 0;
                do
                {
                    string generatedString = "";
                    do
                    {
                        // An empty expression combined with a CounterValue ends the draw with an
                        // empty base string; otherwise Xeger is drawn until it yields a non-empty
                        // string.
                        if (string.IsNullOrEmpty(regExp) && !string.IsNullOrEmpty(CounterValue))
                        {
                            generatedString = string.Empty;
                            break;
                        }
                        else
                        {
                            generatedString = generator.Generate();
                        }
                    } while (generatedString.Length == 0);
                    // innerTry counts the raw draws within this row that equal the previous
                    // attempt's candidate. At 4, outerTry is pushed past TRY_COUNT, and the check
                    // after the loop ends the whole batch.
                    if (check1 != generatedString)
                    {
                        check1 = generatedString;
                    }
                    else
                    {
                        innerTry++;
                        if (innerTry == 4)
                        {
                            outerTry = 101;
                            break;
                        }
                    }
                    // The suffix is looked up by absolute row: with generatedCount 200 and
                    // shuffledIndex 5, entry 205 is appended. Rows beyond the list get no suffix.
                    if (formatedData != null && generatedCount + shuffledIndex < formatedData.Count)
                    {
                        check1 += formatedData.ElementAt(generatedCount + shuffledIndex);
                    }
                    // Every reference enumerator advances once per attempt, even when its
                    // placeholder is absent, so retries consume referenced values.
                    for (int i = 0; i < refStrings.Count; i++)
                    {
                        if (refEnumerators[i].MoveNext())
                        {
                            check1 = check1.Replace(string.Format("%{0}%", refStrings[i]), refEnumerators[i].Current.ToString());
                        }
                    }
                    for (int iterCount = 0; iterCount < fileEnumerators.Count; iterCount++)
                    {
                        if (fileEnumerators[iterCount].MoveNext())
                        {
                            // For a .csv path, the candidate is cut at its first '[' before the
                            // "$path" text is replaced.
                            if (fileStrings[iterCount].EndsWith(".csv"))
                            {
                                check1 = check1.Split(new char[] { '[' })[0];
                            }
                            check1 = check1.Replace(string.Format("${0}", fileStrings[iterCount]), fileEnumerators[iterCount].Current.ToString());
                        }
                    }
                    // Example: for a varbinary subclass with MaxDbLength 4, "1F" is padded with
                    // '0' to "1F000000" (8 characters); this happens only when OwnerTypeId is one
                    // of the three ids above.
                    if (pad && check1.Length < paddingLength)
                    {
                        check1 = check1.PadRight(paddingLength, paddingChar);
                    }
                    outerTry++;
                } while (outerTry <= TRY_COUNT && ((Unique && check.Contains(check1))));
                // The batch stops early when draws keep repeating or when uniqueness could not be
                // met; slots from shuffledIndex onward stay unwritten unless the Loop steps below
                // fill them.
                if (innerTry == 4 || (outerTry > TRY_COUNT && Unique && check.Contains(check1)))
                {
                    break;
                }

                // The uniqueness test above compares the full candidate, but a truncated candidate
                // is what gets stored in check and converted. For example, ColumnLength 3 turns
                // "ABCDE" into "ABC".
                if (check1.Length <= ColumnLength || ColumnLength <= 0)
                {
                    values[shuffledIndex] = GetValue(check1);
                    if (Unique)
                        check.Add(check1);
                }
                else
                {
                    string trimString = check1.Substring(0, ColumnLength);
                    values[shuffledIndex] = GetValue(trimString);
                    if (Unique)
                        check.Add(trimString);
                }

                shuffledIndex++;
            }

            // Reached only when this batch produced nothing (shuffledIndex is 0 and count is above
            // 0); it refills the batch from values stored in check by earlier batches.
            if (loop && Unique && shuffledIndex < count && !(shuffledIndex > 0))
            {
                int localCount = Math.Min(check.Count, count);
                for (int i = 0; i < localCount; i++)
                {
                    values[i] = GetValue(check.ElementAt(i));
                }
                shuffledIndex = localCount;
            }

            // Repeats the produced prefix until the batch is full. With 3 produced and count 8,
            // copies of 3 and then 2 give 8; source and target ranges never overlap, because each
            // portion is at most the original prefix length.
            if (loop && shuffledIndex < count && shuffledIndex > 0)
            {
                int copyIterator = shuffledIndex;
                while (shuffledIndex < count)
                {
                    int portion = Math.Min(copyIterator, count - shuffledIndex);
                    Array.Copy(values, 0, values, shuffledIndex, portion);
                    shuffledIndex += portion;
                }
            }

            // The return value is the number of slots actually written, and both counters advance
            // by it.
            count = shuffledIndex;

            generatedCount += count;
            ActualCount += count;

            return count;
        }

        /// <summary>
        /// Builds a VarCharIncrementalGenerator for the counter kind and returns its enumerator. It
        /// returns null when counterData is null or the kind is not one of the six sequences.
        /// StartValue comes from GetRepeatString applied to a bound character and NoOfChar.
        /// </summary>
        public IEnumerator GetGeneratedSequentialData(CounterData counterData, int count)
        {
            if (counterData == null)
                return null;

            IEnumerator enumerator = null;

            switch (counterData.CounterType)
            {
                case SuffixCounter.SequenceOfDigitsInIncrementOrder:
                    VarCharIncrementalGenerator varCharIncrementalGenerator = new VarCharIncrementalGenerator();
                    varCharIncrementalGenerator.Count = count;
                    varCharIncrementalGenerator.StartValue = counterData.StartBound.ToString().GetRepeatString(counterData.NoOfChar);
                    varCharIncrementalGenerator.StartBound = counterData.StartBound;
                    varCharIncrementalGenerator.EndBound = counterData.EndBound;
                    varCharIncrementalGenerator.Increment = 1;
                    varCharIncrementalGenerator.Loop = counterData.Loop;
                    if (this.CounterData.Loop)
                    {
                        varCharIncrementalGenerator.MaxValue = counterData.EndBound.ToString().GetRepeatString(counterData.NoOfChar);
                    }
                    enumerator = varCharIncrementalGenerator.GetGeneratedData(-1);
                    break;
                // Decrementing kinds start from EndBound and step by -1. When looping, MaxValue is
                // built from StartBound, the far end in this direction.
                case SuffixCounter.SequenceOfDigitsInDecrementOrder:
                    VarCharIncrementalGenerator varCharIncrementalGenerator2 = new VarCharIncrementalGenerator();
                    varCharIncrementalGenerator2.Count = count;
                    varCharIncrementalGenerator2.StartValue = counterData.EndBound.ToString().GetRepeatString(counterData.NoOfChar);
                    varCharIncrementalGenerator2.StartBound = counterData.StartBound;
                    varCharIncrementalGenerator2.EndBound = counterData.EndBound;
                    varCharIncrementalGenerator2.Increment = -1;
                    varCharIncrementalGenerator2.Loop = counterData.Loop;
                    if (this.CounterData.Loop)
                    {
                        varCharIncrementalGenerator2.MaxValue = counterData.StartBound.ToString().GetRepeatString(counterData.NoOfChar);
                    }
                    enumerator = varCharIncrementalGenerator2.GetGeneratedData(-1);
                    break;
                case SuffixCounter.SequenceOfCharsInIncrementOrder:
                    VarCharIncrementalGenerator varCharIncrementalGenerator3 = new VarCharIncrementalGenerator();
                    varCharIncrementalGenerator3.Count = count;
                    varCharIncrementalGenerator3.StartValue = counterData.StartBound.ToString().GetRepeatString(counterData.NoOfChar);
                    varCharIncrementalGenerator3.StartBound = counterData.StartBound;
                    varCharIncrementalGenerator3.EndBound = counterData.EndBound;
                    varCharIncrementalGenerator3.Increment = 1;
                    varCharIncrementalGenerator3.Loop = counterData.Loop;
                    if (this.CounterData.Loop)
                    {
                        varCharIncrementalGenerator3.MaxValue = counterData.EndBound.ToString().GetRepeatString(counterData.NoOfChar);
                    }
                    enumerator = varCharIncrementalGenerator3.GetGeneratedData(-1);
                    break;
                case SuffixCounter.SequenceOfCharsInDecrementOrder:
                    VarCharIncrementalGenerator varCharIncrementalGenerator4 = new VarCharIncrementalGenerator();
                    varCharIncrementalGenerator4.Count = count;
                    varCharIncrementalGenerator4.StartValue = counterData.EndBound.ToString().GetRepeatString(counterData.NoOfChar);
                    varCharIncrementalGenerator4.StartBound = counterData.StartBound;
                    varCharIncrementalGenerator4.EndBound = counterData.EndBound;
                    varCharIncrementalGenerator4.Increment = -1;
                    varCharIncrementalGenerator4.Loop = counterData.Loop;
                    if (this.CounterData.Loop)
                    {
                        varCharIncrementalGenerator4.MaxValue = counterData.StartBound.ToString().GetRepeatString(counterData.NoOfChar);
                    }
                    enumerator = varCharIncrementalGenerator4.GetGeneratedData(-1);
                    break;
                // Hexadecimal kinds also pass the second pair of bounds and set IsHexIncremental.
                case SuffixCounter.SequenceOfHexCharsInIncrementOrder:
                    VarCharIncrementalGenerator varCharIncrementalGenerator5 = new VarCharIncrementalGenerator();
                    varCharIncrementalGenerator5.Count = count;
                    varCharIncrementalGenerator5.StartValue = counterData.StartBound.ToString().GetRepeatString(counterData.NoOfChar);
                    varCharIncrementalGenerator5.StartBound = counterData.StartBound;
                    varCharIncrementalGenerator5.EndBound = counterData.EndBound;
                    varCharIncrementalGenerator5.Series2StartBound = counterData.Series2StartBound;
                    varCharIncrementalGenerator5.Series2EndBound = counterData.Series2EndBound;
                    varCharIncrementalGenerator5.Increment = 1;
                    varCharIncrementalGenerator5.IsHexIncremental = true;
                    varCharIncrementalGenerator5.Loop = counterData.Loop;
                    if (this.CounterData.Loop)
                    {
                        varCharIncrementalGenerator5.MaxValue = counterData.Series2EndBound.ToString().GetRepeatString(counterData.NoOfChar);
                    }
                    enumerator = varCharIncrementalGenerator5.GetGeneratedData(-1);
                    break;
                // The hexadecimal decrement starts from Series2StartBound and swaps start and end
                // in both pairs of bounds.
                case SuffixCounter.SequenceOfHexCharsInDecrementOrder:
                    VarCharIncrementalGenerator varCharIncrementalGenerator6 = new VarCharIncrementalGenerator();
                    varCharIncrementalGenerator6.Count = count;
                    varCharIncrementalGenerator6.StartValue = counterData.Series2StartBound.ToString().GetRepeatString(counterData.NoOfChar);
                    varCharIncrementalGenerator6.StartBound = counterData.EndBound;
                    varCharIncrementalGenerator6.EndBound = counterData.StartBound;
                    varCharIncrementalGenerator6.Series2StartBound = counterData.Series2EndBound;
                    varCharIncrementalGenerator6.Series2EndBound = counterData.Series2StartBound;
                    varCharIncrementalGenerator6.Increment = -1;
                    varCharIncrementalGenerator6.IsHexIncremental = true;
                    varCharIncrementalGenerator6.Loop = counterData.Loop;
                    if (this.CounterData.Loop)
                    {
                        varCharIncrementalGenerator6.MaxValue = counterData.EndBound.ToString().GetRepeatString(counterData.NoOfChar);
                    }
                    enumerator = varCharIncrementalGenerator6.GetGeneratedData(-1);
                    break;
                default:
                    break;
            }

            return enumerator;
        }

        /// <summary>
        /// Drains the enumerator into a list of strings. The six sequence kinds are handled the
        /// same way, and any other kind returns an empty list without touching the enumerator. It
        /// requires CounterData to be non-null and relies on the enumerator ending.
        /// </summary>
        public List<string> getFormattedData(IEnumerator enumerator)
        {
            List<string> data = new List<string>();
            switch (this.CounterData.CounterType)
            {
                case SuffixCounter.SequenceOfDigitsInIncrementOrder:
                    bool hasMoved = false;
                    while (!hasMoved)
                    {
                        hasMoved = !enumerator.MoveNext();
                        if (hasMoved) break;
                        string currentValue = enumerator.Current.ToString();
                        data.Add(currentValue);
                    }
                    break;
                case SuffixCounter.SequenceOfDigitsInDecrementOrder:
                    bool hasMovedNextValue = false;
                    while (!hasMovedNextValue)
                    {
                        hasMovedNextValue = !enumerator.MoveNext();
                        if (hasMovedNextValue) break;
                        data.Add(enumerator.Current.ToString());
                    }
                    break;
                case SuffixCounter.SequenceOfCharsInIncrementOrder:
                    bool hasMovedNextValueCharInc = false;
                    while (!hasMovedNextValueCharInc)
                    {
                        hasMovedNextValueCharInc = !enumerator.MoveNext();
                        if (hasMovedNextValueCharInc) break;
                        data.Add(enumerator.Current.ToString());
                    }
                    break;
                case SuffixCounter.SequenceOfCharsInDecrementOrder:
                    bool hasMovedNextValueCharDec = false;
                    while (!hasMovedNextValueCharDec)
                    {
                        hasMovedNextValueCharDec = !enumerator.MoveNext();
                        if (hasMovedNextValueCharDec) break;
                        data.Add(enumerator.Current.ToString());
                    }
                    break;
                case SuffixCounter.SequenceOfHexCharsInIncrementOrder:
                    bool hasMovedNextValueHexInc = false;
                    while (!hasMovedNextValueHexInc)
                    {
                        hasMovedNextValueHexInc = !enumerator.MoveNext();
                        if (hasMovedNextValueHexInc) break;
                        data.Add(enumerator.Current.ToString());
                    }
                    break;
                case SuffixCounter.SequenceOfHexCharsInDecrementOrder:
                    bool hasMovedNextValueHexDec = false;
                    while (!hasMovedNextValueHexDec)
                    {
                        hasMovedNextValueHexDec = !enumerator.MoveNext();
                        if (hasMovedNextValueHexDec) break;
                        data.Add(enumerator.Current.ToString());
                    }
                    break;
                default:
                    break;
            }
            return data;
        }

        /// <summary>
        /// A .txt path is read line by line. When a column index is given, the path before '[' is
        /// parsed as CSV with Separator, and each row supplies that column, or its first field when
        /// the index is out of range. Any other path leaves listGenerator unchanged. Otherwise the
        /// list's values are replaced in full.
        /// </summary>
        private void GetListValues(string fileName, BaseListGenerator<string> listGenerator, int columnIdx)
        {
            string[] values = null;
            string[][] valuesRow = null;
            if (fileName.EndsWith(".txt")) values = File.ReadAllLines(fileName);
            if (columnIdx > -1)
            {
                valuesRow = CsvFileParser.ParseFile(fileName.Split(new char[] { '[' })[0], Separator, -1); //if indexor, the file is csv
                values = new string[valuesRow.Length];
            }
            if (valuesRow != null)
                for (int i = 0; i < valuesRow.Length; i++)
                {
                    try { values[i] = valuesRow[i][columnIdx]; }
                    catch { values[i] = valuesRow[i][0]; }
                }
            if (values != null)
            {
                listGenerator.ClearValues();
                string errorMessage = null;
                List<string> tempValues = new List<string>();
                foreach (string value in values)
                {
                    try
                    {
                        if (listGenerator.Values == null)
                        {
                            listGenerator.Values = new List<string>();
                        }
                        tempValues.Add(value);
                    }
                    catch (Exception)
                    {
                        if (errorMessage == null)
                        {
                            errorMessage = "Some values could not be inserted";
                        }
                    }
                }
                listGenerator.Values = tempValues;
            }
        }

        /// <summary>
        /// Starts a new pass: it zeroes progress, empties the uniqueness set, drops the cached
        /// counter suffixes and rebuilds the Xeger seeded from Timestamp or Seed.
        /// </summary>
        private void Reset()
        {
            generatedCount = 0;
            check = new HashSet<string>();
            counterFormattedData = null;
            if (!string.IsNullOrEmpty(regExp))
            {
                // Example: "[A-Z]{#}" with ColumnLength 5 becomes "[A-Z]{5}".
                if (regExp.Contains("#"))
                {
                    regExp = regExp.Replace("#", ColumnLength.ToString());
                }
                if (RandomizeByTimeStamp)
                {
                    generator = new Xeger(regExp, new Random(Timestamp), ref isIncorrectSyntax);
                }
                else
                {
                    generator = new Xeger(regExp, new Random(Seed), ref isIncorrectSyntax);
                }
                if (OnIncorrectSyntaxOccured != null)
                {
                    OnIncorrectSyntaxOccured(this, new RegexEventArgs(isIncorrectSyntax));
                }
            }

            // realCount is refreshed here, so a change to count takes effect only after the next
            // Reset.
            realCount = count;
        }

        /// <summary>
        /// After the base copy, this sets Unique by reflection on the passed generator, not on this
        /// one, from table.Unique, unless the database column is already unique.
        /// </summary>
        public override void SetValuesFromParent(IGenerator generator, Table table, bool isNullable, bool isDbUnique)
        {
            base.SetValuesFromParent(generator, table, isNullable, isDbUnique);
            if (!isDbUnique)
            {
                generator.GetType().GetProperty("Unique").SetValue(generator, table.Unique);
            }
        }

        protected abstract T GetValue(string s);


        /// <summary>
        /// Display name shown for this generator kind.
        /// </summary>
        public override string ToString()
        {
            return "Regular expression";
        }
    }
}
