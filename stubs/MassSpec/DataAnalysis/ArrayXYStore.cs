// Stand-in for the MS data core's array-backed XY store.
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// XY points kept in two parallel arrays; X ascending.
    /// </summary>
    public class ArrayXYStore : IFXArrayStore
    {
        private readonly double[] m_x;
        private readonly double[] m_y;

        public ArrayXYStore(double[] x, double[] y)
        {
            m_x = x;
            m_y = y;
        }

        public int Count
        {
            get { return m_x.Length; }
        }

        public double[] XValues
        {
            get { return m_x; }
        }

        public double[] YValues
        {
            get { return m_y; }
        }

        public void GetPoint(int index, out double x, out double y)
        {
            x = m_x[index];
            y = m_y[index];
        }

        public double[] GetXArray()
        {
            return m_x;
        }

        public float[] GetYArray()
        {
            float[] y = new float[m_y.Length];
            for (int i = 0; i < y.Length; i++)
            {
                y[i] = (float)m_y[i];
            }
            return y;
        }
    }
}
