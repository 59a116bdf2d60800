using System.Windows.Forms;

namespace DoNotSpy10
{
	partial class Form1
	{
		private ListView listView1;
		private TreeView treeView1;

		private void InitializeComponent()
		{
			listView1 = new ListView();
			treeView1 = new TreeView();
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
			ClientSize = new System.Drawing.Size(600, 420);
			Controls.Add(listView1);
			Controls.Add(treeView1);
			Text = service.LocalizationService.GetTranslation("Form_Title");
			ResumeLayout(false);
		}
	}
}
