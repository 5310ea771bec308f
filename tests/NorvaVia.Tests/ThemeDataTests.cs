/*
 * Checks that ThemeData.SetThemeColors throws for 40 colors but accepts 41, putting index 37 into
 * listRight1. It also checks that ValidEntry accepts slot 4 but not slot 3.
 */
using System;
using System.Drawing;
using NorvaVia.ThemeBuilder;
using Xunit;

namespace NorvaVia.Tests
{
    public class ThemeDataTests
    {
        [Fact]
        public void SetThemeColorsRefusesAWrongLength()
        {
            var theme = new ThemeData();
            // Assert.Throws matches the exact type, so the refusal must be a plain Exception
            // rather than a subclass.
            Assert.Throws<Exception>(() => theme.SetThemeColors(new Color[40]));
            var colors = new Color[41];
            colors[37] = Color.Green;
            theme.SetThemeColors(colors);
            Assert.Equal(Color.Green, theme.listRight1);
        }

        [Theory]
        [InlineData(3, false)]
        [InlineData(4, true)]
        public void ValidEntryMatchesTheMappedSlots(int id, bool valid)
        {
            Assert.Equal(valid, ThemeData.ValidEntry(id));
        }
    }
}
