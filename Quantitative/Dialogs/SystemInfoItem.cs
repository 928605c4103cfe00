/*
 * Collects version and build details of one module into a read-only record and keeps such records
 * in a bindable, sortable list. The SystemInfoItem constructor reads a FileVersionInfo first and
 * falls back to assembly attributes when no file data is given, capturing each value once.
 * SystemInfoItemCollection extends BindingList with property-based sorting through a nested
 * comparer. It routes ListChanged through an optional ISynchronizeInvoke so that handlers run on
 * the target's thread. It also implements IComponent, so a container can hold it, and Dispose
 * raises its Disposed event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;

using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Properties;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs
{
  #region SystemInfoItem

  /// <summary>
  /// Values are fixed at construction; a null string or bool? generally means neither source
  /// supplied that value, which differs from an empty string or false.
  /// </summary>
  [PermissionSet(SecurityAction.LinkDemand, Name = @"FullTrust"),
  Serializable()]
  public class SystemInfoItem
  {
    #region Constructors

    /// <summary>
    /// Both sources null leaves every field null.
    /// </summary>
    public SystemInfoItem ()
      : this (null, null)
    {
    }

    public SystemInfoItem (FileVersionInfo fileVersionInfo)
      : this (fileVersionInfo, null)
    {
    }

    /// <summary>
    /// For each value both sources can supply, the file data wins whenever fileVersionInfo is
    /// non-null, even if its value is empty; the assembly is read only when fileVersionInfo is
    /// null. Example: from the file C:\bin\Foo.dll the name is "Foo.dll", while from an assembly
    /// named Foo it is "Foo".
    /// </summary>
    public SystemInfoItem (FileVersionInfo fileVersionInfo, Assembly assembly)
    {
      if (null != fileVersionInfo)
        m_name = Path.GetFileName (fileVersionInfo.FileName);
      else if (null != assembly)
        m_name = assembly.GetName ().Name;

      if (null != fileVersionInfo)
        m_fileVersion = fileVersionInfo.FileVersion;
      else if (null != assembly)
        m_fileVersion = assembly.GetName ().Version.ToString ();

      if (null != fileVersionInfo)
        m_productName = fileVersionInfo.ProductName;
      else if (null != assembly)
      {
        // A missing attribute leaves the field null instead of failing.
        AssemblyProductAttribute productAttr = UIUtils.Utilities.GetAssemblyAttribute<AssemblyProductAttribute> (assembly);
        m_productName = (null != productAttr) ? productAttr.Product : null;
      }

      // Product version, language, comments and internal name exist only in file data, so an item
      // built from an assembly alone leaves them null.
      if (null != fileVersionInfo)
        m_productVersion = fileVersionInfo.ProductVersion;

      if (null != fileVersionInfo)
        m_fileDescription = fileVersionInfo.FileDescription;
      else if (null != assembly)
      {
        AssemblyDescriptionAttribute infoAttr = UIUtils.Utilities.GetAssemblyAttribute<AssemblyDescriptionAttribute> (assembly);
        m_fileDescription = (null != infoAttr) ? infoAttr.Description : null;
      }

      if (null != fileVersionInfo)
        m_companyName = fileVersionInfo.CompanyName;
      else if (null != assembly)
      {
        AssemblyCompanyAttribute infoAttr = UIUtils.Utilities.GetAssemblyAttribute<AssemblyCompanyAttribute> (assembly);
        m_companyName = (null != infoAttr) ? infoAttr.Company : null;
      }

      if (null != fileVersionInfo)
        m_location = fileVersionInfo.FileName;
      else if (null != assembly)
        m_location = assembly.Location;

      if (null != fileVersionInfo)
        m_language = fileVersionInfo.Language;

      if (null != fileVersionInfo)
        m_comments = fileVersionInfo.Comments;

      if (null != fileVersionInfo)
        m_internalName = fileVersionInfo.InternalName;

      if (null != fileVersionInfo)
        m_legalCopyright = fileVersionInfo.LegalCopyright;
      else if (null != assembly)
      {
        AssemblyCopyrightAttribute infoAttr = UIUtils.Utilities.GetAssemblyAttribute<AssemblyCopyrightAttribute> (assembly);
        m_legalCopyright = (null != infoAttr) ? infoAttr.Copyright : null;
      }

      if (null != fileVersionInfo)
        m_legalTrademarks = fileVersionInfo.LegalTrademarks;
      else if (null != assembly)
      {
        AssemblyTrademarkAttribute infoAttr = UIUtils.Utilities.GetAssemblyAttribute<AssemblyTrademarkAttribute> (assembly);
        m_legalTrademarks = (null != infoAttr) ? infoAttr.Trademark : null;
      }

      // The build flags stay null without file data, so callers can tell unknown apart from false.
      m_isDebug = (null != fileVersionInfo) ? new Nullable<bool> (fileVersionInfo.IsDebug) : null;
      m_isPatched = (null != fileVersionInfo) ? new Nullable<bool> (fileVersionInfo.IsPatched) : null;
      m_isPrivateBuild = (null != fileVersionInfo) ? new Nullable<bool> (fileVersionInfo.IsPrivateBuild) : null;
      m_isSpecialBuild = (null != fileVersionInfo) ? new Nullable<bool> (fileVersionInfo.IsSpecialBuild) : null;

      m_privateBuild = (null != fileVersionInfo) ? fileVersionInfo.PrivateBuild : null;
      m_specialBuild = (null != fileVersionInfo) ? fileVersionInfo.SpecialBuild : null;

      // Title, configuration, culture, GUID and COM visibility come only from assembly attributes,
      // whatever fileVersionInfo holds.
      AssemblyTitleAttribute assemblyTitleAttribute = (null != assembly) ? UIUtils.Utilities.GetAssemblyAttribute<AssemblyTitleAttribute> (assembly) : null;
      m_assemblyTitle = (null != assemblyTitleAttribute) ? assemblyTitleAttribute.Title : null;

      AssemblyConfigurationAttribute assemblyConfigurationAttribute = (null != assembly) ? UIUtils.Utilities.GetAssemblyAttribute<AssemblyConfigurationAttribute> (assembly) : null;
      m_assemblyConfiguration = (null != assemblyConfigurationAttribute) ? assemblyConfigurationAttribute.Configuration : null;

      AssemblyCultureAttribute assemblyCultureAttribute = (null != assembly) ? UIUtils.Utilities.GetAssemblyAttribute<AssemblyCultureAttribute> (assembly) : null;
      m_assemblyCulture = (null != assemblyCultureAttribute) ? assemblyCultureAttribute.Culture : null;

      GuidAttribute guidAttribute = (null != assembly) ? UIUtils.Utilities.GetAssemblyAttribute<GuidAttribute> (assembly) : null;
      m_guid = (null != guidAttribute) ? guidAttribute.Value : null;

      ComVisibleAttribute comVisibleAttribute = (null != assembly) ? UIUtils.Utilities.GetAssemblyAttribute<ComVisibleAttribute> (assembly) : null;
      m_comVisible = (null != comVisibleAttribute) ? new Nullable<bool> (comVisibleAttribute.Value) : null;
    }

    #endregion // Constructors

    #region PublicProperties

  public string Name
  {
    get { return m_name; }
  }
  public string FileVersion
  {
    get { return m_fileVersion; }
  }
  public string ProductName
  {
    get { return m_productName; }
  }
  public string ProductVersion
  {
    get { return m_productVersion; }
  }
  public string FileDescription
  {
    get { return m_fileDescription; }
  }
  public string CompanyName
  {
    get { return m_companyName; }
  }
  public string Location
  {
    get { return m_location; }
  }
  public string Language
  {
    get { return m_language; }
  }
  public string Comments
  {
    get { return m_comments; }
  }
  public string InternalName
  {
    get { return m_internalName; }
  }
  public string LegalCopyright
  {
    get { return m_legalCopyright; }
  }
  public string LegalTrademarks
  {
    get { return m_legalTrademarks; }
  }
  public Nullable<bool> IsDebug
  {
    get { return m_isDebug; }
  }
  public Nullable<bool> IsPatched
  {
    get { return m_isPatched; }
  }
  public Nullable<bool> IsPrivateBuild
  {
    get { return m_isPrivateBuild; }
  }
  public Nullable<bool> IsSpecialBuild
  {
    get { return m_isSpecialBuild; }
  }
  public string PrivateBuild
  {
    get { return m_privateBuild; }
  }
  public string SpecialBuild
  {
    get { return m_specialBuild; }
  }
  public string AssemblyTitle
  {
    get { return m_assemblyTitle; }
  }
  public string AssemblyConfiguration
  {
    get { return m_assemblyConfiguration; }
  }
  public string AssemblyCulture
  {
    get { return m_assemblyCulture; }
  }
  public string Guid
  {
    get { return m_guid; }
  }
  public Nullable<bool> ComVisible
  {
    get { return m_comVisible; }
  }

    #endregion // PublicProperties

    #region Fields

    private string m_name;
    private string m_fileVersion;
    private string m_productName;
    private string m_productVersion;
    private string m_fileDescription;
    private string m_companyName;
    private string m_location;
    private string m_language;
    private string m_comments;
    private string m_internalName;
    private string m_legalCopyright;
    private string m_legalTrademarks;
    private Nullable <bool> m_isDebug;
    private Nullable <bool> m_isPatched;
    private Nullable <bool> m_isPrivateBuild;
    private Nullable <bool> m_isSpecialBuild;
    private string m_privateBuild;
    private string m_specialBuild;
    private string m_assemblyTitle;
    private string m_assemblyConfiguration;
    private string m_assemblyCulture;
    private string m_guid;
    private Nullable <bool> m_comVisible;

    #endregion // Fields
  }

  #endregion // SystemInfoItem


  #region SystemInfoItemCollection

  /// <summary>
  /// Adds sorting and cross-thread change notification to BindingList, and implements IComponent by
  /// hand so it can be held in a component container.
  /// </summary>
  public sealed class SystemInfoItemCollection :
    BindingList <SystemInfoItem>,
    IComponent
  {
    #region Constructors

    public SystemInfoItemCollection ()
    {
    }

    /// <summary>
    /// Adding itself to the container lets the container manage its lifetime; a null container is
    /// ignored.
    /// </summary>
    public SystemInfoItemCollection (System.ComponentModel.IContainer container)
    {
      if (null != container)
        container.Add (this);
    }
  #endregion // Constructors

  #region Protected Methods to support Sort

  /// <summary>
  /// Orders items by the value one PropertyDescriptor reads from each, and keeps the property and
  /// direction for the sort getters.
  /// </summary>
  private class Comparer : IComparer <SystemInfoItem>
  {
    public Comparer (PropertyDescriptor desc, ListSortDirection dir)
    {
      m_property = desc;
      m_dir = dir;
    }

    public ListSortDirection Direction
    {
      get { return m_dir; }
    }

    public PropertyDescriptor Property
    {
      get { return m_property; }
    }

    #region IComparer Members

    /// <summary>
    /// When ascending, null sorts before any non-null value: both null gives 0, a null x gives -1,
    /// and a null y goes to CompareTo, which for the string and bool values here returns 1.
    /// Non-null values must implement IComparable. Descending negates the result, so nulls move to
    /// the end.
    /// </summary>
    int IComparer <SystemInfoItem>.Compare (SystemInfoItem x, SystemInfoItem y)
    {
      object xValue = m_property.GetValue (x);
      object yValue = m_property.GetValue (y);
      int retVal = 0;
      if (null == xValue)
      {
        if (null != yValue)
          retVal = -1;
      }
      else
      {
        System.IComparable comparable = xValue as System.IComparable;
        retVal = comparable.CompareTo (yValue);
      }

      if (ListSortDirection.Descending == m_dir)
        retVal = -retVal;

      return retVal;
    }

    #endregion // IComparer Members

    private PropertyDescriptor m_property;
    private ListSortDirection m_dir;
  }


  /// <summary>
  /// Sorts a copy, then writes the items back by index with notifications suppressed, so bindings
  /// get one Reset instead of an ItemChanged per slot. List.Sort is not stable, so items with equal
  /// keys can change their relative order.
  /// </summary>
  protected override void ApplySortCore (PropertyDescriptor prop, ListSortDirection direction)
  {
    m_comparer = new Comparer (prop, direction);

    // The lock serializes only against other code that also locks SyncRoot.
    lock (((System.Collections.ICollection) this).SyncRoot)
    {
      List <SystemInfoItem> items = new List <SystemInfoItem> (this);
      items.Sort (m_comparer);

      m_suppressListChanged = true;
      for (int i = 0; i < items.Count; ++i)
        SetItem (i, items [i]);
      m_suppressListChanged = false;
    }

    // Raised outside the lock and after the flag is cleared, so handlers see the complete new
    // order.
    OnListChanged (new ListChangedEventArgs (ListChangedType.Reset, -1));
  }


  /// <summary>
  /// Only forgets the sort; items keep their last sorted order and no event is raised.
  /// </summary>
  protected override void RemoveSortCore ()
  {
    m_comparer = null;
  }


  protected override bool IsSortedCore
  {
    get { return (null != m_comparer); }
  }


  protected override bool SupportsSortingCore
  {
    get { return true; }
  }

  protected override PropertyDescriptor SortPropertyCore
  {
    get { return (null != m_comparer) ? m_comparer.Property : null; }
  }

  protected override ListSortDirection SortDirectionCore
  {
    // Reports Ascending when no sort is applied.
    get { return (null != m_comparer) ? m_comparer.Direction : ListSortDirection.Ascending; }
  }
  #endregion // Protected Methods to support Sort

  #region IComponent Members


  /// <summary>
  /// Disposed subscribers are told first, then the sync target and comparer are dropped, so later
  /// changes raise ListChanged directly and IsSortedCore turns false.
  /// </summary>
  public void Dispose ()
  {
    if (m_disposed != null)
      m_disposed (this, EventArgs.Empty);
    m_syncInvoke = null;
    m_comparer = null;

    GC.SuppressFinalize (this);
  }

    #endregion // IComponent Members


  #region IComponent Private Data Members and Properties

  private ISite m_site;
  private EventHandler m_disposed;

    #endregion // IComponent Private Data Members and Properties


  #region ISynchronizeInvoke Private Data Members and Properties

  /// <summary>
  /// When set, list change notifications are marshaled to this target's thread.
  /// </summary>
  public ISynchronizeInvoke SynchronizeInvoke
  {
    get { return m_syncInvoke; }
    set { m_syncInvoke = value; }
  }

  private ISynchronizeInvoke m_syncInvoke;

    #endregion // ISynchronizeInvoke Private Data Members and Properties


  #region IComponent Explicit Interface Methods

  ISite IComponent.Site
  {
    get { return m_site; }
    set { m_site = value; }
  }

    #endregion // IComponent Explicit Interface Methods


  #region Event Triggering Methods
  
  /// <summary>
  /// Returns early during a resort so that SetItem calls stay silent. If the sync target reports
  /// InvokeRequired, Invoke runs the handler on its thread and blocks the caller until it finishes.
  /// </summary>
  protected override void OnListChanged (ListChangedEventArgs e)
  {
    if (m_suppressListChanged)
      return;

    if (null != m_syncInvoke && m_syncInvoke.InvokeRequired)
    {
      ListChangedEventHandler handler = new ListChangedEventHandler (OnSyncListChanged);
      m_syncInvoke.Invoke (handler, new object [] {this, e});
    }
    else
      base.OnListChanged (e);
  }


  /// <summary>
  /// Goes straight to the base class, so the event is raised once on the target thread without
  /// repeating the checks above.
  /// </summary>
  private void OnSyncListChanged (object sender, ListChangedEventArgs e)
  {
    base.OnListChanged (e);
  }
    #endregion // Event Triggering Methods

  #region IComponent Explicit Interface

  /// <summary>
  /// Handlers are kept in m_disposed and invoked by Dispose.
  /// </summary>
  event EventHandler IComponent.Disposed
  {
    add { m_disposed += value; }
    remove { m_disposed -= value; }
  }
  
    #endregion // IComponent Explicit Interface

    #region Data Members

    /// <summary>
    /// Non-null exactly while a sort is applied; the sort getters read the property and direction
    /// from it.
    /// </summary>
    private Comparer m_comparer;
    /// <summary>
    /// True only inside the write-back loop of ApplySortCore.
    /// </summary>
    private bool m_suppressListChanged;

  #endregion // Data Members
  }

  #endregion // SystemInfoItemCollection
}
