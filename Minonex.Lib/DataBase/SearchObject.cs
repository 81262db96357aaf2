using System;
using System.Collections;
using System.Xml.Serialization;

namespace Minonex.Lib.DataBase
{
	public enum CompareType { EQUAL, LESS, LESSEQUAL, Greater, GREATEREQUAL, IS_NOT_EQUAL, Like }

	/// <summary>Field (compare) Value. EQUAL with a list means IN, with null IS NULL; Like ignores case, as on SQL Server.</summary>
	[Serializable]
	[XmlInclude(typeof(CompositeComparison))]
	public class Comparison
	{
		public string Field;
		public CompareType Type;
		public object Value;

		public Comparison() {}
		public Comparison(string field, object value) : this(field, CompareType.EQUAL, value) {}

		public Comparison(string field, CompareType type, object value)
		{
			Field = field;
			Type = type;
			Value = value;
		}
	}

	/// <summary>Comparisons joined by AND or OR.</summary>
	[Serializable]
	public class CompositeComparison : Comparison
	{
		public enum ComparisonType { AND, OR }

		public Comparison[] Comparisons;
		public ComparisonType Combine;

		public CompositeComparison() {}

		public CompositeComparison(Comparison[] comparisons, ComparisonType combine)
		{
			Comparisons = comparisons;
			Combine = combine;
		}
	}

	[Serializable]
	public class SearchOrder
	{
		public string Field;
		public bool Ascending;

		public SearchOrder() {}

		public SearchOrder(string field, bool ascending)
		{
			Field = field;
			Ascending = ascending;
		}
	}

	/// <summary>
	/// A search the client can send: Comparisons (AND-ed), an order (SearchOrder items), a row limit
	/// (0: none) and GROUP BY columns. Field names must be plain names.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(Comparison)), XmlInclude(typeof(CompositeComparison)), XmlInclude(typeof(SearchOrder))]
	public class SearchObject
	{
		public ArrayList Search = new ArrayList();
		public ArrayList OrderBy = new ArrayList();
		public int Limit;
		public string[] GroupBy;

		public void AddComparison(string field, object value) { Search.Add(new Comparison(field, value)); }

		public void AddComparison(Comparison comparison) { Search.Add(comparison); }

		/// <summary>A condition whose value may be a DBManager.MultiSubSelect (field IN (SELECT …)).</summary>
		public void AddWhere(string field, object value) { AddComparison(field, value); }

		public void SetGroupBy(params string[] fields) { GroupBy = fields; }
	}
}
