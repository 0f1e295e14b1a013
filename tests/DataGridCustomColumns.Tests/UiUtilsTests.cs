/*
 * Checks UiUtils and DataGridComboColumn against a real DataGrid hosted on a form. Each test binds
 * a four-row Orders table that has a Types lookup table. It then inspects the resulting table
 * styles, the pixels the grid paints, or the ComboBox the grid shows while a cell is edited. xUnit
 * builds a fresh instance for each test, so the constructor sets up and Dispose tears down around
 * every test. EditCell moves the current cell to start or commit an edit, and AssertDrawn compares
 * one painted cell against text drawn by hand.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Data;
using DataGridCustomColumns;
using Xunit;

namespace DataGridCustomColumns.Tests
{
	public class UiUtilsTests : IDisposable
	{
		private DataSet _dsOrders = new DataSet();
		private DataTable _dtOrders;
		private DataTable _dtType = new DataTable("Types");
		private Form _form = new Form();
		private DataGrid _dataGrid = new DataGrid();

		public UiUtilsTests()
		{
			_dtOrders = _dsOrders.Tables.Add("Orders");
			_dtOrders.Columns.Add("Item",typeof(string));
			_dtOrders.Columns.Add("Type",typeof(string));
			_dtOrders.Columns.Add("Op",typeof(int));
			_dtOrders.Rows.Add(new object[]{"Bolt","Metal",1});
			_dtOrders.Rows.Add(new object[]{"Cord","Rope's",0});
			// The Nail row holds DBNull in Type and Op. ComboEditsWriteThePickedItem expects its
			// combo to open at index 0.
			_dtOrders.Rows.Add(new object[]{"Nail",DBNull.Value,DBNull.Value});
			// Steel is missing from the Types table, so this row gives the lookup miss that
			// GridDrawsLookupText expects drawn as Huh?.
			_dtOrders.Rows.Add(new object[]{"Rivet","Steel",0});
			_dtType.Columns.Add("Type",typeof(string));
			_dtType.Rows.Add(new object[]{"Metal"});
			_dtType.Rows.Add(new object[]{"Rope's"});
			_dtType.Rows.Add(new object[]{"Wood"});
			_form.Width = 500;
			_dataGrid.Dock = DockStyle.Fill;
			_form.Controls.Add(_dataGrid);
		}
		public void Dispose()
		{
			// Disposing the form also disposes the grid it contains.
			_form.Dispose();
		}

		[Fact]
		public void ReplaceTypeWithComboKeepsPositionInStyleMadeFromGridLook()
		{
			_dataGrid.BackColor = Color.Pink;
			_dataGrid.SetDataBinding(_dsOrders,"Orders");
			DataGridTableStyle ts = UiUtils.ReplaceTypeWithCombo(_dataGrid,_dtType);
			Assert.Same(ts,_dataGrid.TableStyles["Orders"]);
			Assert.Equal(Color.Pink,ts.BackColor);
			// Type is the second of the three bound columns. The combo must therefore sit at index
			// 1 and keep the mapping name, header and width of the column it replaced.
			DataGridColumnStyle column = ts.GridColumnStyles[1];
			Assert.IsType<DataGridComboColumn>(column);
			Assert.Equal("Type",column.MappingName);
			Assert.Equal("Type",column.HeaderText);
			Assert.Equal(129,column.Width);
			Assert.Equal(3,ts.GridColumnStyles.Count);
		}

		[Fact]
		public void GridDrawsLookupText()
		{
			_dataGrid.SetDataBinding(_dsOrders,"Orders");
			UiUtils.ReplaceTypeWithCombo(_dataGrid,_dtType);
			UiUtils.ReplaceTypeWithAndOrCombo(_dataGrid,"Op");
			_form.Show();
			AssertDrawn(1,1,"Rope's",_dataGrid.BackColor,_dataGrid.ForeColor);
			AssertDrawn(2,1,"Metal",_dataGrid.BackColor,_dataGrid.ForeColor);
			// Row 3 holds Steel, which the lookup table lacks.
			AssertDrawn(3,1,"Huh?",_dataGrid.BackColor,_dataGrid.ForeColor);
			AssertDrawn(1,2,"AND",_dataGrid.BackColor,_dataGrid.ForeColor);
		}

		[Fact]
		public void GridDrawsComboColumnColoursUntilTransparent()
		{
			_dataGrid.SetDataBinding(_dsOrders,"Orders");
			DataGridComboColumn cboType = (DataGridComboColumn)UiUtils.ReplaceTypeWithCombo(_dataGrid,_dtType).GridColumnStyles["Type"];
			cboType.backgroundColour = Color.Red;
			cboType.foregroundColour = Color.Blue;
			_form.Show();
			AssertDrawn(1,1,"Rope's",Color.Red,Color.Blue);
			// Transparent on either colour makes the column fall back to the grid's own colours.
			cboType.backgroundColour = Color.Transparent;
			cboType.foregroundColour = Color.Transparent;
			AssertDrawn(1,1,"Rope's",_dataGrid.BackColor,_dataGrid.ForeColor);
		}

		[Fact]
		public void ComboEditsWriteThePickedItem()
		{
			_dataGrid.SetDataBinding(_dsOrders,"Orders");
			UiUtils.ReplaceTypeWithCombo(_dataGrid,_dtType);
			_form.Show();
			ComboBox cboEdit = EditCell(1,1);
			Assert.Equal("Rope's",cboEdit.SelectedValue);
			// Picking Wood and then moving to another row commits the edit into row 1 of the
			// table.
			cboEdit.SelectedIndex = 2;
			EditCell(2,0);
			Assert.Equal("Wood",_dtOrders.Rows[1]["Type"]);
			Assert.Equal(0,EditCell(2,1).SelectedIndex);
		}

		[Fact]
		public void EditableComboKeepsItsStyleAndSwallowsKeys()
		{
			DataGridTableStyle ts = new DataGridTableStyle();
			ts.MappingName = "Orders";
			// This column is built by hand rather than through UiUtils. With false as the last
			// argument, the editing combo is expected to be an editable DropDown.
			DataGridComboColumn cboType = new DataGridComboColumn(_dtType,"Type","Type",false);
			cboType.MappingName = "Type";
			ts.GridColumnStyles.Add(cboType);
			_dataGrid.TableStyles.Add(ts);
			_dataGrid.SetDataBinding(_dsOrders,"Orders");
			_form.Show();
			ComboBox cboEdit = EditCell(0,0);
			Assert.Equal(ComboBoxStyle.DropDown,cboEdit.DropDownStyle);
			KeyPressEventArgs e = new KeyPressEventArgs('x');
			// OnKeyPress is protected, so reflection raises it directly. Handled coming back true
			// shows the column swallows typed keys.
			typeof(Control).GetMethod("OnKeyPress",BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cboEdit,new object[]{e});
			Assert.True(e.Handled);
		}

		[Fact]
		public void AndOrComboEditsTheIntColumn()
		{
			_dataGrid.SetDataBinding(_dsOrders,"Orders");
			DataGridTableStyle ts = UiUtils.ReplaceTypeWithAndOrCombo(_dataGrid,"Op");
			Assert.Equal("AND / OR",ts.GridColumnStyles[2].HeaderText);
			_form.Show();
			ComboBox cboEdit = EditCell(0,2);
			// Row 0 stores 1 in Op and shows OR. Picking index 0 then writes 0 back.
			Assert.Equal("OR",cboEdit.Text);
			cboEdit.SelectedIndex = 0;
			EditCell(0,0);
			Assert.Equal(0,_dtOrders.Rows[0]["Op"]);
		}

		[Fact]
		public void ColumnStylesInsertAtOrAppendAndRemoveByName()
		{
			DataGridTableStyle ts = MakeStyle("A","B");
			// Index 1 inserts before B. Index 3 equals the count and appends, and index 9 lies
			// past the end and also appends, giving A C B D E.
			UiUtils.DataGridTableStyleInsertColumnAt(ts,MakeStyle("C").GridColumnStyles[0],1);
			UiUtils.DataGridTableStyleInsertColumnAt(ts,MakeStyle("D").GridColumnStyles[0],3);
			UiUtils.DataGridTableStyleInsertColumnAt(ts,MakeStyle("E").GridColumnStyles[0],9);
			Assert.Equal("A C B D E",MappingNames(ts));
			UiUtils.DataGridTableStyleRemoveColumn(ts,"A");
			Assert.Equal("C B D E",MappingNames(ts));
			// Removing an unknown mapping name throws, and the message quotes the name.
			ApplicationException ex = Assert.Throws<ApplicationException>(() => UiUtils.DataGridTableStyleRemoveColumn(ts,"Nope"));
			Assert.Contains("\"Nope\"",ex.Message);
		}

		[Fact]
		public void CopyDefaultTableStyleCopiesTheGridLook()
		{
			_dataGrid.HeaderForeColor = Color.Green;
			_dataGrid.RowHeadersVisible = false;
			_dataGrid.PreferredColumnWidth = 33;
			DataGridTableStyle ts = new DataGridTableStyle();
			UiUtils.CopyDefaultTableStyle(_dataGrid,ts);
			Assert.Equal(Color.Green,ts.HeaderForeColor);
			Assert.False(ts.RowHeadersVisible);
			Assert.Equal(33,ts.PreferredColumnWidth);
		}

		private ComboBox EditCell(int row, int column)
		{
			// Setting CurrentCell starts an edit there and ends any edit in the previous cell.
			// DoEvents lets the grid process the resulting messages before the visible child
			// ComboBox, or null, is returned.
			_dataGrid.CurrentCell = new DataGridCell(row,column);
			Application.DoEvents();
			return _dataGrid.Controls.OfType<ComboBox>().FirstOrDefault(cbo => cbo.Visible);
		}
		// The cell as the grid draws it, against the text drawn as the combo column draws it:
		private void AssertDrawn(int row, int column, string text, Color back, Color fore)
		{
			Rectangle cell = _dataGrid.GetCellBounds(row,column);
			Bitmap drawn = new Bitmap(_dataGrid.Width,_dataGrid.Height);
			// The whole grid is rendered so the cell can be cut out by its bounds.
			_dataGrid.DrawToBitmap(drawn,new Rectangle(0,0,drawn.Width,drawn.Height));
			Bitmap expected = new Bitmap(cell.Width,cell.Height);
			using (Graphics g = Graphics.FromImage(expected))
			{
				g.FillRectangle(new SolidBrush(back),0,0,cell.Width,cell.Height);
				// The text starts 2 pixels down, the offset the combo column is expected to paint
				// at.
				g.DrawString(text,_dataGrid.Font,new SolidBrush(fore),new Rectangle(0,2,cell.Width,cell.Height));
			}
			// Each flat index i maps to x = i % width and y = i / width. For a 100-pixel-wide
			// cell, i = 250 checks pixel (50,2).
			for (int i = 0; i < cell.Width * cell.Height; i++)
			{
				Assert.Equal(expected.GetPixel(i % cell.Width,i / cell.Width).ToArgb(),drawn.GetPixel(cell.X + i % cell.Width,cell.Y + i / cell.Width).ToArgb());
			}
		}
		private static DataGridTableStyle MakeStyle(params string[] mappingNames)
		{
			DataGridTableStyle ts = new DataGridTableStyle();
			foreach (string mappingName in mappingNames)
			{
				// Plain text-box columns are enough to test column order and removal.
				DataGridTextBoxColumn column = new DataGridTextBoxColumn();
				column.MappingName = mappingName;
				ts.GridColumnStyles.Add(column);
			}
			return ts;
		}
		private static string MappingNames(DataGridTableStyle ts)
		{
			return string.Join(" ",ts.GridColumnStyles.Cast<DataGridColumnStyle>().Select(column => column.MappingName));
		}
	}
}
