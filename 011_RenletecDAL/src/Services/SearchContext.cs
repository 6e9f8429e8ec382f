using System;
using System.Linq;
using System.Collections.Generic;

namespace Renletec.DAL.Services
{
	/// <summary>
	/// Object used to instruct the client services to perform a search.
	/// </summary>
	public class SearchContext
	{
        /// <summary>
        /// Each of these characters splits terms, so query operators and quotes are dropped instead
        /// of reaching the search as text.
        /// </summary>
        private static readonly char[] kQuerySplitters = new[] { ' ', '*', '~', '&', '|', '\"' };
		private readonly List<FTSGroup> m_ftsQuery = new List<FTSGroup>();
		
		/// <summary>
		/// Initializes a new instance of SearchContext class.
		/// </summary>
		public SearchContext()
		{
			// The constructor goes through Clear, so a new context and a cleared one share the
			// same defaults.
			Clear();
		}

		/// <summary>
		/// Gets a list of search items performed all at once.
		/// </summary>
		/// <remarks>
		/// The SearchService2 service is responsible for parsing these items
		/// and return the data that matches the search criteria according to the given
		/// SearchOptions.MatchAll flag.
		/// </remarks>
		public IList<FTSGroup> FTSQuery
		{
			get { return m_ftsQuery; }
		}

		/// <summary>
		/// Gets or sets a SearchInterval value used to find date intervals.
		/// </summary>
		public SearchDateInterval DateInterval
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the start of date interval.
		/// </summary>
		/// <remarks>
		/// Serves as the start date of interval searches (overriding a relative date)
		/// or as the sole date of single date searches.
		/// </remarks>
		public DateTime? FromDate
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the end of date interval.
		/// </summary>
		/// <remarks>
		/// Never used on relative date or single date searches.
		/// </remarks>
		public DateTime? ToDate
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a bitmask of SearchOptions value used to
		/// specify the behavior of a search query.
		/// </summary>
		public SearchOptions Options
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the ProductionState value used to filter productions
		/// by curernt state.
		/// </summary>
		public int ProductionState
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the ProductionAction value used to filter productions.
		/// </summary>
		public int ProductionAction
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the ProductionWorkflow identifier used to filter productions.
		/// </summary>
		public Guid ProductionWorkflow
		{
			get;
			set;
		}

		/// <summary>
		/// Resets all search properties.
		/// </summary>
		public void Clear()
		{
			// Clear leaves ProductionState and ProductionAction unchanged.
			m_ftsQuery.Clear();
			DateInterval = SearchDateInterval.NoInterval;
			FromDate = null;
			ToDate = null;
			ProductionWorkflow = Guid.Empty;
			Options = SearchOptions.None;
		}

		public void CreateFTSQuery(string searchTerms, IList<SearchKeyword> keywords)
		{
			// Any earlier query is always discarded, so an empty term string or no keywords leaves
			// an empty query.
			m_ftsQuery.Clear();

			if (string.IsNullOrWhiteSpace(searchTerms) || keywords == null || keywords.Count == 0) return;

			// For example, "red*coat" becomes two groups, "red" and "coat". Empty pieces from
			// adjacent splitters are filtered out.
			var terms = searchTerms.Split(kQuerySplitters).Where(t => !string.IsNullOrWhiteSpace(t));

			foreach (var searchTerm in terms)
			{
				var st = searchTerm.Trim();

				if (string.IsNullOrEmpty(st)) continue;

				// create an OR matching group
				var g = new FTSGroup{ GroupMatch = FTSMatch.MatchAll, KeywordMatch = FTSMatch.MatchAny };
                foreach (var keyword in keywords)
                {
                    g.Keywords.Add(new Tuple<SearchKeyword, string>(keyword, st));
                }
				// add to group
				m_ftsQuery.Add(g);
			}
		}

		/// <summary>
		/// One group holds one term paired with each keyword; both match modes default to MatchAny.
		/// </summary>
		public class FTSGroup
		{
			readonly List<Tuple<SearchKeyword, string>> m_keywordPairs = new List<Tuple<SearchKeyword, string>>();

			public FTSGroup()
			{
				KeywordMatch = FTSMatch.MatchAny;
				GroupMatch = FTSMatch.MatchAny;
			}

			public IList<Tuple<SearchKeyword, string>> Keywords
			{ get { return m_keywordPairs; } }

			public FTSMatch KeywordMatch { get; set; }

			public FTSMatch GroupMatch { get; set; }
		}
	}
}
