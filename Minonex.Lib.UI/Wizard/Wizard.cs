using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI.Wizard
{
	/// <summary>
	/// A form in steps: the subclass builds step n's fields in CreateStep(n, container) and keeps
	/// what they hold in SaveStep(n) (run on Next and Finish). Back and Next move between steps (a step
	/// whose SaveStep throws stays, with the error),
	/// Cancel goes to CancelUrl, Finish raises Submit and then goes to DoneUrl (a handler that
	/// throws keeps the wizard where it is, with the page's error).
	/// </summary>
	public abstract class Wizard : WebControl, INamingContainer, IGlobalization
	{
		public string Title;
		public string CancelUrl;
		public string DoneUrl;
		public event EventHandler Submit;

		protected Wizard() : base(HtmlTextWriterTag.Div)
		{
			CssClass = "wizard";
		}

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		protected abstract int StepCount { get; }

		protected abstract void CreateStep(int step, Control container);

		protected virtual void SaveStep(int step)
		{
		}

		public int Step
		{
			get { return ViewState["step"] == null ? 0 : (int)ViewState["step"]; }
			set { ViewState["step"] = value; }
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();
			Controls.Add(new LiteralControl("<div class=\"wizard-title\">" + HttpUtility.HtmlEncode(Title) + " (" + (Step + 1) + "/" + StepCount + ")</div>"));
			PlaceHolder body = new PlaceHolder();
			body.ID = "step" + Step;
			Controls.Add(body);
			CreateStep(Step, body);
			Controls.Add(new LiteralControl("<div class=\"wizard-buttons\">"));
			if (Step > 0) AddButton("back", _("MSGID_BACK"));
			if (Step < StepCount - 1) AddButton("next", _("MSGID_NEXT"));
			else AddButton("finish", _("MSGID_FINISH"));
			AddButton("cancel", _("MSGID_CANCEL"));
			Controls.Add(new LiteralControl("</div>"));
		}

		private void AddButton(string command, string text)
		{
			Button button = new Button();
			button.ID = "wz_" + command;
			button.Text = text;
			button.CommandName = command;
			button.Command += new CommandEventHandler(ButtonCommand);
			Controls.Add(button);
			Controls.Add(new LiteralControl(" "));
		}

		private void ButtonCommand(object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "cancel":
					Page.Response.Redirect(CancelUrl);
					break;
				case "back":
					Step = Step - 1;
					ChildControlsCreated = false;
					break;
				case "next":
					try
					{
						SaveStep(Step);
					}
					catch (Exception ex)
					{
						BaseWebForm page = Page as BaseWebForm;
						if (page != null) page.SetErrorMessage(ex);
						return;
					}
					Step = Step + 1;
					ChildControlsCreated = false;
					break;
				case "finish":
					SaveStep(Step);
					try
					{
						if (Submit != null) Submit(this, EventArgs.Empty);
					}
					catch (System.Threading.ThreadAbortException)
					{
						throw;
					}
					catch (Exception)
					{
						return;
					}
					Page.Response.Redirect(DoneUrl);
					break;
			}
		}

		/// <summary>Which of the list's boxes the request posted checked.</summary>
		protected bool[] Checked(CheckBoxList list)
		{
			bool[] result = new bool[list.Items.Count];
			for (int i = 0; i < result.Length; i++)
				result[i] = Page.Request.Form[list.UniqueID + "$" + i] != null;
			return result;
		}

		/// <summary>A check box per item (text, value), checked where given; the boxes checked are read with Checked.</summary>
		protected static CheckBoxList CheckBoxes(Control container, string id, string[] texts, string[] values, bool[] check)
		{
			CheckBoxList list = new CheckBoxList();
			list.ID = id;
			for (int i = 0; i < texts.Length; i++)
			{
				ListItem item = new ListItem(texts[i], values[i]);
				item.Selected = check[i];
				list.Items.Add(item);
			}
			container.Controls.Add(list);
			return list;
		}
	}
}
