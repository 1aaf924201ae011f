using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelsaRen.DataGenerator.Enumerators;
using SelsaRen.DataGenerator.Generators.DataSource;
using IronPython.Hosting;
using IronPython.Runtime;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using System.IO;

using System.Reflection;
using System.Xml.Serialization;

namespace SelsaRen.DataGenerator.Generators.IronPython
{
    /// <summary>
    /// Base class for generators that is using Python for generator script text implementation
    /// </summary>
    [Serializable()]
    public abstract class BaseIronPythonGenerator<T> : BaseDataSourceGenerator<T, object>, IPythonGenerator
    {

        #region Fields

        /// <summary>
        /// Python script engine for script execution and compilation 
        /// </summary>
        private ScriptEngine m_pythonEngine;

        /// <summary>
        /// Python script scope wich store variables
        /// </summary>
        private ScriptScope m_pythonScope;

        /// <summary>
        /// Default value for the generator,which will be used if script fails to execute
        /// Note that generator must also provide its own default value through constructor.
        /// </summary>
        protected T defaultValue;

        private string m_errorMessage;

        private string[] m_searchFolders;

        #endregion

        #region Constructors / Destructor

        /// <summary>
        /// Constructor for initialization of the base IronPython generator
        /// </summary>
        public BaseIronPythonGenerator()
            : base()
        {
            // By default, new generators repeat the script's values up to the requested count and
            // shuffle each batch.
            Loop = true;
            Shuffle = true;
        }

        #endregion

        #region Engine properties

        /// <summary>
        /// Python script engine 
        /// </summary>
        [XmlIgnore]
        public ScriptEngine PythonEngine
        {
            get
            {
                if (m_pythonEngine is null)
                {
                    m_pythonEngine = Python.CreateEngine();

                    var searchPaths = new List<string>();
                    // GetCallingAssembly is the assembly whose code first reads this property, so
                    // that assembly's folder becomes the default search path.
                    searchPaths.Add(Path.GetDirectoryName(
                            Assembly.GetCallingAssembly().Location));

                    m_pythonEngine.SetSearchPaths(searchPaths);
                }
                // Once SearchFolders has been read or set, every access to the engine re-applies
                // those folders.
                if (m_searchFolders != null)
                    m_pythonEngine.SetSearchPaths(m_searchFolders);

                return m_pythonEngine;
            }
            set
            {
                m_pythonEngine = value;
            }
        }

        public string[] SearchFolders
        {
            get
            {
                // Reading this property creates the engine if needed and keeps a snapshot of its
                // current search paths.
                if (m_searchFolders is null)
                    m_searchFolders = PythonEngine.GetSearchPaths().ToArray();

                return m_searchFolders;
            }
            set
            {
                m_searchFolders = value;
            }
        }


        /// <summary>
        /// Python script scope for python variables, functions , classes manipulation ..
        /// </summary>
        [XmlIgnore]
        public ScriptScope PythonScope
        {
            get
            {
                if (m_pythonScope is null)
                    m_pythonScope = PythonEngine.CreateScope();

                return m_pythonScope;
            }
            set
            {
                m_pythonScope = value;
            }
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Row count from template
        /// </summary>
        public int RowCount
        {
            get
            {
                return this.Count;
            }
        }


        /// <summary>
        /// Flag that indicates if generator data will start from begining.
        /// In case of true, generator will repeat the data again from first entry.
        /// In case of false, generator will set values to null when reach edn of the data.
        /// </summary>
        public bool Loop
        {
            get { return m_loop; }
            set { m_loop = value; }
        }

        /// <summary>
        /// Flag that indicates if generator will shuffle the data
        /// </summary>
        public bool Shuffle
        {
            get { return m_shuffle; }
            set { m_shuffle = value; }
        }
        /// <summary>
        /// Column name to be sent to Python scripting engine.
        /// </summary>
        public string ColumnName
        {
            get;
            set;
        }

        /// <summary>
        /// Error message is being set by execution the Python script
        /// </summary>
        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set
            {
                m_errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        public SourceSpan ErrorSpan
        {
            get;
            set;
        }

        /// <summary>
        /// The user script representing the main body of generator
        /// </summary>
        public string ScriptText
        {
            get;
            set;
        }
        #endregion

        #region PythonGeneratorInterface

        protected override T GetValue(object item)
        {
            // DBNull becomes defaultValue. Other values are parsed for SelectedColumn, which falls
            // back to the project's selected column on first use.
            if (item != DBNull.Value)
            {
                if (SelectedColumn is null)
                {
                    SelectedColumn = DataGeneratorProject.SelectedColumn;
                }
                return Parsing.UniversalParse<T>(SelectedColumn, item);
            }
            else
                return defaultValue;
        }

        protected override void FillSrcValues()
        {
            // Clears the previous error before the rerun so a stale message does not survive a
            // successful run.
            ErrorMessage = string.Empty;
            ErrorSpan = SourceSpan.None;

            srcValues = GetPythonData();
        }

        private object[] GetPythonData()
        {
            List<object> rawResults = new List<object>();

            try
            {
                // A fresh scope is made on each run so variables from an earlier script run do not
                // leak into this one.
                PythonScope = PythonEngine.CreateScope();

                // The script can read row_count and column_name as globals.
                PythonScope.SetVariable("row_count", RowCount);
                PythonScope.SetVariable("column_name", ColumnName);

                var py = PythonEngine.CreateScriptSourceFromString(ScriptText);
                var result = py.Execute(PythonScope);

                rawResults = AddToResults(result);

            }
            catch (Exception ex)
            {
                // Syntax errors report the line and column. If SourcePath is set, the error came
                // from another module, so its span does not point into ScriptText and ErrorSpan is
                // cleared.
                if (ex is Microsoft.Scripting.SyntaxErrorException)
                {
                    Microsoft.Scripting.SyntaxErrorException SyntaxErrorException = (ex as SyntaxErrorException);
                    this.ErrorMessage = string.Format("Error in line {0}, character {1}: \n{2}", SyntaxErrorException.RawSpan.Start.Line,
                                                      SyntaxErrorException.RawSpan.Start.Column, ex.Message);
                    ErrorSpan = SyntaxErrorException.RawSpan;
                    if (SyntaxErrorException.SourcePath != null)
                    {
                        this.ErrorMessage = string.Format("Error in module {0}, line {1}, character {2}: \n{3}", SyntaxErrorException.SourcePath, SyntaxErrorException.RawSpan.Start.Line,
                                                      SyntaxErrorException.RawSpan.Start.Column, ex.Message);
                        ErrorSpan = SourceSpan.None;
                    }
                }
                else
                {
                    ErrorMessage = ex.Message;
                }
            }

            // After any failure the array is empty, so FillValues returns 0 and no rows are
            // generated.
            return rawResults.ToArray();

        }



        /// <summary>
        /// Execution result can be a IEnumerable in case of multiple values 
        /// returned to the values (e.g. tuple ) or in case of row based generator
        /// , generator function ( yield , yield break ... ) generator is implemented as
        /// generator function in python , - so ExecutionResult will be PythonGenerator
        /// </summary>
        /// <param name="executionResult">Object which IS RESULT of python script execution</param>
        private List<object> AddToResults(dynamic executionResult)
        {

            List<object> Results = new List<object>();

            if (executionResult != null)
            {
                // A non-enumerable result cannot be iterated here, so the error goes to
                // ErrorMessage and no values are returned.
                foreach (var item in executionResult)
                {
                    // Nested lists, tuples and generators are flattened recursively. Example: [1,
                    // (2, 3), [4]] gives 1, 2, 3, 4.
                    if (item is PythonList)
                    {
                        Results.AddRange(AddToResults(item));
                    } 
                    else if (item is PythonTuple)
                    {
                        Results.AddRange(AddToResults(item));
                    }
                    else if (item is PythonGenerator)
                    {
                        Results.AddRange(AddToResults(item));
                    }
                    else
                    {
                        Results.Add(item);
                    }
                }
            }

            return Results;
        }
        #endregion

        public override IEnumerator GetGeneratedDataWithoutNulls()
        {
            // Reset reruns the script, so srcValues and m_realCount are ready before the first
            // FillValues call.
            Reset();

            return new CachedEnumerator<T>(FillValues, Reset);
        }

        private int FillValues(T[] values)
        {
            // An empty or failed script yields no rows.
            if (srcValues == null || srcValues.Length == 0)
            {
                return 0;
            }

            // Bounded by the buffer size and by what is left of m_realCount. Example: a buffer of
            // 100 with 30 values left fills 30.
            int nCount = Math.Min(values.Length, m_realCount - m_generatedCount);

            try
            {
                int nVal = 0;

                while (nVal < nCount)
                {
                    int nCiklusCount = Math.Min(srcValues.Length, nCount - nVal);

                    for (int i = 0; i < nCiklusCount; i++)
                    {                        
                        //start from begining - this is looped data
                        values[nVal + i] = GetValue(srcValues[(m_generatedCount + nVal + i) % srcValues.Length]);
                    }

                    nVal += nCiklusCount;
                }

                if (m_shuffle)
                {
                    if (RandomizeByTimeStamp)
                    {
                        StaticValues.ShuffleArray(ref values, Timestamp, nCount);
                    }
                    else
                    {
                        StaticValues.ShuffleArray(ref values, Seed, nCount);
                    }
                }

                m_generatedCount += nCount;
                ActualCount += nCount;
            }
            catch { }

            return nCount;

        }

        private void Reset()
        {
            // Every reset executes the Python script again.
            m_generatedCount = 0;
            FillSrcValues();
            // With 3 script values and count 10: Loop gives m_realCount 10 by cycling the 3
            // values; without Loop it stays 3.
            m_realCount = srcValues.Length > count ? count : srcValues.Length;
            if (m_realCount < count && m_loop)
                m_realCount = count;
        }

        public override string ToString()
        {
            return "IronPython";
        }

    }
}
