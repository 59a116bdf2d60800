/*
 * Writes a two-setting tweak under the test key in the current user's hive and checks that the
 * tweak service reads its state back. Dispose deletes that key after each test.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using DoNotSpy10.service;
using Xunit;

namespace DoNotSpy10.Tests
{
	public class ApplyTests : IDisposable
	{
		public void Dispose()
		{
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\DoNotSpy10Tests", false);
		}

		[Fact]
		public void SetRegistryTweakWritesOnAndOffDataThatTheServiceReadsBack()
		{
			var key = TweakListTests.TestKey;
			// As the asserts below show, writing with disable false puts 0 into the DWord "Number"
			// and "Deny" into the string "Text".
			var service = TweakListTests.Service("2;1-10240;7;" + key + ";Number;1;0;2;1;" + key + ";Text;Allow;Deny;6;1;;;;;0;0;0;0;0;6;0;0");
			var tweak = service.GetRegistryTweakById(1);
			// Neither value exists yet, so the tweak reads as off.
			Assert.False(tweak.TweakEnabled);

			new RegistryService().SetRegistryTweak(ref tweak, false);
			Assert.Equal(0, Registry.GetValue(key, "Number", null));
			Assert.Equal("Deny", Registry.GetValue(key, "Text", null));
			Assert.True(service.TweakIsEnabledAndShouldBeChecked(ref tweak));

			Registry.SetValue(key, "Text", "Allow");
			// Changing one of the two settings back is enough to make the whole tweak read as off.
			Assert.False(service.TweakIsEnabledAndShouldBeChecked(ref tweak));

			new RegistryService().SetRegistryTweak(ref tweak, true);
			Assert.Equal(1, Registry.GetValue(key, "Number", null));
			// The value is stored as a DWORD rather than a string.
			Assert.Equal(RegistryValueKind.DWord, Registry.CurrentUser.OpenSubKey(@"Software\DoNotSpy10Tests").GetValueKind("Number"));
			Assert.False(service.TweakIsEnabledAndShouldBeChecked(ref tweak));
			Assert.False(tweak.TweakEnabled);

			var items = new List<ListViewItem> { new ListViewItem { Name = "x" } };
			var nodes = new List<TreeNode>();
			// The Name "x" does not parse as an Id. A second call throws the same exception.
			Assert.Throws<FormatException>(() => service.ApplySettings(true, ref items, ref nodes, null));
			Assert.Throws<FormatException>(() => service.ApplySettings(true, ref items, ref nodes, null));
		}
	}
}
