/*
 * ScrollView that adds two events, DraggingStarted and WillEndDragging. Its public methods log and
 * raise them, for outside code to call when a drag begins or is about to end.
 */
using FENLEDEX.Library.Log;
using System;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    public class ScrollViewEx : ScrollView
    {
        public event EventHandler DraggingStarted;
        public event EventHandler WillEndDragging;

        public void DraggingStartedEvent()
        {
            DebugLog.Info(this, "DraggingStartedEvent");
            DraggingStarted?.Invoke(this, new EventArgs());
        }

        public void WillEndDraggingEvent()
        {
            DebugLog.Info(this, "WillEndDraggingEvent");
            WillEndDragging?.Invoke(this, new EventArgs());
        }

    }
}
