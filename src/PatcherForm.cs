/*
 * Checks the files in the working directory against a manifest on a web server and downloads any
 * file whose size or CRC-32 differs. Timer_Tick2 runs every 500 ms as a state machine on
 * m_ClockState. It opens filelist.txt and parses it into filelist, then reads version_patcher.txt
 * to queue a newer patcher as PBPatcher.new. It then tests each local file, prompts when none are
 * valid, waits about a second, downloads the invalid ones and finally enables the launch and quit
 * buttons. bIsBusy stops a tick from starting work while a message box opened by an earlier tick
 * is pumping messages, and the constructor's checks only set bNeedExit, so the form closes on its
 * first tick.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Net;
using System.IO;
using System.Data;
using System.Text;
using System.Security.Cryptography;
using System.Security;
using Crc32 = Force.Crc32.Crc32Algorithm;

using PBPatcher.Properties;

namespace PBPatcher
{
	public class PatcherForm : System.Windows.Forms.Form
	{
		// The various states that the poll Timer can be in
		public enum CLOCKSTATE
		{
			INIT = 0,
			GET_MANIFEST,
			GET_MANIFEST_WAIT,
			PROCESS_MANIFEST,
			CHECK_FILES,
			INSTALL_PROMPT,
			DELAY1_INIT,
			DELAY1,
			DOWNLOAD_INVALID,
			CHECK_PATCHER,
			ERROR,
			NOTHING,
			
		} 

		
		/// <summary>
		/// Starts at INIT because that member is 0, the default for an unset enum field; each
		/// handled case sets the state the next tick will run.
		/// </summary>
		private PatcherForm.CLOCKSTATE m_ClockState;
		/// <summary>
		/// Return codes of GetInfoFile and ProcessInfoFile; callers compare against ERROR.
		/// </summary>
		private const int NOERROR = 0;
		private const int ERROR = 1;

		/// <summary>
		/// Compared with the major.minor read from version_patcher.txt; the constructor also builds
		/// the window title from these, replacing the designer's title.
		/// </summary>
		int Ver_Major = 2;
		int Ver_Minor = 1;

		// WEBSITE
		private string website = "https://www.PelbeVan.example/PBData/";

		/// <summary>
		/// One client serves every request, so the headers added in button1_Click stay on it for
		/// later calls.
		/// </summary>
		private System.Net.WebClient Client;
		/// <summary>
		/// Holds File_Info entries in manifest order, with the patcher entry last when queued;
		/// CHECK_FILES and DOWNLOAD_INVALID walk it by index.
		/// </summary>
		private System.Collections.ArrayList filelist;


		/// <summary>
		/// Carries the open manifest response from GET_MANIFEST to PROCESS_MANIFEST on the next
		/// tick, which reads and closes it.
		/// </summary>
		private System.IO.Stream strm;

		private System.Windows.Forms.Timer Clock;
		private System.Windows.Forms.ListBox Logbox;
		private System.Windows.Forms.PictureBox pictureBox1;
		private	System.Windows.Forms.Button btnQuit;
		private System.Windows.Forms.Button btnLaunchPb;
		private System.Windows.Forms.ListView mlistView;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Button button1;
		private bool bNeedExit = false;
		private bool bIsBusy = false;
		/// <summary>
		/// Absolute deadline in milliseconds since DateTime's epoch, set by DELAY1_INIT.
		/// </summary>
		private long delayed;
		/// <summary>
		/// Counts files that passed the check; zero means nothing is installed yet and leads to the
		/// install prompt.
		/// </summary>
		private long validfiles = 0;
		private int tickStep;
		
		
		/// <summary>
		/// Captured once with a trailing separator so manifest names can be appended directly, e.g.
		/// "C:\Games\PB\" + "data\a.pak".
		/// </summary>
		private string BaseDir = System.IO.Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar;

		// INFO FOR FILES THAT WE NEED TO DOWNLOAD AND SAVE
		private class File_Info
		{
			public string WebName;
			public string DiskName;
			/// <summary>
			/// Size and CRC stay as strings and are compared as text, so "1024" matches a 1024-byte
			/// file but "01024" never does.
			/// </summary>
			public string len;
			public string crc;
			public bool valid;
			public void SetValid(bool b) {valid=b;}
		}

		public PatcherForm()
		{
		// Sets TLS 1.2 process-wide before any HTTPS request is made.
		System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
			Client = new System.Net.WebClient();
			filelist = new System.Collections.ArrayList();
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			foreach (string s in Environment.GetCommandLineArgs())  {                                         
				if (s.Contains("=")) {
					string[] parts = s.Split('=');
					string key = parts[0];
					if (string.Compare(key,"website",true)==0) {
						website = parts[1];
					}
				}
				Console.WriteLine(s);                                                                         
			}
			

			this.Text = "PointBlank Patcher v" + Ver_Major.ToString() + "." + Ver_Minor.ToString();


			// ========
			// BACKGROUND
			// ========

			string[] currentfolders = BaseDir.Split(Path.DirectorySeparatorChar);
			// BaseDir ends with a separator, so Split leaves an empty last element. For
			// "C:\Users\me\Desktop\" the parts are C:, Users, me, Desktop and an empty string, so
			// Length-2 is the folder itself and Length-3 its parent. Running on the Desktop or in
			// any folder directly inside it is refused.
			if (string.Compare(currentfolders[currentfolders.Length-2],"Desktop",true) == 0 || 
				string.Compare(currentfolders[currentfolders.Length-3],"Desktop",true) == 0) {
				System.Windows.Forms.MessageBox.Show("PBPatcher cannot be run from the Desktop\n\n" + 
					"Create a new folder where you want PointBlank to exist, copy PBPatcher.exe into that folder, " +
					"and run it again", "Warning", MessageBoxButtons.OK);
				// The form is not shown yet, so the close is left to the first timer tick.
				bNeedExit = true;
			}



			// A second check after three seconds allows the program to finish exiting; the sleep
			// blocks the UI thread.
			if (isPBRunning())  {
				// Wait three seconds and check again
				Thread.Sleep(3000);
				if (isPBRunning())  {
					System.Windows.Forms.MessageBox.Show("PointBlank appears to be running\n\nPlease Close PointBlank and run the patcher again","Warning",MessageBoxButtons.OK);
					bNeedExit = true;
				}
			}



			Clock = new System.Windows.Forms.Timer();
			Clock.Interval = 500;
			Clock.Start();
			Clock.Tick += new EventHandler(Timer_Tick2);


			// Both buttons stay disabled until the NOTHING state enables them.
			btnLaunchPb.Enabled = false;
			btnQuit.Enabled = false; 
		}

		/// <summary>
		/// Opening the main executable for writing in the current directory succeeds only if no
		/// process holds it. A missing file counts as not running, and any other failure, including
		/// denied access or a read-only file, counts as running.
		/// </summary>
		public bool isPBRunning() {
			try {
				File.Open("PointBlank.exe", FileMode.Open, FileAccess.Write).Close();
				return false;
			}
			catch (FileNotFoundException) {
				return false;
			}
			catch {
			}
			return true;
		}

		/// <summary>
		/// Rejects manifest names that resolve outside BaseDir or to BaseDir itself; "..\x.dll"
		/// fails and "data\a.bin" passes. Because root keeps its trailing separator, "C:\Game2\x"
		/// does not match root "C:\Game\", and a name with invalid path characters throws and
		/// returns false.
		/// </summary>
		private bool IsInBaseDir(string name) {
			try {
				string root = Path.GetFullPath(BaseDir);
				string full = Path.GetFullPath(BaseDir + name);
				return full.Length > root.Length && full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception) {
				return false;
			}
		}



		// ========
		// POLL TIMER
		// ========



		// The Clock tick is called roughly every 500 milliseconds
		// it initiates the WEB Transactions
		public void Timer_Tick2(object sender, EventArgs eArgs) {
			StreamReader sr;
			string s;
			
			// Ignores ticks from any timer other than Clock.
			if (sender != Clock)
				return;
			if (bNeedExit == true) {
				Close();
				return;
			}
			// A tick that arrives while a message box from an earlier tick is open returns here,
			// so no state runs twice.
			if (bIsBusy == true)
				return;
			switch (m_ClockState) {
				

				
				// Clock State 0 ==========================
				// KICK everything off
				case CLOCKSTATE.INIT:
					bIsBusy = true;
					mlistView.View = View.Details;
					mlistView.FullRowSelect = true;
					mlistView.GridLines = true;
					mlistView.SmallImageList = imageList1;
					// Columns are added only in INIT, which runs once, so they are not duplicated.
					mlistView.Columns.Add("Status",50,HorizontalAlignment.Left);
					mlistView.Columns.Add("FileName",200,HorizontalAlignment.Left);
					mlistView.Columns.Add("progress",70,HorizontalAlignment.Left);

					Logbox.Items.Add("Connecting to Server @ PelbeVan.example");
					m_ClockState = CLOCKSTATE.GET_MANIFEST;
					bIsBusy = false;
					break;

				// Clock State 1 ==========================
				case CLOCKSTATE.GET_MANIFEST:
					bIsBusy = true;
					try {
					Random rn = new Random();
						// The random query value makes each URL distinct, so an HTTP cache cannot
						// return an older manifest.
						strm = Client.OpenRead(website + "filelist.txt?Unused=" + rn.Next().ToString());
						m_ClockState = CLOCKSTATE.PROCESS_MANIFEST;
					}
					catch {
						System.Windows.Forms.MessageBox.Show("Connection to Website Failed\n\nCheck your internet connection","Connection Error",MessageBoxButtons.OK);
						m_ClockState = CLOCKSTATE.ERROR;
						Close();
						break;
					}
					bIsBusy = false;
					break;

				// Clock State 3 ==========================
				case CLOCKSTATE.PROCESS_MANIFEST:
					bIsBusy = true;
					// Each line is "name length crc" separated by single spaces. PBPatcher.new is
					// refused here so that only the version check can queue it, and each accepted
					// entry gets a grey row (image 2).
					sr = new StreamReader(strm);
					do {
						s = sr.ReadLine();
						if (s != null) {
							string[] strArray = s.Split(' ');
							if (strArray[0] != "PBPatcher.new" && IsInBaseDir(strArray[0])) {
								File_Info fi = new File_Info();
								fi.WebName = strArray[0];
								fi.DiskName = strArray[0];
								fi.len = strArray[1];
								fi.crc = strArray[2];
								fi.valid = false;
								filelist.Add(fi);
								AddListViewEntry(fi.DiskName,false,2);
							}
							Console.WriteLine(s);
						}
					} while (s != null);
					strm.Close();
					// Goes to CHECK_PATCHER rather than CHECK_FILES so a queued patcher entry is
					// checked and downloaded with the rest.
					m_ClockState = CLOCKSTATE.CHECK_PATCHER;
					bIsBusy = false;
					break;


				// Clock State 9 ==========================
				case CLOCKSTATE.CHECK_PATCHER:
					bIsBusy = true;
					try {
					// Expects a first line like "2.3": against version 2.1 that is newer, as is
					// "3.0", while "2.1" or "1.9" queue nothing.
					strm = Client.OpenRead(website + "version_patcher.txt");
						sr = new StreamReader(strm);
						s = sr.ReadLine();
						strm.Close();
						if (s != null) {
							string[] strArray = s.Split('.');
							int Patcher_Major = Convert.ToInt32(strArray[0]);
							int Patcher_Minor = Convert.ToInt32(strArray[1]);
							if (Patcher_Major > Ver_Major || ((Patcher_Major == Ver_Major) && (Patcher_Minor > Ver_Minor))) {
								File_Info fi = new File_Info();
								fi.WebName = "PBPatcher.exe";
								fi.DiskName = "PBPatcher.new";
								// Length "0" and CRC "0" can never match, since the computed hash
								// is always eight hex digits, so this entry is always downloaded
								// and saved beside the running patcher.
								fi.len = "0";
								fi.crc = "0";
								fi.valid = false;
								filelist.Add(fi);
								AddListViewEntry(fi.DiskName,false,2);
							}
							Console.WriteLine(s);
						}
					}
					catch {
						System.Windows.Forms.MessageBox.Show("Connection to Website Failed\n\nCheck your internet connection","Connection Error",MessageBoxButtons.OK);
						m_ClockState = CLOCKSTATE.NOTHING;
						bIsBusy = false;
						break;
					}
					bIsBusy = false;
					m_ClockState = CLOCKSTATE.CHECK_FILES;
					break;
					// Clock State 4 ==========================
				case CLOCKSTATE.CHECK_FILES:
					bIsBusy = true;
					// The loop runs on the UI thread without pumping messages, so Invalidate and
					// Update force the log to repaint after each line.
					for (int i = 0; i < filelist.Count; i++) {
						Logbox.Items.Add("Testing " + ((File_Info)filelist[i]).DiskName);
						Logbox.Invalidate();
						Logbox.Update();

						bool goodv = false;
						// A file is valid only if it exists, its byte count equals len and its
						// hash text equals crc; the size test runs first so a mismatch skips
						// hashing.
						if (File.Exists(BaseDir + ((File_Info)filelist[i]).DiskName) == true) {
							FileInfo fi = new FileInfo(((File_Info)filelist[i]).DiskName);
							if (fi.Length.ToString() == ((File_Info)filelist[i]).len) {
							
								Crc32 crc32 = new Crc32();
								String hash = String.Empty;
								using (FileStream fTemp = File.OpenRead(BaseDir + ((File_Info)filelist[i]).DiskName)) {
									// Builds lowercase hex from the four CRC bytes in the order
									// ComputeHash returns them, and the manifest's crc must use
									// the same form.
									foreach (byte b in crc32.ComputeHash(fTemp)) {
										hash += b.ToString("x2").ToLower();
									}
								}
								if (hash == ((File_Info)filelist[i]).crc) {
									goodv = true;
								}
							}
						}
						if (goodv == true) {
							validfiles++;
							((File_Info)filelist[i]).SetValid(true);
							UpdateListViewEntry(((File_Info)filelist[i]).DiskName,"Ok",true,1);
						} else {
							UpdateListViewEntry(((File_Info)filelist[i]).DiskName,"Invalid",true,4);
						}

					}
					m_ClockState = CLOCKSTATE.DELAY1_INIT;
					// With ten entries and none valid, the install prompt appears; one valid file
					// skips it and goes to the delay.
					if (validfiles == 0) {
						m_ClockState = CLOCKSTATE.INSTALL_PROMPT;
					}
					bIsBusy = false;
					break;
				// ============================
				case CLOCKSTATE.INSTALL_PROMPT:
					bIsBusy = true;
					DialogResult res =  System.Windows.Forms.MessageBox.Show("It appears you are running PointBlank for the first time.\n" +
					"All files will be downloaded and installed into:\n\n" + BaseDir + "\n\n" +
					"If you want to install to a different folder, click CANCEL then\n" +
					"move the PBPatcher.exe to that folder and re-run it.\n","", MessageBoxButtons.OKCancel);
					// Cancel closes the form and leaves bIsBusy set, so no later tick does more
					// work.
					if (res == DialogResult.Cancel) {
						Close();
						break;
					}
					m_ClockState = CLOCKSTATE.DELAY1_INIT;
					bIsBusy = false;
					break;
				case CLOCKSTATE.DELAY1_INIT:
					// The deadline is one second ahead, and DELAY1 polls it every 500 ms, so the
					// wait lasts between about 1 and 1.5 seconds.
					delayed = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) + 1000;
					m_ClockState = CLOCKSTATE.DELAY1;
					break;
				case CLOCKSTATE.DELAY1:
					if ((DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) > delayed) {
						m_ClockState = CLOCKSTATE.DOWNLOAD_INVALID;
					}
					break;
				// ============================
				case CLOCKSTATE.DOWNLOAD_INVALID:
					bIsBusy = true;
					// Each invalid file's directory is created if needed, the file is downloaded
					// whole into memory and then overwrites any local copy.
					for (int i = 0; i < filelist.Count; i++) {
						File_Info fi = (File_Info)filelist[i];

						if (fi.valid == false) {
							byte[] fileData;
							string dir = Path.GetDirectoryName(BaseDir + fi.DiskName);
							if (Directory.Exists(dir) == false)
							{
								Directory.CreateDirectory(dir);
							}

							try {
								fileData = Client.DownloadData(website + fi.WebName);
							}
							catch {
								System.Windows.Forms.MessageBox.Show("Connection to Website Failed\n\nCheck your internet connection","Connection Error",MessageBoxButtons.OK);		
								Close();
								m_ClockState = CLOCKSTATE.NOTHING;
								// Returns instead of breaking so the loop stops at the first
								// failed download.
								return;
							}

							FileStream fos = File.Create(BaseDir + fi.DiskName);
							BinaryWriter bw = new BinaryWriter(fos);
							bw.Write(fileData,0,fileData.Length);
							bw.Close();
							fos.Close();
							// backup the database in case user had a custom dbase file
							if (fi.DiskName == "PointBlank.exe") {
								if (File.Exists("database.bak")) {
									File.Delete("database.bak");
								}
								if (File.Exists("database.xml")) {
									File.Copy("database.xml","database.bak");
								}
							}
							
							fi.valid = true;
							UpdateListViewEntry(fi.DiskName,"Ok",true,1);
							// Finds the exact "Testing name" line written by CHECK_FILES and
							// rewrites it in place with the suffix.
							int idx = Logbox.Items.IndexOf("Testing " + fi.DiskName);
							string tmp = Logbox.Items[idx].ToString();
							tmp = tmp + " ... Updated!";
							Logbox.Items.RemoveAt(idx);
							Logbox.Items.Insert(idx, tmp);
							Logbox.Invalidate();
							Logbox.Update();

						}
					}
					bIsBusy = false;
					m_ClockState = CLOCKSTATE.NOTHING;
					break;
				case CLOCKSTATE.NOTHING:
					// bIsBusy is left set, so the final message and button enabling happen on
					// exactly one tick.
					bIsBusy = true;
					Logbox.Items.Add("All Files Current");
					btnLaunchPb.Enabled = true;
					btnQuit.Enabled = true; 
					break;

				case CLOCKSTATE.GET_MANIFEST_WAIT:
					
					break;
				case CLOCKSTATE.ERROR:
					break;
				default:
					break;
			
			}
			return;
		}

		/// <summary>
		/// Adds a row with an empty first cell showing the icon, the name in the second column and
		/// "?" as its progress.
		/// </summary>
		public void AddListViewEntry(string name, bool Checked, int imageidx)
		{
			ListViewItem itm;
			itm = new ListViewItem("",0);
			itm.Checked = Checked;
			itm.ImageIndex = imageidx;
			itm.SubItems.Add(name);
			itm.SubItems.Add("?");
			mlistView.Items.Add(itm);
		}

		/// <summary>
		/// Updates the first row whose name column matches exactly, case included, and scrolls it
		/// into view; an unknown name changes nothing.
		/// </summary>
		public void UpdateListViewEntry(string name, string state, bool Checked, int imageidx)
		{
			for (int i = 0; i < mlistView.Items.Count; i++) {
				ListViewItem itm = mlistView.Items[i];
				if (string.Compare(itm.SubItems[1].Text,name) == 0) {
					itm.SubItems[2].Text = state;
					itm.Checked = Checked;	
					itm.ImageIndex = imageidx;
					mlistView.EnsureVisible(i);
					mlistView.Update();
					break;
				}
			}

		}


		public void Timer_Tick(object sender, EventArgs eArgs)
		{
			if (bNeedExit == true) {
				Close();
				return;
			}
			if (bIsBusy == true)
				return;
			if (sender == Clock) {
				// Steps through tickStep from 0 to 4: log the connection, load the lists, one
				// empty step, check and download, then enable the buttons; later ticks do nothing.
				switch (tickStep) {
					
					// ========================
					case 0:
						Logbox.Items.Add("Connecting to Server @ PelbeVan.example");
						tickStep++;
						break;
					// ========================
					case 1:
						bIsBusy = true;
						if (GetInfoFile() == ERROR) {
							Close();
							return;
						}
						bIsBusy = false;
						Logbox.Items.Add("Connection Succeeded, Checking Files");
						tickStep++;
						break;

					case 2:
						tickStep++;
						break;

					// ========================
					case 3:
						ProcessInfoFile();
						Console.WriteLine("Done");
						tickStep++;
						break;
					case 4:
						Logbox.Items.Add("All Files Current");
						btnLaunchPb.Enabled = true;
						btnQuit.Enabled = true; 
						tickStep++;
						break;

					default:
						break;
				}

			}
		}

				
		// read manifest file after webserver transfer
		public int GetInfoFile() {
			// Parses the manifest and version file the same way as the PROCESS_MANIFEST and
			// CHECK_PATCHER states, but in one call and without list view rows.
			System.Random rn = new Random();
			System.IO.Stream strm;
			try {
				strm = Client.OpenRead(website + "filelist.txt?Unused=" + rn.Next().ToString());
			}
			catch {
				System.Windows.Forms.MessageBox.Show("Connection to Website Failed\n\nCheck your internet connection","Connection Error",MessageBoxButtons.OK);
				return PatcherForm.ERROR;
			}

			StreamReader sr = new StreamReader(strm);
			string s;
			do {
				s = sr.ReadLine();
				if (s != null) {
					string[] strArray = s.Split(' ');
					if (strArray[0] != "PBPatcher.new" && IsInBaseDir(strArray[0])) {
						File_Info fi = new File_Info();
						fi.WebName = strArray[0];
						fi.DiskName = strArray[0];
						fi.len = strArray[1];
						fi.crc = strArray[2];
						filelist.Add(fi);
					}
					Console.WriteLine(s);
				}
			
			} while (s != null);
			strm.Close();
			

			try {
			strm = Client.OpenRead(website + "version_patcher.txt");
				sr = new StreamReader(strm);
				s = sr.ReadLine();
				if (s != null) {
					string[] strArray = s.Split('.');
					int Patcher_Major = Convert.ToInt32(strArray[0]);
					int Patcher_Minor = Convert.ToInt32(strArray[1]);
					if (Patcher_Major > Ver_Major || ((Patcher_Major == Ver_Major) && (Patcher_Minor > Ver_Minor))) {
					File_Info fi = new File_Info();
					fi.WebName = "PBPatcher.exe";
					fi.DiskName = "PBPatcher.new";
					fi.len = "0";
					fi.crc = "0";
					filelist.Add(fi);
					}
					strm.Close();
					Console.WriteLine(s);
				}
			}
				
			catch {
				System.Windows.Forms.MessageBox.Show("Connection to Website Failed\n\nCheck your internet connection","Connection Error",MessageBoxButtons.OK);
				return PatcherForm.ERROR;
			}

			return PatcherForm.NOERROR;
		}



		/// <summary>
		/// Tests and, where needed, downloads each file in a single pass. The log line being edited
		/// is always the last one, because this loop has just added it.
		/// </summary>
		public int ProcessInfoFile() {
			foreach (File_Info fi in filelist) {

				bool goodv = false;
				string tmp;
				Logbox.Items.Add("Testing " + fi.DiskName);
				Logbox.Invalidate();
				Logbox.Update();

				if (File.Exists(BaseDir + fi.DiskName) == true) {
					// The relative name resolves against the current directory, which matches
					// BaseDir only while the working directory is unchanged.
					FileInfo fo = new FileInfo(fi.DiskName);
					if (fo.Length.ToString() == fi.len) {
					
						Crc32 crc32 = new Crc32();
						String hash = String.Empty;
						using (FileStream fTemp = File.Open(BaseDir + fi.DiskName, FileMode.Open)) {
							foreach (byte b in crc32.ComputeHash(fTemp)) {
								hash += b.ToString("x2").ToLower();
							}
						}
						if (hash == fi.crc) {
							goodv = true;
						}

					}
				}


				if (goodv == true) {
					tmp = Logbox.Items[Logbox.Items.Count-1].ToString();
					tmp = tmp + " ... OK";
					Logbox.Items.RemoveAt(Logbox.Items.Count-1);
					Logbox.Items.Add(tmp);
					Logbox.Invalidate();
					Logbox.Update();
				}
				// Any failed download ends the pass with ERROR, leaving the remaining files
				// untouched.
				if (goodv == false) {
					byte[] fileData;
					try {
						fileData = Client.DownloadData(website + fi.WebName);
					}
					catch {
						System.Windows.Forms.MessageBox.Show("Connection to Website Failed\n\nCheck your internet connection","Connection Error",MessageBoxButtons.OK);
						return PatcherForm.ERROR;
					}
					string dir = Path.GetDirectoryName(BaseDir + fi.DiskName);
					if (Directory.Exists(dir) == false)
					{
						Directory.CreateDirectory(dir);
					}

					FileStream fos = File.Create(BaseDir + fi.DiskName);
					BinaryWriter bw = new BinaryWriter(fos);
					bw.Write(fileData,0,fileData.Length);
					bw.Close();
					fos.Close();
					// backup the database in case user had a custom dbase file
					if (fi.DiskName == "PointBlank.exe") {
						if (File.Exists("database.bak")) {
							File.Delete("database.bak");
						}
						if (File.Exists("database.xml")) {
							File.Copy("database.xml","database.bak");
						}
					}



					tmp = Logbox.Items[Logbox.Items.Count-1].ToString();
					tmp = tmp + " ... Updated!";
					Logbox.Items.RemoveAt(Logbox.Items.Count-1);
					Logbox.Items.Add(tmp);
					Logbox.Invalidate();
					Logbox.Update();
					Console.WriteLine("Need to Update file " + fi.DiskName);
				}
			}
			return PatcherForm.NOERROR;
		}

		/// <summary>
		/// Starts the main executable with BaseDir as its working directory, then closes the
		/// patcher.
		/// </summary>
		private void btnLaunchPb_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process p = new System.Diagnostics.Process();
			p.StartInfo.WorkingDirectory = BaseDir;
			p.StartInfo.FileName = "PointBlank.exe";
			p.StartInfo.Arguments = "";
			p.Start();
			Console.WriteLine("DoSpawn Here");
			Close();
		}
		private void btnQuit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void listView1_SelectedIndexChanged(object sender, EventArgs e)
		{

		}

		private void button1_Click(object sender, EventArgs e) {
		
		Client.Headers.Add("Content-Type", "binary/octet-stream");
			// READ DATA BACK FROM THE SERVER
			byte[] result = Client.UploadFile("https://PelbeVan.example/PBDBman.php", "POST", @"C:\DLTEST\target.bmp");
			String s1 = Encoding.UTF8.GetString(result, 0, result.Length);
			MessageBox.Show(s1,"42342");
		}



		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the component container is disposed here; the designer-created controls are
			// owned by the form's control collection.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PatcherForm));
			this.Logbox = new System.Windows.Forms.ListBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.btnQuit = new System.Windows.Forms.Button();
			this.btnLaunchPb = new System.Windows.Forms.Button();
			this.mlistView = new System.Windows.Forms.ListView();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.button1 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// Logbox
			// 
			this.Logbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.Logbox.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Logbox.ForeColor = System.Drawing.Color.Red;
			this.Logbox.FormattingEnabled = true;
			this.Logbox.Location = new System.Drawing.Point(10, 123);
			this.Logbox.Name = "Logbox";
			this.Logbox.Size = new System.Drawing.Size(286, 186);
			this.Logbox.TabIndex = 1;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.SystemColors.Window;
			this.pictureBox1.Image = global::PBPatcher.Properties.Resources.logo2;
			this.pictureBox1.Location = new System.Drawing.Point(4, 7);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(302, 115);
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			// 
			// btnQuit
			// 
			this.btnQuit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnQuit.Location = new System.Drawing.Point(181, 329);
			this.btnQuit.Name = "btnQuit";
			this.btnQuit.Size = new System.Drawing.Size(115, 23);
			this.btnQuit.TabIndex = 3;
			this.btnQuit.Text = "Quit";
			this.btnQuit.UseVisualStyleBackColor = true;
			this.btnQuit.Click += new System.EventHandler(this.btnQuit_Click);
			// 
			// btnLaunchPb
			// 
			this.btnLaunchPb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnLaunchPb.Location = new System.Drawing.Point(12, 329);
			this.btnLaunchPb.Name = "btnLaunchPb";
			this.btnLaunchPb.Size = new System.Drawing.Size(115, 23);
			this.btnLaunchPb.TabIndex = 4;
			this.btnLaunchPb.Text = "Launch PointBlank";
			this.btnLaunchPb.UseVisualStyleBackColor = true;
			this.btnLaunchPb.Click += new System.EventHandler(this.btnLaunchPb_Click);
			// 
			// mlistView
			// 
			this.mlistView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mlistView.Location = new System.Drawing.Point(319, 7);
			this.mlistView.MultiSelect = false;
			this.mlistView.Name = "mlistView";
			this.mlistView.Size = new System.Drawing.Size(345, 343);
			this.mlistView.TabIndex = 5;
			this.mlistView.UseCompatibleStateImageBehavior = false;
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "blue.bmp");
			this.imageList1.Images.SetKeyName(1, "green.bmp");
			this.imageList1.Images.SetKeyName(2, "grey.bmp");
			this.imageList1.Images.SetKeyName(3, "orange.bmp");
			this.imageList1.Images.SetKeyName(4, "red.bmp");
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(133, 335);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(42, 23);
			this.button1.TabIndex = 6;
			this.button1.Text = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Visible = false;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// PatcherForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(676, 362);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.mlistView);
			this.Controls.Add(this.btnLaunchPb);
			this.Controls.Add(this.btnQuit);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.Logbox);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(600, 400);
			this.Name = "PatcherForm";
			this.Text = "PointBlank Patcher v1.1";
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
