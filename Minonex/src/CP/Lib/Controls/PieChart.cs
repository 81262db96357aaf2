/*
 * Draws a pie chart as a table with an image cell and a legend cell. Slices are added as Pie
 * objects, and their running total gives each slice's share. CreateChildControls makes the image
 * URL, with the sizes and a new GUID, and the legend cell. OnPreRender, which must come after it,
 * fills the legend and puts the slice array in Page.Cache under that GUID for five minutes. The
 * slice list also travels in view state, so it survives postbacks.
 */
namespace Minonex.CP.Lib.Controls {
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Collections;
    using System.Drawing;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Serializable because the slice list is stored in view state and in the page cache.
    /// </summary>
    [Serializable]
    public class Pie
    {
        public String name;
        public double val;
        /// <summary>
        /// A fraction from 0 to 1, set in OnPreRender, not in Add.
        /// </summary>
        public double percentage;
        public Color color;
    }

    public class PieChart : WebControl
    {
        /// <summary>
        /// The first nine slices get these colors in order; PickColor derives the rest.
        /// </summary>
        Color[] colors = { Color.Violet, Color.Crimson, Color.CornflowerBlue,
            Color.Wheat, Color.DarkSeaGreen, Color.DarkSalmon,
            Color.Cyan, Color.Gold, Color.Brown };
        private ArrayList _pies;
        private double _total;
        private string _dataID;
        private TableCell _legendCell;

        /// <summary>
        /// The chart cell's share of the control width, by default 0.6: a 300 px control gives a
        /// 180 px chart cell.
        /// </summary>
        public double chartWidthPercentage;
        /// <summary>
        /// The pie thickness as a share of the height, by default 0.2: a height of 200 gives 40.
        /// </summary>
        public double thicknessPercentage;

        public PieChart(int width, int height, IDictionary data)
            : this(width, height)
        {
            IDictionaryEnumerator enumerator = data.GetEnumerator();

            while (enumerator.MoveNext())
            {
                Add(enumerator.Key.ToString(),
                    Convert.ToDouble(enumerator.Value));
            }
        }

        public PieChart(int width, int height)
        {
            Width = Unit.Pixel(width);
            Height = Unit.Pixel(height);
            chartWidthPercentage = 0.6;
            thicknessPercentage = 0.2;

            Clear();
        }

        public PieChart(int width, int height, IDictionary data, double chartWidthPercentage)
            : this(width, height, data)
        {
            this.chartWidthPercentage = chartWidthPercentage;
        }

        public PieChart(int width, int height, IDictionary data, double chartWidthPercentage, double thicknessPercentage)
            : this(width, height, data, chartWidthPercentage)
        {
            this.thicknessPercentage = thicknessPercentage;
        }

        public PieChart(int width, int height, IDictionary data, double chartWidthPercentage, double thicknessPercentage, String css)
            : this(width, height, data, chartWidthPercentage, thicknessPercentage)
        {
            CssClass = css;
        }

        public void Add(string label, double val)
        {
            Pie pie = new Pie();
            pie.name = label;
            pie.val = val;
            // The color depends only on the slice's position, so re-adding slices in the same
            // order gives the same colors.
            pie.color = PickColor(_pies.Count);
            _pies.Add(pie);
            _total += pie.val;
        }

        public void Clear()
        {
            _pies = new ArrayList();
            _total = 0;
        }

        /// <summary>
        /// Only the slice list is restored. _total is rebuilt from it.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);

            // On postback, the saved list replaces any slices added by the constructors, and the
            // total is rebuilt from it.
            ArrayList data = this.ViewState["Data"] as ArrayList;
            if (data != null)
            {
                _pies = data;
                _total = 0;
                foreach (Pie pie in _pies)
                    _total += pie.val;
            }
        }

        protected override object SaveViewState()
        {
            // Written before the base call so that the list is part of the state the base call
            // returns.
            this.ViewState["Data"] = _pies;
            return base.SaveViewState();
        }

        private Color PickColor(int index)
        {
            if (index < colors.Length)
                return colors[index];


            // Seeding with the index makes each extra color repeat for that index across requests.
            // Each channel is between 0 and 199.
            Random ran = new Random(index);
            int red = ran.Next(200);
            int green = ran.Next(200);
            int blue = ran.Next(200);

            return Color.FromArgb(red, green, blue);
        }

        protected override void CreateChildControls()
        {
            Table layoutTable = new Table();
            layoutTable.Width = Width;

            TableRow layoutRow = new TableRow();
            layoutTable.Rows.Add(layoutRow);

            TableCell chartCell = new TableCell();
            chartCell.Width = Unit.Pixel((int)(Math.Round(Width.Value * chartWidthPercentage)));
            // A new key on each build. The image URL carries it, and OnPreRender caches the slices
            // under the same key.
            _dataID = Guid.NewGuid().ToString();
            int thickness = (int)Math.Round(Height.Value * thicknessPercentage);

            chartCell.Controls.Add(new LiteralControl("<img src='"
                        + Globals.ApplicationPath
                        + "/common/widgets/PieChart.aspx?width=" + chartCell.Width.Value
                        + "&height=" + Height.Value + "&thickness=" + thickness
                        + "&data=" + _dataID + "' border='0'></img>"));

            layoutRow.Cells.Add(chartCell);

            _legendCell = new TableCell();
            _legendCell.HorizontalAlign = HorizontalAlign.Left;

            layoutRow.Cells.Add(_legendCell);

            Controls.Add(layoutTable);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            foreach (Pie pie in _pies)
            {
                pie.percentage = GetPercentage(pie.val);
                _legendCell.Controls.Add(new LiteralControl("<font style=\"FONT-SIZE: 12px; FONT-FAMILY: Arial\">&nbsp;&nbsp;&nbsp;"));

                System.Web.UI.WebControls.Image image = new System.Web.UI.WebControls.Image();
                image.BackColor = pie.color;
                image.Width = Unit.Pixel(10);
                image.Height = image.Width;
                image.ImageUrl = Globals.ImagePath + "/blank.gif";
                _legendCell.Controls.Add(image);

                _legendCell.Controls.Add(new LiteralControl("&nbsp;&nbsp;&nbsp;"
                            + pie.name + "&nbsp;&nbsp;&nbsp;"
                            + (int)Math.Round(pie.percentage * 100) + "%</font><br>"));
            }

            if (this.Page != null)
            {
                // The entry has an absolute expiry five minutes ahead and no sliding expiry.
                this.Page.Cache.Insert(_dataID, ((Pie[])_pies.ToArray(typeof(Pie))), null, DateTime.Now.AddMinutes(5), TimeSpan.Zero);
            }
        }

        protected double GetPercentage(double val)
        {
            // When the total is zero, every slice gets an equal share: four slices show 25% each.
            // Otherwise 30 of 120 gives 0.25.
            if (_total == 0)
                return (1.0 / _pies.Count);

            return (val / _total);
        }
    }
}
