/*
 * Shows a DataGrid column as a lookup: each cell stores a key but displays the matching text from
 * a lookup table. Edit places one shared ComboBox over the active cell and selects the current
 * key. When the ComboBox loses focus, its selected value is written back to the row remembered by
 * Edit. Paint finds the display text by filtering the lookup table on the stored key. Optional
 * brushes override the grid's colours when painting.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace DataGridCustomColumns
{
	public class DataGridComboColumn : System.Windows.Forms.DataGridTextBoxColumn
	{
		/// <summary>
		/// One ComboBox is reused for every cell of the column; it is positioned over whichever
		/// cell is being edited.
		/// </summary>
		private System.Windows.Forms.ComboBox _cboColumn;
		private object _objSource;
		private string _strMember;
		private string _strValue;
		/// <summary>
		/// Row and currency manager captured by Edit so that cboColumn_Leave writes to the same
		/// cell later.
		/// </summary>
		private int _iRowNum;
		private CurrencyManager _cmSource;
		/// <summary>
		/// Guards the one-time attach to the grid, which can only happen once the column belongs to
		/// a table style.
		/// </summary>
		private bool _bIsComboBound = false;
		private System.Drawing.Brush _backBrush = null;
		private System.Drawing.Brush _foreBrush = null;
		public DataGridComboColumn(object objSource, string strMember, string strValue, bool bUseDropDownList)
		{
			_objSource = objSource;
			_strMember = strMember;
			_strValue = strValue;
			_cboColumn = new System.Windows.Forms.ComboBox();
			_cboColumn.DataSource = _objSource;
			_cboColumn.DisplayMember = _strMember;
			_cboColumn.ValueMember = _strValue;
			if ( bUseDropDownList )
			{
				_cboColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				// With a fixed list, the column's own text box is made read-only so only the
				// ComboBox can change the value.
				ReadOnly = true;
			}
			else
			{
				_cboColumn.KeyPress += new KeyPressEventHandler(_cboColumn_KeyPress);
			}
			_cboColumn.Leave += new EventHandler(cboColumn_Leave);
			_cboColumn.Visible = false;
		}
		private void _cboColumn_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Marking every keystroke handled stops typed text, so in DropDown style the value
			// still comes only from the list.
			e.Handled=true;
		}
		protected override void Edit(System.Windows.Forms.CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			if ( ! _bIsComboBound )
			{
				_bIsComboBound = true;
				// The grid's BindingContext is shared so the ComboBox binds to the lookup source
				// through the grid's currency managers.
				this.DataGridTableStyle.DataGrid.Controls.Add(_cboColumn);
				_cboColumn.BindingContext = this.DataGridTableStyle.DataGrid.BindingContext;
			}
			_iRowNum = rowNum;
			_cmSource = source;
			_cboColumn.Font = this.TextBox.Font;
			object obData;
			obData = this.GetColumnValueAtRow(source,rowNum);
			_cboColumn.Bounds = bounds;
			_cboColumn.BeginUpdate();
			_cboColumn.Visible = true;
			// A DBNull key selects the first list item instead, e.g. "AND" in the AND/OR table.
			if ( obData.GetType() != typeof(System.DBNull) )
			{
				_cboColumn.SelectedValue = obData;
			}
			else
			{
				_cboColumn.SelectedIndex = 0;
			}
			_cboColumn.EndUpdate();
			_cboColumn.Focus();
		}
		
		public void cboColumn_Leave(object sender, EventArgs e)
		{
			object obData;
			obData = _cboColumn.SelectedValue;
			if ( obData == null )
			{
				obData = DBNull.Value;
			}
			this.SetColumnValueAtRow(_cmSource,_iRowNum,obData);
			// Hide the combobox again:
			_cboColumn.Visible = false;
		}
		protected override void Paint(System.Drawing.Graphics g, Rectangle bounds, System.Windows.Forms.CurrencyManager source, int rowNum, System.Drawing.Brush backBrush, System.Drawing.Brush foreBrush, bool alignToRight)
		{
			// Shown only when the filter below returns no rows.
			string textString = "Huh?";
			DataRow[] drSelectRows;
			object obRowValue = GetColumnValueAtRow(source,rowNum);
			Type colType = obRowValue.GetType();
			if ( colType != typeof(System.DBNull) )
			{
				if ( colType != typeof(string))
				{
					// For a non-string key the filter is unquoted, e.g. column "Type" and value 3
					// give "Type = 3"; Paint requires the source to be a DataTable.
					drSelectRows = ((DataTable)_objSource).Select(_strValue + " = " + obRowValue.ToString());
				}
				else
				{
					// String keys are quoted with single quotes doubled, so O'Neil becomes
					// 'O''Neil'.
					drSelectRows = ((DataTable)_objSource).Select(_strValue + " = '" + obRowValue.ToString().Replace("'", "''") + "'");
				}
			}
			else
			{
				// With a DBNull key all rows are returned, so the first row's text is painted,
				// matching what Edit selects.
				drSelectRows = ((DataTable)_objSource).Select();
			}
			if ( drSelectRows.Length > 0 )
			{
				textString = drSelectRows[0][_strMember].ToString();
			}
			Rectangle rectText = bounds;
				if ( _backBrush == null )
				{
					g.FillRectangle(backBrush, rectText);
				}
				else
				{
					g.FillRectangle(_backBrush, rectText);
				}
				// Shifts the text down 2 pixels within the cell.
				rectText.Y += 2;
			if ( _foreBrush == null )
			{
				g.DrawString(textString, this.TextBox.Font, foreBrush, rectText);
			}
			else
			{
				g.DrawString(textString, this.TextBox.Font, _foreBrush, rectText);
			}
		}

		public System.Drawing.Color backgroundColour
		{
			set{
			   // Transparent clears the override so Paint falls back to the brush the grid passes
			   // in.
			   if (value == Color.Transparent) 
			   {
				   _backBrush = null;
			   }
			   else 
			   {
					_backBrush = new SolidBrush(value);
			   }
			}
		}
		public System.Drawing.Color foregroundColour
		{
			set
			{
				if (value == Color.Transparent) 
				{
					_foreBrush = null;
				}
				else 
				{
					_foreBrush= new SolidBrush(value);
				}
			}
		}
	}
}
