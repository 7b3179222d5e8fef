using System.Collections.Generic;
using FENLEDEX.Views.Controls;

namespace FENLEDEX.Models.Layout
{
    /// <summary>
    /// Undo and redo of the strokes of the paint item. Only the strokes drawn since painting
    /// started can be undone, and of those at most the last undoLimit ones; undone strokes wait
    /// in PolylineUndoData for redo.
    /// </summary>
    public class PaintUndoRedoHandler
    {
        private readonly int _undoLimit;

        /// <summary>
        /// Stroke count below which undo stops.
        /// </summary>
        private int _operationalUndoLimit;

        public PaintUndoRedoHandler(int undoLimit)
        {
            _undoLimit = undoLimit;
        }

        /// <summary>
        /// Undone strokes, the last one first to redo.
        /// </summary>
        public List<PaintPolyline> PolylineUndoData { get; } = new List<PaintPolyline>();

        /// <summary>
        /// Painting starts with polylineCount strokes: these cannot be undone.
        /// </summary>
        public void SetOperationalUndoLimit(int polylineCount)
        {
            _operationalUndoLimit = polylineCount;
        }

        /// <summary>
        /// The user drew a stroke; the paint item now has polylineCount strokes.
        /// </summary>
        public void AddPaintItemDrawnByUser(int polylineCount)
        {
            if (polylineCount - _operationalUndoLimit > _undoLimit)
            {
                _operationalUndoLimit = polylineCount - _undoLimit;
            }
        }

        public bool IsUndoEnabled(int polylineCount)
        {
            return polylineCount > _operationalUndoLimit;
        }

        public bool IsRedoEnabled()
        {
            return PolylineUndoData.Count > 0;
        }

        public void DisposePolylineData()
        {
            PolylineUndoData.Clear();
        }
    }
}
