/*
 * Renders a bar chart as an img tag whose source is the BarChart.aspx widget page, passing width,
 * height and a fresh GUID. The label/value pairs are kept in view state across postbacks. At
 * prerender they are stored in the page cache under that GUID for five minutes, so the widget
 * request can read them.
 */
namespace Minonex.CP.Lib.Controls
{
	using System;
	using System.Collections;
	using System.Web;
	using System.Web.Caching;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class BarChart : WebControl
	{
		private ArrayList _data;
		private string _dataID;

		#region Public Methods
		// Constructors
		public BarChart()
		{
			_data = new ArrayList();
			EnableViewState = true;
		}

		public BarChart(int width, int height, IDictionary data) : this()
		{
			this.Width = Unit.Pixel(width);
			this.Height = Unit.Pixel(height);
			IDictionaryEnumerator idE = data.GetEnumerator();
			while(idE.MoveNext())
			{
				object obj = idE.Value;
				// Each dictionary value must be a boxed int or the cast throws, and a non-string
				// key becomes a null label.
				int val = (int)(obj);
				string lab = idE.Key as string;
				Add(lab, (double)val);
			}
		}

		public BarChart(int width, int height, int unit, string font, IDictionary data) : this(width, height, data)
		{
		}

		// Data Manipulation
		public void Add(string label, double val)
		{
			_data.Add(new Pair(label, val));
		}

		public void Clear()
		{
			_data.Clear();
		}
		#endregion
		#region Overriden Methods
		protected override void LoadViewState(object savedState)
		{
			base.LoadViewState(savedState);
			ArrayList data = ViewState["Data"] as ArrayList;
			if (data != null)
			{
				_data = data;
			}
		}

		protected override object SaveViewState()
		{
			ViewState["Data"] = _data;
			return base.SaveViewState();
		}
		#endregion

		protected override void CreateChildControls()
		{
			base.CreateChildControls ();
			_dataID = Guid.NewGuid().ToString();
			Controls.Add(new LiteralControl(
				"<img src='" +
				Globals.ApplicationPath +
				string.Format("/common/widgets/BarChart.aspx?width={0}&height={1}&data={2}", Width.Value, Height.Value, _dataID) +
				"' border='0'></img>"
			));
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			// _dataID is set in CreateChildControls, which ASP.NET runs before prerender, so the
			// cache key matches the data parameter in the image URL.
			if(this.Page != null)
				this.Page.Cache.Insert(_dataID, _data, null, DateTime.Now.AddMinutes(5), TimeSpan.Zero);
		}
	}
}
