/*
 * Edits the column layout of a WinForms DataGrid, mainly to swap a bound column for a
 * DataGridComboColumn. ReplaceTypeWithCombo gets or creates the table style for the grid's current
 * DataMember, then removes the named column and inserts the combo column at its old position using
 * the insert and remove helpers. ReplaceTypeWithAndOrCombo builds a two-row lookup table and
 * passes it to ReplaceTypeWithCombo.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace DataGridCustomColumns
{
	public class UiUtils
	{
		public UiUtils()
		{
		}
		public static void DataGridTableStyleInsertColumnAt(DataGridTableStyle gridStyle, DataGridColumnStyle newColumn, int index)
		{
			// An index at or past the end appends; otherwise the collection is rebuilt, e.g. A,B,C
			// with index 1 becomes A,new,B,C.
			if (index >=  gridStyle.GridColumnStyles.Count)
			{
				gridStyle.GridColumnStyles.Add(newColumn);
			}
			else
			{
				int columnCount=gridStyle.GridColumnStyles.Count;
				object[]columns=new object[columnCount];
				gridStyle.GridColumnStyles.CopyTo(columns,0);
				gridStyle.GridColumnStyles.Clear();
				int j=0;
				foreach (DataGridColumnStyle column in columns)
				{
					if (j==index)
					{
						gridStyle.GridColumnStyles.Add(newColumn);
					}
					gridStyle.GridColumnStyles.Add(column);
					j++;
				}
			}
		}
		public static void DataGridTableStyleRemoveColumn(DataGridTableStyle gridStyle, string mappingName)
		{
			// Only the first column with a matching MappingName is removed; returning right away
			// also ends the enumeration of the collection just changed.
			foreach (DataGridColumnStyle column in gridStyle.GridColumnStyles)
			{
				if (column.MappingName == mappingName)
				{
					gridStyle.GridColumnStyles.Remove(column);
					return;
				}
			}
			// A missing mapping name is reported by throwing rather than being ignored.
			throw new ApplicationException("mappingName \"" + mappingName + "\" not found.");
		}

		public static DataGridTableStyle ReplaceTypeWithCombo(DataGrid dataGrid, DataTable dtType)
		{
			// Defaults both the header text and the mapped column to "Type".
			return ReplaceTypeWithCombo(dataGrid,dtType,"Type","Type");
		}
		public static DataGridTableStyle ReplaceTypeWithCombo(DataGrid dataGrid, DataTable dtType, string displayName, string columnName)
		{
			DataGridTableStyle ts;

			// The style is keyed by DataMember so it applies to the table the grid currently
			// shows.
			if (dataGrid.TableStyles.Contains(dataGrid.DataMember))
			{
				ts=dataGrid.TableStyles[dataGrid.DataMember];
			}
			else
			{
				ts=new DataGridTableStyle();
				// A new style gets the grid's appearance copied first so the replaced layout keeps
				// the grid's look.
				CopyDefaultTableStyle(dataGrid,ts);
				ts.MappingName=dataGrid.DataMember;
				dataGrid.TableStyles.Add(ts);
			}
			// displayName is the lookup table's display column and columnName its value column, so
			// the lookup table needs both columns.
			DataGridComboColumn myComboColumn = new DataGridComboColumn(dtType,displayName,columnName,true);
			myComboColumn.Width = 129;
			myComboColumn.MappingName = columnName;
			myComboColumn.HeaderText = displayName;
			DataGridColumnStyle existingColumn = ts.GridColumnStyles[columnName];
			// The old position is read before removal so the combo column takes its place.
			int position = ts.GridColumnStyles.IndexOf(existingColumn);
			DataGridTableStyleRemoveColumn(ts,columnName);
			DataGridTableStyleInsertColumnAt(ts,myComboColumn,position);
			// Re-add the style so that the grid binds the new column to its data:
			dataGrid.TableStyles.Remove(ts);
			dataGrid.TableStyles.Add(ts);
			return ts;
		}
		public static DataGridTableStyle ReplaceTypeWithAndOrCombo(DataGrid dataGrid, string columnName)
		{
			DataTable dtAndOr = new DataTable("AND_OR");
			// The key column gets the grid column's name so it is the ComboBox's value member,
			// with keys 0 for AND and 1 for OR.
			dtAndOr.Columns.Add(columnName,typeof(int));
			dtAndOr.Columns.Add("AND / OR",typeof(string));
			dtAndOr.Rows.Add(new object[]{0,"AND"});
			dtAndOr.Rows.Add(new object[]{1,"OR"});
			return ReplaceTypeWithCombo(dataGrid,dtAndOr,"AND / OR",columnName);

		}
		public static void CopyDefaultTableStyle(DataGrid datagrid, System.Windows.Forms.DataGridTableStyle ts)
		{
			// Copies the grid-level appearance and behaviour settings into the style.
			ts.AllowSorting=datagrid.AllowSorting;
			ts.AlternatingBackColor=datagrid.AlternatingBackColor;
			ts.BackColor=datagrid.BackColor;
			ts.ColumnHeadersVisible=datagrid.ColumnHeadersVisible;
			ts.ForeColor=datagrid.ForeColor;
			ts.GridLineColor=datagrid.GridLineColor;
			ts.GridLineStyle=datagrid.GridLineStyle;
			ts.HeaderBackColor=datagrid.HeaderBackColor;
			ts.HeaderFont=datagrid.HeaderFont;
			ts.HeaderForeColor=datagrid.HeaderForeColor;
			ts.LinkColor=datagrid.LinkColor;
			ts.PreferredColumnWidth=datagrid.PreferredColumnWidth;
			ts.PreferredRowHeight=datagrid.PreferredRowHeight;
			ts.ReadOnly=datagrid.ReadOnly;
			ts.RowHeadersVisible=datagrid.RowHeadersVisible;
			ts.RowHeaderWidth=datagrid.RowHeaderWidth;
			ts.SelectionBackColor=datagrid.SelectionBackColor;
			ts.SelectionForeColor=datagrid.SelectionForeColor;
		}

	}
}
