/*
 * Builds an in-memory Orders table and a Types lookup table, and binds Orders to a DataGrid that
 * fills a form. UiUtils then turns the Type and Op columns into combo columns, and the form's
 * message loop runs until it closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using DataGridCustomColumns;

namespace Example
{
	public class Program
	{
		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			DataSet dsOrders = new DataSet();
			DataTable dtOrders = dsOrders.Tables.Add("Orders");
			dtOrders.Columns.Add("Item",typeof(string));
			dtOrders.Columns.Add("Type",typeof(string));
			dtOrders.Columns.Add("Op",typeof(int));
			dtOrders.Rows.Add(new object[]{"Bolt","Metal",1});
			dtOrders.Rows.Add(new object[]{"Cord","Rope's",0});
			// This row holds DBNull in both Type and Op, so the combo columns meet a missing
			// value.
			dtOrders.Rows.Add(new object[]{"Nail",DBNull.Value,DBNull.Value});
			DataTable dtType = new DataTable("Types");
			dtType.Columns.Add("Type",typeof(string));
			dtType.Rows.Add(new object[]{"Metal"});
			dtType.Rows.Add(new object[]{"Rope's"});
			dtType.Rows.Add(new object[]{"Wood"});

			Form form = new Form();
			form.Text = "DataGridCustomColumns example";
			form.ClientSize = new Size(480,200);
			DataGrid dataGrid = new DataGrid();
			dataGrid.Dock = DockStyle.Fill;
			form.Controls.Add(dataGrid);
			dataGrid.SetDataBinding(dsOrders,"Orders");
			// This is called after SetDataBinding, as in every test. The returned style holds the
			// combo column under the mapping name Type, which the cast below reaches.
			DataGridTableStyle ts = UiUtils.ReplaceTypeWithCombo(dataGrid,dtType);
			UiUtils.ReplaceTypeWithAndOrCombo(dataGrid,"Op");
			((DataGridComboColumn)ts.GridColumnStyles["Type"]).backgroundColour = Color.LightYellow;
			Application.Run(form);
		}
	}
}
