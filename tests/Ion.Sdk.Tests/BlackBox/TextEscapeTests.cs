using Ion.Sdk.Ici;
using Xunit;

namespace Ion.Sdk.Tests.BlackBox;

// The instrument writes characters outside ASCII in a line's details as #uXXXX.
public class TextEscapeTests
{
    [Fact]
    public void EscapedCharactersInADetailAreRead()
    {
        var message = Assert.IsType<BlackBoxCustomMessage>(
            Assert.IsType<BlackBoxResponse.Message>(BlackBoxResponse.Resolve(BlackBoxCommand.Parse("MSG 3;CUSTOM (Caf#u00e9 #u2264 5)"))).Payload);

        Assert.Equal("Café ≤ 5", message.Text);
    }
}
