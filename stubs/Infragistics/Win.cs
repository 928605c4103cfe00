// Stands in for the Infragistics grid library: the shared Infragistics.Win types (appearance,
// UI elements and draw filters, tooltip, embedded editors, value lists, string customizers).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
    /// <summary>A boolean with a "not set" state.</summary>
    public enum DefaultableBoolean { Default, True, False }

    /// <summary>How text that does not fit is cut.</summary>
    public enum TextTrimming { Default, Word, EllipsisCharacter }

    /// <summary>Look of column headers (kept; the stand-in draws WinForms headers).</summary>
    public enum HeaderStyle { Default, Standard, XPThemed }

    /// <summary>Image shown in a tooltip.</summary>
    public enum ToolTipImage { Default, None }

    /// <summary>Tooltip drawing style.</summary>
    public enum ToolTipDisplayStyle { Default, Standard }

    /// <summary>Drawing phases a draw filter can take over.</summary>
    [Flags]
    public enum DrawPhase { None = 0, BeforeDrawImageBackground = 1 }

    /// <summary>Appearance settings of cells or headers.</summary>
    public class Appearance
    {
        public TextTrimming TextTrimming { get; set; }
    }

    /// <summary>
    /// A rectangle of a control with the objects it shows (its contexts). Hit tests return the
    /// innermost element; GetAncestor and GetContext look at the element and its parents.
    /// </summary>
    public class UIElement
    {
        private readonly object[] m_contexts;

        protected internal UIElement(UIElement parent, Rectangle rect, params object[] contexts)
        {
            Parent = parent;
            Rect = rect;
            m_contexts = contexts ?? new object[0];
        }

        public UIElement Parent { get; private set; }

        public Rectangle Rect { get; private set; }

        public UIElement GetAncestor(Type type)
        {
            for (UIElement e = this; e != null; e = e.Parent)
            {
                if (type.IsInstanceOfType(e))
                    return e;
            }
            return null;
        }

        public object GetContext(Type type)
        {
            for (UIElement e = this; e != null; e = e.Parent)
            {
                foreach (object context in e.m_contexts)
                {
                    if (type.IsInstanceOfType(context))
                        return context;
                }
            }
            return null;
        }

        public virtual UIElement ElementFromPoint(Point point) => Rect.Contains(point) ? this : null;
    }

    /// <summary>The check box glyph inside a boolean cell.</summary>
    public class CheckIndicatorUIElement : UIElement
    {
        internal CheckIndicatorUIElement(UIElement parent, Rectangle rect)
            : base(parent, rect)
        {
        }
    }

    /// <summary>What a draw filter gets for one element.</summary>
    public struct UIElementDrawParams
    {
        internal UIElementDrawParams(UIElement element, Graphics graphics)
        {
            Element = element;
            Graphics = graphics;
        }

        public UIElement Element { get; private set; }

        public Graphics Graphics { get; private set; }
    }

    /// <summary>Lets code take over drawing of chosen elements.</summary>
    public interface IUIElementDrawFilter
    {
        DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams);

        /// <summary>Returns true when the filter drew the element itself.</summary>
        bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams);
    }

    /// <summary>A tooltip over a WinForms ToolTip, shown after InitialDelay.</summary>
    public class ToolTip : IDisposable
    {
        private readonly Control m_owner;
        private readonly System.Windows.Forms.ToolTip m_tip = new System.Windows.Forms.ToolTip();
        private readonly Timer m_timer = new Timer();
        private Point m_location;
        private int m_duration;

        public ToolTip(Control owner)
        {
            m_owner = owner;
            m_timer.Tick += delegate { m_timer.Stop(); ShowNow(); };
        }

        public string ToolTipTitle { get; set; }
        public string ToolTipText { get; set; }
        public ToolTipImage ToolTipImage { get; set; }
        public Image CustomToolTipImage { get; set; }
        public int InitialDelay { get; set; }
        public int AutoPopDelay { get; set; }
        public bool DisplayShadow { get; set; }
        public ToolTipDisplayStyle DisplayStyle { get; set; }

        /// <summary>
        /// Shows ToolTipText below exclusionRect (screen coordinates) at the x of location, after
        /// InitialDelay when delayed. A duration of 0 uses AutoPopDelay; 0 there keeps it shown.
        /// The other flags are accepted and not used.
        /// </summary>
        public void Show(Point location, int duration, bool delayed, bool flag1, bool flag2, Rectangle exclusionRect, bool flag3, bool flag4)
        {
            Hide();
            m_location = new Point(location.X, exclusionRect.IsEmpty ? location.Y + 16 : exclusionRect.Bottom + 2);
            m_duration = 0 < duration ? duration : AutoPopDelay;
            if (delayed && 0 < InitialDelay)
            {
                m_timer.Interval = InitialDelay;
                m_timer.Start();
            }
            else
            {
                ShowNow();
            }
        }

        public void Hide()
        {
            m_timer.Stop();
            if (m_owner.IsHandleCreated)
                m_tip.Hide(m_owner);
        }

        private void ShowNow()
        {
            if (string.IsNullOrEmpty(ToolTipText) || !m_owner.IsHandleCreated)
                return;
            m_tip.ToolTipTitle = ToolTipTitle ?? string.Empty;
            Point client = m_owner.PointToClient(m_location);
            if (0 < m_duration)
                m_tip.Show(ToolTipText, m_owner, client, m_duration);
            else
                m_tip.Show(ToolTipText, m_owner, client);
        }

        public void Dispose()
        {
            m_timer.Dispose();
            m_tip.Dispose();
        }
    }

    /// <summary>
    /// The editor of a grid column. It works on the grid's editing control while a cell of the
    /// column is in edit mode.
    /// </summary>
    public class EmbeddableEditorBase
    {
        private readonly DataGridView m_owner;

        internal EmbeddableEditorBase(DataGridView owner)
        {
            m_owner = owner;
        }

        internal Control EditControl => m_owner.IsCurrentCellInEditMode ? m_owner.EditingControl : null;

        public bool IsInEditMode => null != EditControl;

        /// <summary>The text being edited.</summary>
        public object Value
        {
            get { return null != EditControl ? EditControl.Text : null; }
            set
            {
                if (null != EditControl)
                    EditControl.Text = Convert.ToString(value);
            }
        }

        public int SelectionStart
        {
            get { return EditControl is TextBoxBase ? ((TextBoxBase)EditControl).SelectionStart : 0; }
            set
            {
                if (EditControl is TextBoxBase)
                    ((TextBoxBase)EditControl).SelectionStart = value;
            }
        }

        public int TextLength => null != EditControl ? EditControl.Text.Length : 0;
    }

    /// <summary>Text editor of a grid column.</summary>
    public class EditorWithText : EmbeddableEditorBase
    {
        internal EditorWithText(DataGridView owner)
            : base(owner)
        {
        }

        public string CurrentEditText => null != EditControl ? EditControl.Text : null;
    }

    /// <summary>Drop-down editor of a grid column with a value list.</summary>
    public class EditorWithCombo : EditorWithText
    {
        internal EditorWithCombo(DataGridView owner)
            : base(owner)
        {
            TextBox = new EditorTextBox(this);
        }

        /// <summary>The text part of the drop-down.</summary>
        public EditorTextBox TextBox { get; private set; }
    }

    /// <summary>The text part of a drop-down editor.</summary>
    public sealed class EditorTextBox
    {
        private readonly EmbeddableEditorBase m_editor;

        internal EditorTextBox(EmbeddableEditorBase editor)
        {
            m_editor = editor;
        }

        private ComboBox Combo => m_editor.EditControl as ComboBox;

        public string Text
        {
            get { return null != Combo ? Combo.Text : string.Empty; }
            set
            {
                if (null != Combo)
                    Combo.Text = value;
            }
        }

        public int SelectionStart
        {
            get { return null != Combo ? Combo.SelectionStart : 0; }
            set
            {
                if (null != Combo)
                    Combo.SelectionStart = value;
            }
        }

        public int SelectionLength => null != Combo ? Combo.SelectionLength : 0;

        public int TextLength => Text.Length;
    }

    /// <summary>A list of values a column offers in its drop-down.</summary>
    public class ValueList
    {
        public ValueList()
        {
            ValueListItems = new ValueListItemsCollection();
        }

        public ValueListItemsCollection ValueListItems { get; private set; }
    }

    /// <summary>The items of a value list.</summary>
    public class ValueListItemsCollection : Collection<ValueListItem>
    {
        public ValueListItem Add(object dataValue, string displayText)
        {
            ValueListItem item = new ValueListItem(dataValue, displayText);
            Add(item);
            return item;
        }
    }

    /// <summary>A stored value and the text shown for it.</summary>
    public class ValueListItem
    {
        public ValueListItem(object dataValue, string displayText)
        {
            DataValue = dataValue;
            DisplayText = displayText ?? Convert.ToString(dataValue);
        }

        public object DataValue { get; set; }

        public string DisplayText { get; set; }

        public override string ToString() => DisplayText;
    }

    /// <summary>A table of replacement strings for the texts a control shows, keyed by name.</summary>
    public sealed class ResourceCustomizer
    {
        private readonly Dictionary<string, string> m_strings = new Dictionary<string, string>();

        public void SetCustomizedString(string name, string value)
        {
            m_strings[name] = value;
        }

        /// <summary>The customized string, or null when none was set.</summary>
        public string GetCustomizedString(string name)
        {
            string value;
            return m_strings.TryGetValue(name, out value) ? value : null;
        }

        internal string Get(string name, string fallback) => GetCustomizedString(name) ?? fallback;
    }
}

namespace Infragistics.Win.Misc
{
    /// <summary>String table of the misc controls.</summary>
    public static class Resources
    {
        public static readonly Infragistics.Win.ResourceCustomizer Customizer = new Infragistics.Win.ResourceCustomizer();
    }
}

namespace Infragistics.Win.Printing
{
    /// <summary>String table of the print preview.</summary>
    public static class Resources
    {
        public static readonly Infragistics.Win.ResourceCustomizer Customizer = new Infragistics.Win.ResourceCustomizer();
    }
}

namespace Infragistics.Win.UltraWinDock
{
    /// <summary>String table of the dock manager.</summary>
    public static class Resources
    {
        public static readonly Infragistics.Win.ResourceCustomizer Customizer = new Infragistics.Win.ResourceCustomizer();
    }
}

namespace Infragistics.Win.FormattedLinkLabel
{
    /// <summary>Editor of a link (URL) column: a click on a link raises LinkClicked.</summary>
    public class FormattedLinkEditor : Infragistics.Win.EmbeddableEditorBase
    {
        internal FormattedLinkEditor(DataGridView owner)
            : base(owner)
        {
        }

        public event LinkClickedEventHandler LinkClicked;

        /// <summary>Raises LinkClicked; unless a handler cleared OpenLink, the link is opened.</summary>
        internal void OnLinkClicked(LinkClickedEventArgs e)
        {
            if (null != LinkClicked)
                LinkClicked(this, e);
            if (e.OpenLink && !string.IsNullOrEmpty(e.LinkText))
            {
                try
                {
                    System.Diagnostics.Process.Start(e.LinkText);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex, "[ERROR] FormattedLinkEditor");
                }
            }
        }
    }

    /// <summary>Handles FormattedLinkEditor.LinkClicked.</summary>
    public delegate void LinkClickedEventHandler(object sender, LinkClickedEventArgs e);

    /// <summary>A clicked link: Context is the grid cell, LinkText its text.</summary>
    public class LinkClickedEventArgs : EventArgs
    {
        internal LinkClickedEventArgs(object context, string linkText)
        {
            Context = context;
            LinkText = linkText;
            OpenLink = true;
        }

        public object Context { get; private set; }
        public string LinkText { get; private set; }
        public bool AddToVisitedLinks { get; set; }
        public bool OpenLink { get; set; }
    }
}
