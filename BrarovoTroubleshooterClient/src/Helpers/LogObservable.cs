/*
 * Passes log4net events to WPF subscribers. The appender pushes each event it receives into one
 * shared subject. Each subscription then delivers events on the dispatcher of the thread that
 * subscribed.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using log4net.Appender;
using log4net.Core;
using JetBrains.Annotations;

namespace Brarovo.Troubleshooter.Client.Helpers
{
    internal sealed class LogObservable : IObservable<LoggingEvent>
    {
        private static LogObservable instance;

        public static LogObservable Instance
        {
            get { return instance ?? (instance = new LogObservable()); }
        }

        public IDisposable Subscribe(IObserver<LoggingEvent> observer)
        {
            // A plain Subject keeps no history, so events raised before a subscription are never
            // replayed to it.
            return subject
                .ObserveOnDispatcher()
                .Subscribe(observer);
        }

        public void OnNext(LoggingEvent loggingEvent)
        {
            subject.OnNext(loggingEvent);
        }


        private readonly Subject<LoggingEvent> subject = new Subject<LoggingEvent>();
    }

    [UsedImplicitly]
    public sealed class LogObservableAppender : AppenderSkeleton
    {
        protected override void Append(LoggingEvent loggingEvent)
        {
            LogObservable.Instance.OnNext(loggingEvent);
        }
    }
}
