using System;
using System.Data;
using System.Web;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib
{
	/// <summary>
	/// The rows a Fliplist shows, one page at a time: GetPage(n) gives page n (m_PageSize rows, from
	/// 0), ItemCount the number of rows in all pages. SetSortBy and SetFilter set what the next
	/// GetPage sorts and filters by.
	/// </summary>
	public abstract class DataSource : IGlobalization
	{
		protected object m_DataSource;
		protected int m_PageSize = 20;
		protected string m_SortBy;
		protected bool m_SortAscending = true;
		protected string m_FilterField;
		protected string m_FilterValue;
		protected Comparison m_Filter;

		public int PageSize
		{
			get { return m_PageSize; }
			set { m_PageSize = value; }
		}

		/// <summary>Called when m_DataSource was set from outside: turns it into the form GetPage reads.</summary>
		public virtual void SetActualDataSource()
		{
		}

		/// <summary>A source that loads all its rows at once (the pages' skin and tool lists) gives them here.</summary>
		protected virtual DataView GetData()
		{
			throw new NotSupportedException();
		}

		public virtual int ItemCount
		{
			get { return GetData().Count; }
		}

		public virtual DataView GetPage(int page)
		{
			DataView all = GetData();
			if (m_Filter != null) all.RowFilter = String.Format("{0} = '{1}'", m_Filter.Field, m_Filter.Value);
			if (m_SortBy != null && all.Table.Columns.Contains(m_SortBy)) all.Sort = m_SortBy + (m_SortAscending ? "" : " DESC");
			return Page(all, page);
		}

		/// <summary>Page n (from 0) of the rows.</summary>
		protected DataView Page(DataView all, int page)
		{
			DataTable table = all.Table.Clone();
			int first = Math.Max(0, page * m_PageSize);
			for (int i = first; i < all.Count && i < first + m_PageSize; i++)
				table.ImportRow(all[i].Row);
			return table.DefaultView;
		}

		public virtual void SetSortBy(string field, bool ascending)
		{
			m_SortBy = field;
			m_SortAscending = ascending;
		}

		/// <summary>The next GetPage keeps the rows whose field equals the comparison's value (update: unused, the list loads anew when shown).</summary>
		public virtual void SetFilter(Comparison filter, bool update)
		{
			m_Filter = filter;
		}

		public virtual void SetSortBy(string field, bool ascending, bool update)
		{
			SetSortBy(field, ascending);
		}

		public virtual void SetFilter(string field, string value)
		{
			m_FilterField = field;
			m_FilterValue = value;
		}

		/// <summary>What GetPage sorts and filters by, as the Fliplist keeps it in its view state.</summary>
		internal System.Collections.ArrayList State
		{
			get { return new System.Collections.ArrayList(new object[] { m_SortBy, m_SortAscending, m_Filter == null ? null : m_Filter.Field, m_Filter == null ? null : m_Filter.Value, m_FilterField, m_FilterValue }); }
			set
			{
				m_SortBy = (string)value[0];
				m_SortAscending = (bool)value[1];
				m_Filter = value[2] == null ? null : new Comparison((string)value[2], value[3]);
				m_FilterField = (string)value[4];
				m_FilterValue = (string)value[5];
			}
		}

		/// <summary>Shows the message on the page the list is on.</summary>
		public void SetErrorMessage(string msg, Exception ex)
		{
			BaseWebForm page = HttpContext.Current == null ? null : HttpContext.Current.Handler as BaseWebForm;
			if (page != null) page.SetErrorMessage(msg, ex);
			LocalLog.Error("{0}: {1}", msg, ex);
		}

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}
	}

	/// <summary>
	/// A DataSource over an engine list: GetData(search) loads the rows for a SearchObject (with the
	/// sort and filter set) and sets itemCount; GetPage cuts the page out of them.
	/// </summary>
	public abstract class DBDataSource : DataSource
	{
		protected int itemCount;

		protected abstract DataView GetData(SearchObject search);

		public override int ItemCount
		{
			get { return itemCount; }
		}

		public override DataView GetPage(int page)
		{
			SearchObject search = new SearchObject();
			if (m_SortBy != null) search.OrderBy.Add(new SearchOrder(m_SortBy, m_SortAscending));
			if (m_FilterField != null && m_FilterValue != null && m_FilterValue != "")
				search.AddComparison(new Comparison(m_FilterField, CompareType.Like, "%" + m_FilterValue + "%"));
			return Page(GetData(search), page);
		}
	}
}
