/*
 * Lets the user pick a marker color, a fill flag and one of three preset sizes, each exposed as a
 * property that reads or writes its control directly. Callers set the properties, show the dialog,
 * and read them back after an OK result. The size list is data-bound, so the Size property works
 * through the combo box's bound value rather than its text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Controls2;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Properties;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs
{
    public partial class SelectedMzMarkerDialog : Form
    {
        public SelectedMzMarkerDialog()
        {
            InitializeComponent();

            // The color list must be filled before the Color property can select anything.
            m_comboBoxColor.Initialize(ColorComboBoxItem.GetStandardColorItems());

            List<SizeItem> sizeItems = new List<SizeItem>();
            sizeItems.AddRange(new SizeItem[]
            {
                new SizeItem(4, Resources.Label_Small),
                new SizeItem(6, Resources.Label_Medium),
                new SizeItem(8, Resources.Label_Large)
            });
            // With ValueMember set to Size, SelectedValue returns the item's int; for example,
            // choosing the Medium label gives 6.
            m_comboBoxSize.DataSource = sizeItems;
            m_comboBoxSize.DisplayMember = "Label";
            m_comboBoxSize.ValueMember = "Size";
        }

        public Color? Color
        {
            get
            {
                return m_comboBoxColor.SelectedColor;
            }
            set
            {
                if (!value.HasValue)
                {
                    // Index -1 clears the selection, so a null color leaves nothing chosen.
                    m_comboBoxColor.SelectedIndex = -1;
                    return;
                }

                m_comboBoxColor.SetSelectedColor(value.Value);
            }
        }

        public bool Fill
        {
            get
            {
                return m_checkBoxFill.Checked;
            }
            set
            {
                m_checkBoxFill.Checked = value;
            }
        }

        public int? Size
        {
            get
            {
                object size = m_comboBoxSize.SelectedValue;

                // SelectedValue is untyped; anything other than a boxed int, such as null when
                // nothing is selected, yields null.
                if (size is int)
                {
                    return (int)size;
                }

                return null;
            }
            set
            {
                m_comboBoxSize.SelectedValue = value;
            }
        }

        private void ButtonOk_Click(object sender, EventArgs e)
        {
            // On a modal form, setting DialogResult also closes the dialog.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Pairs a size with its localized label; the binding finds both by the property names
        /// given above.
        /// </summary>
        private class SizeItem
        {
            internal SizeItem(int size, string label)
            {
                m_size = size;
                m_label = label;
            }

            public int Size
            {
                get { return m_size; }
            }

            public string Label
            {
                get { return m_label; }
            }

            private int m_size;
            private string m_label;
        }
    }
}
