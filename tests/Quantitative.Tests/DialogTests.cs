/*
 * Shows the program's dialogs and drives them through FormDriver: it sets their private controls,
 * clicks their buttons and answers nested modal dialogs with timer callbacks armed before the
 * blocking call. Each test then checks what the dialog returns or what it wrote into the objects
 * it was given. The compliance tests go through the configured compliance service and its
 * user-validation dialog. One test runs the main form's batch open on a temporary copy of the
 * example batch with auditing turned on. Helpers answer that validation dialog and pick entries in
 * Mono's folder and library pickers.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Agilent.MassSpectrometry.Compliance;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Controls2;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Compliance;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;
using QuantExample;
using Xunit;

namespace Quantitative.Tests
{
    /// <summary>
    /// This collection is shared with the other form-showing test classes, so xUnit runs them one
    /// after another. Their timers and Application.OpenForms would otherwise interfere with each
    /// other.
    /// </summary>
    [Collection("Forms")]
    public class DialogTests
    {
        [Fact]
        public void SelectDataRows_ReturnsTheRowsPickedByCondition()
        {
            DataTable table = new DataTable("Sample");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Level", typeof(double));
            table.Rows.Add("Cal 1", 1.0);
            table.Rows.Add("Cal 2", 5.0);
            table.Rows.Add("Cal 3", 10.0);
            using (SelectDataRowsDialog dialog = new SelectDataRowsDialog())
            {
                dialog.SetDataView(table.DefaultView);
                dialog.AddColumn("Name", "Sample");
                dialog.AddColumn("Level", "Level", "F1");
                dialog.MultiSelect = true;
                dialog.Show();
                // The condition picks Cal 2 (5.0) and Cal 3 (10.0) but not Cal 1 (1.0).
                dialog.SelectRows("Level > 2", true);
                FormDriver.Click(dialog, "m_buttonOk");
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                string[] names = System.Array.ConvertAll(dialog.GetSelectedRows(), r => (string)r["Name"]);
                // The names are sorted, so the test does not depend on the order in which
                // GetSelectedRows returns them.
                System.Array.Sort(names);
                Assert.Equal(new[] { "Cal 2", "Cal 3" }, names);
            }
        }

        [Fact]
        public void SelectedMzMarker_ReturnsChosenColourFillAndSize()
        {
            using (SelectedMzMarkerDialog dialog = new SelectedMzMarkerDialog())
            {
                dialog.Show();
                ColorComboBox colors = FormDriver.Get<ColorComboBox>(dialog, "m_comboBoxColor");
                colors.SetSelectedColor(Color.Red);
                FormDriver.Get<CheckBox>(dialog, "m_checkBoxFill").Checked = true;
                // The third entry of the size list gives a marker size of 8.
                FormDriver.Get<ComboBox>(dialog, "m_comboBoxSize").SelectedIndex = 2;
                FormDriver.Click(dialog, "m_buttonOk");
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                // The colours are compared as ARGB values, because Color equality also compares
                // the colour's name, not just its value.
                Assert.Equal(Color.Red.ToArgb(), dialog.Color.Value.ToArgb());
                Assert.True(dialog.Fill);
                Assert.Equal(8, dialog.Size);
            }
        }
    
        [Fact]
        public void ValidateUserReason_AcceptsConfiguredUserAndGivesUpAfterThreeWrongPasswords()
        {
            // The service the start configures (App.config), with the start's users.xml.
            LocalCompliance compliance = (LocalCompliance)ComplianceFactory.Instance;
            // A right password here is the user name itself, so no error box is expected.
            PreCommand("analyst");
            Assert.Equal("analyst", compliance.User);

            // After the third wrong password the dialog closes with OK, but the command is cancelled.
            Assert.Throws<ApplicationCommandCancelledException>(() => PreCommand("bad1", "bad2", "bad3"));
            // The cancelled attempt leaves the validation marked as executed and clears the
            // current user.
            Assert.True(compliance.UserValidationExecuted);
            Assert.Null(compliance.User);

            // A later successful validation sets the user again and resets the executed flag.
            PreCommand("analyst");
            Assert.False(compliance.UserValidationExecuted);
            Assert.Equal("analyst", compliance.User);
        }

        [Fact]
        public void CancelledUserValidation_OfAnAuditedOpen_IsShownAsACancellation()
        {
            // The test works on a copy so the shared example batch stays unaudited for the other
            // tests.
            string folder = TestUtil.NewTempDir();
            string batch = File.ReadAllText(Path.Combine(DataAccessTests.ExampleBatchFolder, "Example.batch.xml"));
            // Only the audit trail attribute is switched on; the rest of the batch file stays as
            // it is.
            File.WriteAllText(Path.Combine(folder, "Example.batch.xml"), batch.Replace("AuditTrail=\"false\"", "AuditTrail=\"true\""));
            using (MainForm form = new MainForm())
            {
                form.Show();
                // The open's progress dialog comes first, then the user validation over it, then the message.
                string message = null;
                // The variable is declared first so that the lambda can refer to itself and re-arm
                // for each dialog in the chain.
                Action<Form> answer = null;
                answer = dialog =>
                {
                    // The message box is matched by its type name, and its text is read from a
                    // private field. Closing it ends the chain.
                    if (dialog.GetType().Name == "MessageBoxForm")
                    {
                        message = FormDriver.Get<string>(dialog, "msgbox_text");
                        dialog.Close();
                        return;
                    }
                    // Only the validation dialog is cancelled. Any other modal dialog, such as the
                    // open's progress dialog, is left to run.
                    if (dialog is ValidateUserReasonDialog)
                    {
                        FormDriver.Click(dialog, "m_buttonCancel");
                    }
                    // This re-arms the handler so the next dialog shown over this one is answered
                    // too.
                    FormDriver.OnNextDialog(answer);
                };
                FormDriver.OnNextDialog(answer);
                form.Run(() => OpenBatchHelper.Do(form.UIState, folder, "Example.batch.xml"));
                // The message carries the command's reason text, and the cancelled open leaves no
                // batch loaded.
                Assert.Equal("Opened Existing Batch", message);
                Assert.False(form.UIState.HasBatch);
            }
        }

        /// <summary>The start's pre-command of an audited command, answered with user analyst and the passwords in turn.</summary>
        private static void PreCommand(params string[] passwords)
        {
            // The handler must be armed before PerformPreCommand, because that call blocks in the
            // modal validation dialog.
            FormDriver.OnNextDialog(dialog =>
            {
                FormDriver.Get<TextBox>(dialog, "m_textBoxUser").Text = "analyst";
                foreach (string password in passwords)
                {
                    FormDriver.Get<TextBox>(dialog, "m_textBoxPassword").Text = password;
                    // Each wrong password shows an error box over the dialog, so a closer is armed
                    // for it before the click.
                    if (password != "analyst")
                    {
                        FormDriver.OnNextDialog(box => box.Close());
                    }
                    FormDriver.Click(dialog, "m_buttonOk");
                }
            });
            // This is the pre-command for the batch-open command, with the reason text that the
            // audited-open test expects back as its message.
            ComplianceHost.PerformPreCommand(null, "CmdOpenBatchTable", "Opened Existing Batch");
        }
    
        [Fact]
        public void UnknownsParameters_EditResetAndDefaultTheGivenObjects()
        {
            ComponentPerceptionParams deconvolution = new ComponentPerceptionParams(SeparationTechnique.Liquid);
            LibrarySearchParams search = new LibrarySearchParams();
            search.MaxHitCount = 3;
            search.RTMatchFactorType = RTMatchFactorType.Gaussian;
            search.RTRange = 0.05;
            using (UnknownsAnalysisParametersDialog dialog = new UnknownsAnalysisParametersDialog())
            {
                dialog.ComponentPerceptionParams = deconvolution;
                dialog.LibrarySearchParams = search;
                dialog.Show();
                // With a Gaussian RT match and an RT range of 0.05, the standard deviation box
                // shows 3.
                Assert.Equal("3", FormDriver.Get<TextBox>(dialog, "m_tbLibraryStandardDeviation").Text);
                FormDriver.Get<TextBox>(dialog, "m_tbMaxHitCount").Text = "7";
                // The comma-separated m/z list is parsed into the doubles 73 and 147.
                FormDriver.Get<TextBox>(dialog, "m_tbExcludedMz").Text = "73,147";
                FormDriver.Click(dialog, "m_buttonOk");
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                Assert.Equal(7, search.MaxHitCount);
                Assert.Equal(new[] { 73.0, 147.0 }, deconvolution.ExcludedMZs);

                // This button restores the values the objects held when they were handed to the
                // dialog: 3 hits and no excluded m/z.
                FormDriver.Click(dialog, "m_buttonRest");
                Assert.Equal(3, search.MaxHitCount);
                Assert.Null(deconvolution.ExcludedMZs);

                // Defaults overwrite both objects (10 hits, no RT match factor, AMU units) and
                // also refresh the text box.
                FormDriver.Click(dialog, "m_buttonDefault");
                Assert.Equal(10, search.MaxHitCount);
                Assert.Equal(RTMatchFactorType.None, search.RTMatchFactorType);
                Assert.Equal(MzDeltaUnits.AMU, deconvolution.MzDeltaUnits);
                Assert.Equal("10", FormDriver.Get<TextBox>(dialog, "m_tbMaxHitCount").Text);
            }
        }
    
        [Fact]
        public void UnknownsParameters_RefusesValuesOutsideTheirBounds()
        {
            LibrarySearchParams search = new LibrarySearchParams();
            CompoundIdentificationParams identification = new CompoundIdentificationParams();
            using (UnknownsAnalysisParametersDialog dialog = new UnknownsAnalysisParametersDialog())
            {
                dialog.LibrarySearchParams = search;
                dialog.CompoundIdentificationParams = identification;
                dialog.Show();
                int shown = 0;
                // Each entry is a text box and an out-of-range value for it: a minimum match score
                // of 150 and zero compounds per component.
                foreach (string[] entry in new[] { new[] { "m_tbLibraryMinMatchScore", "150" }, new[] { "m_tbMaxCompoundsPerComponent", "0" } })
                {
                    TextBox box = FormDriver.Get<TextBox>(dialog, entry[0]);
                    string old = box.Text;
                    box.Text = entry[1];
                    // Each refusal shows one message box. It is counted and closed so that the
                    // click returns.
                    FormDriver.OnNextDialog(message => { shown++; message.Close(); });
                    FormDriver.Click(dialog, "m_buttonOk");
                    Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
                    // The old text is restored, so the next entry's refusal comes from its own
                    // value alone.
                    box.Text = old;
                }
                Assert.Equal(2, shown);
                // Neither refused value reached the objects, which keep their initial 50 and 1.
                Assert.Equal(50, search.MinMatchScore);
                Assert.Equal(1, identification.MaxCompoundsPerComponent);
            }
        }

        [Fact]
        public void BatchAttributes_ShowsTheValuesOfTheBatch()
        {
            BatchAttributes attributes = new BatchAttributes();
            attributes.AnalystName = "Ann";
            attributes.AuditTrail = true;
            using (BatchAttributesDialog dialog = new BatchAttributesDialog())
            {
                dialog.Initialize(InstrumentType.GCMS, attributes);
                dialog.Show();
                // The test climbs from the selected item to the root, so every property can be
                // looked up by name.
                GridItem item = FormDriver.Get<PropertyGrid>(dialog, "m_propertyGrid").SelectedGridItem;
                while (item.Parent != null)
                {
                    item = item.Parent;
                }
                Assert.Equal("Ann", item.GridItems["AnalystName"].Value);
                Assert.Equal(true, item.GridItems["AuditTrail"].Value);
            }
        }
    
        [Fact]
        public void SystemInfo_ListsTheLoadedAssembliesAndExportsThem()
        {
            using (SystemInfoDialog dialog = new SystemInfoDialog())
            {
                // ShowSystemInfo shows the dialog in a domain of its own; here it is shown in this one.
                object loader = Activator.CreateInstance(typeof(SystemInfoDialog).Assembly.GetType(
                    "Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs.SystemInfoLoader"),
                    BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { dialog }, null);
                typeof(SystemInfoDialog).GetProperty("Loader", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dialog, loader, null);
                dialog.Show();
                string file = Path.Combine(TestUtil.NewTempDir(), "system.txt");
                // The save dialog is answered before Export is clicked, because Export blocks in
                // that modal dialog.
                FormDriver.OnNextFileDialog(file);
                FormDriver.Click(dialog, "m_buttonExport");
                string[] lines = File.ReadAllLines(file);
                Assert.StartsWith("Name\tFile Version\t", lines[0]);
                // The header has one tab-separated field per grid column.
                Assert.Equal(FormDriver.Get<DataGridView>(dialog, "m_gridView").Columns.Count, lines[0].Split('\t').Length);
                // The Quantitative assembly appears as a row with its own version.
                Assert.Contains(lines, line => line.StartsWith("Quantitative\t" + typeof(SystemInfoDialog).Assembly.GetName().Version + "\t"));
            }
        }
    
        [Fact]
        public void ExportFileDialog_ReturnsThePathChosen()
        {
            using (Form owner = new Form())
            using (ExportFileDialog dialog = new ExportFileDialog())
            {
                // The owner is shown first so the file dialog has a visible parent.
                owner.Show();
                string file = Path.Combine(TestUtil.NewTempDir(), "results.csv");
                dialog.Title = "Export";
                dialog.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*|";
                dialog.FilterIndex = 1;
                FormDriver.OnNextFileDialog(file);
                Assert.True(dialog.ShowDialog(owner));
                Assert.Equal(file, dialog.FileName);
                // The filter index stays at 1, because no file type is passed to OnNextFileDialog,
                // so the type box is left alone.
                Assert.Equal(1, dialog.FilterIndex);
            }
        }
    
        [Fact]
        public void SampleFolderAndLibraryPickers_ReturnThePickedPaths()
        {
            string folder = DataAccessTests.ExampleBatchFolder;
            using (Form owner = new Form())
            {
                owner.Show();
                SampleDirectoriesDialog samples = new SampleDirectoriesDialog();
                samples.InitialDir = folder;
                samples.AllowMultiSelect = true;
                FormDriver.OnNextDialog(dialog => Pick(dialog, "Cal_L1.d", "Cal_L2.d"));
                Assert.True(samples.ShowDialog(owner));
                // Picked folders come back as full paths joined with ';'.
                Assert.Equal(Path.Combine(folder, "Cal_L1.d") + ";" + Path.Combine(folder, "Cal_L2.d"), samples.Directories);

                LibraryDialog library = new LibraryDialog();
                library.InitialDir = folder;
                FormDriver.OnNextDialog(dialog => Pick(dialog, "Example.mslibrary"));
                Assert.True(library.ShowDialog(owner));
                Assert.Equal(Path.Combine(folder, "Example.mslibrary"), library.Directories);
                // Picking a library also records its path as the last library path.
                Assert.Equal(library.Directories, UIConfiguration.LastLibraryPath);
            }
        }

        /// <summary>
        /// This selects the named entries in the picker's "Items" list and presses its "OK" button.
        /// A name not in the list gives index −1, which SetSelected rejects. Find throws when no
        /// control has the name.
        /// </summary>
        private static void Pick(Form dialog, params string[] names)
        {
            ListBox items = FormDriver.Find<ListBox>(dialog, "Items");
            foreach (string name in names)
            {
                items.SetSelected(items.FindStringExact(name), true);
            }
            FormDriver.Find<Button>(dialog, "OK").PerformClick();
        }
    }
}
