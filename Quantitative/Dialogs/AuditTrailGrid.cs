using System.Data;
using System.Diagnostics;//Trace
using System.Windows.Forms;
using System.Xml.Serialization;

using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Grid;

using Infragistics.Win;//HeaderStyle, HeaderClickAction
using Infragistics.Win.UltraWinGrid;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs
{
	/// <summary>
	/// Audit trail grid where only the comment of entries from the current session can be edited.
	/// </summary>
	public class AuditTrailGrid : Agilent.MassSpectrometry.DataAnalysis.Quantitative.Grid.GridControlBase
  {
    /// <summary>
    /// Creates a new instance of AuditTrailGrid.
    /// </summary>
		public AuditTrailGrid() : base()
    {
      // Look and feel used for all grids and charts
      SetDefaultBehavior();
    }

    #region UI behavior
    protected override bool IsEditable(UltraGridCell cell)
    {
      if (null == cell)
        return false;

      // Enable comments for entries of the current session
      if ("Comment" == cell.Column.PropertyDescriptor.Name)
      {
        if (cell.Row.ListObject is DataRowView rowView)
          if (rowView.Row is Compliance.AuditTrailDataSet.EntryRow rowEntry)
            if (rowEntry.InSession == true)
              return true;
      }

      // Override base class editing behavior, cells not editable
      return false;
    }
    #endregion
	}
}
