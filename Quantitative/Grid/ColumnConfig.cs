/*
 * Holds one column's caption and hidden flag, filled from the grid configuration by SetDefault or
 * copied from another ColumnConfig; BandConfig keeps one per column name.
 */
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Grid
{
	public class ColumnConfig
	{
		private string _name;
		private bool _hidden;
		private string _caption;
		
		public ColumnConfig(string name)
		{
			this._name = name;
		}
		
		~ColumnConfig()
		{
		}

		public string Name
		{
			get { return _name; }
		}

		public bool Hidden
		{
			get { return _hidden; }
		}
		
		public string Caption
		{
			get { return _caption; }
			set { _caption = value; }
		}

		/// <summary>
		/// Copies the caption and hidden flag but keeps this instance's own name.
		/// </summary>
		public void CopyFrom(ColumnConfig config)
		{
			this._hidden  = config._hidden;
			this._caption = config._caption;
		}

		public void SetDefault(string sectionName, string bandName, InstrumentType instrumentType)
		{
			_hidden  = GridConfiguration.IsColumnHidden(bandName, _name, instrumentType);
			_caption = GridConfiguration.GetColumnCaption(sectionName, bandName, _name, instrumentType);
		}
	}
}
