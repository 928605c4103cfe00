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

      PrinterSettings settings = new PrinterSettings();
      using(Graphics referenceGraphics = referenceControl.CreateGraphics())
      {
        float referenceGraphicsDpiY = referenceGraphics.DpiY;
        float referenceGraphicsDpiX = referenceGraphics.DpiX;
        IntPtr referenceGraphicsHdc = referenceGraphics.GetHdc();

        // Modify resolution to get text to render at the correct size.
        // The incoming size in inches is converted into hi metric units to be compatible with GdiPlus.
        // Also 1 metafile width unit will be one hundredth of a millimeter.
        float resolution = _res(referenceGraphicsHdc);
        try
        {
          // Frame units are hundredths of a millimetre, so 2540 per inch; an 8 x 6 inch plot gives
          // a 20320 x 15240 frame.
          m_metafile = new Metafile(
              m_stream,
              referenceGraphicsHdc,
              new RectangleF(0.0f, 0.0f, sizeInches.Width * 2540.0f, sizeInches.Height * 2540.0f),
              MetafileFrameUnit.GdiCompatible);

          MetafileHeader header = m_metafile.GetMetafileHeader();
          m_graphics = Graphics.FromImage(m_metafile);
          // Bounds are in the metafile's device pixels; 8 inches at a header DpiX of 96 gives a
          // width of 768.
          m_bounds = new Rectangle(0,0,(int)Math.Round(sizeInches.Width * header.DpiX),
            (int)Math.Round(sizeInches.Height * header.DpiY));

          //scale the Font
          IntPtr newGraphicsHdc = m_graphics.GetHdc();
          float modifiedGraphicsDpiY = _res(newGraphicsHdc);
          // While the HDC is held, drawing on m_graphics fails, so it is released at once.
          m_graphics.ReleaseHdc(newGraphicsHdc);

          m_font = referenceControl.Font;
          // Ratio of the device's measured DPI to the DPI GDI+ reports; font sizes are scaled by
          // it so text renders at its intended physical size.
          float ratio = modifiedGraphicsDpiY/m_graphics.DpiY;
          referenceControl.Font = new Font(m_font.FontFamily,m_font.Size*ratio);
        }
        finally
        {
          // Released in finally so the reference Graphics is unlocked before disposal even if the
          // metafile cannot be created.
          referenceGraphics.ReleaseHdc(referenceGraphicsHdc);
        }
      }
      // Empty or transparent colours leave the background unpainted.
      if(Color.Empty != backColor && Color.Transparent != backColor)
      {
        using(Brush br = new SolidBrush(backColor))
          m_graphics.FillRectangle(br,this.Bounds);
      }
      return;
		}
    private static float _res(IntPtr hdc)
    {
      int vsize = GetDeviceCaps(hdc,HORZSIZE);
      int vres = GetDeviceCaps(hdc,HORZRES);
      int hsize = GetDeviceCaps(hdc, VERTSIZE);
      int hres = GetDeviceCaps(hdc, VERTRES);
      Trace.WriteLine(String.Format("Horz Size={0}, Horz Res={1}, Horz DPI={2}, Vert Size={3}, Vert Res={4}, Vert DPI={5}", vsize,vres,vres/(vsize/25.4f),hsize,hres,hres/(hsize/25.4f)));
      // Vertical pixels per inch, from VERTRES pixels over VERTSIZE millimetres; 1080 pixels over
      // 286 mm gives about 95.9.
      return (float)hres/(float)(hsize/25.4f);
    }
		/// <summary>
		/// Graphics is disposed before the metafile so its records are written before the stream is
		/// closed.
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
        // The scaled font was created here, so it is disposed once the original is restored.
        Font oldFont = m_control.Font;
        m_control.Font = m_font;
        oldFont.Dispose();
      }
    }
    internal Graphics Graphics
    {
      get {return m_graphics;} 
    }
    internal Rectangle Bounds
    {
      get {return m_bounds;}
    }
		# region Private Fields
    private Stream m_stream;
    private Metafile m_metafile;
    private Graphics m_graphics;
    private Rectangle m_bounds;
    private PlotControl m_control; // keep this to restore its font
    private Font m_font;
		#endregion
	}
}
