/*
 * Detects magnetic card input that arrives as keyboard messages, holding back keystrokes until a
 * configured prefix and suffix show whether they form a card read. Each message goes through
 * ProcessMessage, and the returned KeyboardProcessResult tells the caller what to do with it.
 * ResendBuffer replays the held-back messages when they turn out not to be card data.
 * AnsiMessageProcessor matches the prefix on key-downs. It then collects virtual-key codes from
 * key-ups until a Return key-up whose preceding codes end with the suffix, and stores the filtered
 * text in card.
 */
using System;
using System.Collections.Generic;
using Brarovo.Framework.Common;
using Brarovo.Framework.Windows;

namespace Brarovo.Input.Processors
{
    // ReSharper disable once InconsistentNaming
    public abstract class KeyboardMessageProcessor
    {
        public void SetupPrefixAndSuffix(List<int> prefix, List<int> suffix)
        {
            cardPrefix.Set(prefix);
            cardSuffix.Set(suffix);
        }

        /// <summary>
        /// Every message held back while a card read may be in progress, kept for replay.
        /// </summary>
        protected List<System.Windows.Interop.MSG> cardBuffer = new List<System.Windows.Interop.MSG>();
        protected List<int> cardPrefix = new List<int>();
        protected List<int> cardSuffix = new List<int>();
        /// <summary>
        /// True once the whole prefix has matched; from then on, key-ups feed charBuffer.
        /// </summary>
        protected bool cardPrefixMode;
        protected string card = string.Empty;

        public string Card
        {
            // A key code of 187 cast to char is '»', so it reads back here as '='.
            get { return card.Replace('»', '='); }
        }

        public void ResetCard()
        {
            card = string.Empty;
        }

        public abstract void ResendBuffer();
        public abstract KeyboardProcessResult ProcessMessage(System.Windows.Interop.MSG msg);

        protected bool timerStarted;

        protected void Reset()
        {
            cardPrefixMode = false;
            timerStarted = false;
        }

        /// <summary>
        /// Checks if a key is a special key which should abort magnetic card input 
        /// </summary>
        public static bool IsAbortKey(IntPtr key)
        {
            // Key codes are cast to char. Codes that are letters or digits as chars, plus Return,
            // Shift and codes 187, 188, 190 and 191, are not abort keys.
            return !char.IsLetterOrDigit((char)(int)key) &&
                (int)key != WinApi.VK_RETURN && (int)key != 187 && // 187 is special key on multi-track cards 
                (int)key != WinApi.VK_SHIFT && (int)key != 191 && (int)key != 188 && (int)key != 190;
        }

        protected bool IsAcceptableTrack2Char(char buffer)
        {
            return char.IsLetterOrDigit(buffer) || buffer == '=' || buffer == '»';
        }
    }

    // ReSharper disable once InconsistentNaming
    internal class AnsiMessageProcessor : KeyboardMessageProcessor
    {
        /// <summary>
        /// Virtual-key codes taken from key-ups in prefix mode, one per keystroke, with Return left
        /// out.
        /// </summary>
        private readonly List<int> charBuffer = new List<int>();
        /// <summary>
        /// 256-byte arrays, the size that GetKeyboardState and SetKeyboardState use: state is the
        /// saved real state, and newState is the copy edited during replay.
        /// </summary>
        private readonly byte[] newState = new byte[256];
        private readonly byte[] state = new byte[256];
        /// <summary>
        /// Index of the next prefix key to match; it also advances on a mismatch, so Reset must run
        /// before matching restarts.
        /// </summary>
        private int cardPrefixIdx;

        public override KeyboardProcessResult ProcessMessage(System.Windows.Interop.MSG msg)
        {
            switch (msg.message)
            {
                case WinApi.WM_KEYDOWN:
                    // An abort key ends a pending card read by asking for replay plus repost, and
                    // returns MESSAGE_NOT_HANDLED when nothing is held.
                    if (IsAbortKey(msg.wParam))
                        if (cardBuffer.Count > 0)
                            return KeyboardProcessResult.RESEND_BUFFER_REPOST;
                        else
                            return KeyboardProcessResult.MESSAGE_NOT_HANDLED;
                    else if ((int)msg.wParam == WinApi.VK_RETURN && cardBuffer.Count == 0)
                        return KeyboardProcessResult.MESSAGE_NOT_HANDLED;
                    else
                        return CheckNewKey(true, (int)msg.wParam, msg);
                case WinApi.WM_KEYUP:
                    if ((int)msg.wParam == WinApi.VK_RETURN && cardBuffer.Count == 0)
                        return KeyboardProcessResult.MESSAGE_NOT_HANDLED;
                    else
                        return CheckNewKey(false, (int)msg.wParam, msg);
                default:
                    return KeyboardProcessResult.MESSAGE_NOT_HANDLED;
            }
        }

        public override void ResendBuffer()
        {
            ResetCard();
            Reset(true);
        }

        private void Reset(bool resend)
        {
            Reset();

            charBuffer.Clear();
            cardPrefixIdx = 0;

            if (resend)
            {
                // Shift is emulated from the recorded Shift messages, so replayed letters get the
                // case they were typed with, not the current physical Shift state.
                BeginShiftEmulation();

                foreach (var msg in cardBuffer)
                {
                    var localMsg = msg;
                    //escape from '\r' ... terminator chars is lost
                    if ((int)msg.wParam == WinApi.VK_RETURN)
                        WinApi.PostMessage(msg.hwnd, msg.message, msg.wParam, msg.lParam);
                    else if (!System.Windows.Interop.ComponentDispatcher.RaiseThreadMessage(ref localMsg))
                        if ((int)msg.wParam == WinApi.VK_SHIFT)
                            EmulateShift(msg.message == WinApi.WM_KEYDOWN);
                        else if (!WinApi.TranslateMessage(ref localMsg))
                            WinApi.DispatchMessage(ref localMsg);
                }

                EndShiftEmulation();
            }

            cardBuffer.Clear();
        }

        private KeyboardProcessResult CheckNewKey(bool keydown, int key, System.Windows.Interop.MSG msg)
        {
            // Without a suffix no card can be recognised, so every key is handed back.
            if (cardSuffix.Count == 0) return KeyboardProcessResult.RESEND_BUFFER;

            // looking for prefix
            if (!cardPrefixMode && keydown)
            {
                // With an empty prefix, the first key-down switches to prefix mode at once. After
                // a full match, the next key-down does so and falls through to be stored below.
                if (cardPrefixIdx == cardPrefix.Count)
                    cardPrefixMode = true;
                else if (key != cardPrefix[cardPrefixIdx++])
                {
                    return key == WinApi.VK_RETURN ? KeyboardProcessResult.RESEND_BUFFER_REPOST : KeyboardProcessResult.RESEND_BUFFER;
                }
                else
                {
                    cardBuffer.Add(msg);
                    if (!timerStarted)
                    {
                        timerStarted = true;
                        return KeyboardProcessResult.START_TIMER;
                    }
                    return KeyboardProcessResult.MESSAGE_HANDLED;
                }
            }

            //we have prefix and got additional key
            //continue to store it
            //because of this we are losing prefix
            //i.e we shouldn't handle last suffix key
            if (!cardPrefixMode && timerStarted && !keydown)
            {
                cardBuffer.Add(msg);
                return KeyboardProcessResult.MESSAGE_HANDLED;
            }

            if (cardPrefixMode)
            {
                cardBuffer.Add(msg);

                if (!keydown)
                {
                    // Only key-ups add to charBuffer, so each keystroke adds one code.
                    if (key != WinApi.VK_RETURN)
                        charBuffer.Add(key);
                    else
                    {
                        // Example: with suffix {s} and charBuffer {'4','1',187,'9',s}, the last
                        // code matches, so codes 0 to 3 give "41»9", which is stored as card and
                        // read through Card as "41=9".
                        if (charBuffer.Count >= cardSuffix.Count)
                        {
                            // is it really a suffix of data?
                            var fullSuffix = true;
                            for (var i = 0; i < cardSuffix.Count; i++)
                                if (charBuffer[charBuffer.Count - cardSuffix.Count + i] != cardSuffix[i])
                                {
                                    fullSuffix = false;
                                    break;
                                }
                            if (fullSuffix)
                            {
                                var strBuilder = new System.Text.StringBuilder(charBuffer.Count);
                                for (var i = 0; i < charBuffer.Count - cardSuffix.Count; i++)
                                {
                                    var buffer = (char)charBuffer[i];
                                    //don't include invalid characters
                                    if (IsAcceptableTrack2Char(buffer))
                                        strBuilder.Append(buffer);
                                }

                                card = strBuilder.ToString();

                                Reset(false);

                                return KeyboardProcessResult.CARD_RECEIVED;
                            }
                        }

                        // A Return key-up without the suffix ends matching with
                        // RESEND_BUFFER_HANDLED and leaves the buffers filled for ResendBuffer.
                        return KeyboardProcessResult.RESEND_BUFFER_HANDLED;
                    }
                }

                // The first held key asks the caller to start the timer instead of reporting
                // MESSAGE_HANDLED.
                if (!timerStarted)
                {
                    timerStarted = true;
                    return KeyboardProcessResult.START_TIMER;
                }

                return KeyboardProcessResult.MESSAGE_HANDLED;
            }

            return KeyboardProcessResult.MESSAGE_NOT_HANDLED;
        }

        private void BeginShiftEmulation()
        {
            // Saves the real keyboard state and installs a copy with Shift released for the
            // replay.
            WinApi.GetKeyboardState(state);
            state.CopyTo(newState, 0);
            newState[WinApi.VK_SHIFT] = 0;
            WinApi.SetKeyboardState(newState);
        }

        private void EmulateShift(bool press)
        {
            // 0x80 is the key-down bit in a Win32 keyboard state byte.
            newState[WinApi.VK_SHIFT] = press ? (byte)0x80 : (byte)0x00;
            WinApi.SetKeyboardState(newState);
        }

        private void EndShiftEmulation()
        {
            WinApi.SetKeyboardState(state);
        }
    }
}
