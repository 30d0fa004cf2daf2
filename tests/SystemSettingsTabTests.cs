/*
 * Tests that the system settings tab, opened as a host would open it, gives its title and id.
 * After LoadData on its control, it is expected to show the loaded settings in a ListView, with
 * one item per setting name and the value in the second column.
 */
using System.Linq;
using System.Windows.Forms;
using Brarovo.UI;
using Xunit;

namespace Brarovo.Tests
{
    public class SystemSettingsTabTests
    {
        [Fact]
        public void HostOpensTabWithSettingsLoaded()
        {
            var tab = new SystemSettingsTab("Системные настройки");
            var page = new TabPage(tab.GetTabPageName());
            var control = tab.CreateControl();
            page.Controls.Add(control);

            Assert.True(tab.LoadData(control));
            Assert.Equal("Системные настройки", page.Text);
            Assert.Equal("systemSettings", tab.GetTabPageId());
            var rows = control.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>()
                .ToDictionary(item => item.Text, item => item.SubItems[1].Text);
            Assert.Equal("тест", rows["TestSetting"]);
        }
    }
}
