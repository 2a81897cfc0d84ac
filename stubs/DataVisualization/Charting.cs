// Stand-in for the WPF Toolkit's charting controls (assembly System.Windows.Controls.DataVisualization.Toolkit),
// which no package registry serves. A chart renderer is not rebuilt: Chart lists its series and each
// ColumnSeries lists its items as plain text; only the members reportform uses exist.
using System.Windows.Controls;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public class Chart : ItemsControl
    {
    }

    public class ColumnSeries : ItemsControl
    {
        public string IndependentValuePath { get; set; }

        public string DependentValuePath { get; set; }
    }
}
