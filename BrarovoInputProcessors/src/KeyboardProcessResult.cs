namespace Brarovo.Input.Processors
{
    /// <summary>
    /// What the caller of KeyboardMessageProcessor.ProcessMessage does with the message.
    /// </summary>
    public enum KeyboardProcessResult
    {
        /// <summary>Not card input: the message goes on as usual.</summary>
        MESSAGE_NOT_HANDLED,
        /// <summary>Kept in the card buffer: the message is swallowed.</summary>
        MESSAGE_HANDLED,
        /// <summary>The first card key: swallowed, and the timeout timer starts.</summary>
        START_TIMER,
        /// <summary>Not a card after all: the buffer is sent on, then the message goes on as usual.</summary>
        RESEND_BUFFER,
        /// <summary>Not a card after all: the buffer is sent on, then the message is posted after it.</summary>
        RESEND_BUFFER_REPOST,
        /// <summary>Not a card after all: the buffer, which holds the message, is sent on.</summary>
        RESEND_BUFFER_HANDLED,
        /// <summary>The card is read: KeyboardMessageProcessor.Card holds its track.</summary>
        CARD_RECEIVED
    }
}
