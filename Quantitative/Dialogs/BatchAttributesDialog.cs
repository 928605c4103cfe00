using System;
using System.ComponentModel;
using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs {
	/// <summary>
	/// This form is used to display the batch attributes.
	/// </summary>
	public class BatchAttributesDialog : Form {
		/// <summary>
		/// Constructor.
		/// </summary>
		public BatchAttributesDialog() {
			InitializeComponent();
		}
		/// <summary>
		/// This method is used to initialize the property grid.
		/// </summary>
		/// <param name="instrument">The instrument type.</param>
		/// <param name="attrs">The batch attributes.</param>
		public void Initialize( InstrumentType instrument, BatchAttributes attrs ) {
			// The grid is given the wrapper rather than the attributes, so that
			// _AttributesConverter supplies the properties and their instrument-specific captions.
			m_attributes = new _Attributes( instrument, attrs );
			m_propertyGrid.SelectedObject = m_attributes;
		}
		/// <summary>
		/// OK button handler.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonOk_Click( object sender, EventArgs e ) {
			// Only closes the dialog. SetValue on the descriptors does nothing, so nothing is
			// written back to the attributes.
			DialogResult = DialogResult.OK;
		}
		#region Attributes Wrappers
		/// <summary>
		/// Facade for the attributes to be displayed in a filtered view.
		/// </summary>
		[TypeConverter(typeof(_AttributesConverter))]
		class _Attributes {
			/// <summary>
			/// Data member.
			/// </summary>
			InstrumentType m_instrument;
			/// <summary>
			/// Data member.
			/// </summary>
			BatchAttributes m_attrs;
			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="instrument">The instrument type.</param>
			/// <param name="attrs">The attributes.</param>
			internal _Attributes( InstrumentType instrument, BatchAttributes attrs ) {
				// Pairs the attributes with the instrument type, which the descriptors need for
				// the caption lookup.
				m_instrument = instrument;
				m_attrs = attrs;
			}
			/// <summary>
			/// Accessor.
			/// </summary>
			internal BatchAttributes BatchAttributes {
				get { return m_attrs; }
			}
			/// <summary>
			/// Accessor.
			/// </summary>
			internal InstrumentType InstrumentType {
				get { return m_instrument; }
			}
		}
		/// <summary>
		/// Type converter for the property grid.
		/// </summary>
		internal class _AttributesConverter : TypeConverter {
			PropertyDescriptorCollection m_properties;
			/// <summary>
			/// The instrument type m_properties were built for.
			/// </summary>
			InstrumentType m_instrument;
			/// <summary>
			/// Constructor.
			/// </summary>
			public _AttributesConverter() {
			}
			/// <summary>
			/// GetPropertiesSupported override.
			/// </summary>
			/// <param name="context">Context.</param>
			/// <returns>True.</returns>
			public override bool GetPropertiesSupported( System.ComponentModel.ITypeDescriptorContext context ) {
				// We want to support this "own" properties.
				return true;
			}
			/// <summary>
			/// Method called when PropertyGrid populates its list.
			/// </summary>
			/// <param name="context">Transient context against which to get properties.</param>
			/// <param name="value">The object whose properties are sought.</param>
			/// <param name="attributes">The attributes.</param>
			/// <returns>A filtered collection of properties.</returns>
			public override PropertyDescriptorCollection GetProperties( ITypeDescriptorContext context, Object value, Attribute[] attributes ) {
				// Built from the instrument type of the value passed in, and returned for later
				// calls on this converter instance with the same instrument type. The attributes
				// filter is not applied.
				// Throws InvalidCastException if the value is not an _Attributes.
				_Attributes attrs = (_Attributes)value;
				if ( null == m_properties || m_instrument != attrs.InstrumentType ) {
					m_properties = new PropertyDescriptorCollection( new PropertyDescriptor[0] );
					// Properties come from BatchAttributes itself, since the wrapper exposes none
					// of them publicly.
					PropertyDescriptorCollection props = TypeDescriptor.GetProperties( typeof( BatchAttributes ) );
					m_instrument = attrs.InstrumentType;
					foreach ( PropertyDescriptor property in props ) {
						m_properties.Add( new _BatchPropertyDescriptor( attrs.InstrumentType, property ) );
					}
				}
				return m_properties;
			}
		}
		/// <summary>
		/// Property descriptor wrapper class.
		/// </summary>
		private class _BatchPropertyDescriptor : PropertyDescriptor {
			/// <summary>
			/// Data member.
			/// </summary>
			InstrumentType m_instrument;
			/// <summary>
			/// Data member.
			/// </summary>
			PropertyDescriptor m_descriptor;
			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="instrument">The instrument type.</param>
			/// <param name="descriptor">The wrapped descriptor.</param>
			internal _BatchPropertyDescriptor( InstrumentType instrument, PropertyDescriptor descriptor )
				: base( descriptor ) {
				// base(descriptor) copies the wrapped descriptor's name and attributes. The
				// descriptor is also kept for value reads and the caption lookup.
				m_instrument = instrument;
				m_descriptor = descriptor;
			}
			/// <summary>
			/// DisplayName override.  Show the descriptive column caption.
			/// </summary>
			public override string DisplayName {
				get {
					// Caption comes from the "Globals" column table for this instrument, in place
					// of the raw property name.
					return MethodTableConfiguration.GetColumnCaption( "Globals", m_descriptor.Name, m_instrument );
				}
			}
			/// <summary>
			/// CanResetValue override.  Always return <c>false</c>.
			/// <param name="component">The component of interest.</param>
			/// <returns>False.</returns>
			/// </summary>
			public override bool CanResetValue( object component ) {
				// With false here the grid offers no reset for any property.
				return false;
			}
			/// <summary>
			/// ComponentType override.  Show the wrapper type.
			/// </summary>
			public override Type ComponentType {
				// Matches the object actually placed in the grid; GetValue then unwraps it.
				get { return typeof( _Attributes ); }
			}
			/// <summary>
			/// GetValue override.  Return the property value.
			/// <param name="component">The component of interest.</param>
			/// <returns>The property value.</returns>
			/// </summary>
			public override object GetValue( object component ) {
				_Attributes attrs = (_Attributes)component;
				// Reads from the wrapped BatchAttributes, because the wrapper has no such
				// property.
				return m_descriptor.GetValue( attrs.BatchAttributes );
			}
			/// <summary>
			/// Isreadonly override.  Always return <c>false</c>.
			/// </summary>
			public override bool IsReadOnly {
				get { return false; }
			}
			/// <summary>
			/// PropertyType override.  Show the wrapped type.
			/// </summary>
			public override Type PropertyType {
				get { return m_descriptor.PropertyType; }
			}
			/// <summary>
			/// ResetValue override. Do nothing.
			/// <param name="component">The component of interest.</param>
			/// </summary>
			public override void ResetValue( object component ) {
			}
			/// <summary>
			/// SetValue override.  Do nothing.
			/// </summary>
			/// <param name="component">The component of interest.</param>
			/// <param name="value">The update value.</param>
			public override void SetValue( object component, object value ) {
			}
			/// <summary>
			/// ShouldSerializeValue override.  Always return <c>false</c>
			/// </summary>
			/// <param name="component">The component of interest.</param>
			/// <returns>False.</returns>
			public override bool ShouldSerializeValue( object component ) {
				// False means the grid never shows a value in bold as changed from its default.
				return false;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( BatchAttributesDialog ) );
			this.m_propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.m_buttonOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_propertyGrid
			// 
			resources.ApplyResources( this.m_propertyGrid, "m_propertyGrid" );
			this.m_propertyGrid.CommandsVisibleIfAvailable = false;
			this.m_propertyGrid.Name = "m_propertyGrid";
			this.m_propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
			this.m_propertyGrid.ToolbarVisible = false;
			// 
			// m_buttonOk
			// 
			resources.ApplyResources( this.m_buttonOk, "m_buttonOk" );
			this.m_buttonOk.Name = "m_buttonOk";
			this.m_buttonOk.UseVisualStyleBackColor = true;
			this.m_buttonOk.Click += new System.EventHandler( this.ButtonOk_Click );
			// 
			// BatchAttributesDialog
			// 
			this.AcceptButton = this.m_buttonOk;
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.m_buttonOk );
			this.Controls.Add( this.m_propertyGrid );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BatchAttributesDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout( false );
		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PropertyGrid m_propertyGrid;
		private System.Windows.Forms.Button m_buttonOk;
        /// <summary>
        /// Data member.
        /// </summary>
        BatchAttributesDialog._Attributes m_attributes;
	}
}
