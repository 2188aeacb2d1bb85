// Stands in for Silverlight's System.Windows.Threading types; the plug-in's frame loop runs what they queue.
using System.Collections.Generic;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        readonly Queue<Action> queue = new Queue<Action>();

        public void BeginInvoke(Action action)
        {
            queue.Enqueue(action);
        }

        // Takes the actions queued before this frame; those they queue wait for the next
        internal List<Action> TakeQueued()
        {
            var actions = new List<Action>(queue);
            queue.Clear();
            return actions;
        }
    }

    public class DispatcherTimer
    {
        internal static readonly List<DispatcherTimer> Running = new List<DispatcherTimer>();
        DateTime started;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            started = DateTime.Now;
            if (!Running.Contains(this))
                Running.Add(this);
        }

        public void Stop()
        {
            Running.Remove(this);
        }

        internal void TickIfDue()
        {
            if (DateTime.Now - started < Interval)
                return;
            started = DateTime.Now;
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
