using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NetworkIPTool.Tests
{
    public class NetshTests : MainFormTest
    {
        /// <summary>
        /// Sets a profile row's address, gateway and DNS cells directly.
        /// </summary>
        private void Fill(int row, string ip, string gateway, string dns1, string dns2)
        {
            Grid.Rows[row].Cells["IP"].Value = ip;
            Grid.Rows[row].Cells["Gateway"].Value = gateway;
            Grid.Rows[row].Cells["DNS1"].Value = dns1;
            Grid.Rows[row].Cells["DNS2"].Value = dns2;
        }

        [Fact]
        public void SelectingAnAdapterShowsItsCurrentIP()
        {
            Assert.Equal("当前 IP: 192.0.2.10", CurrentIP);
            // Setting the index alone updates the label; no button is clicked.
            Adapters.SelectedIndex = 1;
            Assert.Equal("当前 IP: (未设置)", CurrentIP);
        }

        [Fact]
        public void ApplySetsAddressGatewayAndBothDnsInOrder()
        {
            Adapters.SelectedIndex = 1;
            Fill(0, "192.0.2.50", "192.0.2.1", "198.51.100.1", "198.51.100.2");
            Answer(Press(DialogResult.Yes), Press(DialogResult.OK));
            Apply(0);
            Assert.Equal(new[] { "192.0.2.50", "255.255.255.0", "192.0.2.1", "198.51.100.1,198.51.100.2" }, AdapterLine("WLAN").Skip(3));
            Assert.Equal("✓ 已成功应用: 192.0.2.50", Status);
            Assert.Equal("当前 IP: 192.0.2.50", CurrentIP);
        }

        [Fact]
        public void ApplyWithoutIPWarnsAndARefusedAddressFails()
        {
            string before = File.ReadAllText(AdaptersFile);
            Answer(Press(DialogResult.OK));
            Apply(0);
            // Without an IP, only the error dialog opens and the file stays as it was.
            Assert.Equal(new[] { "错误" }, Answered);
            Assert.Equal(before, File.ReadAllText(AdaptersFile));

            // With 300 as the last octet, the apply goes ahead but is refused: the status shows
            // failure and the file is unchanged.
            Fill(1, "192.0.2.300", "", "", "");
            Answer(Press(DialogResult.Yes), Press(DialogResult.OK));
            Apply(1);
            Assert.StartsWith("✗ 应用失败", Status);
            Assert.Equal(before, File.ReadAllText(AdaptersFile));
        }

        [Fact]
        public void RestoreDhcpClearsAddressAndDns()
        {
            Answer(Press(DialogResult.Yes), Press(DialogResult.OK));
            Click("恢复 DHCP");
            // Every field after the status is empty, the mask included.
            Assert.All(AdapterLine("以太网").Skip(3), Assert.Empty);
            Assert.Equal("✓ 已恢复 DHCP", Status);
            Assert.Equal("当前 IP: (未设置)", CurrentIP);

            // The adapter is gone by the time DHCP is restored: netsh refuses both commands.
            File.WriteAllLines(AdaptersFile, File.ReadAllLines(AdaptersFile).Where(l => !l.StartsWith("以太网")));
            Answer(Press(DialogResult.Yes), Press(DialogResult.OK));
            Click("恢复 DHCP");
            Assert.Equal("✗ 恢复 DHCP 失败", Status);
        }

        [Fact]
        public void RenameRenamesTheAdapterAndItsProfilesFollow()
        {
            Grid.Rows[0].Cells["IP"].Value = "192.0.2.60";
            Answer(Rename("有线"));
            Click("重命名适配器");
            // Only NetConnectionID changes; the line keeps its Name.
            Assert.Equal("PCIe Gigabit Ethernet Controller", AdapterLine("有线")[1]);
            // The IP typed into row 0 is saved under the new name, so the profile follows the
            // adapter.
            Assert.Equal("192.0.2.60", SavedConfig().Adapters.Single(a => a.AdapterName == "有线").Profiles[0].IP);
            Assert.Equal("有线 [已连接]", Adapters.Items[0]);
            Assert.Equal("192.0.2.60", Grid.Rows[0].Cells["IP"].Value);
        }

        [Fact]
        public void RenameSendsNothingForABlankNameAndFailsOnAQuote()
        {
            string before = File.ReadAllText(AdaptersFile);
            Answer(Rename("  "));
            Click("重命名适配器");
            // A blank name leaves the status at its ready text, so no rename is reported.
            Assert.Equal("就绪", Status);

            // A quote in the name makes the rename fail, and a second dialog must be closed.
            Answer(Rename("有\"线"), Press(DialogResult.OK));
            Click("重命名适配器");
            Assert.StartsWith("✗ 重命名失败", Status);
            Assert.Equal(before, File.ReadAllText(AdaptersFile));
        }
    }
}
