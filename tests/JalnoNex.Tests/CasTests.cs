using System;
using Xunit;

namespace JalnoNex.Tests
{
    public class CasTests
    {
        [Fact]
        public void SetsDateFromDayMonthYearHourMinuteSecond()
        {
            var cas = new Cas();
            cas.AktualizovatCas(new[] { 19, 3, 2022, 7, 5, 9 });
            Assert.Equal("07:05:09", cas.VratitCas());
            Assert.Equal("19.3.2022", cas.VratitDatum());
            Assert.Equal(60, cas.VratitRozdilSekund(new DateTime(2022, 3, 19, 7, 6, 9)));
        }

        [Fact]
        public void WeekendAndHolidayAreTold()
        {
            var cas = new Cas();
            cas.AktualizovatCas();
            Assert.False(cas.JeVikendNeboSvatek());
            cas.jeStatniSvatekCR = true;
            Assert.True(cas.JeVikendNeboSvatek());
            cas.jeStatniSvatekCR = false;
            cas.AktualizovatCas(new[] { 19, 3, 2022, 12, 0, 0 });
            Assert.True(cas.JeVikendNeboSvatek());
            cas.AktualizovatCas(new[] { 20, 3, 2022, 12, 0, 0 });
            Assert.Equal(0, cas.VratitDenVtydnu());
            Assert.True(cas.JeVikendNeboSvatek());
        }
    }
}
