/*
 * Checks the adapter list MainForm fills at start, and that the refresh button reads the adapters
 * file again.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace NetworkIPTool.Tests
{
    public class AdapterListTests : MainFormTest
    {
        [Fact]
        public void StartListsConnectedAndDisconnectedAdaptersAndSelectsTheFirst()
        {
            // The sample's third adapter has NetConnectionStatus 7, which the query leaves out.
            Assert.Equal(new[] { "以太网 [已连接]", "WLAN [已断开]" }, Adapters.Items.Cast<string>());
            Assert.Equal(0, Adapters.SelectedIndex);
        }

        [Fact]
        public void RefreshReadsTheListAgain()
        {
            // The appended adapter has status 2 and empty address fields; it lands at index 2,
            // after the two adapters listed at start.
            File.AppendAllText(AdaptersFile, "本地连接 2\tUSB Ethernet Adapter\t2\t\t\t\t\n");
            Click("刷新适配器");
            Assert.Equal("本地连接 2 [已连接]", Adapters.Items[2]);
            Assert.Equal("适配器列表已刷新", Status);
        }
    }
}
