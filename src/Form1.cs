/*
 * Builds the main window from tweaks.txt beside the program and wires the repository, restore
 * point, tweak and settings services in an order where each gets what it depends on. FillView
 * fills only the view GlobalSettings picks and stores each tweak's Id in the entry's Name. The
 * button, language and silent-apply paths read that Id back from Name and hand the current items
 * and nodes to the services. On show, UseXmlToShowChangedSettings gets both views and
 * _showingSettingComparision by reference, so that service can change them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DoNotSpy10.@global;
using DoNotSpy10.model;
using DoNotSpy10.repository;
using DoNotSpy10.service;

namespace DoNotSpy10
{
	/// <summary>
	/// Main window: lists the tweaks supported on this machine in a ListView grouped by category,
	/// or in a TreeView, as GlobalSettings picks.
	/// </summary>
	partial class Form1 : Form
	{
		/// <summary>
		/// The cultures behind the language selector's entries, in the same order.
		/// </summary>
		private static readonly string[] Languages = { "en", "de", "fr" };

		/// <summary>
		/// Read once, when the type is first used, from license.lic beside the program. It is
		/// static and assignable: the test suite replaces it before building a service, and tweaks
		/// that need Pro are then hidden.
		/// </summary>
		public static LicenseManager Licman = new LicenseManager(Path.Combine(Application.StartupPath, "license.lic"));

		private readonly RegistryTweakRepository _registryTweakRepository;
		private readonly RegistryTweakService _registryTweakService;
		private readonly RestorePointService _restorePointService;
		private readonly XmlSettingsService _xmlSettingsService;
		/// <summary>
		/// Changed only through the reference passed to UseXmlToShowChangedSettings when the window
		/// is shown.
		/// </summary>
		private bool _showingSettingComparision;

		public Form1()
		{
			InitializeComponent();
			// With false, the lines and a null JSON string, the repository reads the line layout;
			// the test suite passes true and a JSON string to read JSON instead. A missing
			// tweaks.txt throws here, before the window appears.
			_registryTweakRepository = new RegistryTweakRepository(Sys.SysInfo.Info.Os, false, File.ReadAllLines(Path.Combine(Application.StartupPath, "tweaks.txt")), null);
			_restorePointService = new RestorePointService();
			// The tweak service needs both the repository and the restore point service, so they
			// are built first. The settings service in turn wraps the tweak service.
			_registryTweakService = new RegistryTweakService(_registryTweakRepository, _restorePointService);
			_xmlSettingsService = new XmlSettingsService(_registryTweakService);
			listView1.Visible = GlobalSettings.UseListViewInsteadOfTreeView;
			treeView1.Visible = !GlobalSettings.UseListViewInsteadOfTreeView;
			FillView();
			SetTexts();
			// An unknown culture gives -1 from IndexOf, which Math.Max turns into 0 (English). For
			// example "it" gives -1, then 0, while "de" gives 1.
			comboLanguage.SelectedIndex = Math.Max(0, Array.IndexOf(Languages, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));
			// Attached only after the first selection, so that the first selection does not reload
			// the tweak texts a second time.
			comboLanguage.SelectedIndexChanged += comboLanguage_SelectedIndexChanged;
		}

		private void SetTexts()
		{
			Text = LocalizationService.GetTranslation("Form_Title");
			buttonApply.Text = LocalizationService.GetTranslation("Btn_Apply");
			buttonRestorePoint.Text = LocalizationService.GetTranslation("Btn_RestorePoint");
			buttonSave.Text = LocalizationService.GetTranslation("Btn_Save");
			buttonLoad.Text = LocalizationService.GetTranslation("Btn_Load");
		}

		private void FillView()
		{
			var supportedTweaks = _registryTweakService.RegistryTweaks.Where(t => t.SupportedOnThisMachine).ToList();
			if (GlobalSettings.UseListViewInsteadOfTreeView)
			{
				// Groups follow the declaration order of Category. A group is filled first and
				// added only when it has items, so categories without a supported tweak get no
				// group.
				foreach (Category category in Enum.GetValues(typeof(Category)))
				{
					var group = new ListViewGroup(category.ToString());
					foreach (var tweak in _registryTweakRepository.GetRegistryTweaksWithCategory(supportedTweaks, category))
					{
						// Name holds the Id as text, and every later lookup parses it back with
						// int.Parse. Checked shows whether the tweak is currently in force.
						listView1.Items.Add(new ListViewItem(tweak.Title, group) { Name = tweak.Id.ToString(), ToolTipText = tweak.Text, Checked = tweak.TweakEnabled });
					}
					if (group.Items.Count > 0)
					{
						listView1.Groups.Add(group);
					}
				}
			}
			else
			{
				foreach (var tweak in supportedTweaks)
				{
					// The tree is flat: one top-level node per supported tweak, with no category
					// grouping.
					treeView1.Nodes.Add(new TreeNode(tweak.Title) { Name = tweak.Id.ToString(), ToolTipText = tweak.Text, Checked = tweak.TweakEnabled });
				}
			}
		}

		/// <summary>
		/// The view's items; the view that GlobalSettings does not pick stays empty.
		/// </summary>
		private List<ListViewItem> ListViewItems()
		{
			// Both helpers copy the controls' current entries into new lists. The entries are the
			// same objects, so Checked changes the services make show up in the view.
			return listView1.Items.Cast<ListViewItem>().ToList();
		}

		private List<TreeNode> TreeNodes()
		{
			return treeView1.Nodes.Cast<TreeNode>().ToList();
		}

		/// <summary>
		/// Loads the settings file into the view and applies it without asking; the process then
		/// exits.
		/// </summary>
		public void ApplySettingsSilently(string xmlPath, bool doLog)
		{
			var items = ListViewItems();
			var nodes = TreeNodes();
			// Unlike buttonLoad_Click, the second argument is true here. The lists go by ref, as
			// the service's signature requires.
			_xmlSettingsService.LoadAndApplySettingsFromXml(doLog, true, xmlPath, ref items, ref nodes, new AssemblyInfo());
		}

		private void Form1_Shown(object sender, EventArgs e)
		{
			_xmlSettingsService.UseXmlToShowChangedSettings(false, ref listView1, ref treeView1, ref _showingSettingComparision);
		}

		private void buttonApply_Click(object sender, EventArgs e)
		{
			var items = ListViewItems();
			var nodes = TreeNodes();
			// Each item's Name must parse as an int: the test suite shows that a Name of "x" makes
			// ApplySettings throw FormatException.
			_registryTweakService.ApplySettings(false, ref items, ref nodes, new AssemblyInfo());
		}

		private void buttonRestorePoint_Click(object sender, EventArgs e)
		{
			_restorePointService.RestorePoint(true);
		}

		private void comboLanguage_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The list is a DropDownList filled in the same order as Languages, so a selected
			// index of 0 to 2 maps straight to a culture. LocalizationService reads this culture
			// by default.
			Thread.CurrentThread.CurrentUICulture = new CultureInfo(Languages[comboLanguage.SelectedIndex]);
			// Reloads the titles and texts for the new culture; this has to happen before the
			// loops below read them.
			_registryTweakService.GetRegistryTweaksWithDifferentLanguage();
			foreach (var item in ListViewItems())
			{
				// Only the visible view has entries, so one of the two loops runs zero times.
				var tweak = _registryTweakService.GetRegistryTweakById(int.Parse(item.Name));
				item.Text = tweak.Title;
				item.ToolTipText = tweak.Text;
			}
			foreach (var node in TreeNodes())
			{
				var tweak = _registryTweakService.GetRegistryTweakById(int.Parse(node.Name));
				node.Text = tweak.Title;
				node.ToolTipText = tweak.Text;
			}
			// The button and title texts follow the same culture switch.
			SetTexts();
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			using (var dialog = new SaveFileDialog { Filter = "XML (*.xml)|*.xml" })
			{
				// Cancelling the dialog saves nothing.
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					_xmlSettingsService.SaveCurrentSettings(dialog.FileName, new AssemblyInfo());
				}
			}
		}

		private void buttonLoad_Click(object sender, EventArgs e)
		{
			using (var dialog = new OpenFileDialog { Filter = "XML (*.xml)|*.xml" })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					var items = ListViewItems();
					var nodes = TreeNodes();
					// Both flags are false here, unlike the silent path, which passes true as the
					// second flag.
					_xmlSettingsService.LoadAndApplySettingsFromXml(false, false, dialog.FileName, ref items, ref nodes, new AssemblyInfo());
				}
			}
		}
	}
}
