/*
 * Abstract base for a service component's admin form. The mode passed at construction decides
 * which Prepare method builds the controls, and in Add and Edit mode default data is applied after
 * building. Reads and writes of Data call EnsureChildControls first, so the controls always exist
 * before GetData or SetData runs.
 */
using System.Collections;
using System.Runtime.InteropServices;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.FormTable;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	[ComVisible(false)]
	public abstract class ServiceComponentForm : Control, INamingContainer, IGlobalization
	{
        /// <summary>
        /// Localizes a message id through GlobalStrings.
        /// </summary>
        public string @_(string str)
        {
            return GlobalStrings.GetString(str);
        }

		public enum Modes
		{	
			Add,
			Edit,
			Overview
		}
		
		public ServiceComponentForm(Modes mode)
		{
			m_Mode = mode;
		}
        public abstract string ServiceComponentName { get; }
        public abstract ServiceComponentID ServiceComponentID { get; }
		public IDictionary Data
		{
			set
			{
				EnsureChildControls();
                SetData(value);
			}

			get
			{
				EnsureChildControls();
				return GetData();
			}
		}

		public Modes Mode
		{
			get
			{
				return m_Mode;
			}
		}

		private Modes m_Mode;

		/// <summary>
		/// Loads defaults before building the controls, but SetData runs only after the Add or Edit
		/// controls exist. Overview mode never receives defaults, and a null result skips SetData.
		/// </summary>
		protected override void CreateChildControls()
		{
			IDictionary defaultData = LoadDefaultData();

			switch(Mode)
			{
				case Modes.Add:
					PrepareAddForm();
					if (defaultData != null)
					{
                        SetData(defaultData);
					}
					break;
				case Modes.Edit:
					PrepareEditForm();
					if (defaultData != null)
					{
                        SetData(defaultData);
					}
					break;
				case Modes.Overview:
					PrepareOverviewForm();
					break;
				default:
					break;
			}
		}

		protected abstract void PrepareAddForm();
		protected abstract void PrepareEditForm();
		protected abstract void PrepareOverviewForm();

		protected abstract IDictionary GetData();
		protected abstract void SetData(IDictionary info);

        public abstract IDictionary LoadDefaultData();
	}
}
