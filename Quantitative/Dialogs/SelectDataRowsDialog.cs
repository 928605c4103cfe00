using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs {
	/// <summary>
	/// This dialog box is used to select data rows.
	/// </summary>
	public class SelectDataRowsDialog : Form {
		/// <summary>
		/// Constructor.
		/// </summary>
		public SelectDataRowsDialog() {
			InitializeComponent();
		}
		/// <summary>
		/// Prompt for the list.
		/// </summary>
		public string LabelText {
			get { return m_label.Text; }
			set { m_label.Text = value; }
		}
		/// <summary>
		/// Value indicating whether multiple rows can be selected.
		/// </summary>
		public bool MultiSelect {
			get { return m_gridView.MultiSelect; }
			set {
				m_gridView.MultiSelect = value;
				// Select All is enabled only in multi-select mode, so the buttons must be
				// refreshed whenever the mode changes.
				SetButtons();
			}
		}
		/// <summary>
		/// Gets a reference to the OK button.
		/// </summary>
		protected Button OkButton {
			get { return m_buttonOk; }
		}
		/// <summary>
		/// Gets the selected data rows.
		/// </summary>
		/// <remarks>
		/// The returned rows do not retain selection order.
		/// </remarks>
		/// <returns>An array of data rows.</returns>
		public DataRow[] GetSelectedRows() {
			// Grid rows not bound to a DataRowView are skipped. With no selection the result is an
			// empty array.
			List<DataRow> rows = new List<DataRow>();
			foreach ( DataGridViewRow item in m_gridView.SelectedRows ) {
				DataRowView view = item.DataBoundItem as DataRowView;
				DataRow row = ( null != view ) ? view.Row : null;
				if ( null != row ) {
					rows.Add( row );
				}
			}
			return rows.ToArray();
		}
		/// <summary>
		/// This property indicates the data source to populate the grid.
		/// </summary>
		public DataView DataView {
			get {
				return m_gridView.DataSource as DataView;
			}
		}
		/// <summary>
		/// Sets the data source to populate the grid.
		/// </summary>
		/// <remarks>The data view must be set before showing the dialog.</remarks>
		public void SetDataView( DataView view ) {
			m_gridView.DataSource = view;
		}
		/// <summary>
		/// Selects the rows that match the condition.
		/// </summary>
		/// <param name="condition">The selection filter, i.e. the "Filter" string
		/// as specified for <see cref="DataTable.Select(String)"/>.</param>
		/// <param name="clearSelection"><c>true</c> to clear the prior selection.</param>
		public void SelectRows( string condition, bool clearSelection ) {
			if ( clearSelection ) {
				m_gridView.ClearSelection();
			}
			DataView view = m_gridView.DataSource as DataView;
			if ( null == view ) {
				return;
			}
			// The condition runs against the whole table, not the view's filter. Rows outside the
			// view can match, but they have no grid row, so they are never selected.
			DataRow[] rowItems = view.Table.Select( condition );
			// Table.Select returns each row once, so Add never meets a duplicate key. The
			// dictionary gives a constant-time lookup for each grid row.
			Dictionary<DataRow, bool> selectRows = new Dictionary<DataRow, bool>();
			foreach ( DataRow rowItem in rowItems ) {
				selectRows.Add( rowItem, true );
			}
			// Stays -1 when nothing matched. Otherwise it holds the grid index of the first match,
			// which drives the scroll below.
			int iSelectedRow = -1;
			for ( int index = 0; index < m_gridView.Rows.Count; ++index ) {
				DataGridViewRow gridRow = m_gridView.Rows[index];
				DataRowView rowView = gridRow.DataBoundItem as DataRowView;
				DataRow gridRowItem = ( null != rowView ) ? rowView.Row : null;
				if ( null != gridRowItem && selectRows.ContainsKey( gridRowItem ) ) {
					gridRow.Selected = true;
					if ( -1 == iSelectedRow ) {
						iSelectedRow = index;
					}
				}
			}
			if ( 0 > iSelectedRow ) {
				return;
			}
			// Scrolls only when the first match lies below the visible rows, so that it becomes the
			// last visible row. With first displayed row 10, 15 rows visible and a match at 40, the
			// new first row is 40 - 15 + 1 = 26.
			if ( iSelectedRow >= ( m_gridView.FirstDisplayedScrollingRowIndex + m_gridView.DisplayedRowCount( false ) ) ) {
				int iFirstDisplayed = iSelectedRow - m_gridView.DisplayedRowCount( false ) + 1;
				// Keeps the index from going negative when the match is near the top.
				if ( 0 > iFirstDisplayed ) {
					iFirstDisplayed = 0;
				}
				m_gridView.FirstDisplayedScrollingRowIndex = iFirstDisplayed;
			}
		}
		/// <summary>
		/// This method initializes the grid column collection.
		/// </summary>
		protected virtual void InitColumns() {
		}
		/// <summary>
		/// This method clears the columns.
		/// </summary>
		public void ClearColumns() {
			m_gridView.Columns.Clear();
		}
		/// <summary>
		/// This method adds a column.
		/// </summary>
		/// <param name="property">The name of the data binding property.</param>
		/// <param name="caption">The column caption.</param>
		public void AddColumn( string property, string caption ) {
			AddColumn( property, caption, null );
		}
		/// <summary>
		/// This method adds a column.
		/// </summary>
		/// <param name="property">The name of the data binding property.</param>
		/// <param name="caption">The column caption.</param>
		/// <param name="format">The format specifier, such as "{0:F2}".</param>
		public void AddColumn( string property, string caption, string format ) {
			Type type = typeof( string );
			DataView view = DataView;
			// With no bound view, or a name that is not a table column, the type stays string. Add
			// columns after SetDataView to get check boxes and right alignment.
			if ( null != view && view.Table.Columns.Contains( property ) ) {
				type = view.Table.Columns[property].DataType;
			}
			DataGridViewColumn column = null;
			if ( typeof( bool ) == type ) {
				column = new DataGridViewCheckBoxColumn();
			} else {
				column = new DataGridViewTextBoxColumn();
				// Only these four numeric types are right aligned. Others, such as decimal or
				// long, keep the default alignment.
				if ( ( typeof( double ) == type ) || ( typeof( float ) == type ) ||
					( typeof( short ) == type ) || ( typeof( int ) == type ) ) {
					if ( null == column.DefaultCellStyle ) {
						column.DefaultCellStyle = new DataGridViewCellStyle();
					}
					column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				}
			}
			if ( null != format ) {
				if ( null == column.DefaultCellStyle ) {
					column.DefaultCellStyle = new DataGridViewCellStyle();
				}
				column.DefaultCellStyle.Format = format;
			}
			column.DataPropertyName = property;
			column.HeaderText = caption;
			m_gridView.Columns.Add( column );
		}
		/// <summary>
		/// This method sets the buttons.
		/// </summary>
		protected virtual void SetButtons() {
			m_buttonSelectAll.Enabled = m_gridView.MultiSelect;
			// OK needs at least one selected row.
			m_buttonOk.Enabled = ( 0 < m_gridView.SelectedRows.Count );
		}
		/// <summary>
		/// OnLoad handler.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnLoad( EventArgs e ) {
			base.OnLoad( e );
			// Columns are added before resizing so the resize covers them. The buttons are set
			// last so they reflect the loaded grid.
			InitColumns();
			m_gridView.AutoResizeColumns();
			SetButtons();
		}
		/// <summary>
		/// This method handles the OK action.
		/// </summary>
		/// <remarks>
		/// The default implementation returns <c>true</c>.
		/// Return <c>false</c> to keep the dialog open.
		/// </remarks>
		protected virtual bool OnOk() {
			return true;
		}
		#region Event Handlers
		private void OnButtonOkClick( object sender, EventArgs e ) {
			// A false result from OnOk leaves DialogResult unset, so the dialog stays open.
			if ( OnOk() ) {
				DialogResult = DialogResult.OK;
			}
		}
		private void OnGridViewSelectionChanged( object sender, EventArgs e ) {
			SetButtons();
		}
		private void OnButtonSelectAllClick( object sender, EventArgs e ) {
			m_gridView.SelectAll();
		}
		private void OnGridViewCellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e) {
			// Double-click bypasses the OK button's Enabled state, so the selection is checked
			// here.
			if ( ( 0 < m_gridView.SelectedRows.Count ) && OnOk() ) {
				DialogResult = DialogResult.OK;
			}
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Initializes the controls of the dialog.
		/// </summary>
		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager( typeof( SelectDataRowsDialog ) );
			this.m_gridView = new DataGridView();
			this.m_label = new Label();
			this.m_buttonSelectAll = new Button();
			this.m_buttonCancel = new Button();
			this.m_buttonOk = new Button();
			this.m_panelGrid = new Panel();
			( (ISupportInitialize)( this.m_gridView ) ).BeginInit();
			this.m_panelGrid.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_gridView
			// 
			this.m_gridView.AllowUserToAddRows = false;
			this.m_gridView.AllowUserToDeleteRows = false;
			this.m_gridView.AllowUserToResizeRows = false;
			resources.ApplyResources( this.m_gridView, "m_gridView" );
			this.m_gridView.Name = "m_gridView";
			this.m_gridView.ReadOnly = true;
			this.m_gridView.RowHeadersVisible = false;
			this.m_gridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.m_gridView.CellMouseDoubleClick += new DataGridViewCellMouseEventHandler( this.OnGridViewCellMouseDoubleClick );
			this.m_gridView.SelectionChanged += new EventHandler( this.OnGridViewSelectionChanged );
			// 
			// m_label
			// 
			resources.ApplyResources( this.m_label, "m_label" );
			this.m_label.Name = "m_label";
			// 
			// m_buttonSelectAll
			// 
			resources.ApplyResources( this.m_buttonSelectAll, "m_buttonSelectAll" );
			this.m_buttonSelectAll.Name = "m_buttonSelectAll";
			this.m_buttonSelectAll.Click += new EventHandler( this.OnButtonSelectAllClick );
			// 
			// m_buttonCancel
			// 
			resources.ApplyResources( this.m_buttonCancel, "m_buttonCancel" );
			this.m_buttonCancel.DialogResult = DialogResult.Cancel;
			this.m_buttonCancel.Name = "m_buttonCancel";
			// 
			// m_buttonOk
			// 
			resources.ApplyResources( this.m_buttonOk, "m_buttonOk" );
			this.m_buttonOk.Name = "m_buttonOk";
			this.m_buttonOk.Click += new EventHandler( this.OnButtonOkClick );
			// 
			// m_panelGrid
			// 
			resources.ApplyResources( this.m_panelGrid, "m_panelGrid" );
			this.m_panelGrid.Controls.Add( this.m_gridView );
			this.m_panelGrid.Name = "m_panelGrid";
			// 
			// SelectDataRowsDialog
			// 
			this.AcceptButton = this.m_buttonOk;
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.m_buttonCancel;
			this.Controls.Add( this.m_panelGrid );
			this.Controls.Add( this.m_buttonOk );
			this.Controls.Add( this.m_buttonCancel );
			this.Controls.Add( this.m_buttonSelectAll );
			this.Controls.Add( this.m_label );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectDataRowsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			( (ISupportInitialize)( this.m_gridView ) ).EndInit();
			this.m_panelGrid.ResumeLayout( false );
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		private IContainer components;
		private Label m_label;
        internal Button m_buttonSelectAll;
        internal Button m_buttonCancel;
        internal Button m_buttonOk;
        private DataGridView m_gridView;
        protected Panel m_panelGrid;
	}
}
