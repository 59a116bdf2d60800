/*
 * For each test, sets Value1 to its enabled data 0, leaves Value2 absent and saves the state of
 * both tweaks to a temp file. The file therefore holds tweak 1 on and tweak 2 off. The tests then
 * load that file into check boxes, mark entries at start and write the change log. Dispose removes
 * the key and the file, and switches back to the list view that one test turns off.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using DoNotSpy10.@global;
using DoNotSpy10.service;
using Xunit;

namespace DoNotSpy10.Tests
{
	public class XmlSettingsTests : IDisposable
	{
		private readonly string _xmlPath = Path.GetTempFileName();
		private readonly XmlSettingsService _xmlSettingsService;

		public XmlSettingsTests()
		{
			Registry.SetValue(TweakListTests.TestKey, "Value1", 0);
			_xmlSettingsService = new XmlSettingsService(TweakListTests.Service(TweakListTests.Row(1, "10240"), TweakListTests.Row(2, "10240")));
			_xmlSettingsService.SaveCurrentSettings(_xmlPath, new AssemblyInfo());
		}

		public void Dispose()
		{
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\DoNotSpy10Tests", false);
			File.Delete(_xmlPath);
			GlobalSettings.UseListViewInsteadOfTreeView = true;
		}

		[Fact]
		public void SavedSettingsLoadBackIntoTheCheckBoxes()
		{
			var items = new List<ListViewItem> { new ListViewItem { Name = "1" }, new ListViewItem { Name = "2", Checked = true } };
			var nodes = new List<TreeNode>();

			// The check boxes end up as the file says, whatever they held before.
			_xmlSettingsService.LoadAndApplySettingsFromXml(false, false, _xmlPath, ref items, ref nodes, new AssemblyInfo());

			Assert.True(items[0].Checked);
			Assert.False(items[1].Checked);
		}

		[Fact]
		public void StartComparisonMarksOnlyTheItemsThatDifferFromTheFile()
		{
			// The comparison reads a settings file with this name beside the program, so the saved
			// file is copied there and always deleted afterwards.
			var besideProgram = Application.StartupPath + @"\DoNotSpy10-Settings.xml";
			File.Copy(_xmlPath, besideProgram, true);
			var listView = new ListView();
			listView.Items.Add(new ListViewItem("one") { Name = "1" });
			listView.Items.Add(new ListViewItem("two") { Name = "2" });
			var treeView = new TreeView();
			var showing = false;
			try
			{
				_xmlSettingsService.UseXmlToShowChangedSettings(true, ref listView, ref treeView, ref showing);
			}
			finally
			{
				File.Delete(besideProgram);
			}

			// Item one is unchecked while the file holds tweak 1 on, and only it gets three
			// trailing spaces and gray text. Item two, unchecked with tweak 2 off, keeps its text.
			Assert.Equal("one   ", listView.Items[0].Text);
			Assert.Equal(Color.Gray, listView.Items[0].ForeColor);
			Assert.Equal("two", listView.Items[1].Text);
		}

		[Fact]
		public void LoggedLoadWritesWhatEachSettingWasAndIs()
		{
			// The expected log lines are English.
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
			var directory = Environment.CurrentDirectory;
			// log.txt is written to the current directory, so the test moves to the temp folder
			// and starts from an empty log.
			Environment.CurrentDirectory = Path.GetTempPath();
			File.Delete("log.txt");
			try
			{
				var items = new List<ListViewItem> { new ListViewItem { Name = "1" }, new ListViewItem { Name = "2", Checked = true } };
				var nodes = new List<TreeNode>();
				_xmlSettingsService.LoadAndApplySettingsFromXml(true, false, _xmlPath, ref items, ref nodes, new AssemblyInfo());
				GlobalSettings.UseListViewInsteadOfTreeView = false;
				nodes = new List<TreeNode> { new TreeNode { Name = "2", Checked = true } };
				// In the tree view, setting 1 has no node and gets only its heading. Node 2 goes
				// from checked to the file's disabled state.
				_xmlSettingsService.LoadAndApplySettingsFromXml(true, false, _xmlPath, ref items, ref nodes, new AssemblyInfo());

				Assert.Equal(new[] { "", "--- Setting (1) ---", "Was: disabled", "Now: enabled", "", "--- Setting (2) ---", "Was: enabled", "Now: disabled", "************ DONE **********",
					"", "--- Setting (1) ---", "", "--- Setting (2) ---", "Was: enabled", "Now: disabled", "************ DONE **********" }, File.ReadAllLines("log.txt"));
				Assert.False(nodes[0].Checked);
			}
			finally
			{
				File.Delete("log.txt");
				// Restores the directory that the other tests rely on.
				Environment.CurrentDirectory = directory;
			}
		}
	}
}
