/*
 * Defines the grid column type that carries clipboard settings, plus a column collection that
 * creates that type, so that columns it creates can take part in copy and paste.
 */
using System.ComponentModel;

using DevExpress.XtraGrid.Columns;
using Brarovo.Framework.UI.BrarovoGrid;
using Brarovo.Windows.Forms.Controls.BrarovoGrid.BrarovoGridClipboard;

namespace Brarovo.Windows.Forms.Controls.BrarovoGrid
{
	public class BrarovoGridColumn : GridColumn, IBrarovoGridClipboardColumn
	{
		/// <summary>
		/// .NET three-section formats for positive, negative and zero: 1234.5 shows as 1,234.50, -2
		/// as -2.00, and zero as empty text or a dash. The Amount formats use three decimals.
		/// </summary>
		public const string FormatSumZeroAsBlank = "#,##0.00;-#,##0.00;\"\"";
		public const string FormatSumZeroAsDash = "#,##0.00;-#,##0.00;-";
		public const string FormatAmountZeroAsBlank = "0.000;-0.000;\"\"";
		public const string FormatAmountZeroAsDash = "0.000;-0.000;-";

		#region IBrarovoGridClipboardColumn

		/// <summary>
		/// Null by default, and null matches no clipboard key, so a column needs an id to receive
		/// pasted values.
		/// </summary>
		private string id;
		[Category("Brarovo properties")]
		public string BoundedDataId
		{
			get { return id; }
			set { id = value; }
		}

		private bool allowCopy = true;
		[DefaultValue(true)]
		[Category("Brarovo properties")]
		public bool AllowCopy
		{
			get { return allowCopy; }
			set { allowCopy = value; }
		}

		private bool allowPaste = true;
		[Category("Brarovo properties")]
		[DefaultValue(true)]
		public bool AllowPaste
		{
			get { return allowPaste; }
			set { allowPaste = value; }
		}

		private bool addToFieldChooser = true;
		[DefaultValue(true)]
		[Category("Brarovo properties")]
		public bool AddToFieldChooser
		{
			get { return addToFieldChooser; }
			set { addToFieldChooser = value; }
		}

		/// <summary>
		/// Returns the column itself, so clipboard code can reach the DevExpress column through the
		/// interface.
		/// </summary>
		public GridColumn Column
		{
			get { return this; }
		}
		#endregion IBrarovoGridClipboardColumn
	}

	public class BrarovoGridColumnCollection : GridColumnCollection
	{
		public BrarovoGridColumnCollection(DevExpress.XtraGrid.Views.Base.ColumnView view)
			: base(view)
		{
		}

		protected override GridColumn CreateColumn()
		{
			return new BrarovoGridColumn();
		}
	}
}
