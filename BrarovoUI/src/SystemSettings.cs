/*
 * Lists every key of the application's appSettings section with its value, as a two-column details
 * list that fills the control. LoadData rebuilds the list from configuration on each call and
 * returns true in every case.
 */
using System.Configuration;
using System.Windows.Forms;

namespace Brarovo.UI
{
    /// <summary>
    /// Системные настройки: параметры appSettings конфигурации приложения.
    /// </summary>
    public class SystemSettings : UserControl
    {
        private readonly ListView settingsList = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

        public SystemSettings()
        {
            settingsList.Columns.Add("Параметр", 200);
            settingsList.Columns.Add("Значение", 300);
            Controls.Add(settingsList);
        }

        public bool LoadData()
        {
            // Clearing first keeps a repeated load from adding a second copy of every row.
            settingsList.Items.Clear();
            var settings = ConfigurationManager.AppSettings;
            foreach (string key in settings.AllKeys)
            {
                settingsList.Items.Add(new ListViewItem(new[] { key, settings[key] }));
            }
            return true;
        }
    }
}
