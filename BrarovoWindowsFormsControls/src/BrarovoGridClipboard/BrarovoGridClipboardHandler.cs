/*
 * Moves BrarovoClipboardData through the Windows clipboard as XML text. CopyToClipboard serializes
 * the data and places the text inside a serializable wrapper object. LoadFromClipboard reads that
 * wrapper back and deserializes it, resolving entities through EntityManager.EntitiesProvider.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.XmlSerialization;
using Brarovo.Framework.Common.XmlSerialization.DeserializationContexts;
using Brarovo.Framework.Common.XmlSerialization.SerializationContexts;
using Brarovo.Framework.Data;
using Brarovo.Windows.Forms.Controls.BrarovoGrid.BrarovoGridClipboard;

namespace Brarovo.Windows.Forms.Controls.BrarovoGrid.BrarovoGridClipboard
{
	/// <summary>
	/// Serializable so that the clipboard can hold the wrapper as its own data format, keyed by
	/// this type.
	/// </summary>
	[Serializable]
	public class BrarovoGridXMLClipBoard
	{
		public string XmlString { get; set; }

		public BrarovoGridXMLClipBoard() { }
		public BrarovoGridXMLClipBoard(string xmlDoc)
		{
			XmlString = xmlDoc;
		}
	}

	public class BrarovoGridClipboardHandler : IBrarovoClipboard
	{
		#region IBrarovoClipboard Members

		public void CopyToClipboard(BrarovoClipboardData data)
		{
			var context = new DefaultSerializationContext(true);

			string xmlDoc  = Serializer.GetXmlText(data, context, SerializationFormatSettings.Default);
			Clipboard.SetDataObject(new DataObject(new BrarovoGridXMLClipBoard(xmlDoc)));
		}

		public BrarovoClipboardData LoadFromClipboard()
		{
			IDataObject dataObj = Clipboard.GetDataObject();
			if (dataObj.GetDataPresent(typeof (BrarovoGridXMLClipBoard)))
			{
				var data = (BrarovoGridXMLClipBoard) dataObj.GetData(typeof(BrarovoGridXMLClipBoard));
				var dataSerializationContext = new SimpleDeserializationContext(EntityManager.EntitiesProvider, true);

				var reader = new XmlTextReader(new StringReader(data.XmlString));
				// With DTD processing prohibited and no resolver set, the clipboard text cannot
				// load a DTD or external resources.
				reader.DtdProcessing = DtdProcessing.Prohibit;
				reader.XmlResolver = null;

				return Serializer.Deserialize<BrarovoClipboardData>(reader, dataSerializationContext, true);
			}
			// Null means the clipboard holds no data of this wrapper type.
			return null;
		}

		#endregion
	}
}
