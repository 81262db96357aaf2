/*
 * Two server-side validators, with client script off, that skip the base check of a
 * ControlToValidate and decide validity in EvaluateIsValid: one accepts an empty box or an IPv4
 * address, the other fails only when its radio button is checked and the box is blank.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Minonex.Lib.UI.Controls
{
	/// <summary>Valid when the text box holds an IPv4 address.</summary>
	public class IPAddressValidator : BaseValidator
	{
		private TextBox _box;

		public IPAddressValidator(Control textBox, string message)
		{
			// The control passed in must be a TextBox, or this cast throws.
			_box = (TextBox)textBox;
			ErrorMessage = message;
			Display = ValidatorDisplay.Dynamic;
			EnableClientScript = false;
		}

		protected override bool ControlPropertiesValid()
		{
			return true;
		}

		protected override bool EvaluateIsValid()
		{
			return _box.Text == "" || Minonex.Lib.UI.FormTable.Validation.ValueCheck.IsIPv4(_box.Text);
		}
	}

	/// <summary>Valid unless the radio button is checked and the text box is empty.</summary>
	public class RadioButtonTextBoxValidator : BaseValidator
	{
		public TextBox TextBoxControl;
		public HtmlInputRadioButton RadioButtonControl;

		public RadioButtonTextBoxValidator()
		{
			EnableClientScript = false;
		}

		protected override bool ControlPropertiesValid()
		{
			return true;
		}

		protected override bool EvaluateIsValid()
		{
			// Text that is only whitespace counts as empty.
			return !RadioButtonControl.Checked || TextBoxControl.Text.Trim() != "";
		}
	}
}
