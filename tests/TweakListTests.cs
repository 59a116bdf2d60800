/*
 * Builds tweak repositories and services from rows in the text layout or from JSON, and checks
 * parsing, build rules, licence gating and language switching. Row, Service and TestKey are shared
 * with the other test classes. Parallel runs are turned off for the assembly because the tests
 * change shared state: Sys.SysInfo.Info.Build, Form1.Licman, the thread's UI culture,
 * GlobalSettings and the test registry key.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DoNotSpy10.@global;
using DoNotSpy10.model;
using DoNotSpy10.repository;
using DoNotSpy10.service;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DoNotSpy10.Tests
{
	public class TweakListTests
	{
		internal const string TestKey = @"HKEY_CURRENT_USER\Software\DoNotSpy10Tests";

		/// <summary>A single-setting row in the layout of the shipped data file.</summary>
		internal static string Row(int id, string build, int product = 0, int license = 0)
		{
			// The first test asserts what Row(1, "10240") parses to. It is a Privacy tweak for
			// Windows10 and Windows81 with one DWord setting named Value1, enabled at "0" and
			// disabled at "1". The last two fields set the product and the licence.
			return id + "-" + build + ";6;" + TestKey + ";Value" + id + ";1;0;;2;1;;;;1;1;0;1;0;6,5;" + product + ";" + license;
		}

		internal static RegistryTweakService Service(params string[] rows)
		{
			return new RegistryTweakService(new RegistryTweakRepository(0, false, rows, null), new RestorePointService());
		}

		[Fact]
		public void RepositoryReadsBothLayoutsAndMakesABrokenRowNull()
		{
			// This row starts with an extra field before the id-build pair and carries two
			// settings, A and B.
			var multi = "2;4-10240;7;" + TestKey + ";A;1;0;2;1;" + TestKey + ";B;Allow;Deny;6;2;;;;;2;0;1;0;1;6;2;1";
			// The third row has no id-build pair; it comes back as a null entry rather than
			// throwing.
			var tweaks = new RegistryTweakRepository(0, false, new[] { Row(1, "10240"), multi, "no build rule" }, null).GetRegistryTweaks();

			var single = tweaks[0];
			Assert.Equal(1, single.Id);
			Assert.Equal(Category.Privacy, single.Category);
			Assert.Equal(new[] { SupportedSystem.Windows10, SupportedSystem.Windows81 }, single.OperatingSystem);
			Assert.Equal(Recommendation.Caution, single.Recommendation);
			Assert.True(single.ShowsGpoWarning && single.RequiresReboot && !single.RequiresAdminRights);
			Assert.Equal("0", single.RegistrySettings[0].ValueDataEnabled);
			Assert.Equal("1", single.RegistrySettings[0].ValueDataDisabled);
			Assert.Equal(RegistryValueType.DWord, single.RegistrySettings[0].ValueType);
			// A bare build is stored as an exclusive lower bound: "10240" gives 10239. -1 means
			// there is no upper bound.
			Assert.Equal(10239, single.SupportedBuildAfter);
			Assert.Equal(-1, single.SupportedBuildBefore);

			var twoSettings = tweaks[1];
			Assert.Equal(4, twoSettings.Id);
			Assert.Equal(Category.Search, twoSettings.Category);
			Assert.Equal(new[] { "A", "B" }, twoSettings.RegistrySettings.Select(s => s.RegistryValue));
			Assert.Equal("Deny", twoSettings.RegistrySettings[1].ValueDataEnabled);
			Assert.Equal(RegistryValueType.String, twoSettings.RegistrySettings[1].ValueType);
			Assert.Equal(OverridingRegistryHive.HKLM, twoSettings.RegistrySettings[1].OverridingHive);
			Assert.Equal(Recommendation.NotRecommended, twoSettings.Recommendation);
			Assert.True(twoSettings.RequiresAdminRights && !twoSettings.RequiresReboot);
			Assert.Equal(RegistryPlatform.X64, twoSettings.RegistryPlatform);
			Assert.Equal(SupportedProduct.OSBuild, twoSettings.SupportedProduct);
			Assert.Equal(SupportedUserLicense.Pro, twoSettings.SupportedUserLicense);

			Assert.Null(tweaks[2]);
		}

		[Fact]
		public void BuildRulesHaveExclusiveBoundsAndMinusOneIsOpen()
		{
			// Build is shared static state, which is one reason parallel runs are off.
			Sys.SysInfo.Info.Build = 18363;
			// All rows but 8 use product 2, which the first test shows as OSBuild, so the build
			// rule applies to them. At 18363: 1 passes (above 10239), 2 and 3 fail on exclusive
			// bounds, 4 matches exactly, 5 fails because 18363 is not below 18363, 6 and 7 pass.
			var service = Service(Row(1, "10240", 2), Row(2, ">18363", 2), Row(3, "<18363", 2), Row(4, "=18363", 2),
				Row(5, "10240<>18363", 2), Row(6, "18362<>18364", 2), Row(7, "<18364", 2), Row(8, ">20000", 0));

			// Row 8 uses product 0 and stays supported, even though 18363 is not above 20000.
			Assert.Equal(new[] { 1, 4, 6, 7, 8 }, service.RegistryTweaks.Where(t => t.SupportedOnThisMachine).Select(t => t.Id));
			// No resource has this key, so LocalizationService returns the key itself.
			Assert.Equal("Tweak_Title_8", service.GetRegistryTweakById(8).Title);
		}

		[Fact]
		public void ProTweaksStayHiddenWhenTheLicenceSignatureDoesNotVerify()
		{
			var licenseFile = Path.GetTempFileName();
			// A licensee line plus a base64 second line that does not verify against the public
			// key.
			File.WriteAllLines(licenseFile, new[] { "Someone", "c2lnbmF0dXJl" });
			Form1.Licman = new LicenseManager(licenseFile);
			// LicenseManager reads the file only in its constructor, so the file can be deleted at
			// once.
			File.Delete(licenseFile);

			var service = Service(Row(1, "10240"), Row(2, "10240", 0, 1));

			Assert.False(Form1.Licman.LicenseIsPro);
			Assert.True(service.GetRegistryTweakById(1).SupportedOnThisMachine);
			Assert.False(service.GetRegistryTweakById(2).SupportedOnThisMachine);
			// A tweak that is not supported here is left without a loaded title.
			Assert.Null(service.GetRegistryTweakById(2).Title);
		}

		[Fact]
		public void RepositoryReadsTweaksFromJson()
		{
			// The asserts below show the JSON numbers becoming enum values: Category 6 is Privacy,
			// OperatingSystem 6 is Windows10, licence 1 is Pro and ValueType 2 is DWord.
			var json = @"[{""Id"":9,""Category"":6,""OperatingSystem"":[6],""SupportedUserLicense"":1,""RegistrySettings"":[
				{""RegistryKey"":""HKEY_CURRENT_USER\\Software\\X"",""RegistryValue"":""V"",""ValueDataEnabled"":""0"",""ValueDataDisabled"":""1"",""ValueType"":2}]}]";

			// true selects JSON, so the line array can be null.
			var tweak = new RegistryTweakRepository(0, true, null, json).GetRegistryTweaks().Single();

			Assert.Equal(9, tweak.Id);
			Assert.Equal(Category.Privacy, tweak.Category);
			Assert.Equal(new[] { SupportedSystem.Windows10 }, tweak.OperatingSystem);
			Assert.Equal(SupportedUserLicense.Pro, tweak.SupportedUserLicense);
			Assert.Equal(@"HKEY_CURRENT_USER\Software\X", tweak.RegistrySettings[0].RegistryKey);
			Assert.Equal("0", tweak.RegistrySettings[0].ValueDataEnabled);
			Assert.Equal(RegistryValueType.DWord, tweak.RegistrySettings[0].ValueType);
		}

		[Fact]
		public void TitlesAndTextsFollowTheCultureWhenTheLanguageChanges()
		{
			var service = Service(Row(1, "10240"));
			var tweak = service.GetRegistryTweakById(1);

			Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");
			service.GetRegistryTweaksWithDifferentLanguage();
			// The tweak was fetched before the switch and still shows the new title, so the reload
			// updates the existing objects in place.
			Assert.Equal("Werbe-ID deaktivieren", tweak.Title);

			Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
			service.GetRegistryTweaksWithDifferentLanguage();
			Assert.Equal("Désactiver l'identifiant de publicité", tweak.Title);
			Assert.StartsWith("Les applications", tweak.Text);

			// Restores English for the tests that run after this one.
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
		}
	}
}
