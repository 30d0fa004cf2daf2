/*
 * Puts the control created by SystemSettingsTab into a tab page of a form, loads its data, and
 * prints each listed setting to the console. It then runs the form until a five-second timer
 * closes it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Brarovo.UI;

namespace Brarovo.Examples
{
    /// <summary>
    /// A host form opens the system-settings tab; it closes itself after five seconds.
    /// </summary>
    internal static class SettingsExample
    {
        public static void Run()
        {
            var tab = new SystemSettingsTab("Системные настройки");
            var page = new TabPage(tab.GetTabPageName());
            var control = tab.CreateControl();
            control.Dock = DockStyle.Fill;
            page.Controls.Add(control);
            var tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.TabPages.Add(page);
            var form = new Form { Text = "Brarovo", Width = 600, Height = 300 };
            form.Controls.Add(tabs);

            Console.WriteLine("tab '{0}' (id {1}) loaded: {2}", tab.GetTabPageName(), tab.GetTabPageId(), tab.LoadData(control));
            // Reads the rows back from the control's single ListView, so this throws if the
            // control holds none or more than one; SubItems[1] is the value column.
            foreach (ListViewItem row in control.Controls.OfType<ListView>().Single().Items)
            {
                Console.WriteLine("  {0} = {1}", row.Text, row.SubItems[1].Text);
            }
            // The form closes itself after five seconds, so Application.Run returns without a
            // user.
            var timer = new Timer { Interval = 5000 };
            timer.Tick += (sender, e) => form.Close();
            timer.Start();
            Application.Run(form);
        }
    }
}
