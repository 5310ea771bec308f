using System;
using System.Drawing;
using NorvaVia.ThemeBuilder;
using Xunit;

namespace NorvaVia.Tests
{
    public class ThemeDataTests
    {
        [Fact]
        public void NamedColoursReadAndWriteTheirSlots()
        {
            var theme = new ThemeData();
            Assert.Equal(Color.DarkBlue, theme.themeColors[4]);
            theme.dots = Color.Red;
            Assert.Equal(Color.Red, theme.themeColors[40]);
            theme.navigationTrayBack = Color.Red;
            Assert.Equal(Color.FromArgb(192, 192, 192), theme.navigationTrayBack);
            Assert.Equal("tdywater.gif", theme.backGroundBitmap);
        }

        [Fact]
        public void SetThemeColorsRefusesAWrongLength()
        {
            var theme = new ThemeData();
            Assert.Throws<Exception>(() => theme.SetThemeColors(new Color[40]));
            var colors = new Color[41];
            colors[37] = Color.Green;
            theme.SetThemeColors(colors);
            Assert.Equal(Color.Green, theme.listRight1);
        }

        [Theory]
        [InlineData(3, false)]
        [InlineData(4, true)]
        [InlineData(16, true)]
        [InlineData(17, false)]
        [InlineData(25, true)]
        [InlineData(28, true)]
        [InlineData(29, false)]
        [InlineData(36, true)]
        public void ValidEntryMatchesTheMappedSlots(int id, bool valid)
        {
            Assert.Equal(valid, ThemeData.ValidEntry(id));
        }
    }
}
