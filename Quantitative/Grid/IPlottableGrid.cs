/*
 * Defines a grid whose columns can be plotted, by row count, row labels and nullable numeric
 * values per column. Events report changes to the count or the values.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Grid
{
    public interface IPlottableColumn
    {
        Type PropertyType { get; }
        string Title { get; }
        object GetValue(object component);
    }

    public interface IPlottableGrid
    {
        IPlottableColumn GetPlottableColumn(string columnName);

        int Count { get; }

        bool IsPlottableColumn(IPlottableColumn column);

        string GetLabel(int index);

        double? GetValue(int index, IPlottableColumn column);

        event EventHandler CountChanged;
        event EventHandler ValueChanged;
    }
}
