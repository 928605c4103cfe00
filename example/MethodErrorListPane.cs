using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIScriptIF;

namespace QuantExample
{
    /// <summary>
    /// The pane under the batch view that lists the edited method's validation messages.
    /// </summary>
    public class MethodErrorListPane : ListBox, IMethodErrorListPane
    {
        public MethodErrorListPane()
        {
            Dock = DockStyle.Bottom;
            Height = 100;
            Visible = false;
        }

        /// <summary>The host whose edited method is validated.</summary>
        public IUIState UIState { get; set; }

        /// <summary>Validates the edited method (which lists its messages here); false clears the list.</summary>
        public void ValidateMethod(bool validate)
        {
            if (validate)
            {
                UIState.EditMethodState.ValidateMethod();
            }
            else
            {
                Items.Clear();
            }
        }

        /// <summary>Lists the messages of a validation.</summary>
        public void ShowMessages(IMethodValidationMessage[] messages)
        {
            Items.Clear();
            Items.AddRange(messages);
            if (messages.Length == 0)
            {
                Items.Add("The method has no errors or warnings.");
            }
        }
    }
}
