using System;
using Server.Events;

namespace Server
{
    /// <summary>
    /// Hands the library's events to the screens. Events are raised on the raising thread, never
    /// through a dispatcher: a handler may block in WaitOne for another event, and handlers marshal
    /// themselves to the UI.
    /// </summary>
    public class Publisher
    {
        private static readonly object lockObj = new object();

        #region Variables
        private static volatile Publisher instance;
        #endregion

        #region Properties
        public static Publisher Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new Publisher();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion

        #region Events
        public event EventHandler<BaseEventArgs> Raise_custom_event;
        #endregion

        #region Methods
        /// <summary>
        /// Stamps the event and calls every handler in turn. A handler that throws is logged and
        /// the others still get the event.
        /// </summary>
        public void Publish_event(BaseEventArgs event_to_publish)
        {
            EventHandler<BaseEventArgs> handlers = Raise_custom_event;
            if (handlers == null)
            {
                return;
            }
            event_to_publish.Publish_time = DateTime.Now;
            foreach (EventHandler<BaseEventArgs> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(this, event_to_publish);
                }
                catch (Exception ex)
                {
                    Manager.Catch_exception(ex, nameof(Publish_event), 0, event_to_publish.GetType().Name);
                }
            }
        }
        #endregion
    }
}
