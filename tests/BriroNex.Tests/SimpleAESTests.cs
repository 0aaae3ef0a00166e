using BriroNex.Utils;
using Xunit;

namespace BriroNex.Tests
{
    public class SimpleAESTests
    {
        [Fact]
        public void DecryptsTheUpgradeFeedValues()
        {
            // Made with: printf '1.0.1.0' | openssl enc -aes-256-cbc -K <key> -iv <iv> -base64 -A (likewise the link)
            SimpleAES aes = new SimpleAES();
            Assert.Equal("1.0.1.0", aes.DecryptString("san2PCe4+wB2bVQyjbEYjQ=="));
            Assert.Equal("http://localhost:8080/upgrade.zip",
                aes.DecryptString("4dc85amAaji8Fl0jLBkIgjqE56nLE8gqJsj0AsFBG1bWFqbFdJktxZV170rFTat3"));
        }
    }
}
