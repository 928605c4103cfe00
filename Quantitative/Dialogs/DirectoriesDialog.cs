/*
 * Shows a modal picker that is built in code on each call: a folder path box, a list holding the
 * parent entry, the current folder's subfolders and the files of the chosen type, plus OK, Cancel
 * and a type box. One shared fill step relists the current folder after each change of folder or
 * type. Closing with OK collects the selected entries that count as picks (an existing file, or a
 * folder ending in Extension) and keeps the form open while there are none. The picks are joined
 * with semicolons into Directories.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs
{
    /// <summary>
    /// A dialog box that picks folders whose names end with <see cref="Extension"/> (such as
    /// sample or library folders) and files that match <see cref="FileFilter"/>. Other folders are
    /// opened by a double click. The picked paths are in <see cref="Directories"/>, separated by
    /// ";" when several are picked.
    /// </summary>
    public class DirectoriesDialog
    {
        /// <summary>
        /// The list entry for the parent folder; SelectedPath turns it into the parent of the
        /// current folder.
        /// </summary>
        private const string Up = "..";

        /// <summary>
        /// The folder being listed, shared by fill, the event handlers and SelectedPath; it is
        /// reset from InitialDir each time the dialog opens.
        /// </summary>
        private string m_folder;

        /// <summary>The folder name extension, dot included, of the folders to pick.</summary>
        public string Extension { get; set; }

        /// <summary>Filters of the files to pick, as "Description|*.a;*.b|..."; null lists no files.</summary>
        public string FileFilter { get; set; }

        /// <summary>The folder the dialog opens in.</summary>
        public string InitialDir { get; set; }

        /// <summary>
        /// When true, the list allows extended multiple selection, so several paths can end up in
        /// Directories.
        /// </summary>
        public bool AllowMultiSelect { get; set; }

        /// <summary>The picked paths.</summary>
        public string Directories { get; set; }

        /// <summary>
        /// Shows the dialog; true when the user picked at least one path and pressed OK.
        /// </summary>
        public virtual bool ShowDialog(IWin32Window parent)
        {
            using (Form form = new Form())
            {
                // The title is the runtime type's name, so a derived dialog shows its own class
                // name.
                form.Text = GetType().Name;
                form.StartPosition = FormStartPosition.CenterParent;
                form.ShowInTaskbar = false;
                form.MinimizeBox = false;
                form.Size = new System.Drawing.Size(480, 400);

                TextBox folder = new TextBox();
                folder.Name = "Folder";
                folder.Dock = DockStyle.Top;
                ListBox items = new ListBox();
                items.Name = "Items";
                items.Dock = DockStyle.Fill;
                items.IntegralHeight = false;
                items.SelectionMode = AllowMultiSelect ? SelectionMode.MultiExtended : SelectionMode.One;
                ComboBox types = new ComboBox();
                types.Name = "Types";
                types.DropDownStyle = ComboBoxStyle.DropDownList;
                types.Width = 280;
                // Entries come in description and pattern pairs: "Data|*.d;*.x|All|*.*" splits
                // into four strings and lists two types. A lone trailing entry is skipped by the
                // loop bound, and a null filter leaves the box empty and hidden.
                string[] filter = (FileFilter ?? string.Empty).TrimEnd('|').Split('|');
                for (int i = 0; i + 1 < filter.Length; i += 2)
                {
                    types.Items.Add(filter[i]);
                }
                types.Visible = types.Items.Count > 0;
                Button ok = new Button();
                ok.Name = ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                Button cancel = new Button();
                cancel.Name = cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                FlowLayoutPanel buttons = new FlowLayoutPanel();
                buttons.Dock = DockStyle.Bottom;
                buttons.AutoSize = true;
                buttons.FlowDirection = FlowDirection.RightToLeft;
                // The panel flows right to left, so Cancel sits at the right edge, then OK, then
                // the type box.
                buttons.Controls.AddRange(new Control[] { cancel, ok, types });
                // The list is added first so it docks last and fills the space left by the top
                // path box and the bottom panel.
                form.Controls.AddRange(new Control[] { items, folder, buttons });
                form.AcceptButton = ok;
                form.CancelButton = cancel;

                Action fill = delegate
                {
                    items.Items.Clear();
                    // A folder that no longer exists leaves the list empty and the path box
                    // unchanged.
                    if (!Directory.Exists(m_folder))
                    {
                        return;
                    }
                    folder.Text = m_folder;
                    // The parent entry comes first, then subfolders sorted case-insensitively,
                    // then files listed pattern by pattern in the order the patterns are given.
                    items.Items.Add(Up);
                    string[] dirs = Directory.GetDirectories(m_folder);
                    Array.Sort(dirs, StringComparer.OrdinalIgnoreCase);
                    foreach (string dir in dirs)
                    {
                        items.Items.Add(Path.GetFileName(dir));
                    }
                    if (types.SelectedIndex >= 0)
                    {
                        // A type's patterns follow its description, so type 1 reads filter[3].
                        foreach (string pattern in filter[2 * types.SelectedIndex + 1].Split(';'))
                        {
                            foreach (string file in Directory.GetFiles(m_folder, pattern))
                            {
                                items.Items.Add(Path.GetFileName(file));
                            }
                        }
                    }
                };
                // Set before the type index below, because changing that index raises fill, which
                // reads m_folder. The direct fill call covers the case of no types, where the
                // index stays -1 and no event is raised.
                m_folder = Directory.Exists(InitialDir) ? InitialDir : Directory.GetCurrentDirectory();
                types.SelectedIndexChanged += delegate { fill(); };
                types.SelectedIndex = types.Items.Count > 0 ? 0 : -1;
                fill();
                folder.KeyDown += delegate(object sender, KeyEventArgs e)
                {
                    if (e.KeyCode == Keys.Enter && Directory.Exists(folder.Text))
                    {
                        // Only an existing folder is accepted; taking its full form keeps
                        // SelectedPath and the parent entry off relative paths.
                        m_folder = Path.GetFullPath(folder.Text);
                        fill();
                        e.SuppressKeyPress = true;
                    }
                };
                items.DoubleClick += delegate
                {
                    // At a root the parent is null, so a double click on the parent entry there
                    // does nothing.
                    string path = SelectedPath(items.SelectedItem as string);
                    // Plain existing folders are entered; anything else, such as a file or a
                    // folder with the extension, goes through OK, where the closing check below
                    // still decides.
                    if (path != null && Directory.Exists(path) && !IsPicked(path))
                    {
                        m_folder = path;
                        fill();
                    }
                    else if (path != null)
                    {
                        ok.PerformClick();
                    }
                };
                form.FormClosing += delegate(object sender, FormClosingEventArgs e)
                {
                    // Cancel and the window's close box leave Directories as it was.
                    if (form.DialogResult != DialogResult.OK)
                    {
                        return;
                    }
                    List<string> picked = new List<string>();
                    // The parent entry counts too, when the parent folder's own name ends with the
                    // extension.
                    foreach (string name in items.SelectedItems)
                    {
                        string path = SelectedPath(name);
                        if (IsPicked(path))
                        {
                            picked.Add(path);
                        }
                    }
                    // With no picks the form stays open, and Directories is the empty string
                    // meanwhile.
                    e.Cancel = picked.Count == 0;
                    Directories = string.Join(";", picked.ToArray());
                };
                return form.ShowDialog(parent) == DialogResult.OK;
            }
        }

        private string SelectedPath(string name)
        {
            if (name == null)
            {
                return null;
            }
            return name == Up ? Path.GetDirectoryName(m_folder) : Path.Combine(m_folder, name);
        }

        /// <summary>
        /// True for a file, or a folder named with the extension.
        /// </summary>
        private bool IsPicked(string path)
        {
            if (path == null)
            {
                return false;
            }
            // Any existing file passes whatever the chosen type. A folder passes only with a
            // nonempty Extension and a case-insensitive suffix match, so with Extension ".d" the
            // folder Run1.D is a pick.
            return File.Exists(path) || (!string.IsNullOrEmpty(Extension)
                && path.EndsWith(Extension, StringComparison.OrdinalIgnoreCase) && Directory.Exists(path));
        }
    }
}
