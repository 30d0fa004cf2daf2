/*
 * Plugs a SystemSettings control into the tab framework, passing the given name and 710 to the
 * base and answering each tab query with a fixed id or the base name.
 */
using System;
using System.Windows.Forms;
using Brarovo.Framework.UI.Common;

namespace Brarovo.UI
{
    public class SystemSettingsTab : BaseTabPage
    {
        private static readonly string id = "systemSettings";

        public SystemSettingsTab(string baseName)
            : base(baseName, 710)
        {
        }

        public override UserControl CreateControl()
        {
            return new SystemSettings();
        }

        public override String GetTabPageName()
        {
            return tabBaseName;
        }

        public override string GetTabPageId()
        {
            return id;
        }

        /// <summary>
        /// Expects the control made by CreateControl, since the cast throws on any other control
        /// type.
        /// </summary>
        public override bool LoadData(UserControl control)
        {
            return ((SystemSettings)control).LoadData();
        }
    }
}
