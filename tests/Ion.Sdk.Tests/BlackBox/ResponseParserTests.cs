/*
 * Checks how single black-box lines, parsed by BlackBoxCommand.Parse and mapped by
 * BlackBoxResponse.Resolve, turn into typed responses: which element of a line picks the response
 * type, how numbers, parenthesised texts and lists are read, and which lines resolve to null or
 * throw. Each line is written out in full, so every test shows the exact shape the parser accepts.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici;
using Xunit;

namespace Ion.Sdk.Tests.BlackBox
{
    /// <summary>
    /// The rules by which the instrument's black-box lines become responses.
    /// </summary>
    public class ResponseParserTests
    {
        /// <summary>
        /// Runs both stages, so each test sees the final response, a null, or the exception either
        /// stage raises.
        /// </summary>
        private static BlackBoxResponse Resolve(string line) => BlackBoxResponse.Resolve(BlackBoxCommand.Parse(line));

        [Fact]
        public void IntermediateResultTakesItsOwnStatusAndTheStepIndexAndCount()
        {
            // RESULT gives the id and the bracketed value text; STATUS, AT_STEP and COUNT fill the
            // status and step fields, while LIMIT is present but not checked.
            var result = Assert.IsType<BlackBoxResponse.SingleTest.IntermediateResult>(
                Resolve("ST;RESULT 5 (12.3 V);LIMIT 2 (230);STATUS (Failed);AT_STEP 2;COUNT 7"));

            Assert.Equal(5, result.Payload.ResultId);
            Assert.Equal("12.3 V", result.Payload.Value);
            Assert.Equal(GeneralStatus.Failed, result.Payload.Status);
            Assert.Equal(2, result.SequenceStepIndex);
            Assert.Equal(7, result.SequenceStepCount);
        }

        [Fact]
        public void SingleTestResponsesReadTheirOwnElement()
        {
            var start = Assert.IsType<BlackBoxResponse.SingleTest.Start>(Resolve("ST;START 12;AT_STEP 1;COUNT 3"));
            Assert.Equal(12, start.Payload.Measurement.MeasurementId);
            Assert.Equal((1, 3), (start.SequenceStepIndex, start.SequenceStepCount));

            Assert.Equal(GeneralStatus.Passed, Assert.IsType<BlackBoxResponse.SingleTest.Status>(Resolve("ST;STATUS (Passed)")).Payload);
            // A status text the parser does not know, here undefined, maps to Required rather than
            // failing.
            Assert.Equal(GeneralStatus.Required, Assert.IsType<BlackBoxResponse.SingleTest.Status>(Resolve("ST;STATUS (undefined)")).Payload);
            // The bracketed list is split at its commas, with the blank after each comma dropped.
            Assert.Equal(new[] { "Proceed", "Skip" }, Assert.IsType<BlackBoxResponse.SingleTest.Actions>(Resolve("ST;ACTIONS (Proceed, Skip)")).Payload);
            Assert.Equal("12", Assert.IsType<BlackBoxResponse.SingleTest.IconOn>(Resolve("ST;ICON_ON 12")).Id);

            var status = Assert.IsType<BlackBoxResponse.SingleTest.MeasuringStatusOn>(Resolve("ST;MEASURING_STATUS_ON 2 (5 MOhm)"));
            Assert.Equal(("2", "5 MOhm"), (status.Id, status.Value));
            // A known ST element with no response type resolves to null, unlike the unknown lines
            // below, which throw.
            Assert.Null(Resolve("ST;PAGE 1"));
        }

        [Fact]
        public void HelpCommanderAndErrorLines()
        {
            // HELP lines are told apart by their # or * element: keys versus actions.
            Assert.Equal(new[] { "Enter", "Esc" }, Assert.IsType<BlackBoxResponse.Help.Key>(Resolve("HELP;# (Enter,Esc)")).Payload);
            Assert.Equal(new[] { "StopTest" }, Assert.IsType<BlackBoxResponse.Help.Action>(Resolve("HELP;* (StopTest)")).Payload);
            Assert.Equal("Enter", Assert.IsType<BlackBoxResponse.Commander>(Resolve("COMMANDER;KEY (Enter)")).Key);

            // The instrument names its error "Error" in answers to a command and "ERROR" in a session.
            var error = Assert.IsType<BlackBoxResponse.Error>(Resolve("Error 15 (Busy)"));
            Assert.Equal((15, "Busy"), (error.Payload, error.Comment));

            // An unknown first element (BEEP) and an unknown message kind (BALLOON) both throw
            // instead of resolving to null.
            Assert.Throws<InstrumentChannelCommunicationException>(() => Resolve("BEEP"));
            Assert.Throws<InstrumentChannelCommunicationException>(() => Resolve("MSG 3;BALLOON 7"));
        }

        [Theory]
        [InlineData("MSG 3;NOTIFICATION 7", typeof(BlackBoxNotificationMessage))]
        [InlineData("MSG 3;ASK 7 (Continue?)", typeof(BlackBoxAskMessage))]
        [InlineData("MSG 3;CUSTOM (Plug the probe in)", typeof(BlackBoxCustomMessage))]
        [InlineData("MSG 3;KEYBOARD 7 (PIN);TEXT_TYPE Numeric", typeof(BlackBoxKeyboardMessage))]
        public void MessagesAreTypedByTheirKind(string line, System.Type type)
        {
            var message = Assert.IsType<BlackBoxResponse.Message>(Resolve(line)).Payload;

            Assert.IsType(type, message);
            // The MSG number is kept as the id text "3", not as an int.
            Assert.Equal("3", message.Id);
            if (message is BlackBoxKeyboardMessage keyboard)
                Assert.Equal(("7", "PIN", BlackBoxMessageTextTypes.Numeric), (keyboard.ContentId, keyboard.Name, keyboard.TextType));
        }

        [Fact]
        public void InspectionCheckBoxCarriesItsTreeAndStep()
        {
            var checkBox = Assert.IsType<BlackBoxResponse.Inspection.CheckBox>(
                Resolve("IS;CHECK_BOX;ID (c1);PARENT_ID (r0);NAME (Cable);CAPTION (Cable intact);STATUS_VALUES (Yes, No);AT_STEP 4;COUNT 9"));

            // STATUS_VALUES stays one string, "Yes, No", rather than being split as ACTIONS is.
            Assert.Equal(("c1", "r0", "Cable", "Yes, No"), (checkBox.Payload.Id, checkBox.Payload.ParentId, checkBox.Payload.Name, checkBox.Payload.StatusValues));
            Assert.Equal((4, 9), (checkBox.SequenceStepIndex, checkBox.SequenceStepCount));
        }

        [Fact]
        public void AutoSequenceLines()
        {
            Assert.Equal(GeneralStatus.Failed, Assert.IsType<BlackBoxResponse.AutoSequence.Status>(Resolve("AT;STATUS (Failed)")).Payload);

            var pause = Assert.IsType<BlackBoxResponse.AutoSequence.Pause>(Resolve("AT;PAUSE;TYPE (Passive);DURATION (PT5S);TEXT (Plug in)"));
            // DURATION stays the raw text PT5S, and the absent IMAGE element reads as an empty
            // string.
            Assert.Equal(("Passive", "PT5S", "Plug in", ""), (pause.Type, pause.Duration, pause.Text, pause.Image));

            var appliance = Assert.IsType<BlackBoxResponse.AutoSequence.ApplianceInfo>(Resolve("AT;APPLIANCE_INFO;TSN (T-1);VERSION (2.1);PLAID (7)")).Payload;
            // PLAID alone is read as a number; TSN and VERSION stay text.
            Assert.Equal(("T-1", "2.1", 7), (appliance.Tsn, appliance.Version, appliance.Plaid));
        }
    }
}
