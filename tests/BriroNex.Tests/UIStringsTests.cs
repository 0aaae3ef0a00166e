using System.Reflection;
using BriroNex.Resources;
using Xunit;

namespace BriroNex.Tests
{
    public class UIStringsTests
    {
        [Fact]
        public void EveryTextHasAValue()
        {
            // Values are read in the current UI culture; static properties need a null target.
            foreach (PropertyInfo property in typeof(UIStrings).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                // Properties that are not strings are skipped.
                if (property.PropertyType == typeof(string))
                {
                    Assert.False(string.IsNullOrEmpty((string)property.GetValue(null)), property.Name);
                }
            }
        }
    }
}
