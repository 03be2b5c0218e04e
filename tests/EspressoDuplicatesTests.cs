/*
 * Checks two EspressoDuplicates helpers with fixed inputs. SanitizeAppName is run against an
 * instance that already holds three application names, and SanitizeEspressoDescription against a
 * string of punctuation and against null.
 */
using System;
using RalneVio.Classes.EspressoDuplicates;
using SYSPROInstanceLibrary;
using Xunit;

namespace RalneVio.Tests
{
    public class EspressoDuplicatesTests
    {
        [Fact]
        public void SanitizeAppNameFindsAFreeName()
        {
            // The expected answers treat names as taken whatever their case and surrounding
            // spaces. App is held and app1 blocks App1, which gives App2; " Other " blocks OTHER,
            // which gives OTHER1; New is free, so it comes back unchanged.
            var erp = new SYSPROInstance("App", "app1", " Other ");
            var duplicates = new EspressoDuplicates();

            Assert.Equal("App2", duplicates.SanitizeAppName(erp, "App"));
            Assert.Equal("OTHER1", duplicates.SanitizeAppName(erp, "OTHER"));
            Assert.Equal("New", duplicates.SanitizeAppName(erp, "New"));
            // With the third argument true, the space and the dot also become underscores.
            Assert.Equal("My_App_v2", duplicates.SanitizeAppName(erp, "My App.v2", true));
        }

        [Fact]
        public void SanitizeEspressoDescriptionReplacesEachListedCharacter()
        {
            Assert.Equal("a_b_c_d_e_f_g", EspressoDuplicates.SanitizeEspressoDescription("a/b?c&d(e)f\tg"));
            Assert.Equal("", EspressoDuplicates.SanitizeEspressoDescription(null));
        }
    }
}
