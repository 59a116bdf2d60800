/*
 * Connects a settings XML file to the tweak list shown in the UI, in three ways. One method
 * compares a fixed file in the startup folder with the current check states and highlights the
 * items that differ. Another reads a chosen file, sets check states on the original item lists and
 * can pass those lists to RegistryTweakService.ApplySettings. The third writes every tweak's id
 * and enabled flag to a file. All three share one format: a root element holding Setting elements
 * whose ID and Enabled attributes are the only ones read back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DoNotSpy10.model;
using DoNotSpy10.@global;

namespace DoNotSpy10.service
{
    internal class XmlSettingsService
    {
        /// <summary>
        /// Source of the tweak list that SaveCurrentSettings writes, and of the apply step that
        /// runs after loading.
        /// </summary>
        private readonly RegistryTweakService _registryTweakService;

        public XmlSettingsService(RegistryTweakService registryTweakService)
        {
            _registryTweakService = registryTweakService;
        }

        /// <summary>
        /// Highlights every item whose check state disagrees with the startup-folder settings file
        /// and reports the count only through a warning box. showingSettingComparision is set to
        /// true only when that box is shown and is never reset to false.
        /// </summary>
        public void UseXmlToShowChangedSettings(bool silent, ref ListView listView, ref TreeView treeView,
            ref bool showingSettingComparision)
        {
            try
            {
                // Counts Setting elements whose Enabled value is "1" or "0" and opposite to the
                // item's check state; other values never count.
                int totalDeviations = 0;

                // A missing file ends the method with no message and no change.
                if (File.Exists(Application.StartupPath + @"\DoNotSpy10-Settings.xml"))
                {
                    // Check XML File
                    using (var reader = XmlReader.Create(Application.StartupPath + @"\DoNotSpy10-Settings.xml"))
                    {
                        // IsStartElement also returns true for self-closing elements, which is the
                        // form SaveCurrentSettings writes for each Setting.
                        while (reader.Read())
                        {
                            if (reader.IsStartElement())
                            {
                                switch (reader.Name)
                                {
                                    // Neither the root element nor its Version attribute is
                                    // checked.
                                    case "DoNotSpy10-Settings":
                                        break;
                                    case "Setting":
                                        // +++ Check For Valid Settings.XML File +++
                                        var id = reader["ID"];
                                        var enabled = reader["Enabled"];

                                        // An element missing either attribute is skipped.
                                        if (id != null && enabled != null)
                                        {
                                            // +++ Check Setting From XML With Current List-/TreeView Item +++
                                            var setting = int.Parse(id);
                                            // setting comes from int.Parse, so a non-numeric ID
                                            // throws, and the general catch abandons the rest of
                                            // the file without a message.
                                            if (GlobalSettings.UseListViewInsteadOfTreeView)
                                            {
                                                // IDs above the item count are skipped even if an
                                                // item carries that name; with five items named 1 to
                                                // 5, ID 6 is ignored.
                                                if (setting <= listView.Items.Count)
                                                {
                                                    int lvItem = -1;
                                                    // Finds the first item whose Name parses to the ID;
                                                    // every name checked before a match must be numeric,
                                                    // or int.Parse throws.
                                                    for (int i = 0; i < listView.Items.Count; i++)
                                                    {
                                                        if (int.Parse(listView.Items[i].Name) == setting)
                                                        {
                                                            lvItem = i;
                                                            break;
                                                        }
                                                    }
                                                    // lvItem stays -1 when no item has that name, and
                                                    // such IDs are skipped without counting.
                                                    if (lvItem != -1)
                                                    {
                                                        var currentSetting = listView.Items[lvItem].Checked;

                                                        // Example: an unchecked item with Enabled="1" counts
                                                        // one deviation, while a checked item with "1"
                                                        // counts none.
                                                        if (currentSetting == false && enabled == @"1")
                                                        {
                                                            totalDeviations = totalDeviations + 1;
                                                            // Marks the item gray and bold and appends three
                                                            // spaces; the marks are never removed here, so a
                                                            // second call appends three more.
                                                            listView.Items[lvItem].ForeColor = Color.Gray;
                                                            listView.Items[lvItem].Font = new Font(listView.Font,
                                                                FontStyle.Bold);
                                                            listView.Items[lvItem].Text = listView.Items[lvItem].Text +
                                                                                          @"   ";
                                                        }
                                                        else if (currentSetting && enabled == @"0")
                                                        {
                                                            totalDeviations = totalDeviations + 1;
                                                            listView.Items[lvItem].ForeColor = Color.Gray;
                                                            listView.Items[lvItem].Font = new Font(listView.Font,
                                                                FontStyle.Bold);
                                                            listView.Items[lvItem].Text = listView.Items[lvItem].Text +
                                                                                          @"   ";
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Only root nodes are searched, so child nodes of
                                                // the tree are never compared.
                                                if (setting <= treeView.Nodes.Count)
                                                {
                                                    int treeNode = -1;
                                                    for (int i = 0; i < treeView.Nodes.Count; i++)
                                                    {
                                                        if (int.Parse(treeView.Nodes[i].Name) == setting)
                                                        {
                                                            treeNode = i;
                                                            break;
                                                        }
                                                    }
                                                    if (treeNode != -1)
                                                    {
                                                        var currentSetting = treeView.Nodes[treeNode].Checked;

                                                        // Same rule and marking as the list branch, using
                                                        // NodeFont for the bold font.
                                                        if (currentSetting == false && enabled == @"1")
                                                        {
                                                            totalDeviations = totalDeviations + 1;
                                                            treeView.Nodes[treeNode].ForeColor = Color.Gray;
                                                            treeView.Nodes[treeNode].NodeFont = new Font(treeView.Font,
                                                                FontStyle.Bold);
                                                            treeView.Nodes[treeNode].Text =
                                                                treeView.Nodes[treeNode].Text + @"   ";
                                                        }
                                                        else if (currentSetting && enabled == @"0")
                                                        {
                                                            totalDeviations = totalDeviations + 1;
                                                            treeView.Nodes[treeNode].ForeColor = Color.Gray;
                                                            treeView.Nodes[treeNode].NodeFont = new Font(treeView.Font,
                                                                FontStyle.Bold);
                                                            treeView.Nodes[treeNode].Text =
                                                                treeView.Nodes[treeNode].Text + @"   ";
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    } // end using
                    // In silent mode deviations are counted, but nothing is reported and the flag
                    // stays as it was.
                    if (totalDeviations > 0 && !silent) {
                        // The count is appended directly to the translated text, so 3 deviations
                        // yield that text followed by "3".
                        MessageBox.Show(LocalizationService.GetTranslation("Msg_Text_SettingsChanged") +
                                        totalDeviations,
                            LocalizationService.GetTranslation("Msg_Title_SettingsChanged"), MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        
                        showingSettingComparision = true;
                    }
                }
            }
            catch (XmlException exception)
            {
                // A malformed file is logged and deleted from the startup folder, so the next call
                // finds no file; highlights already applied remain.
                LogService.LogError(exception);
                if (File.Exists(Application.StartupPath + @"\DoNotSpy10-Settings.xml"))
                {
                    File.Delete(Application.StartupPath + @"\DoNotSpy10-Settings.xml");
                }
            }
            catch (Exception ex)
            {
                // Other errors, such as a non-numeric ID or item name, are only logged, and the
                // file is kept.
                LogService.LogError(ex);
            }
        }

        /// <summary>
        /// Sets the check state of matching entries in the original item lists from a settings
        /// file, optionally logging each change, and with saveSettings then calls ApplySettings on
        /// those lists. Only the lists are changed, not the visible controls. Errors are logged,
        /// shown and rethrown, so callers must handle them.
        /// </summary>
        public void LoadAndApplySettingsFromXml(bool parameterSilentXmlApplyDoLog, bool saveSettings, string xmlPath,
            ref List<ListViewItem> originalLvItems, ref List<TreeNode> originalTreeNodes, AssemblyInfo assemblyInfo)
        {
            try
            {
                int setting;
                // True selects a branch that appends a before-and-after record for each setting to
                // log.txt; false applies the same updates without logging.
                if (parameterSilentXmlApplyDoLog)
                {
                    // log.txt is resolved against the current directory and opened, and created if
                    // absent, before the XML file's existence is checked; each run appends to it.
                    using (var logfile = File.AppendText("log.txt"))
                    {
                        // A missing file is reported with a message box even in this logging
                        // branch, and nothing is written to the log.
                        if (!File.Exists(xmlPath))
                        {
                            MessageBox.Show(@"Settings XML not found!", @"XML missing", MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                        }
                        else
                        {
                            // Create an XmlReader
                            using (var reader = XmlReader.Create(xmlPath))
                            {
                                // Setting elements are handled in file order; a repeated ID is
                                // applied again, so its last occurrence wins.
                                while (reader.Read())
                                {
                                    if (reader.IsStartElement())
                                    {
                                        switch (reader.Name)
                                        {
                                            case "DoNotSpy10-Settings":
                                                break;
                                            case "Setting":
                                                // +++ Check For Valid Settings.XML File +++
                                                var id = reader["ID"];
                                                var enabled = reader["Enabled"];

                                                // An element missing either attribute is invalid.
                                                if (id == null || enabled == null)
                                                {
                                                    // The invalid element is logged and skipped, and
                                                    // later Setting elements are still processed.
                                                    logfile.WriteLine(@"Invalid Settings XML!");
                                                }
                                                else
                                                {
                                                    // A non-numeric ID throws; the catch logs it, shows
                                                    // it and rethrows it, and ApplySettings is not
                                                    // reached.
                                                    setting = int.Parse(id);
                                                    logfile.WriteLine(@"");
                                                    // The header lines are written before the lookup, so
                                                    // an ID with no matching item leaves only its header
                                                    // in the log.
                                                    logfile.WriteLine(@"--- Setting (" + id + @") ---");
                                                    if (GlobalSettings.UseListViewInsteadOfTreeView)
                                                    {
                                                        int lvItem = -1;
                                                        // Unlike the comparison method, any ID is looked up
                                                        // regardless of the list's size.
                                                        for (int i = 0; i < originalLvItems.Count; i++)
                                                        {
                                                            if (int.Parse(originalLvItems[i].Name) == setting)
                                                            {
                                                                lvItem = i;
                                                                break;
                                                            }
                                                        }

                                                        if (lvItem != -1)
                                                        {
                                                            var currentSetting = originalLvItems[lvItem].Checked;

                                                            // Records the state before the change; for example,
                                                            // a checked item with Enabled="0" logs the
                                                            // was-enabled and is-disabled texts and is then
                                                            // unchecked.
                                                            logfile.WriteLine(currentSetting
                                                                ? LocalizationService.GetTranslation("Log_Status_WasEnabled")
                                                                : LocalizationService.GetTranslation("Log_Status_WasDisabled"));
                                                            // The second line tells the state that the file sets.
                                                            logfile.WriteLine(enabled == "1"
                                                                ? LocalizationService.GetTranslation("Log_Status_IsEnabled")
                                                                : LocalizationService.GetTranslation("Log_Status_IsDisabled"));

                                                            // Any value other than "1", such as "true", unchecks
                                                            // the item.
                                                            originalLvItems[lvItem].Checked = (enabled == @"1");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        int treeItem = -1;
                                                        // Same lookup, logging and update as the list
                                                        // branch, applied to originalTreeNodes.
                                                        for (int i = 0; i < originalTreeNodes.Count; i++)
                                                        {
                                                            if (int.Parse(originalTreeNodes[i].Name) == setting)
                                                            {
                                                                treeItem = i;
                                                                break;
                                                            }
                                                        }

                                                        if (treeItem != -1)
                                                        {
                                                            var currentSetting = originalTreeNodes[treeItem].Checked;

                                                            logfile.WriteLine(currentSetting
                                                                ? LocalizationService.GetTranslation("Log_Status_WasEnabled")
                                                                : LocalizationService.GetTranslation("Log_Status_WasDisabled"));
                                                            logfile.WriteLine(enabled == "1"
                                                                ? LocalizationService.GetTranslation("Log_Status_IsEnabled")
                                                                : LocalizationService.GetTranslation("Log_Status_IsDisabled"));

                                                            originalTreeNodes[treeItem].Checked = (enabled == @"1");
                                                        }
                                                    }
                                                }
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                            }
                            // The log is flushed and closed here, before ApplySettings runs, so
                            // its output is complete even if applying throws.
                            logfile.WriteLine(@"************ DONE **********");
                            logfile.Flush();
                            logfile.Close();
                            // With saveSettings false the lists are updated but nothing is
                            // applied, which leaves that step to the caller.
                            if (saveSettings)
                            {
                                // Passes true and the same lists, now updated, by reference.
                                _registryTweakService.ApplySettings(true, ref originalLvItems, ref originalTreeNodes, assemblyInfo);
                            }
                        }
                    }
                }
                else
                {
                    // Follows the same parsing and update rules as the logging branch, but nothing
                    // is logged and invalid elements are skipped without a trace.
                    if (!File.Exists(xmlPath))
                    {
                        MessageBox.Show(@"Settings XML not found!", @"XML missing", MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                    else
                    {
                        // Create an XmlReader
                        using (var reader = XmlReader.Create(xmlPath))
                        {
                            while (reader.Read())
                            {
                                if (reader.IsStartElement())
                                {
                                    switch (reader.Name)
                                    {
                                        case "DoNotSpy10-Settings":
                                            break;
                                        case "Setting":
                                            // +++ Check For Valid Settings.XML File +++
                                            var id = reader["ID"];
                                            var enabled = reader["Enabled"];

                                            // An element missing either attribute is skipped.
                                            if (id != null && enabled != null)
                                            {
                                                // A non-numeric ID throws out of the method through
                                                // the rethrowing catch, which leaves earlier
                                                // elements applied and ApplySettings not called.
                                                setting = int.Parse(id);
                                                if (GlobalSettings.UseListViewInsteadOfTreeView)
                                                {
                                                    int lvItem = -1;
                                                    for (int i = 0; i < originalLvItems.Count; i++)
                                                    {
                                                        if (int.Parse(originalLvItems[i].Name) == setting)
                                                        {
                                                            lvItem = i;
                                                            break;
                                                        }
                                                    }

                                                    if (lvItem != -1)
                                                    {
                                                        // Only an exact "1" checks the item; every other
                                                        // value unchecks it.
                                                        originalLvItems[lvItem].Checked = (enabled == @"1");
                                                    }
                                                }
                                                else
                                                {
                                                    int treeItem = -1;
                                                    for (int i = 0; i < originalTreeNodes.Count; i++)
                                                    {
                                                        if (int.Parse(originalTreeNodes[i].Name) == setting)
                                                        {
                                                            treeItem = i;
                                                            break;
                                                        }
                                                    }

                                                    if (treeItem != -1)
                                                    {
                                                        originalTreeNodes[treeItem].Checked = (enabled == @"1");
                                                    }
                                                }
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }

                        // Runs only after the reader has been closed, on the updated lists.
                        if (saveSettings)
                        {
                            _registryTweakService.ApplySettings(true, ref originalLvItems, ref originalTreeNodes, assemblyInfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows after the message, so a caller still sees the failure; changes already
                // made to the lists are kept.
                LogService.LogError(ex);
                MessageBox.Show(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Writes one Setting element for each tweak in RegistryTweakService.RegistryTweaks to
        /// path, overwriting any existing file. Failures are logged and shown but not rethrown, so
        /// the caller gets no failure signal.
        /// </summary>
        public void SaveCurrentSettings(string path, AssemblyInfo assemblyInfo)
        {
            try
            {
                // Indentation only affects layout; the readers skip it because IsStartElement
                // moves past whitespace.
                var settings = new XmlWriterSettings {Indent = true};
                using (var writer = XmlWriter.Create(path, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("DoNotSpy10-Settings");
                    // The version is written but never read back by the two loading methods.
                    writer.WriteAttributeString("Version", assemblyInfo.AssemblyVersion);
                    // Elements follow the order of the service's list.
                    foreach (RegistryTweak rt in _registryTweakService.RegistryTweaks)
                    {
                        try
                        {
                            var id = rt.Id;
                            writer.WriteStartElement("Setting");
                            // The three title attributes are for people reading the file; the
                            // loaders read only ID and Enabled.
                            writer.WriteAttributeString("German", LocalizationService.GetTranslation("Tweak_Title_" + id, new CultureInfo("de")));
                            writer.WriteAttributeString("English", LocalizationService.GetTranslation("Tweak_Title_" + id, new CultureInfo("en")));
                            writer.WriteAttributeString("French", LocalizationService.GetTranslation("Tweak_Title_" + id, new CultureInfo("fr")));
                            // Written in invariant culture so the readers' int.Parse gets plain
                            // digits; for example, tweak 12, enabled, becomes ID="12" Enabled="1".
                            writer.WriteAttributeString("ID", id.ToString(CultureInfo.InvariantCulture));
                            writer.WriteAttributeString("Enabled", rt.TweakEnabled ? "1" : "0");
                            writer.WriteEndElement();
                        }
                        catch (Exception exception)
                        {
                            // A failure after the Setting element was opened closes that element
                            // here, and the loop moves on, so one failed translation does not stop
                            // the file.
                            writer.WriteEndElement();
                            LogService.LogError(exception);
                        }
                    }
                    // Closes the root element; Flush and the end of the using block then push
                    // everything to the file.
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    writer.Flush();
                }
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                MessageBox.Show(ex.Message);
            }
        }
    }
}
