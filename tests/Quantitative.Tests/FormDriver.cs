using System;
using System.Reflection;
using System.Windows.Forms;

namespace Quantitative.Tests
{
    /// <summary>
    /// Drives forms without a person: reads their private controls and answers the next modal
    /// dialog that opens. Test classes that show forms share the collection "Forms", so they do
    /// not run in parallel.
    /// </summary>
    internal static class FormDriver
    {
        public static T Get<T>(object owner, string field)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (info != null)
                {
                    return (T)info.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, field);
        }

        public static void Click(object owner, string field)
        {
            Get<Button>(owner, field).PerformClick();
        }

        /// <summary>The control of the given name anywhere on the form.</summary>
        public static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>The control with the given text anywhere on the form, or null.</summary>
        public static Control FindByText(Control parent, string text)
        {
            foreach (Control control in parent.Controls)
            {
                Control found = control.Text == text ? control : FindByText(control, text);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the action on the next form that is shown modally while the caller waits for it, the
        /// newest where one is shown over another
        /// (looked for by a timer, which ticks in every message loop, nested ones included).
        /// </summary>
        public static void OnNextDialog(Action<Form> action)
        {
            Timer timer = new Timer();
            timer.Interval = 20;
            timer.Tick += delegate
            {
                for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
                {
                    Form form = Application.OpenForms[i];
                    if (form.Modal && form.Visible)
                    {
                        timer.Dispose();
                        action(form);
                        return;
                    }
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Answers the next file dialog (Mono's open and save dialogs) with the given path, and the
        /// given file type (1-based) where there is one.
        /// </summary>
        public static void OnNextFileDialog(string path, int filterIndex = 0)
        {
            OnNextDialog(dialog =>
            {
                foreach (Control control in dialog.Controls)
                {
                    ComboBox box = control as ComboBox;
                    if (box != null && box.GetType() == typeof(ComboBox) && box.DropDownStyle == ComboBoxStyle.DropDownList && filterIndex > 0)
                    {
                        box.SelectedIndex = filterIndex - 1;
                    }
                }
                foreach (Control control in dialog.Controls)
                {
                    ComboBox box = control as ComboBox;
                    if (box != null && box.GetType() == typeof(ComboBox) && box.DropDownStyle == ComboBoxStyle.DropDown)
                    {
                        box.Text = path;
                    }
                }
                foreach (Control control in dialog.Controls)
                {
                    if (control is Button && (control.Text == "Save" || control.Text == "Open"))
                    {
                        ((Button)control).PerformClick();
                    }
                }
            });
        }
    }
}
