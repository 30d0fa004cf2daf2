/*
 * Recognizes card swipes from a keyboard card reader inside the thread's ComponentDispatcher
 * message filter, where AnsiMessageProcessor classifies each message. Held keys are swallowed, and
 * the first one starts a thread timer. A read card raises the completed and succeeded events. A
 * mismatch or a timeout replays the held keys, and a timeout also raises CardRollFailed.
 */
using System;
using System.Windows.Interop;
using JetBrains.Annotations;
using log4net;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.CardProcessor;
using Brarovo.Framework.Windows;

namespace Brarovo.Input.Processors
{
    /// <summary>
    /// Keyboard (non-POS) card reader: watches the thread's keyboard messages while attached and
    /// hands them to AnsiMessageProcessor, which tells a card between its prefix and suffix.
    /// </summary>
    public sealed class KeyboardCardProcessor : Processor
    {
        /// <summary>
        /// WM_TIMER; a timer created with no window posts it to the thread's queue.
        /// </summary>
        private const int WmTimer = 0x0113;

        private readonly KeyboardMessageProcessor messageProcessor = new AnsiMessageProcessor();
        /// <summary>
        /// Id of the running timeout timer; IntPtr.Zero means none, and the WM_TIMER check depends
        /// on that.
        /// </summary>
        private IntPtr timer = IntPtr.Zero;
        private uint timeout;
        private bool resending;

        public override bool CheckIsActive(ICardReaderConfig config)
        {
            // Active only for a non-POS config with a non-null, non-empty suffix list; anything
            // else, null included, gives false.
            var nonPosConfig = config as INonPOSCardReaderConfig;
            return nonPosConfig != null && nonPosConfig.CardReaderSuffix != null && nonPosConfig.CardReaderSuffix.Count > 0;
        }

        public override bool Enabled { get; set; }

        public override void Configurate([NotNull] ICardReaderConfig config)
        {
            Log.Info("Configurate");
            // The direct cast throws InvalidCastException unless the config is
            // INonPOSCardReaderConfig.
            var nonPosConfig = (INonPOSCardReaderConfig)config;
            messageProcessor.SetupPrefixAndSuffix(nonPosConfig.CardReaderPrefix, nonPosConfig.CardReaderSuffix);
            timeout = config.BarcodeReaderTimeout;
        }

        public override void Attach()
        {
            // Enabled doubles as the attached flag, so repeated Attach calls subscribe the handler
            // once.
            if (Enabled)
            {
                return;
            }
            Log.Info("Attach");
            ComponentDispatcher.ThreadFilterMessage += PreprocessMessage;
            Enabled = true;
        }

        public override void Detach()
        {
            if (!Enabled)
            {
                return;
            }
            Log.Info("Detach");
            ComponentDispatcher.ThreadFilterMessage -= PreprocessMessage;
            StopTimer();
            Enabled = false;
        }

        private void PreprocessMessage(ref MSG msg, ref bool handled)
        {
            // The buffer being sent on passes through this filter again: let it go.
            if (resending)
            {
                return;
            }
            // Only this object's thread timer matches: no window and its id in wParam. If it
            // fires, the card never finished in time, so the held keys go back to the application
            // and the failure carries an empty string.
            if (msg.message == WmTimer && timer != IntPtr.Zero && msg.wParam == timer && msg.hwnd == IntPtr.Zero)
            {
                ResendBuffer();
                OnCardRollFailed(this, new EventArgs<object>(string.Empty));
                handled = true;
                return;
            }

            switch (messageProcessor.ProcessMessage(msg))
            {
                case KeyboardProcessResult.MESSAGE_HANDLED:
                    handled = true;
                    break;
                case KeyboardProcessResult.START_TIMER:
                    timer = WinApi.SetTimer(IntPtr.Zero, IntPtr.Zero, timeout, IntPtr.Zero);
                    OnCardRollStarted(this, EventArgs.Empty);
                    handled = true;
                    break;
                case KeyboardProcessResult.RESEND_BUFFER:
                    ResendBuffer();
                    break;
                case KeyboardProcessResult.RESEND_BUFFER_REPOST:
                    ResendBuffer();
                    // The current message is swallowed and posted again, so it arrives after the
                    // replayed buffer rather than before it.
                    WinApi.PostMessage(msg.hwnd, msg.message, msg.wParam, msg.lParam);
                    handled = true;
                    break;
                case KeyboardProcessResult.RESEND_BUFFER_HANDLED:
                    ResendBuffer();
                    handled = true;
                    break;
                case KeyboardProcessResult.CARD_RECEIVED:
                    // Stopping the timer first keeps a late WM_TIMER from flushing or failing a
                    // card that was already read.
                    StopTimer();
                    var card = messageProcessor.Card;
                    messageProcessor.ResetCard();
                    OnCardRollCompleted(this, EventArgs.Empty);
                    OnCardRollSucceeded(this, new EventArgs<MagnetTrackData>(
                        new MagnetTrackData("<KeyboardCardReader/>", card, "Keyboard", card)));
                    handled = true;
                    break;
            }
        }

        private void ResendBuffer()
        {
            StopTimer();
            // Reset in finally so the flag drops even if replay throws; while it is set, the
            // filter lets replayed messages through untouched.
            resending = true;
            try
            {
                messageProcessor.ResendBuffer();
            }
            finally
            {
                resending = false;
            }
        }

        private void StopTimer()
        {
            // Setting the id back to zero makes the WM_TIMER check ignore a killed timer's message
            // still waiting in the queue.
            if (timer != IntPtr.Zero)
            {
                WinApi.KillTimer(IntPtr.Zero, timer);
                timer = IntPtr.Zero;
            }
        }

        static readonly ILog Log = LogFactory.Instance.GetLogger(typeof(KeyboardCardProcessor));
    }
}
