using System.Windows.Controls;

namespace Renletec.Controls.Charting
{
    /// <summary>
    /// The kinds of control vertices on a curve chart: a node lies on the curve, a handle shapes
    /// the curve between nodes.
    /// </summary>
    public enum CurveCVKind
    {
        Node,
        Handle
    }

    /// <summary>
    /// A draggable control vertex of a curve chart. <see cref="PointID"/> is the index of its
    /// point in the chart; a handle moves within its X and Y bounds.
    /// </summary>
    public class CurveCV : Control
    {
        public CurveCVKind Kind { get; set; }

        public int PointID { get; set; }

        public double MinimumX { get; set; }

        public double MaximumX { get; set; } = 1.0;

        public double MinimumY { get; set; }

        public double MaximumY { get; set; } = 1.0;

        /// <summary>
        /// Whether the handle lies left of its node; the mirrored handle lies right of it.
        /// </summary>
        public bool IsLeftHandle { get; set; }
    }
}
