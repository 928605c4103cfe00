namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Hands out the integrator for a compound's or a qualifier's chromatogram.
    /// </summary>
    public static class IntegratorFactory
    {
        public static IIntegrator GetIntegrator(QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            return new ChromatogramIntegrator();
        }

        public static IIntegrator GetIntegrator(QuantitationDataSet.TargetQualifierRow qualifierRow)
        {
            return new ChromatogramIntegrator();
        }
    }
}
