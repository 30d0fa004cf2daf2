using System.Windows.Forms;

namespace Brarovo.Framework.UI.Common
{
	/// <summary>
	/// Описание вкладки: хост создаёт страницу с именем <see cref="GetTabPageName"/>,
	/// помещает в неё элемент из <see cref="CreateControl"/> и вызывает <see cref="LoadData"/>.
	/// </summary>
	public abstract class BaseTabPage
	{
		protected readonly string tabBaseName;
		protected readonly int tabOrder;

		protected BaseTabPage(string baseName, int order)
		{
			tabBaseName = baseName;
			tabOrder = order;
		}

		public abstract UserControl CreateControl();

		public abstract string GetTabPageName();

		public abstract string GetTabPageId();

		public abstract bool LoadData(UserControl control);
	}
}
