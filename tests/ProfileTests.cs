using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NetworkIPTool.Tests
{
    public class ProfileTests : MainFormTest
    {
        /// <summary>
        /// The cell values are cast to string, so a non-string value would throw here.
        /// </summary>
        private string[] Column(string name) => Grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[name].Value).ToArray();

        private IPConfig[] Saved(string adapter) => SavedConfig().Adapters.Single(a => a.AdapterName == adapter).Profiles.ToArray();

        [Fact]
        public void NewAdapterGetsFiveBlankProfilesAndSavedOnesComeBackPerAdapter()
        {
            Assert.Equal(new[] { "配置 1", "配置 2", "配置 3", "配置 4", "配置 5" }, Column("ProfileName"));
            Assert.All(Column("IP"), Assert.Empty);
            Assert.All(Column("SubnetMask"), m => Assert.Equal("255.255.255.0", m));

            Adapters.SelectedIndex = 1;
            Grid.Rows[0].Cells["IP"].Value = "192.0.2.20";
            // The restart shows the first adapter. WLAN's profile shows only once it is selected
            // again, which proves the edit was saved without a Save click.
            Start();
            Assert.Equal("", Column("IP")[0]);
            Adapters.SelectedIndex = 1;
            Assert.Equal("192.0.2.20", Column("IP")[0]);

            // A damaged file is reported and kept, since the next save replaces it.
            string damaged = File.ReadAllText(ConfigFile).Substring(0, 300);
            File.WriteAllText(ConfigFile, damaged);
            Answer(Press(DialogResult.OK));
            Start();
            Assert.Equal(new[] { "错误" }, Answered);
            // The damaged text is kept as ip_config.xml.bak before any save can overwrite
            // ip_config.xml.
            Assert.Equal(damaged, File.ReadAllText(ConfigFile + ".bak"));
        }

        [Fact]
        public void EditingACellWritesTheWholeGrid()
        {
            // One cell edit saves all five rows of the grid, not only the changed one.
            Grid.Rows[1].Cells["Gateway"].Value = "192.0.2.1";
            var saved = Saved("以太网");
            Assert.Equal(5, saved.Length);
            Assert.Equal("192.0.2.1", saved[1].Gateway);
        }

        [Fact]
        public void AddAppendsANumberedProfile()
        {
            Click("+ 添加配置");
            Assert.Equal("配置 6", Column("ProfileName").Last());
            Assert.Equal("255.255.255.0", Column("SubnetMask").Last());
        }

        [Fact]
        public void DeleteRemovesTheSelectedProfileFromTheFileOnlyOnSave()
        {
            Grid.Rows[2].Selected = true;
            Click("- 删除选中");
            Assert.Equal(new[] { "配置 1", "配置 2", "配置 4", "配置 5" }, Column("ProfileName"));
            // The file exists yet lists no adapter, because a delete alone does not save.
            Assert.Empty(SavedConfig().Adapters);

            Answer(Press(DialogResult.OK));
            Click("保存配置");
            Assert.Equal(new[] { "配置 1", "配置 2", "配置 4", "配置 5" }, Saved("以太网").Select(p => p.ProfileName));
        }

        [Fact]
        public void SaveWritesTheGridAndSaysSo()
        {
            Grid.Rows[0].Cells["IP"].Value = "192.0.2.30";
            Answer(Press(DialogResult.OK));
            Click("保存配置");
            Assert.Equal("192.0.2.30", Saved("以太网")[0].IP);
            Assert.Equal("✓ 配置已保存到 ip_config.xml", Status);
            // Saving opens one 提示 dialog, which is answered OK.
            Assert.Equal(new[] { "提示" }, Answered);
        }
    }
}
