/*
 * A Windows form that collects JavaScript file paths in a list and compacts each listed file
 * separately into a folder the user picks. The constructor places every control at fixed
 * coordinates. It creates one compactor, hands it both progress bars, and keeps it for the life of
 * the form. CompactFiles reuses that one compactor for every file and resets it before each file.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace JavascriptCompactor
{
	public class MainForm : Form
	{
		protected ListBox				lbFiles			= new ListBox();
		protected Button				btnAdd			= new Button();
		protected Button				btnCompact		= new Button();
		protected ProgressBar			pb1				= new ProgressBar();
		protected ProgressBar			pb2				= new ProgressBar();
		protected JavascriptCompactor	compactor;

		public MainForm()
		{
			Text = "Javascript Compactor";
			Width = 420;
			Height = 340;

			lbFiles.SetBounds(10, 10, 280, 220);
			btnAdd.SetBounds(300, 10, 90, 25);
			btnAdd.Text = "Add...";
			btnAdd.Click += new EventHandler(btnAdd_Click);
			btnCompact.SetBounds(300, 45, 90, 25);
			btnCompact.Text = "Compact...";
			btnCompact.Click += new EventHandler(btnCompact_Click);
			// pb1: the file being compacted; pb2: all files of the run
			pb1.SetBounds(10, 240, 380, 20);
			pb2.SetBounds(10, 270, 380, 20);

			Controls.AddRange(new Control[]{lbFiles, btnAdd, btnCompact, pb1, pb2});

			compactor = new JavascriptCompactor(pb1, pb2);
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Filter = "JavaScript files (*.js)|*.js|All files (*.*)|*.*";
			ofd.Multiselect = true;

			// Paths are appended as they are picked. A file added twice is compacted twice, and
			// the second output overwrites the first because both have the same name.
			if (ofd.ShowDialog(this) == DialogResult.OK)
				lbFiles.Items.AddRange(ofd.FileNames);
		}

		private void btnCompact_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog fbd = new FolderBrowserDialog();

			// Cancelling the folder dialog compacts nothing and keeps the list as it is.
			if (fbd.ShowDialog(this) != DialogResult.OK)
				return;

			string[] files = new string[lbFiles.Items.Count];
			lbFiles.Items.CopyTo(files, 0);

			CompactFiles(files, fbd.SelectedPath);
			MessageBox.Show(this, files.Length + " file(s) compacted.", Text);
		}

		/// <summary>
		/// Compacts each file on its own into folder, under its own name. The second bar's base
		/// grows by 100 for every Compact call since count was set to 0.
		/// </summary>
		public void CompactFiles(string[] files, string folder)
		{
			JavascriptCompactor.count = 0;
			// With three files the maximum is 300, which fits the 100 per Compact call that the
			// summary describes.
			pb2.Maximum = 100 * files.Length;

			foreach (string file in files)
			{
				// Resetting before AddFile keeps earlier files out of this file's output; the test
				// with two runs shows this.
				compactor.Reset();
				compactor.AddFile(file);
				compactor.Compact();
				// Only the file name is kept, so files with the same name from different folders
				// overwrite one another in the output folder.
				compactor.SaveFile(Path.Combine(folder, Path.GetFileName(file)));
			}
		}
	}
}
