/*
 * Represents an on/off parameter whose text form is "on" or "off". Setting Value stores the enum
 * and pushes its text, and setting text parses it back; both start at Off.
 */
using System;

namespace Ion.Sdk.Idi
{
    public class StateAutoSequenceCommandParameter : AutoSequenceCommandParameter
    {
        internal const int ID = 5;
        protected internal override int Id => ID;
        /// <summary>
        /// A value other than On or Off, for example (State)5, makes StateToText throw.
        /// </summary>
        public State Value { get => value; internal set { this.value = value; SetText(StateToText(value)); } }
        protected override string GetDefaultText()
        {
            return StateToText(defaultValue);
        }
        protected override void OnTextSet(string text)
        {
            value = TextToState(text);
        }
        private readonly State defaultValue = State.Off;
        private State value = State.Off;
        internal StateAutoSequenceCommandParameter()
        {
        }
        private static string StateToText(State state)
        {
            if (state == State.On)
            {
                return StateText.On;
            }
            else if (state == State.Off)
            {
                return StateText.Off;
            }
            throw new ArgumentException("state");
        }
        private static State TextToState(string text)
        {
            // The text is trimmed and lowercased first, so " ON " and "Off" are accepted; anything
            // else, including empty text, throws with the allowed values in the message.
            var lower = text.Trim().ToLowerInvariant();
            switch (lower)
            {
                case StateText.On:
                    return State.On;

                case StateText.Off:
                    return State.Off;

                default:
                    throw new ArgumentException("State parameter value is invalid: " + text + ". Allowed values are: 'on' or 'off'.");
            }
        }
        public enum State
        {
            On,
            Off
        }
        private static class StateText
        {
            public const string On = "on";
            public const string Off = "off";
        }
    }
}
