/*
 * A placeholder component form that shows one localized message label in every mode and carries no
 * data. It supplies no defaults, returns null when read and ignores data set on it.
 */
using System.Collections;
using System.Runtime.InteropServices;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	[ComVisible(false)]
	public class EmptyServiceComponentForm : ServiceComponentForm
	{
		protected string text;

        private string _title;
        public override string ServiceComponentName          // name displayed on admin web page
        {
            get { return _title; }
        }

        private ServiceComponentID _id;
        public override ServiceComponentID ServiceComponentID // unique identifier of this component
        {
            get { return _id; }
        }

		/// <summary>
		/// Title and id come from the arguments. The message starts as the localized MSGID_247
		/// string until Text replaces it.
		/// </summary>
		public EmptyServiceComponentForm(Modes mode, string displayName, string name, string version) : base(mode)
		{
			_title = displayName;
            _id = new ServiceComponentID(name, version);
            text = _("MSGID_247");
		}

		public string Text
		{
			get
			{
				return text;
			}
			// Null is ignored, so the label always gets some text. Set Text before child controls
			// are created, because PrepareForm copies the value into the label only once.
			set
			{
				if(value != null)
				{
					text = value;
				}
			}
		}
		
		protected override void PrepareAddForm()
		{
			PrepareForm();
		}

		protected override void PrepareEditForm()
		{
			PrepareForm();
		}

		protected override void PrepareOverviewForm()
		{
			PrepareForm();
		}

		protected void PrepareForm()
		{
			Label message = new Label();
			message.Text = text;
			this.Controls.Add(message);
		}

		protected override IDictionary GetData()
		{
			return null;
		}
		
		protected override void SetData(IDictionary info)
		{
		}

		public override IDictionary LoadDefaultData()
		{
			return null;
		}
	}
}
