/*
 * Keeps named static IPv4 settings for each network adapter in an XML file beside the executable
 * and applies them through netsh. Adapters come from WMI, and the combo box index is also the
 * index into the adapter list. The selected adapter's name is the key into AppConfig. Grid rows
 * mirror that adapter's IPConfig list: SaveCurrentConfig copies edits back and SaveConfig writes
 * them, while loading detaches the change handler so that filling the grid saves nothing. Applying
 * a row, restoring DHCP or renaming builds netsh arguments after rejecting values with double
 * quotes, and for addresses also whitespace; netsh's exit code decides success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace NetworkIPTool
{
    /// <summary>
    /// One saved address set. XmlSerializer writes each public property as an element, and an
    /// element missing from the file keeps the initializer's default, so a file without DNS2 reads
    /// it as empty.
    /// </summary>
    public class IPConfig
    {
        public string ProfileName { get; set; } = "Profile";
        public string IP { get; set; } = "";
        public string SubnetMask { get; set; } = "255.255.255.0";
        public string Gateway { get; set; } = "";
        public string DNS1 { get; set; } = "";
        public string DNS2 { get; set; } = "";
    }

    /// <summary>
    /// Ties a profile list to an adapter by its connection name; lookups elsewhere match it with
    /// ==, an exact, case-sensitive comparison.
    /// </summary>
    public class AdapterProfile
    {
        public string AdapterName { get; set; } = "";
        public List<IPConfig> Profiles { get; set; } = new List<IPConfig>();
    }

    /// <summary>
    /// Root object of ip_config.xml. The form holds one instance, which only LoadConfig replaces.
    /// </summary>
    public class AppConfig
    {
        public List<AdapterProfile> Adapters { get; set; } = new List<AdapterProfile>();
    }

    static class Program
    {
        /// <summary>
        /// Windows Forms needs the UI thread to be a single-threaded COM apartment, and
        /// Application.Run blocks here until MainForm closes.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }

    public class MainForm : Form
    {
        private ComboBox cmbAdapters;
        private DataGridView dgvProfiles;
        private Button btnRefresh, btnSave, btnDHCP, btnRename;
        private Label lblStatus, lblCurrentIP;
        private AppConfig config;
        /// <summary>
        /// Set once in the constructor from the executable's directory; LoadConfig and SaveConfig
        /// both read and write this one path.
        /// </summary>
        private string configPath;
        /// <summary>
        /// Filled by RefreshAdapters in the same order as cmbAdapters.Items, which is why
        /// cmbAdapters.SelectedIndex indexes this list directly; a change to one list must be
        /// matched in the other.
        /// </summary>
        private List<NetworkAdapterInfo> adapters;

        public MainForm()
        {
            // Order matters here: LoadConfig needs the path, RefreshAdapters needs the controls,
            // and config must be loaded before RefreshAdapters selects an adapter, because the
            // selection handler reads config.
            configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ip_config.xml");
            InitUI();
            LoadConfig();
            RefreshAdapters();
        }

        private void InitUI()
        {
            Text = "网络适配器 IP 配置工具";
            Size = new Size(960, 620);
            MinimumSize = new Size(800, 500);
            StartPosition = FormStartPosition.CenterScreen;
            Font = new Font("Microsoft YaHei UI", 9F);

            // ===== 顶部版权栏 =====
            var copyrightPanel = new Panel { Dock = DockStyle.Top, Height = 35, BackColor = Color.FromArgb(51, 122, 183), Padding = new Padding(15, 0, 10, 0) };
            var lblBrand = new Label { Text = "本软件来自 Mellelio   ", ForeColor = Color.White, AutoSize = true, Location = new Point(15, 9), Font = new Font("Microsoft YaHei UI", 9F) };
            var lnkMellelio = new LinkLabel { Text = "mellelio.example", AutoSize = true, Location = new Point(175, 9), LinkColor = Color.FromArgb(200, 230, 255), ActiveLinkColor = Color.White, Font = new Font("Microsoft YaHei UI", 9F, FontStyle.Underline), Cursor = Cursors.Hand };
            // The launch goes through the shell so the default browser handles the address; any
            // launch failure is swallowed, and the click then does nothing.
            lnkMellelio.LinkClicked += (s, e) => { try { Process.Start(new ProcessStartInfo { FileName = "https://mellelio.example", UseShellExecute = true }); } catch { } };
            copyrightPanel.Controls.AddRange(new Control[] { lblBrand, lnkMellelio });

            // ===== 顶部工具栏 =====
            var topPanel = new Panel { Dock = DockStyle.Top, Height = 70, Padding = new Padding(10, 8, 10, 8) };
            
            var lblAdapter = new Label { Text = "适配器:", Location = new Point(10, 15), AutoSize = true };
            cmbAdapters = new ComboBox { Location = new Point(75, 12), Size = new Size(400, 25), DropDownStyle = ComboBoxStyle.DropDownList };
            // Every selection change, including the one RefreshAdapters makes, reloads the grid
            // and the current-address label.
            cmbAdapters.SelectedIndexChanged += CmbAdapters_SelectedIndexChanged;
            
            btnRefresh = new Button { Text = "刷新适配器", Location = new Point(490, 10), Size = new Size(100, 28) };
            btnRefresh.Click += BtnRefresh_Click;
            
            btnDHCP = new Button { Text = "恢复 DHCP", Location = new Point(600, 10), Size = new Size(100, 28), BackColor = Color.FromArgb(255, 165, 0), ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            btnDHCP.Click += BtnDHCP_Click;
            
            lblCurrentIP = new Label { Text = "当前 IP: -", Location = new Point(75, 40), AutoSize = true, ForeColor = Color.FromArgb(51, 122, 183), Font = new Font("Microsoft YaHei UI", 9F, FontStyle.Bold) };
            
            btnRename = new Button { Text = "重命名适配器", Location = new Point(710, 10), Size = new Size(110, 28) };
            btnRename.Click += BtnRename_Click;
            
            topPanel.Controls.AddRange(new Control[] { lblAdapter, cmbAdapters, btnRefresh, btnDHCP, btnRename, lblCurrentIP });

            // ===== 配置表格 =====
            dgvProfiles = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ReadOnly = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = Color.White,
                BorderStyle = BorderStyle.None,
                CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal,
                GridColor = Color.FromArgb(230, 230, 230),
                ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle 
                { 
                    BackColor = Color.FromArgb(51, 122, 183), 
                    ForeColor = Color.White, 
                    Font = new Font("Microsoft YaHei UI", 9F, FontStyle.Bold),
                    Alignment = DataGridViewContentAlignment.MiddleCenter 
                },
                DefaultCellStyle = new DataGridViewCellStyle 
                { 
                    Font = new Font("Microsoft YaHei UI", 9F),
                    ForeColor = Color.Black,
                    SelectionBackColor = Color.FromArgb(200, 220, 240),
                    SelectionForeColor = Color.Black
                }
            };

            // Column names are also the keys in the row.Cells lookups, and the column order
            // matches the argument order of every Rows.Add call.
            dgvProfiles.Columns.Add(new DataGridViewTextBoxColumn { Name = "ProfileName", HeaderText = "配置名称", FillWeight = 12 });
            dgvProfiles.Columns.Add(new DataGridViewTextBoxColumn { Name = "IP", HeaderText = "IP 地址", FillWeight = 18 });
            dgvProfiles.Columns.Add(new DataGridViewTextBoxColumn { Name = "SubnetMask", HeaderText = "子网掩码", FillWeight = 18 });
            dgvProfiles.Columns.Add(new DataGridViewTextBoxColumn { Name = "Gateway", HeaderText = "默认网关", FillWeight = 18 });
            dgvProfiles.Columns.Add(new DataGridViewTextBoxColumn { Name = "DNS1", HeaderText = "首选 DNS", FillWeight = 16 });
            dgvProfiles.Columns.Add(new DataGridViewTextBoxColumn { Name = "DNS2", HeaderText = "备用 DNS", FillWeight = 16 });
            
            // With UseColumnTextForButtonValue every row shows the same caption;
            // DgvProfiles_CellClick recognises a click on it by the column name Apply.
            var btnApplyCol = new DataGridViewButtonColumn 
            { 
                Name = "Apply", 
                HeaderText = "操作", 
                Text = "应用此 IP", 
                UseColumnTextForButtonValue = true,
                FillWeight = 8,
                DefaultCellStyle = new DataGridViewCellStyle 
                { 
                    BackColor = Color.FromArgb(92, 184, 92), 
                    ForeColor = Color.White, 
                    Font = new Font("Microsoft YaHei UI", 8.5F, FontStyle.Bold),
                    Alignment = DataGridViewContentAlignment.MiddleCenter 
                }
            };
            dgvProfiles.Columns.Add(btnApplyCol);
            
            // CellClick fires for any cell, so its handler filters for the Apply column.
            // CellValueChanged fires once an edit is committed.
            dgvProfiles.CellClick += DgvProfiles_CellClick;
            dgvProfiles.CellValueChanged += DgvProfiles_CellValueChanged;

            // ===== 底部按钮栏 =====
            var bottomPanel = new Panel { Dock = DockStyle.Bottom, Height = 45, Padding = new Padding(10, 8, 10, 8) };
            
            btnSave = new Button { Text = "保存配置", Location = new Point(10, 8), Size = new Size(100, 28), BackColor = Color.FromArgb(51, 122, 183), ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            btnSave.Click += BtnSave_Click;
            
            var btnAdd = new Button { Text = "+ 添加配置", Location = new Point(120, 8), Size = new Size(100, 28) };
            btnAdd.Click += BtnAddProfile_Click;
            
            var btnDel = new Button { Text = "- 删除选中", Location = new Point(230, 8), Size = new Size(100, 28) };
            btnDel.Click += BtnDelProfile_Click;
            
            lblStatus = new Label { Text = "就绪", Location = new Point(350, 14), AutoSize = true, ForeColor = Color.Gray };
            
            bottomPanel.Controls.AddRange(new Control[] { btnSave, btnAdd, btnDel, lblStatus });

            // ===== 添加到窗体 =====
            Controls.Add(dgvProfiles);
            Controls.Add(bottomPanel);
            Controls.Add(topPanel);
            Controls.Add(copyrightPanel);
        }

        /// <summary>
        /// Re-queries adapters and rebuilds the combo box. When at least one adapter exists,
        /// selecting index 0 raises SelectedIndexChanged, which loads that adapter's profiles.
        /// After a refresh the first adapter is selected, whichever one was selected before.
        /// </summary>
        private void RefreshAdapters()
        {
            adapters = GetNetworkAdapters();
            cmbAdapters.Items.Clear();
            foreach (var a in adapters)
            {
                cmbAdapters.Items.Add(a.Name + " [" + a.Status + "]");
            }
            if (cmbAdapters.Items.Count > 0) cmbAdapters.SelectedIndex = 0;
        }

        private void CmbAdapters_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadProfilesForAdapter();
            UpdateCurrentIP();
        }

        /// <summary>
        /// Shows the selected adapter's profiles and creates five default profiles for an adapter
        /// not yet in config. That new entry lives only in memory until the next SaveConfig.
        /// </summary>
        private void LoadProfilesForAdapter()
        {
            dgvProfiles.Rows.Clear();
            if (cmbAdapters.SelectedIndex < 0) return;

            // This index is valid for adapters because RefreshAdapters filled both lists together.
            string adapterName = adapters[cmbAdapters.SelectedIndex].Name;
            var ap = config.Adapters.FirstOrDefault(a => a.AdapterName == adapterName);
            if (ap == null)
            {
                ap = new AdapterProfile { AdapterName = adapterName };
                // A new adapter gets rows named 配置 1 to 配置 5, each with only the default mask
                // filled in.
                for (int i = 0; i < 5; i++)
                {
                    ap.Profiles.Add(new IPConfig { ProfileName = $"配置 {i + 1}", SubnetMask = "255.255.255.0" });
                }
                config.Adapters.Add(ap);
            }

            // Filling the grid is no edit: Mono raises CellValueChanged on Rows.Add.
            dgvProfiles.CellValueChanged -= DgvProfiles_CellValueChanged;
            foreach (var p in ap.Profiles)
            {
                dgvProfiles.Rows.Add(p.ProfileName, p.IP, p.SubnetMask, p.Gateway, p.DNS1, p.DNS2);
            }
            // Reattached after filling, so that only user edits reach the save handler.
            dgvProfiles.CellValueChanged += DgvProfiles_CellValueChanged;
        }

        /// <summary>
        /// Applies the clicked row's values to the selected adapter after a confirmation, then
        /// refreshes the current-address label on success.
        /// </summary>
        private void DgvProfiles_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for a header click, and there is no row to read then.
            if (e.RowIndex < 0) return;
            if (dgvProfiles.Columns[e.ColumnIndex].Name != "Apply") return;

            string adapterName = adapters[cmbAdapters.SelectedIndex].Name;
            var row = dgvProfiles.Rows[e.RowIndex];
            
            // Values are trimmed before checking and before netsh. Empty cells give null, and only
            // an empty IP is rejected here.
            string ip = row.Cells["IP"].Value?.ToString()?.Trim();
            string mask = row.Cells["SubnetMask"].Value?.ToString()?.Trim();
            string gw = row.Cells["Gateway"].Value?.ToString()?.Trim();
            string dns1 = row.Cells["DNS1"].Value?.ToString()?.Trim();
            string dns2 = row.Cells["DNS2"].Value?.ToString()?.Trim();

            if (string.IsNullOrEmpty(ip))
            {
                MessageBox.Show("IP 地址不能为空！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Only a Yes answer continues; any other result returns before netsh runs.
            if (MessageBox.Show($"确认将 [{adapterName}] 设置为:\n\nIP: {ip}\n掩码: {mask}\n网关: {gw}\nDNS: {dns1} / {dns2}", "确认", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            SetStatus("正在应用 IP 配置...");
            // Runs on the UI thread, and each netsh call in it can wait up to 10 seconds.
            bool ok = SetStaticIP(adapterName, ip, mask, gw, dns1, dns2);
            
            // False here covers rejected values, a timeout and a non-zero netsh exit code alike.
            if (ok)
            {
                SetStatus("✓ 已成功应用: " + ip);
                MessageBox.Show("IP 配置已应用！", "成功", MessageBoxButtons.OK, MessageBoxIcon.Information);
                UpdateCurrentIP();
            }
            else
            {
                SetStatus("✗ 应用失败，请以管理员权限运行");
                MessageBox.Show("设置失败！请确保以管理员权限运行此程序。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Every committed edit copies the whole grid back into config and rewrites the XML file at
        /// once.
        /// </summary>
        private void DgvProfiles_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                SaveCurrentConfig();
                SaveConfig();
            }
        }

        private void BtnRefresh_Click(object sender, EventArgs e)
        {
            RefreshAdapters();
            SetStatus("适配器列表已刷新");
        }

        /// <summary>
        /// Renames the selected adapter through netsh. On success it moves the saved profiles to
        /// the new name, writes the file and reloads the adapter list.
        /// </summary>
        private void BtnRename_Click(object sender, EventArgs e)
        {
            if (cmbAdapters.SelectedIndex < 0) return;

            string oldName = adapters[cmbAdapters.SelectedIndex].Name;
            using (var rd = new RenameDialog(oldName))
            {
                if (rd.ShowDialog() == DialogResult.OK)
                {
                    string newName = rd.NewName;
                    // A blank or unchanged name returns here without running netsh.
                    if (string.IsNullOrWhiteSpace(newName) || newName == oldName) return;

                    SetStatus("正在重命名适配器...");
                    bool ok = RenameAdapter(oldName, newName);
                    
                    if (ok)
                    {
                        // Renaming the config entry lets the saved profiles follow the adapter.
                        // Without it they would stay under the old name, and the renamed adapter
                        // would get five fresh defaults.
                        var ap = config.Adapters.FirstOrDefault(a => a.AdapterName == oldName);
                        if (ap != null) ap.AdapterName = newName;
                        SaveConfig();
                        // Re-reads the names from WMI so the combo box shows the new one; this
                        // also selects the first adapter again.
                        RefreshAdapters();
                        SetStatus("✓ 已重命名: " + oldName + " → " + newName);
                    }
                    else
                    {
                        SetStatus("✗ 重命名失败，请以管理员权限运行");
                        MessageBox.Show("重命名失败！请确保以管理员权限运行。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the first IPv4 address of the selected adapter, or a not-set text when
        /// GetCurrentIP returns an empty string.
        /// </summary>
        private void UpdateCurrentIP()
        {
            if (cmbAdapters.SelectedIndex < 0)
            {
                lblCurrentIP.Text = "当前 IP: -";
                return;
            }

            string adapterName = adapters[cmbAdapters.SelectedIndex].Name;
            string ip = GetCurrentIP(adapterName);
            lblCurrentIP.Text = string.IsNullOrEmpty(ip) ? "当前 IP: (未设置)" : "当前 IP: " + ip;
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            SaveCurrentConfig();
            // SaveConfig shows its own error box and returns false, so no success message follows
            // a failed write.
            if (!SaveConfig()) return;
            SetStatus("✓ 配置已保存到 ip_config.xml");
            MessageBox.Show("配置已保存！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void BtnAddProfile_Click(object sender, EventArgs e)
        {
            if (cmbAdapters.SelectedIndex < 0) return;
            string adapterName = adapters[cmbAdapters.SelectedIndex].Name;
            var ap = config.Adapters.FirstOrDefault(a => a.AdapterName == adapterName);
            if (ap == null) return;

            // Numbering follows the row count: with 5 rows the new profile is 配置 6. Names are not
            // checked, so after deleting one of 5 rows the new row is 配置 5, possibly alongside an
            // existing 配置 5.
            int newIndex = dgvProfiles.Rows.Count + 1;
            // The profile goes into both config and grid so their order stays aligned until
            // SaveCurrentConfig rebuilds the list from the grid.
            ap.Profiles.Add(new IPConfig { ProfileName = $"配置 {newIndex}", SubnetMask = "255.255.255.0" });
            dgvProfiles.Rows.Add($"配置 {newIndex}", "", "255.255.255.0", "", "", "");
        }

        private void BtnDelProfile_Click(object sender, EventArgs e)
        {
            // Removes the selected row and rebuilds the adapter's list from the grid; the file is
            // written only by a later save or cell edit.
            if (dgvProfiles.SelectedRows.Count == 0) return;
            int idx = dgvProfiles.SelectedRows[0].Index;
            dgvProfiles.Rows.RemoveAt(idx);
            SaveCurrentConfig();
        }

        /// <summary>
        /// Switches the selected adapter's address and DNS back to DHCP after confirmation.
        /// </summary>
        private void BtnDHCP_Click(object sender, EventArgs e)
        {
            if (cmbAdapters.SelectedIndex < 0) return;
            string adapterName = adapters[cmbAdapters.SelectedIndex].Name;
            
            if (MessageBox.Show("确认将 [" + adapterName + "] 恢复为 DHCP 自动获取？", "确认", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            SetStatus("正在恢复 DHCP...");
            bool ok = SetDHCP(adapterName);
            
            if (ok)
            {
                SetStatus("✓ 已恢复 DHCP");
                MessageBox.Show("已恢复为 DHCP！", "成功", MessageBoxButtons.OK, MessageBoxIcon.Information);
                UpdateCurrentIP();
            }
            else
            {
                SetStatus("✗ 恢复 DHCP 失败");
                MessageBox.Show("操作失败！请以管理员权限运行。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Replaces the selected adapter's profile list with one IPConfig per grid row, in row
        /// order. AllowUserToAddRows is false, so there is no empty placeholder row to skip. Null
        /// cells become empty strings, except the mask, which falls back to 255.255.255.0.
        /// </summary>
        private void SaveCurrentConfig()
        {
            if (cmbAdapters.SelectedIndex < 0) return;
            string adapterName = adapters[cmbAdapters.SelectedIndex].Name;
            var ap = config.Adapters.FirstOrDefault(a => a.AdapterName == adapterName);
            // An adapter without an entry is left alone; LoadProfilesForAdapter normally creates
            // the entry when the adapter is selected.
            if (ap == null) return;

            ap.Profiles.Clear();
            foreach (DataGridViewRow row in dgvProfiles.Rows)
            {
                ap.Profiles.Add(new IPConfig
                {
                    ProfileName = row.Cells["ProfileName"].Value?.ToString() ?? "",
                    IP = row.Cells["IP"].Value?.ToString() ?? "",
                    SubnetMask = row.Cells["SubnetMask"].Value?.ToString() ?? "255.255.255.0",
                    Gateway = row.Cells["Gateway"].Value?.ToString() ?? "",
                    DNS1 = row.Cells["DNS1"].Value?.ToString() ?? "",
                    DNS2 = row.Cells["DNS2"].Value?.ToString() ?? ""
                });
            }
        }

        /// <summary>
        /// Loads ip_config.xml into config. A missing file gives an empty config that is written
        /// out at once. An unreadable file gives an empty config after an attempt to back it up.
        /// </summary>
        private void LoadConfig()
        {
            if (File.Exists(configPath))
            {
                try
                {
                    var serializer = new XmlSerializer(typeof(AppConfig));
                    using (var fs = new FileStream(configPath, FileMode.Open))
                    {
                        config = (AppConfig)serializer.Deserialize(fs);
                    }
                }
                catch (Exception ex)
                {
                    // The next save replaces the unreadable file, so a copy of it is kept first.
                    string message = "读取配置失败: " + ex.Message;
                    // The copy overwrites any earlier .bak; if the copy fails, the message simply
                    // leaves out the backup line.
                    try { File.Copy(configPath, configPath + ".bak", true); message += "\n原文件已备份为 ip_config.xml.bak"; } catch { }
                    MessageBox.Show(message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    config = new AppConfig();
                }
            }
            else { config = new AppConfig(); SaveConfig(); }
        }

        /// <summary>
        /// Serializes the whole config, truncating the file first. On error it shows the message
        /// and returns false, so callers can stop.
        /// </summary>
        private bool SaveConfig()
        {
            try
            {
                var serializer = new XmlSerializer(typeof(AppConfig));
                using (var fs = new FileStream(configPath, FileMode.Create))
                {
                    serializer.Serialize(fs, config);
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("保存配置失败: " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// The colour follows the first character: ✓ gives green, ✗ gives red, and anything else
        /// gives grey, so callers mark outcomes by prefix.
        /// </summary>
        private void SetStatus(string text)
        {
            lblStatus.Text = text;
            lblStatus.ForeColor = text.StartsWith("✓") ? Color.Green : 
                                  text.StartsWith("✗") ? Color.Red : Color.Gray;
        }

        /// <summary>
        /// Name is both the key into config and the name= argument passed to netsh.
        /// </summary>
        private class NetworkAdapterInfo
        {
            public string Name { get; set; }
            public string Status { get; set; }
        }

        /// <summary>
        /// Queries WMI for adapters whose NetConnectionStatus is 2 (connected) or 0 (disconnected),
        /// so adapters in other states are not listed. A WMI error keeps whatever was collected
        /// before it, possibly nothing.
        /// </summary>
        private List<NetworkAdapterInfo> GetNetworkAdapters()
        {
            var list = new List<NetworkAdapterInfo>();
            try
            {
                using (var searcher = new ManagementObjectSearcher(
                    "SELECT * FROM Win32_NetworkAdapter WHERE NetConnectionStatus = 2 OR NetConnectionStatus = 0"))
                {
                    foreach (ManagementObject adapter in searcher.Get())
                    {
                        // NetConnectionID is the connection name that netsh accepts. When it is
                        // absent, the adapter's Name is used, then Unknown.
                        string name = adapter["NetConnectionID"]?.ToString() ?? adapter["Name"]?.ToString() ?? "Unknown";
                        int status = Convert.ToInt32(adapter["NetConnectionStatus"]);
                        list.Add(new NetworkAdapterInfo { Name = name, Status = status == 2 ? "已连接" : "已断开" });
                    }
                }
            }
            catch { }
            return list;
        }

        /// <summary>
        /// Passes null or any text without a double quote, since names are wrapped in double quotes
        /// in netsh arguments; spaces are allowed.
        /// </summary>
        private static bool IsSafeName(string value)
        {
            return value == null || value.IndexOf('"') < 0;
        }

        /// <summary>
        /// Checks values placed unquoted: besides quotes, any whitespace is rejected so each value
        /// stays one netsh argument. Null and empty pass.
        /// </summary>
        private static bool IsSafeToken(string value)
        {
            return value == null || (value.IndexOf('"') < 0 && !value.Any(char.IsWhiteSpace));
        }

        /// <summary>
        /// Sets a static IPv4 address and then DNS with up to three netsh calls, stopping at the
        /// first one that fails.
        /// </summary>
        private bool SetStaticIP(string adapterName, string ip, string mask, string gateway, string dns1, string dns2)
        {
            try
            {
                if (!IsSafeName(adapterName) || !IsSafeToken(ip) || !IsSafeToken(mask) || !IsSafeToken(gateway) || !IsSafeToken(dns1) || !IsSafeToken(dns2))
                    return false;

                string args = $"interface ip set address name=\"{adapterName}\" static {ip} {mask} {(string.IsNullOrEmpty(gateway) ? "none" : gateway)} 1";
                if (!RunNetsh(args)) return false;

                // DNS1 is set as the static primary, replacing the adapter's DNS list. DNS2 is
                // added at index=2, so DNS2 without DNS1 is appended to whatever servers are
                // already there.
                if (!string.IsNullOrEmpty(dns1))
                {
                    string dnsArgs = $"interface ip set dns name=\"{adapterName}\" static {dns1} primary";
                    // A failed DNS command fails the apply, although the address stays set.
                    if (!RunNetsh(dnsArgs)) return false;
                }
                if (!string.IsNullOrEmpty(dns2))
                {
                    string dnsArgs2 = $"interface ip add dns name=\"{adapterName}\" {dns2} index=2";
                    if (!RunNetsh(dnsArgs2)) return false;
                }
                return true;
            }
            catch { return false; }
        }

        private bool SetDHCP(string adapterName)
        {
            try
            {
                // The name is quoted in both commands, so it is the only value checked.
                if (!IsSafeName(adapterName)) return false;
                // Both commands run, and the result is true only when both succeed.
                bool ok = RunNetsh("interface ip set address name=\"" + adapterName + "\" dhcp");
                ok &= RunNetsh("interface ip set dns name=\"" + adapterName + "\" dhcp");
                return ok;
            }
            catch { return false; }
        }

        /// <summary>
        /// Runs netsh hidden and reports success only for exit code 0 within 10 seconds. If netsh
        /// is still running then, reading ExitCode throws and the catch returns false; a failure to
        /// start also returns false.
        /// </summary>
        private bool RunNetsh(string arguments)
        {
            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = "netsh",
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                    Verb = "runas"
                };
                using (var p = Process.Start(psi))
                {
                    p.WaitForExit(10000);
                    return p.ExitCode == 0;
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Finds the adapter's current IPv4 address. It first matches NetworkInterface entries by
        /// name or description, then falls back to parsing netsh output, and returns an empty
        /// string when neither finds one.
        /// </summary>
        private string GetCurrentIP(string adapterName)
        {
            try
            {
                foreach (var iface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (iface.Name == adapterName || iface.Description == adapterName)
                    {
                        var props = iface.GetIPProperties();
                        foreach (var addr in props.UnicastAddresses)
                        {
                            // Only IPv4 counts; IPv6 addresses listed first are skipped.
                            if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
                                return addr.Address.ToString();
                        }
                    }
                }
                if (!IsSafeName(adapterName)) return "";
                var psi = new ProcessStartInfo
                {
                    FileName = "netsh",
                    Arguments = "interface ip show addresses name=\"" + adapterName + "\"",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };
                using (var p = Process.Start(psi))
                {
                    // The output is read to the end before waiting, because waiting first could
                    // stall on a full output pipe.
                    string output = p.StandardOutput.ReadToEnd();
                    p.WaitForExit(5000);
                    foreach (var line in output.Split(new[] { '\n' }, StringSplitOptions.None))
                    {
                        if (line.Trim().StartsWith("IP Address:"))
                            return line.Split(':').Last().Trim();
                    }
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Both names are quoted, so they may contain spaces but not double quotes; netsh's exit
        /// code is the result.
        /// </summary>
        private bool RenameAdapter(string oldName, string newName)
        {
            if (!IsSafeName(oldName) || !IsSafeName(newName)) return false;
            return RunNetsh($"interface set interface name=\"{oldName}\" newname=\"{newName}\"");
        }
    }
}
