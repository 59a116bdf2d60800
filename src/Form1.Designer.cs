using System.Windows.Forms;

namespace DoNotSpy10
{
	partial class Form1
	{
		private ListView listView1;
		private TreeView treeView1;
		private FlowLayoutPanel panelButtons;
		private Button buttonApply;
		private Button buttonRestorePoint;
		private Button buttonSave;
		private Button buttonLoad;
		private ComboBox comboLanguage;

		private void InitializeComponent()
		{
			listView1 = new ListView();
			treeView1 = new TreeView();
			panelButtons = new FlowLayoutPanel();
			buttonApply = new Button();
			buttonRestorePoint = new Button();
			buttonSave = new Button();
			buttonLoad = new Button();
			comboLanguage = new ComboBox();
			SuspendLayout();
			listView1.CheckBoxes = true;
			listView1.Dock = DockStyle.Fill;
			listView1.View = View.Details;
			listView1.HeaderStyle = ColumnHeaderStyle.None;
			listView1.ShowItemToolTips = true;
			listView1.Columns.Add("", 560);
			treeView1.CheckBoxes = true;
			treeView1.Dock = DockStyle.Fill;
			treeView1.ShowNodeToolTips = true;
			panelButtons.Dock = DockStyle.Bottom;
			panelButtons.AutoSize = true;
			panelButtons.Controls.AddRange(new Control[] { buttonApply, buttonRestorePoint, buttonSave, buttonLoad, comboLanguage });
			buttonApply.AutoSize = true;
			buttonApply.Click += buttonApply_Click;
			buttonRestorePoint.AutoSize = true;
			buttonRestorePoint.Click += buttonRestorePoint_Click;
			buttonSave.AutoSize = true;
			buttonSave.Click += buttonSave_Click;
			buttonLoad.AutoSize = true;
			buttonLoad.Click += buttonLoad_Click;
			comboLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
			comboLanguage.Items.AddRange(new object[] { "English", "Deutsch", "Français" });
			ClientSize = new System.Drawing.Size(600, 420);
			Controls.Add(listView1);
			Controls.Add(treeView1);
			Controls.Add(panelButtons);
			Shown += Form1_Shown;
			ResumeLayout(false);
		}
	}
}
