/*
 * Turns keystrokes from a keyboard-wedge barcode scanner into barcode events by filtering the WPF
 * thread's message loop. Open hooks PreprocessMessage into
 * ComponentDispatcher.ThreadFilterMessage. Each WM_CHAR character that is not part of
 * Environment.NewLine is added to a shared buffer, and the first character starts a thread timer.
 * A newline character ends the read. The buffer is then reported through BarcodeScanned, or
 * rejected as a card swipe when its first and last characters match the card reader prefix and
 * suffix keys. A timer expiry, a full buffer or a card-like read raises CardRollFailed. The buffer
 * and the timer id are changed only under lockObject, and events are raised after the lock is
 * released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;
using JetBrains.Annotations;
using Brarovo.Framework.Common;
using Brarovo.Framework.Windows;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.Input.Processors.BarcodeDrivers
{
    internal sealed class BarcodeKeyboardDriver : BarcodeDriver
    {
        public event EventHandler CardRollStarted;
        public event EventHandler CardRollCompleted;
        public event EventHandler<EventArgs<object>> CardRollFailed; 

        /// <summary>
        /// Bit 0x0100 marks a Shift-modified key in the 16-bit codes that CanBufferContainCardTrack
        /// compares; the low byte holds the virtual key.
        /// </summary>
        const short ShiftBitMask = 0x0100;

        const byte KeyCodeBitMask = 0xFF;

        /// <summary>
        /// Keeps the virtual key byte and the Shift bit and drops every higher bit. Values from
        /// GetScanCodeByChar therefore use the same layout as the converted prefix and suffix
        /// codes.
        /// </summary>
        const short ScanCodeBitMask = 0x01FF;

        const int ShiftVirtualKey = 0x10;

        /// <summary>
        /// WM_TIMER and WM_CHAR message ids, the only two messages PreprocessMessage acts on.
        /// </summary>
        const int WmTimer = 0x0113;

        const int WmChar = 0x0102;

        readonly BarcodeBuffer buffer = new BarcodeBuffer();

        /// <summary>
        /// Guards buffer and bufferingTimer, which Open and PreprocessMessage both change.
        /// </summary>
        readonly object lockObject = new object();

        /// <summary>
        /// Id of the running timeout timer, or IntPtr.Zero when no read is in progress; timer
        /// messages are matched against it.
        /// </summary>
        IntPtr bufferingTimer = IntPtr.Zero;

        /// <summary>
        /// Every character of the newline sequence ends a read. With "\r\n", the CR completes the
        /// read, and the LF then finds an empty buffer and is ignored.
        /// </summary>
        readonly char[] newLine = Environment.NewLine.ToCharArray();

        /// <summary>
        /// Card reader prefix keys in the Shift-flagged layout; they are consulted only when
        /// configured is true.
        /// </summary>
        readonly short[] cardPrefixKeys;

        readonly short[] cardSuffixKeys;

        readonly bool configured;

        /// <summary>
        /// Passed unchanged to WinApi.SetTimer when the first character arrives. Later characters
        /// do not restart the timer, so the timeout bounds the whole read.
        /// </summary>
        readonly uint bufferingTimeout;

        internal BarcodeKeyboardDriver(bool configured, [NotNull] IEnumerable<int> cardReaderPrefix, [NotNull] IEnumerable<int> cardReaderSuffix, uint bufferingTimeout)
        {
            cardPrefixKeys = ConvertVirtualKeyCodesToScanCodes(cardReaderPrefix).ToArray();
            cardSuffixKeys = ConvertVirtualKeyCodesToScanCodes(cardReaderSuffix).ToArray();

            this.configured = configured;
            this.bufferingTimeout = bufferingTimeout;
        }

        /// <summary>
        /// Converts the configured virtual key list into Shift-flagged codes, keeping only the low
        /// byte of each key. With exactly two keys, one of them Shift, a single code is produced in
        /// either order, so [0x41, 0x10] gives 0x0141. Otherwise each Shift applies only to the key
        /// after it: [0x10, 0x41, 0x42] gives 0x0141 and 0x0042, and a trailing Shift yields
        /// nothing. The result is lazy and runs once, when the constructor calls ToArray.
        /// </summary>
        [NotNull]
        static IEnumerable<short> ConvertVirtualKeyCodesToScanCodes([NotNull] IEnumerable<int> virtualKeys)
        {
            short virtualKeyCode = 0;
            if (virtualKeys.Count() == 2 && virtualKeys.Any(vk => vk == ShiftVirtualKey))
            {
                var vk = virtualKeys.Single(vk2 => vk2 != ShiftVirtualKey);
                virtualKeyCode = (short) (ShiftBitMask + (vk & KeyCodeBitMask));
                yield return virtualKeyCode;
            }
            else
            {
                bool hasModifier = false;
                foreach (int virtualKey in virtualKeys)
                {
                    if (virtualKey == ShiftVirtualKey)
                    {
                        hasModifier = true;
                        continue;
                    }
                    var vk = (short) (virtualKey & KeyCodeBitMask);
                    virtualKeyCode = hasModifier ? (short) (ShiftBitMask + vk): vk;
                    yield return virtualKeyCode;

                    hasModifier = false;
                }
            }
        }

        /// <summary>
        /// A plain flag. Open and Close set it along with the message filter subscription, but
        /// assigning it directly does not subscribe or unsubscribe anything.
        /// </summary>
        public override bool Enabled { get; set; }

        /// <summary>
        /// Returns at once when already enabled. The buffer is sized to 1024 and cleared under the
        /// lock before subscribing, so the first handled message starts from an empty buffer.
        /// </summary>
        public override void Open()
        {
            if (Enabled)
            {
                return;
            }
            lock (lockObject)
            {
                buffer.Size = 1024;
                buffer.Clear();
            }
            ComponentDispatcher.ThreadFilterMessage += PreprocessMessage;
            Enabled = true;
        }

        public override void Close()
        {
            if (!Enabled)
            {
                return;
            }
            ComponentDispatcher.ThreadFilterMessage -= PreprocessMessage;
            Enabled = false;
        }

        void PreprocessMessage(ref System.Windows.Interop.MSG msg, ref bool handled)
        {
            // handled stays false, so every character still reaches the focused element and the
            // driver only observes the stream.
            handled = false;

            // A thread timer has no window, so its WM_TIMER arrives with hwnd zero and the timer
            // id in wParam; matching both picks out this driver's timeout. On expiry the partial
            // read is discarded and the failure carries an empty message.
            if (msg.message == WmTimer && 
                bufferingTimer != IntPtr.Zero && msg.wParam == bufferingTimer && msg.hwnd == IntPtr.Zero)
            {
                lock (lockObject)
                    StopBuffering();
                
                OnCardRollFailed(this, new EventArgs<object>(string.Empty));
                return;
            }

            if (msg.message != WmChar)
            {
                return;
            }
            char code = (char)msg.wParam.ToInt32();
            if (code == 0)
            {
                return;
            }

            if (Array.IndexOf(newLine, code) == -1)
            {
                bool bufferingIsStarted = false;
                bool bufferingOverflow = false;
                lock (lockObject)
                {
                    // Add returning false is treated as overflow: the read is dropped and
                    // CardRollFailed carries the BufferOverflow text.
                    bool added = buffer.Add(code);
                    if (added)
                    {
                        // Length 1 means this is the first character of a new read, so the timer
                        // starts and CardRollStarted is raised once per read.
                        if (buffer.Length == 1)
                        {
                            bufferingTimer = WinApi.SetTimer(IntPtr.Zero, IntPtr.Zero, bufferingTimeout, IntPtr.Zero);
                            bufferingIsStarted = true;
                        }
                    }
                    else
                    {
                        StopBuffering();
                        bufferingOverflow = true;
                    }
                }
                if (bufferingIsStarted)
                {
                    OnCardRollStarted(this, EventArgs.Empty);
                }
                if (bufferingOverflow)
                {
                    OnCardRollFailed(
                        this,
                        new EventArgs<object>(InputProcessorsLocalResources.BufferOverflow));
                }
            }
            else
            {
                // A newline with an empty buffer, such as the LF after a CR, does nothing.
                if (buffer.Length > 0)
                {
                    string barcode = null;
                    lock (lockObject)
                    {
                        // A card-like buffer leaves barcode null, so the read ends with
                        // BarcodeSimilarCard instead of a scan. In either case the buffer and the
                        // timer are reset.
                        if (!CanBufferContainCardTrack())
                        {
                            barcode = new string(buffer.Data, 0, buffer.Length);
                        }
                        StopBuffering();
                    }
                    if (!String.IsNullOrEmpty(barcode))
                    {
                        OnCardRollCompleted(this, EventArgs.Empty);
                        OnBarcodeScanned("<KeyboardDriver/>", barcode);
                    }
                    else
                    {
                        OnCardRollFailed(
                            this,
                            new EventArgs<object>(InputProcessorsLocalResources.BarcodeSimilarCard));

                    }
                }
            }
        }

        /// <summary>
        /// Kills the timer and clears the buffer and the timer id; every caller holds lockObject.
        /// </summary>
        void StopBuffering()
        {
            WinApi.KillTimer(IntPtr.Zero, bufferingTimer);
            ResetBuffering();
        }

        void ResetBuffering()
        {
            buffer.Clear();
            bufferingTimer = IntPtr.Zero;
        }

        /// <summary>
        /// Returns false unless configured is true, both key lists are non-empty and the buffer
        /// holds enough characters for both. Each prefix key is then compared with the start of the
        /// buffer and each suffix key with its end, mapped through GetScanCodeByChar. For example,
        /// with 2 prefix keys, 1 suffix key and 6 buffered characters, indices 0, 1 and 5 are
        /// checked.
        /// </summary>
        bool CanBufferContainCardTrack()
        {
            if (!configured)
            {
                return false;
            }
            if (cardPrefixKeys.Length <= 0 || cardSuffixKeys.Length <= 0)
            {
                return false;
            }
            if (buffer.Length < cardPrefixKeys.Length + cardSuffixKeys.Length)
            {
                return false;
            }
            for (int i = 0; i < cardPrefixKeys.Length; ++i)
            {
                if (GetScanCodeByChar(buffer.Data[i]) != cardPrefixKeys[i])
                {
                    return false;
                }
            }
            for (int i = 0, j = buffer.Length - cardSuffixKeys.Length; i < cardSuffixKeys.Length; ++i, ++j)
            {
                if (GetScanCodeByChar(buffer.Data[j]) != cardSuffixKeys[i])
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Masks the WinApi.VkKeyScan result with ScanCodeBitMask, so a result of 0x0641 becomes
        /// 0x0141.
        /// </summary>
        static short GetScanCodeByChar(char c)
        {
            short virtualKey = WinApi.VkKeyScan(c);
            short scanCode = unchecked((short)(virtualKey & ScanCodeBitMask));
            return scanCode;
        }

        /// <summary>
        /// Each raiser copies the delegate to a local first, so an unsubscribe between the null
        /// check and the call cannot cause a null reference.
        /// </summary>
        void OnCardRollStarted(object sender, EventArgs e)
        {
            var cardRollStarted = CardRollStarted;
            if (cardRollStarted != null)
            {
                cardRollStarted(sender, e);
            }
        }

        /// <summary>
        /// Always passes this and EventArgs.Empty and ignores the arguments it is given.
        /// </summary>
        void OnCardRollCompleted(object sender, EventArgs e)
        {
            var cardRollCompleted = CardRollCompleted;
            if (cardRollCompleted != null)
            {
                cardRollCompleted(this, EventArgs.Empty);
            }
        }

        void OnCardRollFailed(object sender, EventArgs<object> e)
        {
            var cardRollFailed = CardRollFailed;
            if (cardRollFailed != null)
            {
                cardRollFailed(sender, e);
            }
        }
    }
}
