using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using System.Xml.Serialization;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
  /// <summary>
  /// ScriptFile: Represents a QuantScript file on disk.
  /// </summary>
  public sealed class ScriptFile : IDisposable
  {
    private string m_path;
    private string m_name;
    private string m_description;
    private string m_language;
    private string[] m_references;
    private string[] m_imports;

    /// <summary>
    /// ctor
    /// m_path  must be the filespec of the .quant.script file.
    /// </summary>
    /// <param name="path"></param>
    public ScriptFile(string path)
    {
      // The path may be null when created by the static ParseOptions(StreamReader); Name is then
      // null until a name option is parsed.
      m_path = path;
      // webBrowse.quant.script -> webBrowse
      m_name = Path.GetFileNameWithoutExtension(path);
      // Strips the second extension too, so "webBrowse.quant.script" gives "webBrowse". A file
      // named only "x.script" would lose nothing further.
      m_name = Path.GetFileNameWithoutExtension(m_name);
    }
    ~ScriptFile()
    {
		// Must call Dispose() or it will be called by the GC manager at some
		// undetermined time.  Might be when our DLL is unloaded which could
		// cause it to throw an exception.
    }

    /// <summary>
    /// Dispose method
    /// </summary>
    public void Dispose()
    {
      m_path = null;
      m_name = null;
      m_description = null;
      m_language = null;
      m_references = null;
      m_imports = null;
      // Take this object off of the Finalization queue
      // so that the cleanup code is not called when 
      // the garbage collector runs
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// PathName get method:
    /// </summary>
    public string PathName
    {
      get
      {
        return m_path;
      }
    }

    /// <summary>
    /// Name
    /// </summary>
    public string Name
    {
      get
      {
        return m_name;
      }
    }

    /// <summary>
    /// Description
    /// </summary>
    public string Description
    {
      get
      {
        return m_description;
      }
    }

    /// <summary>
    /// Scripting Language: CSharp, JScript, VBScript
    /// </summary>
    public string Language
    {
      get
      {
        return m_language;
      }
    }

    /// <summary>
    /// GetReferences method:
    /// </summary>
    /// <returns></returns>
    public string[] GetReferences()
    {
      return m_references;
    }

    /// <summary>
    /// GetImports method:
    /// </summary>
    /// <returns></returns>
    public string[] GetImports()
    {
      return m_imports;
    }

    /// <summary>
    /// ParseOptions method:
    /// </summary>
    public void ParseOptions()
    {
      using (StreamReader sr = new StreamReader(m_path))
      {
        ParseOptions(sr, this);
      }
    }

    /// <summary>
    /// Parse method
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static ScriptFile ParseOptions(string path)
    {
      using (StreamReader sr = new StreamReader(path))
      {
        // Built from the path, as the path constructor does, so the name comes from the file
        // name unless a name option is parsed.
        ScriptFile sf = new ScriptFile(path);
        ParseOptions(sr, sf);
        return sf;
      }
    }

    /// <summary>
    /// Parse options from a TextReader.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    public static ScriptFile ParseOptions(StreamReader reader)
    {
      ScriptFile sf = new ScriptFile(null);
      ParseOptions(reader, sf);
      return sf;
    }

    #region Heplers

    // Parse options from a TextReader. - helper
    private static void ParseOptions(StreamReader code, ScriptFile file)
    {
      // Extract out the options in to an XML document.
      // Our options are thankfully compatible for XPath.
      StringBuilder sb = new StringBuilder();

      using (StringWriter writer = new StringWriter(sb, System.Globalization.CultureInfo.InvariantCulture))
      {
        while (!code.EndOfStream)
        {
          string line = code.ReadLine();
          // Only lines that start with "//!" or "''!" in column zero count as options; indented
          // option lines are ignored.
          if (line.IndexOf("//!") == 0
          || line.IndexOf("''!") == 0)
          {
            // Strips every leading '!', '/' and '\'' character, so "//! <name>x</name>" becomes "
            // <name>x</name>". Option text that itself begins with those characters would also
            // lose them.
            line = line.TrimStart(new char[] { '!', '/', '\'' });
            writer.WriteLine(line);
          }
        }
      }

      // XPath throws an exception when there are no options.
      if (0 < sb.Length)
      {
        // Create an XPath navigator for processing the options.
        using (StringReader sr = new StringReader(sb.ToString()))
        {
          XmlReaderSettings settings = new XmlReaderSettings();
          // DTDs are ignored and no resolver is set, so option text cannot pull in external
          // entities or files.
          settings.DtdProcessing = DtdProcessing.Ignore;
          settings.XmlResolver = null;
          using (XmlReader xmlReader = XmlReader.Create(sr, settings))
          {
            // The collected lines must form one well-formed document with a single root; otherwise
            // this throws, and Initialize rethrows it for the whole directory.
            XPathDocument doc = new XPathDocument(xmlReader);
            XPathNavigator navigator = doc.CreateNavigator();

            // Handle each option.
            XPathNavigator node = navigator.SelectSingleNode("/script/name");
            if (null != node)
            {
              file.m_name = node.Value;
            }
            node = navigator.SelectSingleNode("/script/description");
            if (null != node)
            {
              file.m_description = node.Value;
            }
            node = navigator.SelectSingleNode("/script/language");
            if (null != node)
            {
              file.m_language = node.Value;
            }

            // References and imports are always replaced with an array, possibly empty, once any
            // options exist. With no option lines at all they stay null, so callers of
            // GetReferences and GetImports must handle null.
            XPathNodeIterator iterator = navigator.Select("/script/reference");
            List<string> referenceNames = new List<string>();
            if (null != iterator)
            {
              while (iterator.MoveNext())
              {
                referenceNames.Add(iterator.Current.Value);
              }
            }
            file.m_references = referenceNames.ToArray();

            List<string> importNames = new List<string>();
            iterator = navigator.Select("/script/import");
            if (null != iterator)
            {
              while (iterator.MoveNext())
              {
                importNames.Add(iterator.Current.Value);
              }
            }
            file.m_imports = importNames.ToArray();
          }
        }
      }
    } // ParseOptions

    #endregion Heplers

  } // ScriptFile

  /// <summary>
  /// ScriptFileCollection
  /// </summary>
  public sealed class ScriptFileCollection : IDisposable, IEnumerable<ScriptFile>
  {
    private const string CatError = "[ERROR] ScriptFiles";

    private const string s_extension = "quant.script";

    private string m_scriptDir;
    private List<ScriptFile> m_files;

    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="scriptDir"></param>
    public ScriptFileCollection(string scriptDir)
    {
      m_scriptDir = scriptDir;
      m_files = new List<ScriptFile>();
    }
    ~ScriptFileCollection()
    {
		// Must call Dispose() or it will be called by the GC manager at some
		// undetermined time.  Might be when our DLL is unloaded which could
		// cause it to throw an exception.
    }

    /// <summary>
    /// Dispose method
    /// </summary>
    public void Dispose()
    {
      if (null != m_files)
      {
        // Contained files are disposed here, so ScriptFile objects obtained from this collection
        // must not be used after it is disposed.
        foreach (ScriptFile sf in m_files) { sf.Dispose(); }
        m_files.Clear();
        m_files = null;
      }
      // Take this object off of the Finalization queue
      // so that the cleanup code is not called when 
      // the garbage collector runs
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Extension
    /// </summary>
    public static string Extension
    {
      get
      {
        return s_extension;
      }
    }

    #region IEnumerable<ScriptFile> Members
    IEnumerator<ScriptFile> IEnumerable<ScriptFile>.GetEnumerator()
    {
      return m_files.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return m_files.GetEnumerator();
    }
    #endregion

    /// <summary>
    /// Initialize method:
    /// </summary>
    public void Initialize()
    {
      // Clearing first means a missing directory leaves the collection empty rather than holding
      // stale entries.
      m_files.Clear();

      if (!Directory.Exists(m_scriptDir))
      {
        return;
      }

      // Succeed if we found no script files.
      string[] paths = Directory.GetFiles(m_scriptDir, "*." + s_extension);
      ScriptFile file;

      foreach (string path in paths)
      {
        file = new ScriptFile(path);
        try
        {
          file.ParseOptions();
          m_files.Add(file);
        }
        catch (Exception ex)
        {
          System.Diagnostics.Trace.WriteLineIf(ts.TraceError, ex, CatError);
          // One unparseable script aborts the whole load; files added before it stay in the list.
          throw;
        }
      }
    }

    /// <summary>
    /// Count
    /// </summary>
    public int Count
    {
      get
      {
        return m_files.Count;
      }
    }

    public ScriptFile this[int index]
    {
      get
      {
        return m_files[index];
      }
    }
  } // ScriptFileCollection

} // namespace
