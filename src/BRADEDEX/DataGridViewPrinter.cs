using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;


namespace BRADEDEX
{
	//====================================================================================================================
	//====================================================================================================================
	//===
	//=== DataGridViewPrinter: draws a DataGridView page by page into a PrintDocument
	//===
	//====================================================================================================================
	//====================================================================================================================

	internal class DataGridViewPrinter
	{
		private DataGridView _o_grid;
		private PrintDocument _o_document;
		private bool _b_center;
		private bool _b_title;
		private string _s_title;
		private Font _o_titlefont;
		private Color _o_titlecolor;
		private bool _b_paging;
		private List<DataGridViewColumn> _o_columns = new List<DataGridViewColumn>();
		private int _i_row;
		private int _i_page;
		// ---------------------------------------------
		public DataGridViewPrinter (DataGridView grid, PrintDocument document, bool centerOnPage, bool withTitle,
			string titleText, Font titleFont, Color titleColor, bool withPaging) {
			_o_grid = grid;
			_o_document = document;
			_b_center = centerOnPage;
			_b_title = withTitle;
			_s_title = titleText;
			_o_titlefont = titleFont;
			_o_titlecolor = titleColor;
			_b_paging = withPaging;
			foreach (DataGridViewColumn c in grid.Columns)
				if (c.Visible)
					_o_columns.Add (c);
			_o_columns.Sort ((a, b) => a.DisplayIndex.CompareTo (b.DisplayIndex));
		}
		// ---------------------------------------------
		/// <summary>
		/// Draws the next page; returns true while rows remain for another page.
		/// </summary>
		public bool DrawDataGridView (Graphics g) {
			PageSettings ps = _o_document.DefaultPageSettings;
			float left = ps.Margins.Left;
			float top = ps.Margins.Top;
			float width = ps.Bounds.Width - ps.Margins.Left - ps.Margins.Right;
			float bottom = ps.Bounds.Height - ps.Margins.Bottom;
			Font font = _o_grid.Font;
			float rowheight = font.GetHeight (g) + 6;
			_i_page++;

			// column widths from the grid, scaled down when the table is wider than the page
			float total = 0;
			foreach (DataGridViewColumn c in _o_columns)
				total += c.Width;
			float scale = total > width ? width / total : 1;
			float[] widths = new float[_o_columns.Count];
			for (int i = 0; i < widths.Length; i++)
				widths[i] = _o_columns[i].Width * scale;
			if (_b_center)
				left += (width - total * scale) / 2;

			float y = top;
			if (_b_title) {
				using (Brush b = new SolidBrush (_o_titlecolor))
					g.DrawString (_s_title, _o_titlefont, b, ps.Margins.Left, y);
				y += _o_titlefont.GetHeight (g) + 10;
			}
			if (_b_paging) {
				string pg = "Page " + _i_page;
				SizeF size = g.MeasureString (pg, font);
				g.DrawString (pg, font, Brushes.Black, ps.Margins.Left + (width - size.Width) / 2, bottom - size.Height);
				bottom -= size.Height + 10;
			}

			StringFormat sf = new StringFormat (StringFormatFlags.NoWrap);
			sf.LineAlignment = StringAlignment.Center;
			sf.Trimming = StringTrimming.EllipsisCharacter;

			// header
			float x = left;
			using (Font hf = new Font (font, FontStyle.Bold)) {
				for (int i = 0; i < widths.Length; i++) {
					RectangleF r = new RectangleF (x, y, widths[i], rowheight);
					g.FillRectangle (Brushes.LightGray, r);
					g.DrawRectangle (Pens.Black, r.X, r.Y, r.Width, r.Height);
					g.DrawString (_o_columns[i].HeaderText, hf, Brushes.Black, r, sf);
					x += widths[i];
				}
			}
			y += rowheight;

			// rows, as many as fit; at least one per page
			int drawn = 0;
			while (_i_row < _o_grid.Rows.Count) {
				DataGridViewRow row = _o_grid.Rows[_i_row];
				if (row.IsNewRow) {
					_i_row++;
					continue;
				}
				if (drawn > 0 && y + rowheight > bottom)
					break;
				x = left;
				for (int i = 0; i < widths.Length; i++) {
					RectangleF r = new RectangleF (x, y, widths[i], rowheight);
					g.DrawRectangle (Pens.Black, r.X, r.Y, r.Width, r.Height);
					g.DrawString (Convert.ToString (row.Cells[_o_columns[i].Index].FormattedValue), font, Brushes.Black, r, sf);
					x += widths[i];
				}
				y += rowheight;
				drawn++;
				_i_row++;
			}

			for (int i = _i_row; i < _o_grid.Rows.Count; i++)
				if (!_o_grid.Rows[i].IsNewRow)
					return true;
			// finished: start again from the top if the document is printed once more
			_i_row = 0;
			_i_page = 0;
			return false;
		}
		// ---------------------------------------------
	}
}
