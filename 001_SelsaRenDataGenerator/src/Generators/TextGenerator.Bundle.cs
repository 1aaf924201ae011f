using System;
using System.Linq;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// Generates database string fields for types char, varchar, text, nvarchar, ntext
	/// </summary>
	[Serializable()]
	public class TextGenerator : VarCharRandomGenerator
	{
		#region Variables
		private static readonly string s_paragraphOpenTag = "<p>";
		private static readonly string s_paragraphCloseTag = "</p>";
		private static readonly string s_boldOpenTag = "<b>";
		private static readonly string s_boldCloseTag = "</b>";
		private static readonly string s_italicOpenTag = "<i>";
		private static readonly string s_italicCloseTag = "</i>";
		private static readonly char[] s_textShufflerSeparators = new char[] {' ', '\n'};
		private static readonly string[] s_adverbs = DataGenerator.Properties.Resources.Sentence01.Split('\n');
		private static readonly string[] s_adjectives = DataGenerator.Properties.Resources.Sentence02.Split('\n');
		private static readonly string[][] s_subjects = new string[][]{ DataGenerator.Properties.Resources.Sentence03.Split('\n'), DataGenerator.Properties.Resources.Sentence03plural.Split('\n')};
		private static readonly string[][] s_pronouns = new string[][]{ DataGenerator.Properties.Resources.Sentence04.Split('\n'), DataGenerator.Properties.Resources.Sentence04plural.Split('\n'), DataGenerator.Properties.Resources.Sentence04past.Split('\n') };
		private static readonly string[][] s_actions = new string[][]{ DataGenerator.Properties.Resources.Sentence05.Split('\n'), DataGenerator.Properties.Resources.Sentence05past.Split('\n') };

		/// <summary>
		/// Defines generetor subtypes
		/// </summary>
		public enum TextGeneratorSubtypeEnum
		{
			TEXT_GENERATOR_SENTENCE,
			TEXT_GENERATOR_SHUFFLER,
			TEXT_GENERATOR_LOREM
		}
		/// <summary>
		/// Defines generator Lorem subtypes
		/// </summary>
		public enum LoremGeneratorSubtypeEnum
		{
			LOREM_GENERATOR_01,
			LOREM_GENERATOR_02,
			LOREM_GENERATOR_03,
			LOREM_GENERATOR_04,
			LOREM_GENERATOR_05,
			LOREM_GENERATOR_06,
			LOREM_GENERATOR_07,
			LOREM_GENERATOR_08,
			LOREM_GENERATOR_09,
			LOREM_GENERATOR_10
		}
		/// <summary>
		/// Defines how much Lorem text is generated per value
		/// </summary>
		public enum LoremGeneratorVolumeSubtypeEnum
		{
			LOREM_GENERATE_SENTENCE,
			LOREM_GENERATE_FIELD
		}
		private bool m_paragraphTag;
		private bool m_boldTag;
		private bool m_italicTag;

		private TextGeneratorSubtypeEnum m_generatorSubType;
		private LoremGeneratorSubtypeEnum m_loremGeneratorSubtype;
		private LoremGeneratorVolumeSubtypeEnum m_loremGeneratorVolumeSubtype;

		private string m_shufleTextSource;
		private string[] m_shuffleWords;

		private string[] m_loremSource;
		private string m_loremText;
		#endregion //Variables

		#region Properties
		/// <summary>
		/// Gets or sets sub type of the text generator instance
		/// </summary>
		public TextGeneratorSubtypeEnum GeneratorSubType
		{
			get { return m_generatorSubType; }
			set
			{
				m_generatorSubType = value;
				if(m_generatorSubType == TextGeneratorSubtypeEnum.TEXT_GENERATOR_LOREM)
				{
					// Lorem text is loaded only when the Lorem subtype is chosen.
					LoadLoremSrc();
				}
				RaisePropertyChanged("GeneratorSubType");
			}
		}
		/// <summary>
		/// Gets or sets source of text for the shuffle text generator
		/// </summary>
		public string ShufleTextSource
		{
			get { return m_shufleTextSource; }
			set
			{
				m_shufleTextSource = value;
				// Splitting on space and newline keeps empty entries between repeated separators,
				// and these can be drawn as words. A null value throws here.
				m_shuffleWords = m_shufleTextSource.Split(s_textShufflerSeparators);
				RaisePropertyChanged("ShufleTextSource");
			}
		}
		/// <summary>
		/// Gets or sets sub type of the Lorem text generator instance
		/// </summary>
		public LoremGeneratorSubtypeEnum LoremGeneratorSubtype
		{
			get { return m_loremGeneratorSubtype; }
			set
			{
				// Text is reloaded only on a real change. Assigning the current value, including
				// the default LOREM_GENERATOR_01, loads nothing.
				if(m_loremGeneratorSubtype != value)
				{
					m_loremGeneratorSubtype = value;

					// The enum is zero-based and the resources are numbered from 1.
					// LOREM_GENERATOR_01 (0) reads "Lorem01", and LOREM_GENERATOR_10 (9) reads
					// "Lorem10".
					string resourceName = String.Format("Lorem{0:00}" , (int)(m_loremGeneratorSubtype + 1));
					LoremText = Properties.Resources.ResourceManager.GetString(resourceName);

					RaisePropertyChanged("LoremGeneratorSubtype");
				}
			}
		}
		/// <summary>
		/// Gets or sets lorem text generation method
		/// </summary>
		public LoremGeneratorVolumeSubtypeEnum LoremGeneratorVolumeSubtype
		{
			get { return m_loremGeneratorVolumeSubtype; }
			set
			{
				m_loremGeneratorVolumeSubtype = value;
				RaisePropertyChanged("LoremGeneratorVolumeSubtype");
			}
		}
		/// <summary>
		/// Gets or sets source lorem ipsum text
		/// </summary>
		public string LoremText
		{
			get { return m_loremText; }
			set
			{
				m_loremText = value;
				m_loremSource = SplitWithDelimer(value); 
				RaisePropertyChanged("LoremText");
			}
		}
		/// <summary>
		/// Defines whether text should be wrapped in the paragraph tag
		/// </summary> 
		public bool ParagraphTag
		{
			get { return m_paragraphTag; }
			set 
			{
				m_paragraphTag = value;
				RaisePropertyChanged("ParagraphTag");
			}
		}
		/// <summary>
		/// Defines whether text should be wrapped in the bold tag
		/// </summary>
		public bool BoldTag
		{
			get { return m_boldTag; }
			set 
			{
				m_boldTag = value;
				RaisePropertyChanged("BoldTag");
			}
		}
		/// <summary>
		/// Defines whether text should be wrapped in the italic tag
		/// </summary>
		public bool ItalicTag
		{
			get { return m_italicTag; }
			set 
			{
				m_italicTag = value;
				RaisePropertyChanged("ItalicTag");
			}
		}
		#endregion //Properties

		#region Methods

		#region Sentence Generation Methods
		/// <summary>
		/// Adds an adverb to the line
		/// </summary>
		/// <param name="sb">Current line</param>
		private void AddAdverb(System.Text.StringBuilder sb)
		{
			int index = randomGenerator.Next(s_adverbs.Length);
			sb.AppendFormat("{0}, ", s_adverbs[index]);
		}
		/// <summary>
		/// Adds an adjective to the line
		/// </summary>
		/// <param name="sb">Current line</param>
		/// <param name="useAdverb">Defines if previous word was adverb</param>
		private void AddAdjective(System.Text.StringBuilder sb, bool useAdverb)
		{
			int index = randomGenerator.Next(s_adjectives.Length);
			sb.AppendFormat("{0} ",  useAdverb ? s_adjectives[index]: System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(s_adjectives[index]));
		}
		/// <summary>
		/// Adds an noun to the line
		/// </summary>
		/// <param name="sb">Current line</param>
		/// <param name="isPlural">Defines whether plural noun should be used.</param>
		/// <param name="caseSubject">Defines whether noun is first word</param>
		private void AddSubject(System.Text.StringBuilder sb, bool isPlural, bool caseSubject)
		{
			int usePlural = isPlural ? 1 : 0;
			int index = randomGenerator.Next(s_subjects[usePlural].Length);
			sb.AppendFormat("{0} ", caseSubject ? System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(s_subjects[usePlural][index]) : s_subjects[usePlural][index]);
		}
		/// <summary>
		/// Adds a pronoun to the line
		/// </summary>
		/// <param name="sb">Current line</param>
		/// <param name="isPlural">Defines whether plural pronoun should be used</param>
		/// <param name="isPastTense">Defines if it is a past tense pronoun, that might contain "It" on singular.</param>
		private void AddPronoun(System.Text.StringBuilder sb, bool isPlural, bool isPastTense)
		{
			int usePlural = isPlural ? 1 : 0;
			if(!isPastTense)
			{
				int index = randomGenerator.Next(s_pronouns[usePlural].Length);
				sb.AppendFormat("{0} ", s_pronouns[usePlural][index]);
			}
			else
			{
				// For half of past-tense calls, the third past entry is used whatever the number.
				// Otherwise entry 0 is used for singular and entry 1 for plural, so the past list
				// needs at least three lines.
				if(randomGenerator.Next(4) >= 2)
				{
					sb.Append(s_pronouns[2][2]);
				}
				else
				{
					sb.AppendFormat("{0} " , s_pronouns[2][usePlural]);
				}
			}
		}
		/// <summary>
		/// Adds an action to the line
		/// </summary>
		/// <param name="sb">Current line</param>
		/// <param name="isPastTense">Defines whether past tense action should be used</param>
		private void AddAction(System.Text.StringBuilder sb, bool isPastTense)
		{
			int index = randomGenerator.Next(s_actions[isPastTense ? 1 : 0].Length);
			sb.Append(s_actions[isPastTense ? 1 : 0][index]);
		}
		/// <summary>
		/// Generates and tags the value that depends on the current type of the text generator.
		/// </summary>
		/// <param name="sb"></param>
		/// <returns></returns>
		private string GetCurrentValue(System.Text.StringBuilder sb)
		{
			sb.Clear();
			switch(m_generatorSubType)
			{
				case TextGeneratorSubtypeEnum.TEXT_GENERATOR_SENTENCE:
					bool isPlural = randomGenerator.Next(2) > 0;
					// Past tense is chosen one time in three.
					bool isPastTense = randomGenerator.Next(3) == 2;
					
					// Values 0–1 give neither an adverb nor an adjective (2/9), 2–3 give an adverb
					// only (2/9), and 4–8 give both (5/9). An adjective never appears without an
					// adverb.
					int variation = randomGenerator.Next(9);
					bool useAdverb = variation > 1;
					bool useAdjective = variation > 3;
					if(useAdverb) AddAdverb(sb);
					if(useAdjective) AddAdjective(sb, useAdverb);
					// The subject is title-cased only when it opens the line.
					bool isSubjectFirstWord = (!useAdjective && !useAdverb);
					
					AddSubject(sb, isPlural, isSubjectFirstWord);
					AddPronoun(sb, isPlural, isPastTense);
					AddAction(sb, isPastTense);
					break;
				case TextGeneratorSubtypeEnum.TEXT_GENERATOR_SHUFFLER:
					if(m_shuffleWords != null)
					{
						int filedLength = this.Length;
						if(VariableLength)
						{
							// The upper bound is exclusive, hence the +1 so MaxLength itself can
							// be drawn. MinLength must not exceed MaxLength + 1, or Next throws.
							filedLength = randomGenerator.Next(MinLength, MaxLength + 1);
						}

						int len = 0;
						while(sb.Length < filedLength)//fill fields until maximal length
						{
							sb.Append(m_shuffleWords[randomGenerator.Next(m_shuffleWords.Length)]);
							len = sb.Length;
							sb.Append(" ");
						}

						// len marks the end of the last word, so this trims the trailing space. If
						// the last word itself passed filedLength, the value can still be longer
						// than filedLength; only the MaxDbLength cut at the end limits it.
						if(sb.Length > filedLength && len > 0)
						{
							sb.Remove(len , sb.Length-len);
						}
					}
					break;
				case TextGeneratorSubtypeEnum.TEXT_GENERATOR_LOREM:
					if(m_loremSource == null)
					{
						m_loremSource = SplitWithDelimer(m_loremText);
					}

					// An empty source array makes this indexing throw.
					int index = randomGenerator.Next(m_loremSource.Length);
					sb.Append(m_loremSource[index]);
					// In FIELD mode, the sentences following the random start are appended,
					// wrapping around the list, until MaxDbLength is reached. The last sentence
					// may overshoot, and FinishLine truncates it.
					while(m_loremGeneratorVolumeSubtype == LoremGeneratorVolumeSubtypeEnum.LOREM_GENERATE_FIELD 
						&& sb.Length < this.MaxDbLength)
					{
						if(sb.Length > 0)
						{
							sb.Append(" ");
						}
						index = (index + 1) % m_loremSource.Length;
						sb.Append(m_loremSource[index]);
					}

					// Only Lorem values pass through FinishLine, so tag settings affect only them.
					// The other subtypes are only truncated below.
					return FinishLine(sb.ToString());
				default:
					break;
			}

			return sb.ToString(0, Math.Min(sb.Length, MaxDbLength));
		}
		/// <summary>
		/// Closes <paramref name="line"/> by adding it into open tags
		/// </summary>
		/// <param name="line"></param>
		/// <returns></returns>
		private string FinishLine(string line)
		{
			System.Text.StringBuilder lineBuilder = new System.Text.StringBuilder();
			
			//wraps the line into paragraph
			if(m_paragraphTag)
			{
				lineBuilder.Append(s_paragraphOpenTag);
				lineBuilder.Append(line);
			}
			else
			{
				lineBuilder.Append(line);
			}

			//wraps random selected word into italic
			if(m_italicTag)
			{
				lineBuilder = ApplyTagOnRandomWord(lineBuilder, s_italicOpenTag, s_italicCloseTag);
			}
			//wraps random selected word into bold
			if(m_boldTag)
			{
				lineBuilder = ApplyTagOnRandomWord(lineBuilder, s_boldOpenTag, s_boldCloseTag);
			}
			
			//closes paragraph
			if(m_paragraphTag)
			{
				// The 4 held back is the length of "</p>", so the tagged value stays within
				// MaxDbLength. With MaxDbLength 50, at most 46 characters are kept before "</p>"
				// is added. MaxDbLength must be at least 4 here, or the length passed to ToString
				// is negative and it throws.
				return lineBuilder.ToString(0, Math.Min(lineBuilder.Length ,  MaxDbLength - 4) ) + s_paragraphCloseTag;
			}

			return lineBuilder.ToString(0, Math.Min(lineBuilder.Length ,  MaxDbLength) );
		}
		/// <summary>
		/// Changes random <paramref name="lineBuilder"/> word to <paramref name="openTag"/>word<paramref name="closeTag"/>
		/// </summary>
		/// <param name="lineBuilder">Text builder for updating</param>
		/// <param name="openTag">Open tag</param>
		/// <param name="closeTag">Close tag</param>
		/// <returns></returns>
		private System.Text.StringBuilder ApplyTagOnRandomWord(System.Text.StringBuilder lineBuilder, string openTag, string closeTag)
		{
			// Split() with no arguments splits on whitespace. Each word is rebuilt with a trailing
			// space, so the result always ends in a space.
			string[] words = lineBuilder.ToString().Split();
			int wordCount = words.Length;
			// The upper bound of Next is exclusive, so the pick runs from 1 to wordCount-2. With
			// more than two words, neither the first word (which may carry "<p>") nor the last
			// split element is wrapped. Because Random is seeded with seed, the same seed and word
			// count give the same position on every call.
			int ithWord = wordCount > 1 ? new Random(seed).Next(1, wordCount-1) : 0;
			words[ithWord] = openTag + words[ithWord] + closeTag;
			System.Text.StringBuilder retBuilder = new System.Text.StringBuilder();
			foreach(string word in words)
			{
				retBuilder.Append(word + " ");
			}

			return retBuilder;
		}
		/// <summary>
		/// Divides the text to the lines
		/// </summary>
		/// <param name="s">Text</param>
		/// <returns>Array of lines in text</returns>
		private static string[] SplitWithDelimer(string s)
		{
			// The lookbehind splits after each '.', '!' or '?' and keeps the mark with its
			// sentence. "A. B!" gives "A." and "B!".
			var query = System.Text.RegularExpressions.Regex.Split(s, 
				@"(?<=[.!?])").Where(x => !string.IsNullOrEmpty(x)).Select(x => x.Trim());

			return query.ToArray();
		}
		/// <summary>
		/// Loads <see cref="m_loremText"/> source from embed resource
		/// </summary>
		private void LoadLoremSrc()
		{
			// This sets m_loremText directly rather than through LoremText, so m_loremSource stays
			// null. GetCurrentValue then splits the text on first use.
			if(m_loremSource != null)
			{
				return;
			}

			string resourceName = String.Format("Lorem{0:00}" , (int)(m_loremGeneratorSubtype + 1));
			this.m_loremText = Properties.Resources.ResourceManager.GetString(resourceName);
		}
		#endregion Sentence Generation Methods
		
		/// <summary>
		/// Method for filling generated values.
		/// </summary>
		/// <param name="values"></param>
		/// <returns>Number of generated values.</returns>
		protected override int FillValuesLocal(String[] values, int cnt)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for(int i=0;i<cnt;i++)
			{
				int retryCount = 0;
				do
				{
					values[i] = GetCurrentValue(sb);
					retryCount++;
					// A unique value gets 20 full attempts; the 21st is generated but not checked.
					// Returning i reports only the slots before this one; values[i] holds a
					// discarded attempt.
					if(retryCount > 20)
					{
						//texts are too small to generate all unique values or no variability is available.
						return i;
					}
				}
				while(unique && check.Contains(values[i]));

				// Accepted values are recorded so that later slots retry duplicates.
				if(unique)
				{
					check.Add(values[i]);
				}
			}

			return cnt;
		}
		/// <summary>
		/// String with sub generator name
		/// </summary>
		/// <returns>Generator name</returns>
		public new string ToString()
		{
			switch(m_generatorSubType)
			{
				case TextGeneratorSubtypeEnum.TEXT_GENERATOR_SENTENCE:
					return "Sentence generator";
				case TextGeneratorSubtypeEnum.TEXT_GENERATOR_SHUFFLER:
					return "Text shuffler";
				case TextGeneratorSubtypeEnum.TEXT_GENERATOR_LOREM:
					return "Lorem ipsum";
				default:
					return "";
			}
		}
		#endregion //Methods
	}
}
