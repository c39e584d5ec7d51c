using System;
using System.Linq;

namespace Ion.Sdk.Idi
{
    /// <summary> The execution flow result parameter. </summary>
    public class FlowSettingsAutoSequenceCommandParameter : AutoSequenceCommandParameter
    {
        /// <summary> The execution flow type. Combinations are possible. </summary>
        [Flags]
        public enum FlowType
        {
            /// <summary> Proceed to the next auto sequence command (ignores flags). </summary>
            Proceed = 1,
            /// <summary> The status ends the remaining auto sequence commands and marks the test status. </summary>
            End_Status = 2,
            /// <summary> The alarm ends the remaining auto sequence commands and notifies the operator via alarm. </summary>
            Alarm = 4,
        }

        private FlowType flowType = FlowType.Proceed;
        private readonly FlowType defaultFlowType = FlowType.Proceed;

        protected internal override int Id => ID;

        internal const int ID = 17; 

        internal FlowSettingsAutoSequenceCommandParameter() { }

        /// <summary> The execution flow type. Combinations are possible. </summary>
        public FlowType Flow
        {
            get => flowType;
            internal set
            {
                flowType = value;
                SetText(FlowTypeToText(value));
            }
        }

        protected override string GetDefaultText() => FlowTypeToText(defaultFlowType);
        protected override void OnTextSet(string text) => flowType = TextToFlowType(text);

        private static FlowType[] GetFlags(FlowType input) => Enum.GetValues(typeof(FlowType)).Cast<FlowType>()
            .Where(d => input.HasFlag(d)).OrderBy(d => (int)d).ToArray();
        private static string FlowTypeToText(FlowType input)
        {
            string s = string.Empty;
            FlowType[] fts = GetFlags(input);
            for (int j = 0; j < fts.Length; j++)
            {
                s += Enum.GetName(typeof(FlowType), fts[j]);
                if (j != fts.Length - 1)
                {
                    s += ";";
                }
            }

            return s;
        }
        private static FlowType TextToFlowType(string input)
        {
            string[] sp = input.Split(';');
            FlowType ft = (FlowType)0;

            foreach (string str in sp)
            {
                ft |= (FlowType)Enum.Parse(typeof(FlowType), str);
            }

            return ft;
        }
    }
}
