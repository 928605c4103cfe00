// Stands in for the Infragistics grid library: header row filters and the custom filter dialog.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Holds one column filter as an operator and operand text and tests a cell against it: Equal
    /// and the ordering operators first read the operand as the cell value's type and fall back to
    /// case-insensitive text comparison, while Contains and StartsWith use the text only. The
    /// dialog lists operators in the enum's declared order, so its selected index casts straight to
    /// FilterOperator.
    /// </summary>
    internal enum FilterOperator
    {
        Equal,
        NotEqual,
        LessThan,
        GreaterThan,
        Contains,
        StartsWith
    }

    /// <summary>One column filter: an operator and the text typed or picked.</summary>
    internal sealed class RowFilterCondition
    {
        internal RowFilterCondition(FilterOperator op, string operand)
        {
            Operator = op;
            Operand = operand ?? string.Empty;
        }

        internal FilterOperator Operator { get; private set; }
        internal string Operand { get; private set; }

        internal bool Matches(UltraGridCell cell)
        {
            string text = cell.Text;
            switch (Operator)
            {
                case FilterOperator.Equal:
                    return IsEqual(cell, text);
                case FilterOperator.NotEqual:
                    return !IsEqual(cell, text);
                case FilterOperator.LessThan:
                    return Compare(cell.Value, text) < 0;
                case FilterOperator.GreaterThan:
                    return Compare(cell.Value, text) > 0;
                case FilterOperator.Contains:
                    return 0 <= text.IndexOf(Operand, StringComparison.CurrentCultureIgnoreCase);
                default:
                    return text.StartsWith(Operand, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        private bool IsEqual(UltraGridCell cell, string text) => string.Equals(text, Operand, StringComparison.CurrentCultureIgnoreCase) || 0 == Compare(cell.Value, text);

        /// <summary>Compares the value with the operand read as the value's type, else the texts.</summary>
        private int Compare(object value, string text)
        {
            // A null or DBNull value equals only an empty operand and sorts before any other.
            if (null == value || value is DBNull)
                return 0 == Operand.Length ? 0 : -1;
            if (value is IComparable)
            {
                try
                {
                    object operand = TypeDescriptor.GetConverter(value.GetType()).ConvertFromString(null, CultureInfo.CurrentCulture, Operand);
                    if (null != operand && operand.GetType() == value.GetType())
                        return ((IComparable)value).CompareTo(operand);
                }
                catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex.InnerException is FormatException)
                {
                    // Not readable as the value's type: compare the texts.
                }
            }
            return string.Compare(text, Operand, StringComparison.CurrentCultureIgnoreCase);
        }
    }

    /// <summary>Asks for a filter operator and operand for one column.</summary>
    internal sealed class CustomRowFiltersDialog : Form
    {
        private readonly ComboBox m_operator = new ComboBox();
        private readonly TextBox m_operand = new TextBox();

        internal CustomRowFiltersDialog(string caption, RowFilterCondition current)
        {
            ResourceCustomizer strings = Resources.Customizer;
            Text = strings.Get("CustomFilterTitle", "Custom Filter");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 110);

            Label label = new Label { Text = string.Format(CultureInfo.CurrentCulture, strings.Get("CustomFilterLabel", "Show rows where {0}:"), caption), AutoSize = true, Left = 10, Top = 12 };
            m_operator.DropDownStyle = ComboBoxStyle.DropDownList;
            m_operator.SetBounds(10, 36, 130, 21);
            m_operator.Items.AddRange(new object[] {
                strings.Get("FilterEquals", "equals"), strings.Get("FilterNotEquals", "does not equal"),
                strings.Get("FilterLessThan", "is less than"), strings.Get("FilterGreaterThan", "is greater than"),
                strings.Get("FilterContains", "contains"), strings.Get("FilterStartsWith", "starts with") });
            m_operator.SelectedIndex = null != current ? (int)current.Operator : 0;
            m_operand.SetBounds(150, 36, 200, 21);
            m_operand.Text = null != current ? current.Operand : string.Empty;
            Button ok = new Button { Text = strings.Get("ButtonOK", "OK"), DialogResult = DialogResult.OK };
            ok.SetBounds(194, 74, 75, 25);
            Button cancel = new Button { Text = strings.Get("ButtonCancel", "Cancel"), DialogResult = DialogResult.Cancel };
            cancel.SetBounds(275, 74, 75, 25);
            Controls.AddRange(new Control[] { label, m_operator, m_operand, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        internal RowFilterCondition Condition => new RowFilterCondition((FilterOperator)m_operator.SelectedIndex, m_operand.Text);
    }
}
