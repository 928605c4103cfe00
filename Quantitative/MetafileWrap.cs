/*
 * Draws a picture into an in-memory bitmap sized in inches at 96 dots per inch, then writes it as
 * a PNG to a file when the object is disposed. Callers draw through Graphics within Bounds after
 * construction and must then call Dispose, which flushes the drawing, saves the bitmap into the
 * file stream and closes that stream.
 */
using System;
using System.Security.Permissions;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using Agilent.MassSpectrometry.GUI.Plot;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Diagnostics;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
	internal class MetafileWrap : IDisposable
  {
    [DllImport("gdi32.dll")]
    internal static extern int GetDeviceCaps
        ( IntPtr hdc,	int index );

    private const int HORZSIZE = 4;
    private const int VERTSIZE = 6;
    private const int HORZRES = 8;
    private const int VERTRES = 10;

		[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode=true)] 
    internal MetafileWrap(string outputFile, 
        PlotControl referenceControl, 
        SizeF sizeInches, 
        Color backColor,
        bool allowOverwrite)
		{
      m_control = referenceControl;
      //Create the image stream
      if(allowOverwrite)
        m_stream = new FileStream(outputFile,FileMode.Create,FileAccess.Write);
      else
        m_stream = new FileStream(outputFile,FileMode.CreateNew,FileAccess.Write);

      // Mono records no Metafile, so the picture is drawn into a bitmap of 96 dots per inch and
      // saved as PNG when this object is disposed.
      m_bounds = new Rectangle(0,0,(int)Math.Round(sizeInches.Width * 96),(int)Math.Round(sizeInches.Height * 96));
      // For sizeInches of 3.5 by 2.25, Bounds is 336 by 216 pixels, and the bitmap uses exactly
      // that size.
      m_metafile = new Bitmap(m_bounds.Width, m_bounds.Height);
      // The stored resolution matches the 96 used to size the bitmap, so the saved PNG records 96
      // dots per inch.
      m_metafile.SetResolution(96, 96);
      m_graphics = Graphics.FromImage(m_metafile);
      // An empty or transparent color skips the fill and leaves the bitmap's initial transparent
      // pixels.
      if(Color.Empty != backColor && Color.Transparent != backColor)
      {
        using(Brush br = new SolidBrush(backColor))
          m_graphics.FillRectangle(br,this.Bounds);
      }
      return;
		}
    private static float _res(IntPtr hdc)
    {
      int horzSize = GetDeviceCaps(hdc,HORZSIZE);
      int horzRes = GetDeviceCaps(hdc,HORZRES);
      int vertSize = GetDeviceCaps(hdc, VERTSIZE);
      int vertRes = GetDeviceCaps(hdc, VERTRES);
      Trace.WriteLine(String.Format("Horz Size={0}, Horz Res={1}, Horz DPI={2}, Vert Size={3}, Vert Res={4}, Vert DPI={5}", horzSize,horzRes,horzRes/(horzSize/25.4f),vertSize,vertRes,vertRes/(vertSize/25.4f)));
      return (float)vertRes/(vertSize/25.4f);
    }
		/// <summary>
		/// Graphics is disposed before the picture is saved, so all drawing is in it before the
		/// stream is closed.
		/// </summary>
		public void Dispose()
		{
      if(null != m_graphics)
      {
        m_graphics.Dispose();
        m_graphics = null;
      }
      if(null != m_metafile)
      {
        // The PNG goes into the stream opened by the constructor, so it must be saved before that
        // stream is closed below.
        m_metafile.Save(m_stream, ImageFormat.Png);
        m_metafile.Dispose();
        m_metafile = null;
      }
      if(null != m_stream)
      {
        m_stream.Close();
        m_stream = null;
      }
      if(null != m_control && null != m_font)
      {
        Font oldFont = m_control.Font;
        m_control.Font = m_font;
        oldFont.Dispose();
      }
    }
    /// <summary>
    /// Returns null after Dispose.
    /// </summary>
    internal Graphics Graphics
    {
      get {return m_graphics;} 
    }
    internal Rectangle Bounds
    {
      get {return m_bounds;}
    }
		# region Private Fields
    /// <summary>
    /// Opened by the constructor and closed only by Dispose.
    /// </summary>
    private Stream m_stream;
    private Bitmap m_metafile;
    private Graphics m_graphics;
    private Rectangle m_bounds;
    private PlotControl m_control; // keep this to restore its font
    private Font m_font;
		#endregion
	}
}
